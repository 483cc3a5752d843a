/*
 * Shows a splash screen for half a second, then replaces itself with the game scene. LoadResources
 * loads six SVG frames, a sprite sheet and a portrait or landscape prefab, and _HasInitializeScene
 * reports ready once the sprite sheet and prefab are loaded. _InitializeScene then instantiates
 * the prefab under Root, finds its renderers, stretches the background to the screen and shows the
 * last SVG frame. Each update adds the frame time to a running total and switches scenes once it
 * reaches LOAD_TIME, and disposal destroys the instance and drops the loaded references.
 */
#define PRINT_LOGS
#define PRINT_ERRORS
#define PRINT_WARNINGS

using UnityEngine;
using System;

public class SplashScene : Scene
{
    private const string SPLASH_CUBEY_PATH = "Source/Splash/Source/splash_cubey";
    private const float LOAD_TIME = 0.5f;
    private const float FRAMES_PER_SEC = 10f;
    private const int NUM_FRAMES = 6;

    private SVGImporter.SVGAsset[] m_svgSprites = new SVGImporter.SVGAsset[NUM_FRAMES];
    private SVGImporter.SVGRenderer m_svgRenderer;
    private Sprite[] m_splashSprites;
    private GameObject m_splashPrefab;

    private GameObject m_splashBg;
    private SpriteRenderer m_splashRdr;

    private float m_totalTime = 0f;

    private void _SetFirstScene()
    {
        SceneManager.Instance.ReplaceCurrentScene<GameScene>();
    }

    private string SPLASH_BG_PATH
    {
        get
        {
            // When Main.Instance is missing, the portrait layout is used.
            if (Main.Instance != null && Main.Instance.IsLandscape)
                return "Source/Splash/Prefabs/SplashScreenLandscape";
            
            return "Source/Splash/Prefabs/SplashScreenPortrait";
        }
    }

    #region Implementation of Scene
    public override void LoadResources()
    {
        for (int i = 0; i < NUM_FRAMES; i++)
        {
            // Asset numbering starts at 2, so indices 0 to 5 load Splash_Cubey2 through
            // Splash_Cubey7.
            m_svgSprites[i] = Resources.Load<SVGImporter.SVGAsset>("Source/Splash/Source/Splash_Cubey" + (i + 2));
        }

        m_splashSprites = Resources.LoadAll<Sprite>(SPLASH_CUBEY_PATH);
        m_splashPrefab = Resources.Load(SPLASH_BG_PATH) as GameObject;
    }
    protected override void _InitializeScene(params System.Object[] param)
    {
        _CreateSplashScreen();
    }

    protected override bool _HasInitializeScene()
    {
        // Only the sprite sheet and the prefab are checked here, not the SVG frames.
        return m_splashSprites != null && m_splashPrefab != null;
    }

    protected override void _UpdateScene(float dt)
    {
        _AnimateSplashScreen(dt);
    }

    protected override void _DisposeScene()
    {
        _DestroySplashScreen();
    }
    #endregion

    private bool _HasFinishedInit()
    {
        if (m_splashPrefab == null)
            return false;
        if (m_splashSprites == null)
            return false;
        return true;
    }

    private void _CreateSplashScreen()
    {
        if (m_splashPrefab == null)
            return;
        if (m_splashSprites == null)
            return;

        m_splashBg = GameObject.Instantiate(m_splashPrefab) as GameObject;

        // Parenting under Root keeps the splash instance inside this scene's hierarchy.
        m_splashBg.transform.parent = Root.transform;

        if(m_splashBg == null)
        {
            return;
        }
        // Paths are relative to the instance, and a missing component ends setup early, leaving
        // the background unscaled and no SVG frame assigned.
        m_splashRdr = m_splashBg.transform.FindChild("Root/Cubey").GetComponent<SpriteRenderer>();

        if(m_splashRdr == null)
        {
            return;
        }
        m_svgRenderer = m_splashBg.transform.FindChild("Root/CubeySVG").GetComponent<SVGImporter.SVGRenderer>();

        if (m_svgRenderer == null)
        {
            return;
        }
        Transform bg = m_splashBg.transform.FindChild("BG");
        // The background quad is scaled by the screen size in pixels, so a 1080x1920 screen gives
        // a localScale of (1080, 1920, 1).
        bg.localScale = new Vector3(Screen.width, Screen.height, 1f);
        bg.position = Vector3.zero;

        Transform root = m_splashBg.transform.FindChild("Root");
        if (Main.Instance != null)
            root.localScale = Main.Instance.AspectScale;

        root.position = Vector3.zero;

        // Shows the final frame (index 5, Splash_Cubey7) as a still image.
        m_svgRenderer.vectorGraphics = m_svgSprites[m_svgSprites.Length - 1];
    }

    private void _AnimateSplashScreen(float dt)
    {
        m_totalTime += dt;

        // With LOAD_TIME at 0.5 and dt about 0.0167 at 60 fps, the switch happens after roughly 30
        // updates.
        if (m_totalTime >= LOAD_TIME)
        {
            _SetFirstScene();
            return;
        }
    }

    private void _DestroySplashScreen()
    {
        // Clearing the references afterwards lets the prefab and sprites be released and makes
        // _HasInitializeScene report false again.
        UtilityLib.SafeDestroy(m_splashBg);
        m_splashBg = null;
        m_splashRdr = null;
        m_splashPrefab = null;
        m_splashSprites = null;
    }
}
