/*
 * Pages through the senpais' notes, one page per character index. _InitializeScene wires the back
 * and arrow buttons and shows page 0. Each arrow calls _ShowPage with the index one step away, and
 * _ShowPage rewrites the shared note panel's name, text and page number in place. Back, on screen
 * or on the device, leaves through black.
 */
using UnityEngine;
using PRIRORA.UI;

/// <summary>
/// The notes that the senpais leave: one page per senpai, his note shown once his interest passes questions.
/// </summary>
public class NotesScene : Scene
{
    private GameObject m_rootObj;
    private int m_pageIndex;

    protected override void _InitializeScene(params object[] param)
    {
        m_rootObj = ResourceLoader.GetResource(PrefabID.NotesRoot, true);
        if (m_rootObj == null)
        {
            return;
        }

        _SetUpRoot(m_rootObj);

        _AddButton(m_rootObj, "UPPER_LEFT/back button", _ExitThroughBlack, SVGAssetID.BackButtonPress);
        _AddButton(m_rootObj, "MIDDLE_CENTER/left arrow", () => _ShowPage(m_pageIndex - 1), SVGAssetID.ArrowButtonPress);
        _AddButton(m_rootObj, "MIDDLE_CENTER/right arrow", () => _ShowPage(m_pageIndex + 1), SVGAssetID.ArrowButtonPress);

        _ShowPage(0);
    }

    protected override bool _HasInitializeScene()
    {
        return _HasLoadedRoot(m_rootObj);
    }

    public override void OnDeviceBackButtonPress()
    {
        _ExitThroughBlack();
    }

    private void _ShowPage(int pageIndex)
    {
        // Wraps in both directions: from page 0 the left arrow passes -1, giving MAX_NUM_SENPAI -
        // 1; from the last page the right arrow passes MAX_NUM_SENPAI, giving 0.
        m_pageIndex = (pageIndex + CharacterManager.MAX_NUM_SENPAI) % CharacterManager.MAX_NUM_SENPAI;
        Character character = CharacterManager.Instance.GetCharacterFromIndex(m_pageIndex);
        Transform noteTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/note");
        // The note text unlocks on interest alone, while the name also needs the senpai to have
        // been seen.
        bool isUnlocked = character.InterestLevel > (int)Character.InterestLevels.QUESTIONS;

        UtilityLib.ChangeText(noteTrans.FindChild("name"), DataManager.Instance.IsSenpaiSeen(m_pageIndex) ? character.CharacterName : "???");
        new UIText(noteTrans.FindChild("text")).SetText(isUnlocked ? GameParam.s_noteTexts[m_pageIndex]
            : "Keep serving him to get his note.");
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/page number"),
            (m_pageIndex + 1).ToString() + "/" + CharacterManager.MAX_NUM_SENPAI.ToString());
    }
}
