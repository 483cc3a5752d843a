/*
 * Shows one senpai's note in a popup titled with his name, from the character index and new flag
 * passed in. The OK button and the device back button both end it through _OnExitScene. That
 * method clears the senpai's new-note flag only when the note was opened as new, plays the confirm
 * sound and exits at once, with no fade.
 */
using UnityEngine;
using PRIRORA.UI;

/// <summary>
/// A senpai's new note, shown on the café: opened with his character index and whether the note is new.
/// </summary>
public class NoteEventScene : Scene
{
    private GameObject m_rootObj;
    private Character m_character;
    private bool m_isNew;

    protected override void _InitializeScene(params object[] param)
    {
        m_character = CharacterManager.Instance.GetCharacterFromIndex((int)param[0]);
        m_isNew = (bool)param[1];

        m_rootObj = ResourceLoader.GetResource(PrefabID.NoteEventRoot, true);
        if (m_rootObj == null)
        {
            return;
        }

        _SetUpRoot(m_rootObj);

        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/title"), "A note from\n" + m_character.CharacterName);
        new UIText(m_rootObj.transform.FindChild("MIDDLE_CENTER/text")).SetText(GameParam.s_noteTexts[m_character.CharacterIndex]);

        _AddButton(m_rootObj, "MIDDLE_CENTER/ok button", _OnExitScene, SVGAssetID.BlueButtonPress);
    }

    protected override bool _HasInitializeScene()
    {
        // Checks the root directly instead of through _HasLoadedRoot, so no black fade-out is
        // started when this popup finishes loading.
        return m_rootObj != null;
    }

    public override void OnDeviceBackButtonPress()
    {
        _OnExitScene();
    }

    private void _OnExitScene()
    {
        if (m_isNew)
        {
            m_character.IsNoteNew = false;
        }

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
        }
    }
}
