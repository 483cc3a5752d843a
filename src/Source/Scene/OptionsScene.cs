/*
 * Builds and runs the options menu. It spawns the options prefab under the scene root, wires its
 * buttons, and keeps the sound and music slider circles matched to SoundManager's on/off flags. A
 * nested FAQ scene, pushed as a child through SceneManager, shows either a topic list or a paged
 * sprite viewer; its pages load from Resources and turn with arrow buttons or horizontal swipes.
 * The static instance set at initialization lets the FAQ scene hide and re-show the options root
 * around its tutorial transitions. The other buttons open mail, web or store links, push generic,
 * redeem-code or save-data child scenes, or log in and out of Facebook, whose result comes back
 * through a registered callback that updates the button label.
 */
using UnityEngine;
using PRIRORA.UI;
using SVGImporter;

public class OptionsScene : Scene
{
    /// <summary>
    /// Set in _InitializeScene and not cleared in this class. FAQScene reads it through Instance to
    /// hide or show the options root, so it is null until an OptionsScene has initialized.
    /// </summary>
    private static OptionsScene s_instance = null;
    public static OptionsScene Instance { get { return s_instance; } }

    /// <summary>
    /// Child scene with a base view of link and tutorial buttons, and a non-base view. The non-base
    /// view holds either the topic list (tutorial object 0) or the paged sprite viewer (tutorial
    /// object 1).
    /// </summary>
    private class FAQScene : Scene
    {
        /// <summary>
        /// Order matters: the list's topic buttons 0 to 5 map to values 1 to 6 by adding one, so
        /// SENPAI_VISIT through SAVE_DATA must stay in this order directly after HOME. NONE is only
        /// the starting value of m_currDisplay.
        /// </summary>
        private enum Contents
        {
            HOME,
            SENPAI_VISIT,
            SENPAI_NOTICE,
            BUYING_ITEMS,
            EARNING_COINS,
            TAKING_PICTURES,
            SAVE_DATA,
            NONE
        }

        /// <summary>
        /// Which view the non-base view last switched to; the back button uses it to decide between
        /// returning to the list and leaving the list.
        /// </summary>
        private Contents m_currDisplay = Contents.NONE;

        /// <summary>
        /// Holds the page count of the topic being shown and is rewritten by _OnHowToPlayPress.
        /// With m_startIndex it bounds m_currPageIndex to the range from m_startIndex to
        /// m_startIndex + MAX_PAGES - 1.
        /// </summary>
        private int MAX_PAGES = 8;
        /// <summary>
        /// First sprite index of the current topic. Sprite indices are global across all topics, so
        /// the page number shown is m_currPageIndex minus this value, plus one.
        /// </summary>
        private int m_startIndex;

        private GameObject m_rootObj;
        private GameObject m_baseObj;
        private GameObject m_nonBaseObj;
        private GameObject[] m_tutObjs;
        private TextMesh m_pageText;
        private GameObject m_leftButton;
        private GameObject m_rightButton;
        private GameObject m_arrowRoot;
        private SpriteRenderer m_tutSprite;

        /// <summary>
        /// Global sprite index of the page on screen, not its position within the topic.
        /// </summary>
        private int m_currPageIndex;
        /// <summary>
        /// Screen x of the touch that began the current swipe. 0 stands for no pending swipe and is
        /// written back after each page turn.
        /// </summary>
        private float m_startSwipePos;

        public FAQScene() : base()
        { }

        /// <summary>
        /// Spawns the FAQ prefab and finds its parts by child path. If the prefab fails to load,
        /// the method returns before any field but m_rootObj is set, and _HasInitializeScene
        /// reports false.
        /// </summary>
        protected override void _InitializeScene(params object[] param)
        {
            // Spawn the FAQ root object
            m_rootObj = ResourceLoader.GetResource(PrefabID.OptionsFaqRoot);
            if (m_rootObj == null)
            { return; }
            // Fill in tutorial object
            m_tutObjs = new GameObject[2];

            UILib.AutoPositionOnScreen(m_rootObj);

            // Only the results of these lookups that are checked below are guarded; middleRoot is
            // used for the "base" and "nonbase" lookups before its null check.
            Transform bg = m_rootObj.transform.FindChild("bg");
            Transform middleRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER");
            Transform baseObj = middleRoot.FindChild("base");
            Transform nonBaseObj = middleRoot.FindChild("nonbase");

            Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");

            // Sets the background's lossy scale to the screen's pixel width and height so it
            // covers the whole screen.
            UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1));

            if (backButton != null)
            {
                UIButton b = UILib.AddDefaultButton(backButton, OnDeviceBackButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
            }

            if (middleRoot != null)
            {
                for (int i = 0; i < 2; i++)
                {
                    Transform tutSubObj = middleRoot.FindChild(i.ToString());
                    if(tutSubObj != null)
                    {
                        m_tutObjs[i] = tutSubObj.gameObject;
                        // Children "0" to "5" of the topic list become topic buttons; child j
                        // opens topic j + 1, so child "2" opens SENPAI_NOTICE and child "5" opens
                        // SAVE_DATA.
                        if (i == 0)
                        {
                            for (int j = 0; j < 6; j++)
                            {
                                Transform button = tutSubObj.FindChild(j.ToString());
                                if(button != null)
                                {
                                    // A for loop shares one variable across iterations, so j is
                                    // copied per iteration; without the copy every closure would
                                    // see the final value 6.
                                    int index = j;
                                    UIButton b = UILib.AddDefaultButton(button, delegate ()
                                    {
                                        _OnHowToPlayPress((Contents)index + 1);
                                    });
                                    b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                        ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                                }
                            }
                        }
                        else if (i == 1)
                        {
                            // The SpriteRenderer on the viewer's first child is the one
                            // _UpdateSpriteShown swaps page images into.
                            m_tutSprite = m_tutObjs[i].transform.GetChild(0).GetComponent<SpriteRenderer>();
                        }
                        // Both tutorial views start hidden; the base view is what shows first.
                        m_tutObjs[i].SetActive(false);
                    }
                }
            }
            // Each base-view button is added only if its child exists, and its press animation is
            // set only if a button came back.
            if(baseObj != null)
            {
                m_baseObj = baseObj.gameObject;
                UILib.AutoPositionOnScreen(m_baseObj);
                // Opens the non-base view on the topic list rather than on a topic's pages.
                UIButton HOME = UILib.AddDefaultButton(baseObj.FindChild("how to play button"), delegate ()
                {
                    _OnHowToPlayPress(Contents.HOME);
                });
                if (HOME != null)
                { HOME.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                    ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress)); }

                // Starts the costume tutorial by fading to black and pushing SenpaiScene as a
                // child of the current scene.
                UIButton tut = UILib.AddDefaultButton(baseObj.FindChild("tutorial button"), delegate ()
                {
                    // Set before the transition starts, so the flag is already true when
                    // SenpaiScene is pushed in the fade callback.
                    GameParam.IsCostumeTutorial = true;
                    TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, 
                        delegate ()
                        {
                            // Once the screen is black, this scene and its parent scene are
                            // hidden; _UnpauseScene turns both back on.
                            Root.SetActive(false);
                            if((SceneManager.Instance.CurrentScene.Parent) is Scene)
                            {
                                Scene parent = (Scene)SceneManager.Instance.CurrentScene.Parent;
                                parent.Root.SetActive(false);
                            }
                            SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>();
                        });
                });
                if (tut != null)
                { tut.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress)); }

                // Second tutorial: fades to black, hides this scene and the options root, then
                // pushes InteractionsScene with the arguments shown.
                UIButton tut2 = UILib.AddDefaultButton(baseObj.FindChild("tutorial2 button"), delegate ()
                {
                    TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                        delegate ()
                        {
                            Root.SetActive(false);
                            // The options root is reached through the static instance here, where
                            // the first tutorial uses the current scene's parent.
                            if (OptionsScene.Instance != null)
                            { OptionsScene.Instance.Root.SetActive(false); }
                            SceneManager.Instance.SetCurrentSceneChild<InteractionsScene>(true, true, 0 ,false);
                        });
                });
                if (tut2 != null)
                { tut2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress)); }

                // The support, IAP and Facebook page buttons use the external-link variant and
                // each call one of the mail or URL handlers at the end of this class.
                UIButton supportButton = UILib.AddExternalLinkButton(baseObj.FindChild("support button"), _OnSupportButtonPress);
                if(supportButton != null)
                { supportButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress)); }
                UIButton iapButton = UILib.AddExternalLinkButton(baseObj.FindChild("iap button"), _OnIAPmailButtonPress);
                if (iapButton != null)
                {
                    iapButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                        ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                }
                UIButton fbButton = UILib.AddExternalLinkButton(baseObj.FindChild("facebook button"), _OnFBPageButtonPress);
                if(fbButton != null)
                { fbButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                    ResourceLoader.GetResource(SVGAssetID.FBPageButtonPress)); }
            }
            // The non-base view holds the arrows and page label used only while paging through a
            // topic.
            if(nonBaseObj != null)
            {
                m_nonBaseObj = nonBaseObj.gameObject;
                UILib.AutoPositionOnScreen(m_nonBaseObj);
                // Parent of both arrows and the page label; _OnHowToPlayPress hides it for the
                // topic list and shows it for a topic.
                m_arrowRoot = nonBaseObj.FindChild("arrows").gameObject;

                Transform pageTextTrans = nonBaseObj.FindChild("arrows/page number");
                if(pageTextTrans != null)
                {
                    m_pageText = pageTextTrans.GetComponent<TextMesh>();
                }

                Transform leftArrow = nonBaseObj.FindChild("arrows/left arrow");
                if(leftArrow != null)
                {
                    m_leftButton = leftArrow.gameObject;
                    UIButton b = UILib.AddDefaultButton(leftArrow, _OnPrevButtonPress);
                    b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                        ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
                }
                Transform rightArrow = nonBaseObj.FindChild("arrows/right arrow");
                if (rightArrow != null)
                {
                    m_rightButton = rightArrow.gameObject;
                    UIButton b = UILib.AddDefaultButton(rightArrow, _OnNextButtonPress);
                    b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                        ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
                }
                // The non-base view starts hidden, so _UpdateScene does not look for swipes until
                // the list or a topic is opened.
                m_nonBaseObj.SetActive(false);
            }
        }

        /// <summary>
        /// Ready once the root prefab has loaded; the other parts may still be null and are checked
        /// where they are used.
        /// </summary>
        protected override bool _HasInitializeScene()
        {
            if (UtilityLib.CheckIfOneIsNull(m_rootObj)) { return false; }
            return true;
        }

        /// <summary>
        /// Reverses the hiding done by the tutorial buttons: it shows the options root, this scene
        /// and the current scene's parent again.
        /// </summary>
        protected override void _UnpauseScene()
        {
            if (OptionsScene.Instance != null) { OptionsScene.Instance.Root.SetActive(true); }
            Root.SetActive(true);
            if ((SceneManager.Instance.CurrentScene.Parent) is Scene)
            {
                Scene parent = (Scene)SceneManager.Instance.CurrentScene.Parent;
                parent.Root.SetActive(true);
            }
            // Fades back out only when the last transition was a fade to black, as the tutorial
            // buttons start.
            if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
            }
        }

        /// <summary>
        /// Swipes are read only while the non-base view is active.
        /// </summary>
        protected override void _UpdateScene(float dt)
        {
            if (m_nonBaseObj != null && m_nonBaseObj.activeSelf)
            {
                _DetectSwipes(dt);
            }
        }

        /// <summary>
        /// Back steps out one level: from a topic's pages to the topic list, from the list to the
        /// base view, and from the base view out of this scene.
        /// </summary>
        public override void OnDeviceBackButtonPress()
        {
            if (m_nonBaseObj != null && m_baseObj != null && m_nonBaseObj.activeSelf)
            {
                // HOME here means the list is showing, so back returns to the base view and hides
                // both tutorial objects.
                if (m_currDisplay == Contents.HOME)
                {
                    m_nonBaseObj.SetActive(false);
                    m_baseObj.SetActive(true);
                    if (m_tutObjs != null)
                    {
                        foreach (GameObject g in m_tutObjs)
                        { g.SetActive(false); }
                    }
                }
                else
                {
                    _OnHowToPlayPress(Contents.HOME);
                }
                return;
            }
            // With the base view showing, back leaves the FAQ scene through SceneManager.
            if (SceneManager.Instance != null)
            { SceneManager.Instance.ExitCurrentScene(); }
        }

        /// <summary>
        /// Advances one page within the current topic and redraws.
        /// </summary>
        private void _OnNextButtonPress()
        {
            // Upper bound: for SENPAI_VISIT (start 1, 8 pages) the last index is 1 + 8 - 1 = 8, so
            // a press on page 8 does nothing.
            if (m_currPageIndex >= m_startIndex + MAX_PAGES - 1) { return; }
            ++m_currPageIndex;
            _UpdateScreen();
        }

        private void _OnPrevButtonPress()
        {
            // Lower bound: the topic's first global index; the first page cannot go back.
            if (m_currPageIndex <= m_startIndex) { return; }
            --m_currPageIndex;
            _UpdateScreen();
        }

        /// <summary>
        /// Shows each arrow only when a move that way is possible, then loads the page sprite by
        /// its global index and writes the label from the index relative to the topic's start.
        /// </summary>
        private void _UpdateScreen()
        {
            if (m_tutObjs == null) { return; }
            if (m_rightButton != null)
            { m_rightButton.SetActive(m_currPageIndex < m_startIndex + MAX_PAGES - 1); }
            if (m_leftButton != null)
            { m_leftButton.SetActive(m_currPageIndex > m_startIndex); }
            _UpdateSpriteShown(m_currPageIndex);
            _UpdatePageNumber(m_currPageIndex - m_startIndex);
        }

        private void _UpdatePageNumber(int index)
        {
            // For BUYING_ITEMS (start 11, 2 pages) at index 12, the label reads 12 - 11 + 1 over
            // 2, that is "2/2".
            if (m_pageText != null)
            { m_pageText.text = (index+1).ToString() + "/" +  MAX_PAGES.ToString() ; }
        }

        /// <summary>
        /// Reads only the first touch. A Began phase records the start x; later phases, unless
        /// cancelled, compare the drag against 10% of the screen width, so a 1080-pixel-wide screen
        /// needs more than 108 pixels.
        /// </summary>
        private void _DetectSwipes(float dt)
        {
            if (TapHandler.TouchCount < 1) { return; }

            TapHandler.Touch touch = TapHandler.GetTouch(0);
            // A new touch always resets the start, so a swipe is measured from where the latest
            // finger came down.
            if (touch.phase == TouchPhase.Began)
            { m_startSwipePos = touch.position.x; }
            else if (touch.phase != TouchPhase.Canceled && m_startSwipePos != 0)
            {
                // Only horizontal distance counts; vertical movement is ignored.
                float dist = touch.position.x - m_startSwipePos;
                if (Mathf.Abs(dist) > Screen.width * 0.1f)
                {
                    // A drag to the right (positive distance) goes back a page, and a drag to the
                    // left goes forward.
                    if (dist > 0)
                    { _OnPrevButtonPress(); }
                    else
                    { _OnNextButtonPress(); }
                    // Clearing the start means one drag turns at most one page; another touch must
                    // begin before the next turn.
                    m_startSwipePos = 0;
                }
            }
        }

        /// <summary>
        /// Loads the page sprite from Resources by its global index. Indices from 20 up use a file
        /// name with the letter a before the number, so SAVE_DATA's pages 20 to 23 load "a20" to
        /// "a23".
        /// </summary>
        private void _UpdateSpriteShown(int index)
        {
            if (m_tutSprite != null)
            {
                // Indices 1 to 19, covering every topic but SAVE_DATA, load files named by the
                // bare number.
                if (index < 20)
                {
                    m_tutSprite.sprite = Resources.Load<Sprite>("Source/UI/FAQ/" + index.ToString());
                }
                else
                {
                    m_tutSprite.sprite = Resources.Load<Sprite>("Source/UI/FAQ/a" + index.ToString());
                }
            }
        }

        /// <summary>
        /// Switches the non-base content to the topic list (HOME) or to a topic's pages. It first
        /// sets up the paging layout, with arrows and viewer on and the list off, and the HOME case
        /// reverses that. Each topic case then sets its first global sprite index and page count.
        /// </summary>
        private void _OnHowToPlayPress(Contents toShow)
        {
            if(m_baseObj == null || m_nonBaseObj == null) { return; }
            m_arrowRoot.SetActive(true);
            m_tutObjs[0].SetActive(false);
            m_tutObjs[1].SetActive(true);
            // Topics take consecutive global ranges: 1–8, 9–10, 11–12, 13–14, 15–19 and 20–23, so
            // each start is the previous start plus its page count.
            switch (toShow)
            {
                // HOME is the only case that also swaps the base view for the non-base view and
                // sets a count of 1. With that count no page can be turned, because both the next
                // and previous bounds equal m_startIndex.
                case Contents.HOME:
                    m_currPageIndex = 0;
                    m_baseObj.SetActive(false);
                    m_nonBaseObj.SetActive(true);
                    m_arrowRoot.SetActive(false);
                    m_tutObjs[0].SetActive(true);
                    m_tutObjs[1].SetActive(false);
                    MAX_PAGES = 1;
                    break;
                // Topic cases leave base and non-base visibility as they are, since they are
                // reached from the list inside the non-base view.
                case Contents.SENPAI_VISIT:
                    m_startIndex = 1;
                    MAX_PAGES = 8;
					break;
				case Contents.SENPAI_NOTICE:
					m_startIndex = 9;
					MAX_PAGES = 2;
					break;
                case Contents.BUYING_ITEMS:
                    m_startIndex = 11;
                    MAX_PAGES = 2;
                    break;
                case Contents.EARNING_COINS:
                    m_startIndex = 13;
                    MAX_PAGES = 2;
                    break;
                case Contents.TAKING_PICTURES:
                    m_startIndex = 15;
                    MAX_PAGES = 5;
                    break;
                case Contents.SAVE_DATA:
                    m_startIndex = 20;
                    MAX_PAGES = 4;
                    break;
                default:
                    break;
            }
            // Every case ends on the topic's first page. For HOME, m_startIndex keeps the value
            // the last topic set, and the page index takes that value too.
            m_currPageIndex = m_startIndex;
            // Recorded so the back button can tell the list apart from a topic.
            m_currDisplay = toShow;
            _UpdateScreen();
        }

        private void _OnSupportButtonPress()
        {
            // Opens a mailto link to the support address through the platform's mail handler.
            string eMail = _EscapeStringURL("support@gamestudio.example");
            Application.OpenURL("mailto:" + eMail);
        }

        /// <summary>
        /// Prefills a mail whose body is DataManager's IAP records followed by a closing notice
        /// line. Subject and body are escaped for the URL. Does nothing if DataManager has no
        /// instance.
        /// </summary>
        private void _OnIAPmailButtonPress()
        {
            if(DataManager.Instance == null) { return; }
            string eMail = _EscapeStringURL("support@gamestudio.example");
            string subject = _EscapeStringURL("NMS IAP cross check");
            string content = DataManager.Instance.GetIAPRecords();
            // The notice line is appended directly after the records, with no separator added
            // here.
            content += "Please do not alter the contents of this email.";
            Application.OpenURL("mailto:" + eMail + "?subject=" + subject + "&body=" + _EscapeStringURL(content));
        }

        /// <summary>
        /// Escapes a string for a mailto URL; null or empty input gives an empty string.
        /// </summary>
        private string _EscapeStringURL(string s)
        {
            if (string.IsNullOrEmpty(s))
            { return string.Empty; }
            return WWW.EscapeURL(s).Replace("+", "%20");
        }

        private void _OnFBPageButtonPress()
        {
            Application.OpenURL("https://www.facebook.com/Notice-Me-Senpai-1492476911056707/");
        }
    }

    /// <summary>
    /// The options prefab instance, parented under Root; its absence makes _HasInitializeScene
    /// report false.
    /// </summary>
    private GameObject m_rootObj;
    private Transform m_sfxCircle;
    private Transform m_musCircle;
    /// <summary>
    /// Local copies of SoundManager's effect and music flags. They are read from it at
    /// initialization when it exists, then flipped and pushed back on each toggle.
    /// </summary>
    private bool m_toggleSFX;
    private bool m_toggleMUS = true;

    /// <summary>
    /// Index 0 is the sound-effect circle and index 1 the music circle.
    /// </summary>
    private SVGRenderer[] m_circleRenderers;
    /// <summary>
    /// The on and off looks are taken from the circles as placed in the prefab. The sound circle's
    /// graphic becomes the on look and the music circle's the off look, so the prefab must be
    /// authored that way.
    /// </summary>
    private SVGAsset m_circleOn;
    private SVGAsset m_circleOff;

    private Transform m_fbButtonText;

    /// <summary>
    /// Publishes the instance before building the UI so FAQScene can reach it.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // Each initialization overwrites the static reference with the newest options scene.
        s_instance = this;

        _InitializeObjects();
    }

    /// <summary>
    /// Besides reporting readiness, this starts the fade out from black each time it finds the root
    /// loaded.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(m_rootObj))
        { return false; }
        // The fade out matches the fade to black that _OnExitScene and the FAQ tutorials start.
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        return true;
    }

    protected override void _PauseScene()
    {
    }

    private bool _HasUIInitialized()
    {
        if (m_rootObj == null) { return false; }
        return true;
    }

    /// <summary>
    /// Logs the screen view to Google Analytics when an instance exists, then spawns the options
    /// prefab under Root and wires each control it finds by child path. A control whose child is
    /// missing is skipped.
    /// </summary>
    private void _InitializeObjects()
    {
        if(GoogleAnalyticsV3.instance != null)
        { GoogleAnalyticsV3.instance.LogScreen("Options Screen"); }
        // Create a UI root
        m_rootObj = ResourceLoader.GetResource(PrefabID.OptionsRoot);
        if (m_rootObj == null) { return; }

        // Parenting under Root lets FAQScene hide the whole menu by hiding Root through Instance.
        m_rootObj.transform.parent = Root.transform;

        UILib.AutoPositionOnScreen(m_rootObj.transform);

        Transform bg = m_rootObj.transform.FindChild("bg");

        // Sets the background's lossy scale to the screen's pixel width and height, as the FAQ
        // scene does.
        UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1));

        Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backButton != null)
        {
            UIButton b = UILib.AddDefaultButton(backButton, _OnExitScene);
            b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        Transform middleRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER");
        if (middleRoot != null)
        {
            // Get circles (both SFX & Music) and load svg data
            m_circleRenderers = new SVGRenderer[2];

            // The sound circle is the moving knob; its frame, "sliderFrame", is what takes the
            // press.
            m_sfxCircle = middleRoot.FindChild("soundBar/sliderCircle");
            if (m_sfxCircle != null)
            {
                m_circleRenderers[0] = m_sfxCircle.GetComponent<SVGRenderer>();
                if (m_circleRenderers[0] != null)
                {
                    // Captured before any state is applied, so this is the prefab's own graphic
                    // for the sound circle.
                    m_circleOn = m_circleRenderers[0].vectorGraphics;
                }
            }
            Transform soundButton = middleRoot.FindChild("soundBar/sliderFrame");
            if (soundButton != null)
            {
                UIButton b = UILib.AddDefaultButton(soundButton, _OnSoundButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.NONE, null, null);
            }

            m_musCircle = middleRoot.FindChild("musicBar/sliderCircle");
            if (m_musCircle != null)
            {
                m_circleRenderers[1] = m_musCircle.GetComponent<SVGRenderer>();
                if (m_circleRenderers[1] != null)
                {
                    // Captured before any state is applied, so this is the prefab's own graphic
                    // for the music circle.
                    m_circleOff = m_circleRenderers[1].vectorGraphics;
                }
            }

            Transform musicButton = middleRoot.FindChild("musicBar/sliderFrame");
            if (musicButton != null)
            {
                UIButton b = UILib.AddDefaultButton(musicButton, _OnMusicButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.NONE, null, null);
            }
            // On the slider, x 46 is the on side and x 75 the off side. Here the circles snap into
            // place, while the toggle handlers animate to the same values.
            Vector3 localPos = m_musCircle.localPosition;
            if (SoundManager.Instance != null)
            {
                m_toggleMUS = SoundManager.Instance.IsBGMOn;
                m_toggleSFX = SoundManager.Instance.IsSFXOn;
            }
            // Without a SoundManager, music starts shown as on (the field's default) and effects
            // as off.
            if (m_toggleMUS)
            {
                m_circleRenderers[1].vectorGraphics = m_circleOn;
                localPos.x = 46;
            }
            else
            {
                m_circleRenderers[1].vectorGraphics = m_circleOff;
                localPos.x = 75; ;
            }
            m_musCircle.localPosition = localPos;

            localPos = m_sfxCircle.localPosition;
            if (m_toggleSFX)
            {
                m_circleRenderers[0].vectorGraphics = m_circleOn;
                localPos.x = 46;
            }
            else
            {
                m_circleRenderers[0].vectorGraphics = m_circleOff;
                localPos.x = 75; ;
            }
            m_sfxCircle.localPosition = localPos;

            Transform eulaButton = middleRoot.FindChild("eulaButton");
            if (eulaButton != null)
            {
                UIButton b = UILib.AddExternalLinkButton(eulaButton, _OnEULAButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));
                Transform textTrans = eulaButton.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                // While hovered, the label moves from y 5 to y -3.48 and its renderer turns off;
                // HoverOffDeleg restores both. The credits, privacy, FAQ and redeem buttons repeat
                // this pattern.
                b.HoverOffDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;
                };
                b.HoverOverDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }
            Transform creditsButton = middleRoot.FindChild("creditsButton");
            if (creditsButton != null)
            {
                UIButton b = UILib.AddDefaultButton(creditsButton, _OnCreditsButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));
                Transform textTrans = creditsButton.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                b.HoverOffDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;
                };
                b.HoverOverDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }
            Transform privacyButton = middleRoot.FindChild("privacyButton");
            if (privacyButton != null)
            {
                UIButton b = UILib.AddExternalLinkButton(privacyButton, _OnPrivacyButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));
                Transform textTrans = privacyButton.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                b.HoverOffDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;
                };
                b.HoverOverDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }
            Transform faqButton = middleRoot.FindChild("faqButton");
            if (faqButton != null)
            {
                UIButton b = UILib.AddDefaultButton(faqButton, _OnFAQButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));
                Transform textTrans = faqButton.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                b.HoverOffDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;
                };
                b.HoverOverDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }
            Transform redeemButton = middleRoot.FindChild("redeemButton");
            if (redeemButton != null)
            {
                UIButton b = UILib.AddDefaultButton(redeemButton, _OnRedeemButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));
                Transform textTrans = redeemButton.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                b.HoverOffDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;
                };
                b.HoverOverDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }
            // Link button with no press animation or hover handling.
            Transform crossGift = middleRoot.FindChild("promo_crossswords");
            if (crossGift != null)
            {
                UIButton b = UILib.AddExternalLinkButton(crossGift, _OnCSButtonPress);
            }

            Transform moreButton = middleRoot.FindChild("moreButton");
            if (moreButton != null)
            {
                UIButton b = UILib.AddExternalLinkButton(moreButton, _OnMoreButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueLongButtonPress));
                Transform textTrans = moreButton.FindChild("text");
                Transform iconTrans = moreButton.FindChild("icon");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                // Same hover pattern, with the icon also dropping from y 11.96 to y 3.48; the x
                // positions stay fixed per button.
                b.HoverOffDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(21.83f, 5, 0);
                    textMesh.enabled = true;
                    iconTrans.localPosition = new Vector3(-106.9f, 11.96f, 0);
                };
                b.HoverOverDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(21.83f, -3.48f, 0);
                    textMesh.enabled = false;
                    iconTrans.localPosition = new Vector3(-106.9f, 3.48f, 0);
                };
            }
            // Found by full path from the root; this is the same MIDDLE_CENTER node held in
            // middleRoot.
            Transform saveButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/saveButton");
            if(saveButton != null)
            {
                UIButton b = UILib.AddDefaultButton(saveButton, _OnSaveButtonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueLongButtonPress));
                Transform textTrans = saveButton.FindChild("text");
                Transform iconTrans = saveButton.FindChild("icon");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                b.HoverOffDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(39.1f, 5, 0);
                    textMesh.enabled = true;
                    iconTrans.localPosition = new Vector3(-98.6f, 11.96f, 0);
                };
                b.HoverOverDeleg = delegate ()
                {
                    textTrans.localPosition = new Vector3(39.1f, -3.48f, 0);
                    textMesh.enabled = false;
                    iconTrans.localPosition = new Vector3(-98.6f, 3.48f, 0);
                };
            }

            Transform fbButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/fb button");
            if(fbButton != null)
            {
                UIButton b = UILib.AddDefaultButton(fbButton, _OnFBbuttonPress);
                b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.FBLongButtonPress));
                m_fbButtonText = fbButton.FindChild("text");
                // The label keeps its prefab text unless the SDK is both initialized and logged
                // in. In that case the label and its first child read Logout. The callback is
                // registered so login and logout results update the label.
                if(FacebookManager.Instance != null)
                {
                    if(FB.IsLoggedIn && FB.IsInitialized)
                    {
                        UtilityLib.ChangeText(m_fbButtonText, "Logout");
                        UtilityLib.ChangeText(m_fbButtonText.GetChild(0), "Logout");
                    }
                    FacebookManager.Instance.SetFBDelegate(_FBCallback);
                }
                
                MeshRenderer textMesh = m_fbButtonText.GetComponent<MeshRenderer>();
                b.HoverOffDeleg = delegate ()
                {
                    m_fbButtonText.localPosition = new Vector3(27.3f, 7.6f, 0);
                    textMesh.enabled = true;
                };
                b.HoverOverDeleg = delegate ()
                {
                    m_fbButtonText.localPosition = new Vector3(27.3f, -0.88f, 0);
                    textMesh.enabled = false;
                };
            }
        }
    }

    private void _OnEULAButtonPress()
    {
        Application.OpenURL("http://gamestudio.example/legal/eula.php");
    }

    private void _OnPrivacyButtonPress()
    {
        Application.OpenURL("http://gamestudio.example/legal/mobile_privacy_policy.php");
    }

    /// <summary>
    /// Pushes the nested FAQ scene as a child of the current scene.
    /// </summary>
    private void _OnFAQButtonPress()
    {
        if (SceneManager.Instance != null)
        { SceneManager.Instance.SetCurrentSceneChild<FAQScene>(); }
    }

    /// <summary>
    /// Shows the device ID above a code prompt in a generic redeem-code scene.
    /// </summary>
    private void _OnRedeemButtonPress()
    {
        if (SceneManager.Instance != null)
        {
            string uniqueDevID = SystemInfo.deviceUniqueIdentifier;
            // IDs longer than 16 characters are split in half with a line break. A 40-character ID
            // becomes two lines of 20; with odd lengths the second half is one longer, so 17
            // splits into 8 and 9.
            if (uniqueDevID.Length > 16)
            {
                int index = uniqueDevID.Length / 2;
                uniqueDevID = uniqueDevID.Substring(0, index) + "\n" + uniqueDevID.Substring(index);
            }
            // The title and prompt are passed as parameters; the code entry itself happens in
            // GenericScene.
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REDEEM_CODE, "Redeem Code",
                uniqueDevID + "\n\nEnterCode:");
        }
    }

    private void _OnCSButtonPress()
    {
        Application.OpenURL("market://details?id=com.gamestudio.CrossSwords/");
    }

    private void _OnCreditsButtonPress()
    {
    }

    private void _OnMoreButtonPress()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Game+Studio");
    }

    /// <summary>
    /// Flips the effects flag, moves and restyles the circle over 0.1 seconds, and plays a confirm
    /// sound only when turning on. Then it passes the flag to SoundManager.
    /// </summary>
    private void _OnSoundButtonPress()
    {
        m_toggleSFX = !m_toggleSFX;

        if (m_sfxCircle != null)
        {
            Vector3 localPos = m_sfxCircle.localPosition;
            if (m_toggleSFX)
            {
                localPos.x = 46;
                // The confirm sound is requested before SoundManager is told effects are on.
                m_circleRenderers[0].vectorGraphics = m_circleOn;
                if (SoundManager.Instance != null)
                { SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm); }
            }
            else
            {
                localPos.x = 75;
                m_circleRenderers[0].vectorGraphics = m_circleOff;
            }
            // The flag and SoundManager are updated even when the circle is missing; only the
            // visual step is skipped.
            AnimationLib.LerpLocalPosGameObject(m_sfxCircle.gameObject, localPos, 0.1f);
        }

        if (SoundManager.Instance != null)
        { SoundManager.Instance.ToggleSFX(m_toggleSFX); }
    }

    /// <summary>
    /// Same as the sound toggle for music, but without a confirm sound.
    /// </summary>
    private void _OnMusicButtonPress()
    {
        m_toggleMUS = !m_toggleMUS;

        if (m_musCircle != null)
        {
            Vector3 localPos = m_musCircle.localPosition;
            if (m_toggleMUS)
            {
                localPos.x = 46;
                m_circleRenderers[1].vectorGraphics = m_circleOn;
            }
            else
            {
                localPos.x = 75;
                m_circleRenderers[1].vectorGraphics = m_circleOff;
            }
            AnimationLib.LerpLocalPosGameObject(m_musCircle.gameObject, localPos, 0.1f);
        }
        if(SoundManager.Instance != null)
        { SoundManager.Instance.ToggleBGM(m_toggleMUS); }
    }

    public override void OnDeviceBackButtonPress()
    {
        _OnExitScene();
    }

    /// <summary>
    /// Clears UIManager.IsActive, fades to black and exits the scene in the fade's callback; the
    /// cancel sound starts immediately, before the fade ends.
    /// </summary>
    private void _OnExitScene()
    {
        // _FBCallback is the only place in this class that sets the flag back to true.
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            delegate ()
            {
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.ExitCurrentScene();
                }
            });
        if (SoundManager.Instance != null)
        { SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel); }
    }

    private void _OnSaveButtonPress()
    {
        if (SceneManager.Instance != null)
        { SceneManager.Instance.SetCurrentSceneChild<SaveDataScene>(); }
    }

    /// <summary>
    /// Login is requested only when the SDK is initialized and not logged in. Any other state,
    /// including an uninitialized SDK, calls logout. A loading screen is shown either way, and the
    /// result arrives in _FBCallback.
    /// </summary>
    private void _OnFBbuttonPress()
    {
        if (FacebookManager.Instance != null)
        {
            if (!FB.IsLoggedIn && FB.IsInitialized)
            { FacebookManager.Instance.CallFBLogin("publish_actions, user_friends, email, public_profile", false); }
            else
            { FacebookManager.Instance.CallFBLogout(); }
            TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
        }
    }

    /// <summary>
    /// Sets UIManager.IsActive back on and handles the login or logout result.
    /// </summary>
    private void _FBCallback(FBCallbackType type, FBCallbackState state, string message)
    {
        UIManager.IsActive = true;
        // On any failure the SDK message is replaced by a connection hint, shown in an error scene
        // and logged; the label stays unchanged.
        if (state != FBCallbackState.SUCCESS)
        {
            message = "Please check your internet connection and try again.";
            if (SceneManager.Instance != null)
            { SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                "Error", message); }
            Debug.Log(message);
            return;
        }
        switch (type)
        {
            // On success the label and its first child flip to the opposite action, and a success
            // scene is pushed.
            case FBCallbackType.LOGIN:
                UtilityLib.ChangeText(m_fbButtonText, "Logout");
                UtilityLib.ChangeText(m_fbButtonText.GetChild(0), "Logout");
                if (SceneManager.Instance != null)
                { SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, "Success", "Login success!"); }
                break;
            case FBCallbackType.LOGOUT:
                UtilityLib.ChangeText(m_fbButtonText, "Login");
                UtilityLib.ChangeText(m_fbButtonText.GetChild(0), "Login");
                if (SceneManager.Instance != null)
                { SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, "Success", "Logout success!"); }
                break;
            default:
                break;
        }
    }
}
