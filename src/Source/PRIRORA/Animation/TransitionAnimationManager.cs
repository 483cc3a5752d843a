/*
 * Drives one screen-covering prefab with two layers. The loading layer has animated text, drifting
 * clouds and a shrinking progress bar. The fader layer holds two full-screen sprites used for
 * fades and box transitions. _Initialize instantiates the prefab and hides both layers; each
 * _Update first advances transitions and then animates the loading layer while it is shown. All
 * state is static, and CreateLoadingScreen and StartTransition share one callback slot, so
 * whichever runs last replaces a callback that is still waiting.
 */
using UnityEngine;
using System;
using PRIRORA.Animation;
using PRIRORA.UI;

public class TransitionAnimationManager : Manager
{
    #region Enum

    /// <summary>
    /// FADE_IN types raise a cover's alpha from 0 to 1 and FADE_OUT types lower it; BOX_IN scales
    /// the fader root from 0 to 1 and BOX_OUT from 1 to 0.
    /// </summary>
    public enum TransitionTypes : int
    {
        BLACK_FADE_IN,
        WHITE_FADE_IN,
        BOX_IN,
        BLACK_FADE_OUT,
        WHITE_FADE_OUT,
        BOX_OUT,
        NONE
    }
    public delegate void OnFinishTransitionAnim();
    #endregion

    #region Declarations

    /// <summary>
    /// Length in seconds of every fade and box animation; each is a straight lerp over this time,
    /// so at 0.125 s the alpha or scale is halfway.
    /// </summary>
    public const float TRANSITION_ANIM_DURATION = 0.25f;

    private const float UNFINISHED_SPEED = 2.0f;
    /// <summary>
    /// Seconds the bar takes to shrink from its last width to zero once ResourceLoader reports
    /// loading complete.
    /// </summary>
    private const float FINISHED_SPEED = 0.5f;

    private static GameObject m_loadscreenObj;
    private static TextMesh m_loadingText;
    private static Transform m_loadingBar, m_cloudRoot;
    /// <summary>
    /// m_timer drives the clouds and the bar's first phase, m_textTimer the dots, and m_timerTwo
    /// the final shrink, which starts from the width saved in m_prevPos.
    /// </summary>
    private static float m_textTimer, m_timer, m_timerTwo, m_prevPos;

    /// <summary>
    /// UIManager of the scene that was current when the loading screen opened; it stays disabled
    /// until the screen closes or another screen opens.
    /// </summary>
    private static UIManager m_disabledManager;

    private static SpriteRenderer[] m_faderRends = null;
    private static AnimationBehavior[] m_faderAnims = null;
    private static GameObject m_loadingRoot = null;
    private static GameObject m_faderRoot = null;
    private static TransitionTypes m_prevTransitionType;
    /// <summary>
    /// Pending callback, run once by CloseLoadingScreen or EndTransition and cleared before it
    /// runs.
    /// </summary>
    private static OnFinishTransitionAnim m_animDeleg = null;
    private static GameObject m_barRoot = null;

    #endregion

    #region Properties

    /// <summary>
    /// When true, polling HasFinishedAnimation closes the loading screen as soon as the bar reaches
    /// zero.
    /// </summary>
    private static bool m_isAutoDisable = true;

    private static string m_loadText = "Loading";
    
    public static bool IsLoadingScreenActive
    {
        get
        {
            if (m_loadingRoot != null)
            {
                return m_loadingRoot.activeInHierarchy;
            }

            return false;
        }
    }

    /// <summary>
    /// Shows or hides the bar group; CreateLoadingScreen turns it back on each time, so a caller
    /// wanting no bar must set it false after creating the screen.
    /// </summary>
    public static bool IsBarActive
    {
        get
        {
            if (m_barRoot != null)
            {
                return m_barRoot.activeInHierarchy;
            }

            return false;
        }
        set
        {
            if (m_barRoot != null)
            {
                m_barRoot.SetActive(value);
            }
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// A missing 'Loading Root' or 'Transition Root' child skips that block and leaves its fields
    /// null.
    /// </summary>
    protected override void _Initialize(params object[] param)
    {
        m_loadscreenObj = Resources.Load<GameObject>(
            "Source/Transition Animation/LoadingScreen");

        m_loadscreenObj = UnityEngine.Object.Instantiate(m_loadscreenObj) as GameObject;
        if (m_loadscreenObj != null)
        {
            m_faderAnims = new AnimationBehavior[2];
            m_faderRends = new SpriteRenderer[2];

            m_loadscreenObj.transform.position -= Vector3.forward * 2.5f;
            m_loadscreenObj.transform.localScale = Main.Instance.AspectScale;
            
            // Find the loading root and clouds.
            Transform tempRoot = m_loadscreenObj.transform.FindChild("Loading Root");
            if (tempRoot != null)
            {
                m_cloudRoot = tempRoot.FindChild("cloud root");
                Transform barObj = tempRoot.FindChild("loading/barObj");

                if (barObj != null)
                {
                    m_barRoot = barObj.gameObject;
                }

                m_loadingText = tempRoot.FindChild("loading/text").GetComponent<TextMesh>();
                m_loadingBar = tempRoot.FindChild("loading/barObj/loading bar");

                m_loadingRoot = tempRoot.gameObject;

                Transform bg = tempRoot.FindChild("bg");

                // Background and fader layers are scaled to Screen.width by Screen.height so they
                // follow the current resolution.
                UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1f));

                UILib.AutoPositionOnScreen(tempRoot);

                m_loadingRoot.SetActive(false);
            }

            // Find the transition faders.
            Transform faderRoot = m_loadscreenObj.transform.FindChild("Transition Root");
            if (faderRoot != null)
            {
                m_faderRoot = faderRoot.gameObject;

                Transform bgLayer		= faderRoot.FindChild("BG");
                Transform bgblackLayer	= faderRoot.FindChild("BGblack");
                
                m_faderRends[0]	= bgLayer.GetComponent<SpriteRenderer>();
                m_faderRends[1]	= bgblackLayer.GetComponent<SpriteRenderer>();

				UtilityLib.SetLossyScale(bgLayer, new Vector3(Screen.width, Screen.height, 1f));
				UtilityLib.SetLossyScale(bgblackLayer, new Vector3(Screen.width, Screen.height, 1f));

                m_faderRoot.SetActive(false);
            }

            m_loadscreenObj.transform.parent = null;
        }
    }

    protected override bool _HasInitialized()
    {
        return m_loadscreenObj != null;
    }

    /// <summary>
    /// Transitions advance every frame; the loading part runs only while its root is active and a
    /// bar was found.
    /// </summary>
    protected override void _Update(float dt)
    {
        _UpdateTransitions(dt);

        if (m_loadingRoot.activeSelf == false || m_loadingBar == null)
        {
            return;
        }

        m_timer += dt;
        // Sin of three times the elapsed time, rounded, gives -1, 0 or 1 for one, two or three
        // dots: at m_textTimer = π/2 (about 0.52 s) it gives three dots, and one cycle lasts about
        // 2.1 s.
        m_textTimer += 3.0f * dt;

        if (m_loadingText != null)
        {
            int index = Mathf.RoundToInt(Mathf.Sin(m_textTimer));

            switch (index)
            {
                case -1:
                    m_loadingText.text = m_loadText + ".";
                    break;
                case 0:
                    m_loadingText.text = m_loadText + "..";
                    break;
                case 1:
                    m_loadingText.text = m_loadText + "...";
                    break;
                default:
                    break;
            }
        }

        if (m_cloudRoot != null)
        {
            // Clouds slide left 10 local units per second from where CreateLoadingScreen reset
            // them, with no wrap.
            m_cloudRoot.localPosition = Vector3.left * m_timer * 10.0f;
        }

        Vector3 barScale = new Vector3(500f, 39.34f, 1f);

        // Before loading completes, the bar eases from 500 to 125 over 2 seconds and then holds,
        // as SmoothStep clamps t. Afterwards it eases from the saved width to exactly 0. Example:
        // completion at m_timer = 1 s gives t = 0.5 and width 312.5, which then reaches 0 after
        // 0.5 s more.
        if (ResourceLoader.LoadingPercentageComplete < 1.0f)
        {
            barScale.x = Mathf.SmoothStep(500.0f, 125.0f, m_timer / 2.0f);
            m_prevPos = barScale.x;
        }
        else
        {
            m_timerTwo += dt;
            barScale.x = Mathf.SmoothStep(m_prevPos, 0.0f, m_timerTwo / FINISHED_SPEED);
        }

        m_loadingBar.localScale = barScale;
    }

    #endregion

    #region Loading Screen Methods

    /// <summary>
    /// Polling has a side effect: once the bar is exactly zero, the internet check is over and
    /// loading has finished, it closes the screen if auto-disable is on. Polling again after that
    /// still returns true, because CloseLoadingScreen left the width at 0 and now returns early.
    /// </summary>
    public static bool HasFinishedAnimation
    {
        get
        {
            if (m_loadingBar != null && !GameParam.IsCheckingInternet && 
                ResourceLoader.HasFinishedLoading)
            {
                if (m_loadingBar.localScale.x == 0.0f )
                {
                    if (m_isAutoDisable)
                    {
                        CloseLoadingScreen();
                    }
                    
                    return true;
                }
            }

            return false;
        }
    }
    
    /// <summary>
    /// Does nothing when the root is missing or already showing, so a second call neither resets a
    /// running screen nor replaces its callback; otherwise it resets bar, timers and clouds and
    /// hides the fader layer.
    /// </summary>
    public static void CreateLoadingScreen(OnFinishTransitionAnim deleg = null, bool isAutoDisable = true,
        string textToShow = "Loading")
    {
        if (m_loadingRoot == null || m_loadingRoot.activeInHierarchy)
        {
            return;
        }

        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Loading Screen");
        }

        m_isAutoDisable = isAutoDisable;
        m_loadText = textToShow;
        IsBarActive = true;

        m_loadingBar.localScale = new Vector3(500.0f, 39.34f, 1.0f);
        m_timer = 0.0f;
        m_timerTwo = 0.0f;

        if (m_cloudRoot != null)
        {
            m_cloudRoot.localPosition = Vector3.zero;
        }
        
        if (SceneManager.Instance != null && SceneManager.Instance.CurrentScene != null)
        {
            if (m_disabledManager != null) // close previous UIManager if did not close it.
            {
                m_disabledManager.IsActive = true;
                m_disabledManager = null;
            }

            m_disabledManager = SceneManager.Instance.CurrentScene.UIManager;

            if (m_disabledManager != null)
            {
                m_disabledManager.IsActive = false;
            }   
        }

        m_animDeleg = deleg;

        m_loadingRoot.SetActive(true);

        if (m_faderRoot != null)
        {
            m_faderRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Returns early only when the root exists and is hidden, so a second close does nothing;
    /// otherwise it forces the bar to zero, the state HasFinishedAnimation looks for, and swaps the
    /// loading layer for the fader layer.
    /// </summary>
    public static void CloseLoadingScreen()
    {
        if (m_loadingRoot != null && m_loadingRoot.activeInHierarchy == false)
        {
            return;
        }

        Vector3 loadingBarScale = m_loadingBar.localScale;
        loadingBarScale.x = 0.0f;
        m_loadingBar.localScale = loadingBarScale;

        if (m_disabledManager != null)
        {
            m_disabledManager.IsActive = true;
        }

        m_disabledManager = null;
        
        if (m_loadingRoot != null)
        {
            m_loadingRoot.SetActive(false);
        }        

        if (m_faderRoot != null)
        {
            m_faderRoot.SetActive(true);
        }

        if (m_animDeleg != null)
        {
            // Cleared before running, so a screen or transition that the callback starts keeps its
            // own callback.
            OnFinishTransitionAnim deleg = m_animDeleg;
            m_animDeleg = null;
            deleg();
        }

        // Checked after the callback, so if the callback started a transition, that type is read
        // here instead; a black cover faded in before the load is faded back out.
        if (PreviousAnimation == TransitionTypes.BLACK_FADE_IN)
        {
            StartTransition(TransitionTypes.BLACK_FADE_OUT);
        }
    }

    #endregion

    #region Transition Animations

    /// <summary>
    /// When no animation is left running, whether finished or null, EndTransition runs; the root
    /// stays active, so this repeats each frame with nothing left to finish or call.
    /// </summary>
    private void _UpdateTransitions(float dt)
    {
        if (m_faderRoot.activeSelf == true && m_faderAnims != null)
        {
            bool finishedAnimation = true;

            for (int i = 0; i < m_faderAnims.Length; ++i)
            {
                if (m_faderAnims[i] != null && m_faderAnims[i].IsFinished == false)
                {
                    m_faderAnims[i].Update(dt);
                    finishedAnimation = false;
                }
            }

            if (finishedAnimation)
            {
                EndTransition();
            }
        }
    }

    public static TransitionTypes PreviousAnimation
    {
        get
        {
            return m_prevTransitionType;
        }
    }

    /// <summary>
    /// Ignored unless both arrays exist with matching lengths. Each lambda captures its own timer
    /// and renderer, declared inside the loop, so the two layers animate independently.
    /// </summary>
    public static void StartTransition(TransitionTypes type, 
        OnFinishTransitionAnim deleg = null)
    {
        if (m_faderAnims == null || m_faderRends == null ||
            m_faderAnims.Length != m_faderRends.Length)
        {
            return;
        }

        m_prevTransitionType = type;
        m_animDeleg = deleg;

        if (m_faderRoot != null)
        {
            m_faderRoot.SetActive(true);
            if (type != TransitionTypes.BOX_IN)
            {
                // BOX_IN's animation drives the scale up from 0, so only the other types reset it
                // to 1, for example after a BOX_OUT left the root at 0.
                m_faderRoot.transform.localScale = Vector3.one;
            }
        }

        foreach (AnimationBehavior anim in m_faderAnims)
        {
            if (anim != null)
            {
                anim.Finish(true);
            }
        }

        switch (type)
        {
            case TransitionTypes.BLACK_FADE_IN:
                {
                    for (int i = 0; i < m_faderRends.Length; ++i)
                    {
                        SpriteRenderer sRend = m_faderRends[i];
                        if (sRend != null)
                        {
                            // Lerp clamps its t, so alpha stays within 0 to 1 even after the timer
                            // passes the duration.
                            Color color = Color.black;
                            color.a = 0.0f;
                            sRend.color = color;
                            float timer = 0.0f;

                            m_faderAnims[i] = new AnimationBehavior(AnimationBehavior.Type.Once);
                            m_faderAnims[i].duration = TRANSITION_ANIM_DURATION;
                            m_faderAnims[i].onUpdate = (dt) =>
                            {
                                timer += dt;
                                Color temp = sRend.color;
                                temp.a = Mathf.Lerp(0.0f, 1.0f,
                                    timer / TRANSITION_ANIM_DURATION);
                                sRend.color = temp;
                            };
                        }
                    }
                }
                break;
            case TransitionTypes.BLACK_FADE_OUT:
                {
                    for (int i = 0; i < m_faderRends.Length; ++i)
                    {
                        SpriteRenderer sRend = m_faderRends[i];
                        if (sRend != null)
                        {
                            sRend.color = Color.black;
                            float timer = 0.0f;

                            m_faderAnims[i] = new AnimationBehavior(AnimationBehavior.Type.Once);
                            m_faderAnims[i].duration = TRANSITION_ANIM_DURATION;
                            m_faderAnims[i].onUpdate = (dt) =>
                            {
                                timer += dt;
                                Color temp = sRend.color;
                                temp.a = Mathf.Lerp(1.0f, 0.0f,
                                    timer / TRANSITION_ANIM_DURATION);
                                sRend.color = temp;
                            };
                        }
                    }
                }
                break;
            case TransitionTypes.WHITE_FADE_IN:
                {
                    for (int i = 0; i < m_faderRends.Length; ++i)
                    {
                        SpriteRenderer sRend = m_faderRends[i];
                        if (sRend != null)
                        {
                            Color color = Color.white;
                            color.a = 0.0f;
                            sRend.color = color;
                            float timer = 0.0f;

                            m_faderAnims[i] = new AnimationBehavior(AnimationBehavior.Type.Once);
                            m_faderAnims[i].duration = TRANSITION_ANIM_DURATION;
                            m_faderAnims[i].onUpdate = (dt) =>
                            {
                                timer += dt;
                                Color temp = sRend.color;
                                temp.a = Mathf.Lerp(0.0f, 1.0f, 
                                    timer / TRANSITION_ANIM_DURATION);
                                sRend.color = temp;
                            };
                        }
                    }
                }
                break;
            case TransitionTypes.WHITE_FADE_OUT:
                {
                    for (int i = 0; i < m_faderRends.Length; ++i)
                    {
                        SpriteRenderer sRend = m_faderRends[i];
                        if (sRend != null)
                        {
                            sRend.color = Color.white;
                            float timer = 0.0f;

                            m_faderAnims[i] = new AnimationBehavior(AnimationBehavior.Type.Once);
                            m_faderAnims[i].duration = TRANSITION_ANIM_DURATION;
                            m_faderAnims[i].onUpdate = (dt) =>
                            {
                                timer += dt;
                                Color temp = sRend.color;
                                temp.a = Mathf.Lerp(1.0f, 0.0f,
                                    timer / TRANSITION_ANIM_DURATION);
                                sRend.color = temp;
                            };
                        }
                    }
                }
                break;
            case TransitionTypes.BOX_IN:
                {
                    // Box animations use only slot 0 and scale the whole fader root, so both
                    // layers grow or shrink together.
                    m_faderAnims[0] = new AnimationBehavior(AnimationBehavior.Type.Once);
                    m_faderAnims[0].duration = TRANSITION_ANIM_DURATION;
                    float timer = 0.0f;
                    m_faderAnims[0].onUpdate = (dt) =>
                    {
                        timer += dt;
                        m_faderRoot.transform.localScale =
                            Vector3.one * Mathf.Lerp(0.0f, 1.0f,
                            timer / TRANSITION_ANIM_DURATION);
                    };
                }
                break;
            case TransitionTypes.BOX_OUT:
                {
                    m_faderAnims[0] = new AnimationBehavior(AnimationBehavior.Type.Once); 
                    m_faderAnims[0].duration = TRANSITION_ANIM_DURATION;
                    float timer = 0.0f;
                    m_faderAnims[0].onUpdate = (dt) =>
                    {
                        timer += dt;
                        m_faderRoot.transform.localScale =
                            Vector3.one * Mathf.Lerp(1.0f, 0.0f,
                            timer / TRANSITION_ANIM_DURATION);
                    };
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Finishes and clears each slot, then clears and runs the callback; clearing first keeps a new
    /// transition's callback from being wiped.
    /// </summary>
    public static void EndTransition()
    {
        if (m_faderAnims == null)
        {
            return;
        }
        
        for (int i = 0; i < m_faderAnims.Length; ++i)
        {
            AnimationBehavior anim = m_faderAnims[i];
            if (anim != null)
            {
                anim.Finish(true);
                m_faderAnims[i] = null;
            }
        }

        OnFinishTransitionAnim finishDeleg = m_animDeleg;
        m_animDeleg = null;

        if (finishDeleg != null)
        {
            finishDeleg();
        }
    }
    
    #endregion
}
