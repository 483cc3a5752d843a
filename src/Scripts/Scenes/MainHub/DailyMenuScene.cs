/*
 * Builds a two-page grid of daily tiles and lets the player page through it with arrow buttons or
 * horizontal swipes. Initialization loads the root prefab, hides several panels, wires the back
 * and arrow buttons, and marks each tile open or closed from the days-played count. The arrow
 * buttons and swipes both change m_currentPageIndex through the same next and previous handlers.
 * _UpdateScreen then shows the matching page root and refreshes the "n/2" label. Exiting fades to
 * black and leaves the scene in the fade's completion callback.
 */
using UnityEngine;

public class DailyMenuScene : Scene
{
    /// <summary>
    /// This constant has to match the two page roots toggled in _UpdateScreen, because raising it
    /// alone would allow a page index that shows no page.
    /// </summary>
    private const int MAX_PAGES = 2;
    private GameObject m_rootObj;
    private int m_currentPageIndex;
    private TextMesh m_pageTextMesh;
    private GameObject m_rootOneObj;
    private GameObject m_rootTwoObj;

    // For swipes.
    private float m_startSwipePos;

    protected override void _InitializeScene(params object[] param)
    {
        m_rootObj = ResourceLoader.GetResource(PrefabID.DailyRoot, true);

        // On this early return nothing is wired, and _HasInitializeScene reports false only when
        // the root prefab itself failed to load.
        if (m_rootObj == null || DataManager.Instance == null)
        {
            return;
        }

        // Auto adjust position and size.
        UILib.AutoPositionOnScreen(m_rootObj);
        // Stretches the background to the screen's pixel size through its world scale, so it
        // covers the whole screen at any resolution.
        UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1.0f));

        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/0"), false);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/1/star root"), false);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/2"), false);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/3"), false);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/no internet"), false);

        Transform backTransform = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backTransform != null)
        {
            PRIRORA.UI.UIButton button = UILib.AddDefaultButton(backTransform, _OnExitScene);
            button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        Transform menuTransform = m_rootObj.transform.FindChild("MIDDLE_CENTER/1/menu");
        if (menuTransform != null)
        {
            Transform leftArrowTransform = menuTransform.FindChild("left arrow");
            if (leftArrowTransform != null)
            {
                PRIRORA.UI.UIButton button = UILib.AddDefaultButton(leftArrowTransform, _OnPrevButtonPress);
                button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            }

            Transform rightArrowTransform = menuTransform.FindChild("right arrow");
            if (rightArrowTransform != null)
            {
                PRIRORA.UI.UIButton button = UILib.AddDefaultButton(rightArrowTransform, _OnNextButtonPress);
                button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            }

            m_pageTextMesh = menuTransform.FindChild("page number").GetComponent<TextMesh>();
        }

        // Set up pages.
        int daysPlaying = DataManager.Instance.GetDaysPlaying() + 1;

        // daysPlaying is GetDaysPlaying() plus one, so the current day already counts as open. For
        // example, a result of 0 gives 1, which opens only tile 0.
        Transform rootOneTransform = m_rootObj.transform.FindChild("MIDDLE_CENTER/1/root1");
        Transform rootTwoTransform = m_rootObj.transform.FindChild("MIDDLE_CENTER/1/root2");

        if (rootOneTransform == null || rootTwoTransform == null)
        {
            return;
        }

        m_rootOneObj = rootOneTransform.gameObject;
        m_rootTwoObj = rootTwoTransform.gameObject;

        // Tiles 0 to 8 sit on page one and tiles 9 to 14 on page two, and tile i is open when
        // daysPlaying > i. For example, daysPlaying 10 opens tiles 0 to 9, leaving tiles 10 to 14
        // closed with the labels "11" to "15".
        for (int i = 0; i < 9; ++i)
        {
            Transform tileTransform = rootOneTransform.FindChild(i.ToString());
            if (tileTransform != null)
            {
                if (daysPlaying > i)
                {
                    // This day is opened.
                    UtilityLib.SafeSetActive(tileTransform.FindChild("closed"), false);
                }
                else
                {
                    // A closed tile hides its "0" child and shows its 1-based day number on the
                    // closed overlay.
                    UtilityLib.SafeSetActive(tileTransform.FindChild("0"), false);
                    UtilityLib.ChangeText(tileTransform.FindChild("closed/page number"), (i + 1).ToString());
                }
            }
        }
        for (int i = 9; i < 15; ++i)
        {
            Transform tileTransform = rootTwoTransform.FindChild(i.ToString());
            if (tileTransform != null)
            {
                if (daysPlaying > i)
                {
                    // This day is opened.
                    UtilityLib.SafeSetActive(tileTransform.FindChild("closed"), false);
                }
                else
                {
                    UtilityLib.SafeSetActive(tileTransform.FindChild("0"), false);
                    UtilityLib.ChangeText(tileTransform.FindChild("closed/page number"), (i + 1).ToString());
                }
            }
        }

        // Tile "15" stays visible only until the daily rewards are completed.
        UtilityLib.SafeSetActive(rootTwoTransform.FindChild("15"), !DataManager.Instance.HasCompletedDailyRewards);

        // The page index starts at its default of 0, so page one is shown first with the label
        // "1/2".
        _UpdateScreen();

        // Fades in from black only when the scene was entered with no transition recorded.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }
    }

    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
        {
            return false;
        }

        return true;
    }

    protected override void _UpdateScene(float dt)
    {
        _DetectSwipes(dt);
    }

    public override void OnDeviceBackButtonPress()
    {
        _OnExitScene();
    }

    #region BUTTON DELEGATES
    private void _OnExitScene()
    {
        // The UI manager is switched off before the fade starts. The scene is left only when the
        // fade's callback runs, and only if a SceneManager exists.
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        });

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
    }
    private void _OnNextButtonPress()
    {
        // Stops at the last index, so with MAX_PAGES at 2 the index stays at 0 or 1. Swipes rely
        // on this clamp as well.
        if (m_currentPageIndex >= MAX_PAGES - 1)
        {
            return;
        }

        ++m_currentPageIndex;

        _UpdateScreen();
    }
    private void _OnPrevButtonPress()
    {
        if (m_currentPageIndex <= 0)
        {
            return;
        }

        --m_currentPageIndex;

        _UpdateScreen();
    }
    #endregion

    // Common method.
    private void _UpdateScreen()
    {
        // Both roots can still be null here, because initialization may return before assigning
        // them.
        if (m_rootOneObj != null && m_rootTwoObj != null)
        {
            m_rootOneObj.SetActive(m_currentPageIndex == 0);
            m_rootTwoObj.SetActive(m_currentPageIndex == 1);
        }

        _UpdatePageNumber(m_currentPageIndex + 1);
    }
    /// <summary>
    /// For example, index 1 arrives as 2 and sets the label to "2/2".
    /// </summary>
    private void _UpdatePageNumber(int newNumber)
    {
        if (m_pageTextMesh == null)
        {
            return;
        }

        m_pageTextMesh.text = newNumber.ToString() + "/" + MAX_PAGES.ToString();
    }

    private void _DetectSwipes(float dt)
    {
        if (TapHandler.TouchCount < 1)
        {
            return;
        }

        // Reads only the first touch. The Began phase records the start x, and a later phase
        // measures the distance moved from it.
        TapHandler.Touch touch = TapHandler.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            m_startSwipePos = touch.position.x;
        }
        else if (touch.phase != TouchPhase.Canceled && m_startSwipePos != 0)
        {
            float swipeVec = touch.position.x - m_startSwipePos;
            // The threshold is 10% of the screen width, so on a 1080-pixel-wide screen the finger
            // must move more than 108 pixels.
            if (Mathf.Abs(swipeVec) > Screen.width * 0.1f)
            {
                if (swipeVec > 0)
                {
                    _OnPrevButtonPress();
                }
                else
                {
                    _OnNextButtonPress();
                }

                // Resetting to the sentinel means one swipe turns at most one page until the next
                // touch begins.
                m_startSwipePos = 0.0f;
            }
        }
    }
}
