/*
 * Boots the app through a per-frame state machine: it first creates a root Manager and a
 * DatabaseManager, waits for the database, then sets up the screen and cameras and creates the
 * other child managers, and once every child reports initialized it forwards each frame's delta
 * time to them. Pause and focus callbacks share two flags, hasSaved and hasLoaded, so a
 * background/foreground cycle reloads saved data and rebuilds the GameScene at most once. Its
 * screen helpers derive a uniform scale from an 800x1280 design resolution.
 */
using UnityEngine;
using System.Collections;

public class Main : MonoBehaviour
{
    //===============================================================
    // Enums
    //===============================================================
    private enum State
    {
        INITIALIZE_DATABASE,
        WAIT_INITIALIZE_DATABASE,

        INITIALIZE,
        WAIT_INITIALIZE,

        RUNNING,

        NONE,
    }

    private const int TARGET_FRAME_RATE = 30;
    private const ScreenOrientation ORIENTATION = ScreenOrientation.AutoRotation;
    /// <summary>
    /// Design resolution: the short side is 800 and the long side is 1280, whichever way the screen
    /// is held.
    /// </summary>
    private const float IDEAL_SHORT_SIDE = 800;
    private const float IDEAL_LONG_SIDE = 1280;
    //===============================================================
    // Variables
    //===============================================================
    private State m_state = State.NONE;

    /// <summary>
    /// Set when the app goes to the background and cleared after a reload, so a later return to the
    /// foreground can reload once.
    /// </summary>
    private bool hasSaved = false;
    /// <summary>
    /// Set after a reload so that the second of the pause and focus callbacks, which run the same
    /// steps, does not reload again.
    /// </summary>
    public bool hasLoaded = false;

    private static Main s_main = null;

    private Manager m_mainManager = null;

    private DatabaseManager m_dbManager = null;

    private int screenCount = 0;
    //===============================================================
    // Functions
    //===============================================================
    #region UNITY FUNC

    void Awake ()
    {
        // The instance exposed by Instance. It is set here, so it is null before Awake runs.
        s_main = this;

        m_state = State.INITIALIZE_DATABASE;
	}

    public static Main Instance
    {
        get
        {
            return s_main;
        }
    }

    void OnApplicationQuit()
    {
        // hasSaved makes the timestamp be written only once.
        if (DataManager.Instance != null && !hasSaved)
        {
            hasSaved = true;
            hasLoaded = false;
            DataManager.Instance.SetTimeStamp();
        }
    }

    void OnApplicationPause(bool focusStatus)
    {
        // Unity passes true here when the app is paused. The resume branch below matches the
        // focus-gained branch of OnApplicationFocus, and hasLoaded makes whichever runs second
        // return early.
        if (DataManager.Instance != null && m_state == State.RUNNING)
        {
            if(focusStatus == true)
            {
                if(!hasSaved)
                {
                    hasSaved = true;
                    hasLoaded = false;
                }

                if(SoundManager.Instance != null)
                    SoundManager.Instance.PauseBGM();
            }
            else
            {
                // A reload is skipped while resources are still loading, while an unfinished
                // tutorial is not at SUSPEND_GAME_TEXT or DONE, when GameParam.WillReset is false,
                // and while the splash scene or no scene is current.
                if(!ResourceLoader.HasFinishedLoading)
                    return;

                if (!(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    if(GameParam.CurrentTutorialState != GameParam.TutorialState.SUSPEND_GAME_TEXT && GameParam.CurrentTutorialState != GameParam.TutorialState.DONE)
                    {
                        return;
                    }
                    else
                    {
                        // A tutorial that has reached the suspend text is marked finished, so the
                        // reload below can go ahead.
                        GameParam.CurrentTutorialState = GameParam.TutorialState.DONE;
                    }
                }

                if (!GameParam.WillReset)
                    return;

                if (SceneManager.Instance != null)
                {
                    if(SceneManager.Instance.CurrentScene == null || SceneManager.Instance.CurrentScene is SplashScene || hasLoaded)
                    {
                        return;
                    }

                    bool hasLoadedData = DataManager.Instance.LoadData();

                    // The scene is rebuilt when the load succeeds, and also when the tutorial is
                    // still not done after the load.
                    if(hasLoadedData || !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                    {
                        hasLoaded = true;
                        hasSaved = false;

                        // Exits scenes until a GameScene is on top. The loop stops after 100
                        // exits, so a stack with no GameScene cannot loop forever.
                        for (int i = 0; i < 100; ++i)
                        {
                            Scene current = SceneManager.Instance.CurrentScene;
                            if (current is GameScene)
                            {
                                break;
                            }
                            else
                            {
                                SceneManager.Instance.ExitCurrentScene();
                            }
                        }

                        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN);
                        // The GameScene found above is replaced by a new one behind a fade and a
                        // loading screen.
                        SceneManager.Instance.ReplaceCurrentScene<GameScene>();

                        TransitionAnimationManager.CreateLoadingScreen(null, true, "Loading");
                    }

                    // The stored BGM setting is applied even when no reload took place.
                    if (SoundManager.Instance != null)
                        SoundManager.Instance.ToggleBGM((bool)DataManager.Instance.Get(DataManager.DataID.BGM_On));
                }  
            }
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (DataManager.Instance != null && m_state == State.RUNNING)
        {
            // Losing focus only sets the flags; nothing is written from here.
            if(focusStatus == false)
            {
                if(!hasSaved)
                {
                    hasSaved = true;
                    hasLoaded = false;
                }
            }
            else
            {
                if(!ResourceLoader.HasFinishedLoading)
                    return;

                if (!(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    if(GameParam.CurrentTutorialState != GameParam.TutorialState.SUSPEND_GAME_TEXT && GameParam.CurrentTutorialState != GameParam.TutorialState.DONE)
                    {
                        return;
                    }
                    else
                    {
                        GameParam.CurrentTutorialState = GameParam.TutorialState.DONE;
                    }
                }

                if (!GameParam.WillReset)
                    return;

                if (SceneManager.Instance != null)
                {
                    if(SceneManager.Instance.CurrentScene == null || SceneManager.Instance.CurrentScene is SplashScene || hasLoaded)
                    {
                        return;
                    }

                    bool hasLoadedData = DataManager.Instance.LoadData();
                    if(hasLoadedData || !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                    {
                        hasLoaded = true;
                        hasSaved = false;

                        for (int i = 0; i < 100; ++i)
                        {
                            Scene current = SceneManager.Instance.CurrentScene;
                            if (current is GameScene)
                            {
                                break;
                            }
                            else
                            {
                                SceneManager.Instance.ExitCurrentScene();
                            }
                        }

                        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN);
                        SceneManager.Instance.ReplaceCurrentScene<GameScene>();

                        TransitionAnimationManager.CreateLoadingScreen(null, true, "Loading");
                    }

                    if (SoundManager.Instance != null)
                        SoundManager.Instance.ToggleBGM((bool)DataManager.Instance.Get(DataManager.DataID.BGM_On));
                }  
            }
        }
    }

    void Update ()
    {
        switch(m_state)
        {
            case State.INITIALIZE_DATABASE:
                // The root Manager is created first, because every manager built later, including
                // the database one, is given it as parent.
                m_mainManager = new Manager();

                m_dbManager = UtilityLib.CreateManager<DatabaseManager>(m_mainManager);
                m_state = State.WAIT_INITIALIZE_DATABASE;
                break;
            case State.WAIT_INITIALIZE_DATABASE:
                // The next state waits for the database, so code that runs later, such as
                // _InitializeManagers reading DatabaseManager.Instance.DataPath, finds it ready.
                if (m_dbManager.HasInitialized())
                    m_state = State.INITIALIZE;
                break;
            case State.INITIALIZE:
                _Initialize();
                m_state = State.WAIT_INITIALIZE;
                break;
            case State.WAIT_INITIALIZE:
                // Polled once per frame; the app reaches RUNNING only when every child has
                // reported initialized.
                if (!_WaitInitialize())
                    break;

                m_state = State.RUNNING;
                break;
            case State.RUNNING:
                _Update();
                break;
        }
	}

    private static float IDEAL_WIDTH
    {
        get
        {
            // This is 1280 in landscape; a square screen counts as portrait and gets 800.
            return (Screen.width > Screen.height) ? IDEAL_LONG_SIDE : IDEAL_SHORT_SIDE;
        }
    }

    private static float IDEAL_HEIGHT
    {
        get
        {
            return (Screen.width > Screen.height) ? IDEAL_SHORT_SIDE : IDEAL_LONG_SIDE;
        }
    }

    public Vector3 AspectScale
    {
        get
        {
            // Scales by the long side. For example, 1920x1080 gives 1920/1280 = 1.5, and 1080x1920
            // gives 1920/1280 = 1.5 as well.
            return Vector3.one * (IsLandscape ? Screen.width / IDEAL_WIDTH : Screen.height / IDEAL_HEIGHT);
        }
    }

    public float AspectRatio
    {
        get
        {
            // Width over height as a float, for example 1280x800 gives 1.6.
            return (((float)Screen.width / (float)Screen.height) * 1000) * 0.001f;
        }
    }

    public bool IsLandscape
    {
        get { return Screen.width > Screen.height; }
    }

    #endregion

    #region PRIVATE FUNC
    
    private bool _Initialize()
    {
        Application.targetFrameRate = TARGET_FRAME_RATE;
        Screen.orientation = ORIENTATION;
        // Auto-rotation stays within the orientation the screen had at startup, either the two
        // portrait or the two landscape ones.
        Screen.autorotateToPortrait = !IsLandscape;
        Screen.autorotateToPortraitUpsideDown = !IsLandscape;
        Screen.autorotateToLandscapeLeft = IsLandscape;
        Screen.autorotateToLandscapeRight = IsLandscape;
        if(Camera.main != null && Camera.main.isOrthoGraphic)
        {
            // A size of half the screen height makes one world unit equal one pixel vertically.
            Camera.main.orthographicSize = Screen.height * 0.5f;
        }

        if(PRIRORA.UI.UICamera.Instance != null)
        {
            Camera aCam = PRIRORA.UI.UICamera.Instance.camera;
            if(aCam != null)
            {
                aCam.isOrthoGraphic = true;
                aCam.orthographicSize = Screen.height * 0.5f;
            }
        }

        // StartCoroutine runs the check up to its first yield at once, so
        // GameParam.IsInternetAvailable is already updated when _InitializeManagers reads it.
        StartCoroutine(CheckIfInternetAvailable());
        _InitializeManagers();

        return true;
    }

    private bool _WaitInitialize()
    {
        // Returns false until children exist; a single child that is not initialized also keeps
        // the wait going.
        if (m_mainManager.Children == null)
        {
            return false;
        }

        for (int i = 0; i < m_mainManager.Children.Count; ++i)
        {
            if (!m_mainManager.Children[i].HasInitialized())
            {
                return false;
            }
        }

        return true;
    }
    
    private void _Update()
    {
        float dt = Time.deltaTime;

        // Each child manager gets the same frame delta, and null entries in the list are skipped.
        if (m_mainManager == null || m_mainManager.Children == null)
            return;

        for (int i = 0; i < m_mainManager.Children.Count; ++i)
        {
            Manager manager = m_mainManager.Children[i];
            if (manager == null)
            {
                continue;
            }

            manager.Update(dt);
        }
    }

    public IEnumerator CheckIfInternetAvailable()
    {
        // The check finishes in one step. It only ever sets availability to true, so a lost
        // connection is not recorded here.
        GameParam.IsCheckingInternet = true;
        try
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                GameParam.IsInternetAvailable = true;

                // If a GameScene already exists, its wifi object is turned on straight away.
                if (GameScene.Instance != null)
                    GameScene.Instance.SetWifiObjectEnable();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

        GameParam.IsCheckingInternet = false;
        yield break;
    }
    //===============================================================
    // Initialize Functions
    //===============================================================

    private void _InitializeManagers()
    {
        // Each manager is attached to the root manager, which is how _WaitInitialize and _Update
        // find it.
        UtilityLib.CreateManager<DataManager>(m_mainManager);
        UtilityLib.CreateManager<TwitterManager>(m_mainManager);
        UtilityLib.CreateManager<FacebookManager>(m_mainManager);
        UtilityLib.CreateManager<ResourceLoader>(m_mainManager);
        UtilityLib.CreateManager<SceneManager>(m_mainManager);
        UtilityLib.CreateManager<SoundManager>(m_mainManager);
        UtilityLib.CreateManager<TransitionAnimationManager>(m_mainManager);
        UtilityLib.CreateManager<PRIRORA.Ads.AdManager>(m_mainManager);
        UtilityLib.CreateManager<PRIRORA.SocialPlatforms.SocialPlatformsManager>(m_mainManager);
        UtilityLib.CreateManager<SoomlaIAPManager>(m_mainManager);
        // GoogleDriveManager is given the database's data path, which exists because the database
        // is initialized before this runs.
        UtilityLib.CreateManager<GoogleDriveManager>(m_mainManager, DatabaseManager.Instance.DataPath);

        // The reachability check runs a second time if the first one did not find a connection.
        if(!GameParam.IsInternetAvailable && Main.Instance != null)
            Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
    }
    #endregion

    private void CaptureScreenShot()
    {
        // Files are named "screen 0.png", "screen 1.png" and so on, at four times the screen
        // resolution.
        Application.CaptureScreenshot("screen " + screenCount + ".png", 4);

        screenCount++;
    }
}
