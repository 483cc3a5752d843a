/*
 * Shows one senpai's profile at a time and pages through all of them. _InitializeScene reads an
 * optional starting index (default 0), wires the back and arrow buttons and calls _ShowSenpai.
 * _ShowSenpai wraps the index, rewrites the panel's texts and hearts and swaps in that senpai's
 * model. When the costume tutorial flag is set, opening also records the tutorial as done and
 * opens the closet popup. _OnExitScene fades to black and, if the screen came from the
 * collections, reopens CollectionScene after the exit.
 */
using UnityEngine;

/// <summary>
/// A senpai's profile: his name, visits, interest hearts and note; the arrows page through the senpais.
/// Opened with no parameter (first senpai), a character index, or a character index and a tutorial flag.
/// </summary>
public class SenpaiScene : Scene
{
    private GameObject m_rootObj;
    private GameObject m_charObj;
    private int m_charIndex;

    protected override void _InitializeScene(params object[] param)
    {
        if (param != null && param.Length > 0)
        {
            m_charIndex = (int)param[0];
        }

        m_rootObj = ResourceLoader.GetResource(PrefabID.SenpaiRoot, true);
        if (m_rootObj == null)
        {
            return;
        }

        _SetUpRoot(m_rootObj);

        _AddButton(m_rootObj, "UPPER_LEFT/back button", _OnExitScene, SVGAssetID.BackButtonPress);
        _AddButton(m_rootObj, "MIDDLE_CENTER/left arrow", () => _ShowSenpai(m_charIndex - 1), SVGAssetID.ArrowButtonPress);
        _AddButton(m_rootObj, "MIDDLE_CENTER/right arrow", () => _ShowSenpai(m_charIndex + 1), SVGAssetID.ArrowButtonPress);

        _ShowSenpai(m_charIndex);

        if (GameParam.IsCostumeTutorial)
        {
            // The flag is cleared and the done state stored before the popup opens, so the popup
            // appears only on this opening.
            GameParam.IsCostumeTutorial = false;
            DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_CLOSET_TUTORIAL, true);
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.CLOSET_POPUP, "Closet",
                "Dress up your senpai!\nPick an outfit and headgear\nfrom his closet.");
        }
    }

    protected override bool _HasInitializeScene()
    {
        return _HasLoadedRoot(m_rootObj);
    }

    public override void OnDeviceBackButtonPress()
    {
        _OnExitScene();
    }

    private void _ShowSenpai(int charIndex)
    {
        // Same wrap as the notes pages: -1 gives MAX_NUM_SENPAI - 1 and MAX_NUM_SENPAI gives 0.
        m_charIndex = (charIndex + CharacterManager.MAX_NUM_SENPAI) % CharacterManager.MAX_NUM_SENPAI;
        Character character = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex);
        Transform middleCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER");
        bool isSeen = DataManager.Instance.IsSenpaiSeen(m_charIndex);

        UtilityLib.ChangeText(middleCenter.FindChild("name"), isSeen ? character.CharacterName : "???");
        // Visits are shown even for a senpai not yet seen; his name, note, hearts and model are
        // not.
        UtilityLib.ChangeText(middleCenter.FindChild("visits"), "Visits: " + character.VisitCount.ToString());
        UtilityLib.ChangeText(middleCenter.FindChild("note"), isSeen && character.InterestLevel > (int)Character.InterestLevels.QUESTIONS
            ? GameParam.s_noteTexts[m_charIndex] : "???");

        Transform heartRoot = middleCenter.FindChild("heart root");
        for (int i = 0; i < 5; ++i)
        {
            // Heart i is on when i is at most the interest level, so level 0 lights one heart and
            // level 2 lights three; an unseen senpai lights none.
            UtilityLib.SafeSetActive(heartRoot.FindChild(i.ToString()), isSeen && i <= character.InterestLevel);
        }

        if (m_charObj != null)
        {
            // The previous senpai's model is destroyed on each page change, so models don't pile
            // up under the panel.
            Destroy(m_charObj);
        }

        // GetResource parents the new model to the current scene; it is then moved under
        // MIDDLE_CENTER, at its centre and half scale.
        m_charObj = isSeen ? ResourceLoader.GetResource(character.GetCharacterPrefabID(), true) : null;
        if (m_charObj != null)
        {
            m_charObj.transform.parent = middleCenter;
            m_charObj.transform.localPosition = Vector3.zero;
            m_charObj.transform.localScale = Vector3.one * 0.5f;
        }
    }

    private void _OnExitScene()
    {
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();

                // Runs after ExitCurrentScene, so CollectionScene opens as a child of whichever
                // scene is current once this one is gone.
                if (GameParam.IsFromCollections)
                {
                    GameParam.IsFromCollections = false;
                    SceneManager.Instance.SetCurrentSceneChild<CollectionScene>();
                }
            }
        });

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
    }
}
