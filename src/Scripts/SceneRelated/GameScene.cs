/*
 * Runs the main cafe screen: it builds the themed background with twelve seating areas and two
 * coffee stands, places each seated character and equipped item using fixed sort-order, scale and
 * offset tables, and wires the HUD and menu buttons that open child scenes. Setup runs once
 * through _InitializeScene (managers, then world objects and theme, then UI). _UpdateScene then
 * waits in INITIALIZING for the UI and loading transition, picks a first-run, clock or new-event
 * popup, and in RUNNING handles map dragging and speech bubbles. Each time a child scene closes,
 * _UnpauseScene re-syncs flags held in GameParam and DataManager, rebuilds the areas and reopens
 * the menu, resumes a tutorial step or enters equip mode. Area taps go through _OnAreaButtonPress,
 * and the nested EquipCoffeeScene is the popup for filling one stand slot.
 */
using UnityEngine;
using PRIRORA;
using PRIRORA.Animation;
using PRIRORA.Security;
using System.Collections.Generic;
using PRIRORA.UI;
using SVGImporter;

/// <summary>
/// Overrides the Scene hooks for loading, initializing, updating, pausing, unpausing and disposing;
/// the live instance is exposed through the static Instance property between _InitializeScene and
/// _DisposeScene.
/// </summary>
public class GameScene : Scene
{
    /// <summary>
    /// _UpdateScene acts only on INITIALIZING, RUNNING and END. NONE is the value before
    /// _InitializeScene, and every other value falls through to the default case and does nothing.
    /// </summary>
    public enum SceneState
    {
        LOADING_RESOURCES,
        INITIALIZING,
        PREGAME,
        RUNNING,
        ENDING,
        END,
        NONE
    }

    private const float SCROLL_SPEED = 21f;

    /// <summary>
    /// Assigned in _InitializeScene and cleared in _DisposeScene, so it is null before the first
    /// initialization and after disposal.
    /// </summary>
    private static GameScene m_instance = null;

    /// <summary>
    /// Starts as NONE; _InitializeScene moves it to INITIALIZING and _UpdateScene to RUNNING once
    /// the UI and loading transition are ready. _OnChangeScreen refuses to switch scenes in any
    /// state other than RUNNING.
    /// </summary>
    private SceneState m_currState = SceneState.NONE;

    private bool m_hasInitialized = false;

    /// <summary>
    /// Instance of the GameRoot prefab parented under the scene Root. It holds the HUD corner
    /// groups, the menu popup, the equip popup and the speech bubble, and most setup steps return
    /// early when it is null.
    /// </summary>
    private GameObject m_root;

    /// <summary>
    /// Particle object that ResetTheme shows only for themes 9 and 10.
    /// </summary>
    private GameObject m_particlePetalRoot;
    /// <summary>
    /// Twelve entries: 0 to 9 are small1 to small10, 10 and 11 are large1 and large2.
    /// </summary>
    private Transform[] m_areaTransforms;
    /// <summary>
    /// Fourteen entries: 0 to 11 are the area circles, 12 and 13 the renderers of the coffee1 and
    /// coffee2 stands. All start disabled and are switched on only by _StartEquipMode.
    /// </summary>
    private SVGRenderer[] m_areaCircleRenderers;
    private Transform[] m_areaItemTransforms;
    private SpriteRenderer[] m_areaItemRenderers;

    /// <summary>
    /// Fourteen spots: 0 to 11 are each area's charSpot, 12 and 13 the charSpot2 of large1 and
    /// large2. Their indices line up with the cafe's CurrentAreaArray.
    /// </summary>
    private Transform[] m_areaCharacterSpots;
    /// <summary>
    /// Ten entries, one per small area; the large areas have no table in this array.
    /// </summary>
    private GameObject[] m_areaTables;
    /// <summary>
    /// UPPER_LEFT/BGRoot. The theme prefab is parented here, and UPPER_RIGHT is briefly moved under
    /// it to measure m_maxX.
    /// </summary>
    private Transform m_bgRoot;
    /// <summary>
    /// The live theme background; destroyed and replaced on each theme reset and moved horizontally
    /// by UpdateMapScroll.
    /// </summary>
    private GameObject m_bgThemeProper;

    /// <summary>
    /// Leftmost allowed local x of the background; UpdateMapScroll clamps x into the range from
    /// m_maxX to 0.
    /// </summary>
    private float m_maxX;
    /// <summary>
    /// World x of the finger and local x of the background captured when a touch begins; each later
    /// frame places the background relative to these anchors rather than to the previous frame.
    /// </summary>
    private float m_touchStartPos;
    private float m_bgStartPos;

    //huffer
    private SVGRenderer m_hufferRendA;
    /// <summary>
    /// A shows the cafe's coffee slot 0 and B slot 1; which stand graphic each one points at
    /// depends on the theme chosen in _InitializeAreaReferences.
    /// </summary>
    private SVGRenderer m_hufferRendB;

    //new ribbon
    private GameObject m_newRibbonObj;

    //speech stuff
    private GameObject m_speechRoot;
    /// <summary>
    /// Characters with more than 20 heart segments, among which speech bubbles are picked. Rebuilt
    /// by _UpdateCharactersAndItems and left null when nobody qualifies, which switches the speech
    /// logic off.
    /// </summary>
    private List<Transform> m_charTransforms;
    private TextMesh m_speechTMesh;
    /// <summary>
    /// Seconds left on the current bubble; once it reaches zero the next frame rolls for a new one,
    /// and each shown bubble lasts m_speechTimeLimit seconds.
    /// </summary>
    private float m_speechDuration = 0f;
    private float m_speechTimeLimit = 5f;

    /// <summary>
    /// Wifi stand found under coffee1 or coffee2; hidden when the areas are found and shown by
    /// SetWifiObjectEnable.
    /// </summary>
    private GameObject m_wifiObject;

    /// <summary>
    /// Instantiated character prefabs, one slot per character spot. A slot is destroyed and
    /// re-created whenever the areas are rebuilt.
    /// </summary>
    private GameObject[] m_senpaiObjects;
    public static readonly float m_paintingHeightOverItem = 40f;

    /// <summary>
    /// Sort order of the theme background, lower than every area offset in m_areaSortingOrder so
    /// the background draws behind all areas.
    /// </summary>
    public static readonly int m_bgSortingOrder = -30000;

    /// <summary>
    /// Sort-order offset per area index, added to the table, item and character renderers of that
    /// area. Entries 0 to 9 are the small areas and 10 and 11 the large areas; spots 12 and 13 fall
    /// past the end and get no offset.
    /// </summary>
    public static readonly int[] m_areaSortingOrder = new int[]{    -20000, -20000, -15000, -10000, -10000, -20000, -20000, -15000, -10000, -10000, //common areas
                                                                    -10000, -10000 }; //multi areas

    /// <summary>
    /// Base sort order per item, read with ItemIndex directly as the array index, so entry 0
    /// belongs to item 0. The item renderer uses this plus the area offset and a table takes the
    /// same sum minus 10: item 2 in area 0 gives -5 + -20000 = -20005 for the item and -20015 for
    /// its table.
    /// </summary>
    public static readonly int[] m_itemSortingOrder = new int[]{ //Default and kotatsu table sort orders
                                                                    -2000, -2000, -5, -2000, -2000, -5, -5, -5, -5, -2000, //1-10
                                                                    -2000, -2000, -2000, -2000, -2000, -2000, -2000, -2000, -2000, -2000, //11-20
                                                                    -5, -5, -5, -5, -5, -5, -5, -5, -5, -5, //21-30
                                                                    -2000, -5, -5, -5, -5, -5, -2000, -2000, -2000, -5, //31-40
                                                                    -5, -5, -2000, -5, -5, -5, -6, -6, -6, -6, //41-50
                                                                    -6, -6, -6, -6, -6, -6, -6, -6, -6, -2000, //51-60 
                                                                    -2000, -6, -6, -6, -6, -6, -6, -6, -6, -2000 //61-70
                                                                };
    /// <summary>
    /// Uniform local scale of the item sprite, indexed by ItemIndex. _UpdateCharactersAndItems
    /// multiplies Vector3.one by it and then forces y and z positive, so item 42's -1 becomes (-1,
    /// 1, 1), a horizontally mirrored sprite at full size.
    /// </summary>
    public static readonly float[] m_itemScale = new float[]{//1-10
                                                                0.57f, 1f, 0.8f, 1f, 1f, 0.5f, 0.5f, 0.5f, 0.5f, 1f, 
                                                                //11-20
                                                                1f, 1f, 1f, 1f, 1f, 1f, 1f, 0.8f, 0.8f, 0.8f, 
                                                                //21-30
                                                                0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.8f, 0.8f, 1f, 
                                                                //31-40
                                                                1f, 1f, 1f, 1f, 1f, 0.7f, 1f, 1f, 1f, 0.8f, 
                                                                //41-50
                                                                0.8f, 0.8f, -1f, 0.67f, 0.5f, 0.33f, 0.5f, 0.5f, 0.8f, 0.67f, 
                                                                //51-60
                                                                1f, 0.5f, 1f, 0.67f, 0.5f, 0.8f, 0.67f, 0.5f, 1f, 1f, 
                                                                //61-70
                                                                0.67f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.8f, 0.5f, 0.5f, 1f
                                                            };
    /// <summary>
    /// Local x and y of the item sprite inside its area, indexed by ItemIndex; z keeps whatever the
    /// item transform already had. The Vector3.zero entries convert implicitly to Vector2.zero.
    /// </summary>
    public static readonly Vector2[] m_itemLocalPos = new Vector2[]{//1-10
                                                                        new Vector2(-80f, -20f), new Vector2(0f, 25f), new Vector2(-80f, 0f), new Vector2(0f, 60f), new Vector2(14f, 0f),
                                                                        new Vector2(0f, 8.75f),new Vector2(0f, 7.5f),new Vector2(0f, 14.5f), new Vector2(0f, 10.75f), new Vector2(100f, -20f),
                                                                        //11-20
                                                                        Vector3.zero, new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 30f), new Vector2(0f, 5f),
                                                                        new Vector2(36f, 17f), new Vector2(26.5f, 0f), new Vector2(0f, 20f), new Vector2(0f, 20f), new Vector2(0f, 20f),
                                                                        //21-30
                                                                        Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, new Vector2(-40f, 30f), new Vector2(-40, 30f), new Vector2(-25f, 50f), new Vector2(-70f, 50f), new Vector2(-85f, -43f),
                                                                        //31-40
                                                                        new Vector2(-30f, -25f), new Vector2(-30f, -25f), new Vector2(0f, -30f), new Vector2(0f, -30f), new Vector2(0f, -30f), Vector3.zero, new Vector2(-45f, 35f), new Vector2(0f, 75f), new Vector2(-65f, 75), new Vector2(0f, 8f),
                                                                        //41-50
                                                                        new Vector2(0f, 8f), new Vector2(0f, 8f), new Vector2(-85f, 35f), new Vector2(0f, -65f), Vector3.zero, Vector3.zero, new Vector2(0f, 10f), Vector3.zero, new Vector2(-20f, 0f), new Vector2(0f, 30f),
                                                                        //51-60
                                                                        new Vector2(40f, 18f), new Vector2(-27f, 15f), new Vector2(-29f, 30.5f), new Vector2(-50f, 0f), new Vector2(-27f, 22f), new Vector2(-40f, 55f), new Vector2(-50f, 0f), Vector3.zero, new Vector2(50f, 10f), new Vector2(0f, 5f),
                                                                        //61-70
                                                                        Vector3.zero, new Vector2(0f, 15f), new Vector2(0f, 15f), Vector3.zero, Vector3.zero, Vector3.zero, new Vector2(0f, 15f), new Vector2(0f, -50f), new Vector2(0f, 15f), new Vector2(15f, -50f)
                                                                    };

    //colorable
    private Transform m_starAnimTrans;

    /// <summary>
    /// Equip popup under m_root; hidden during setup and passed to EquipCoffeeScene, which shows
    /// and hides it.
    /// </summary>
    private Transform m_equipPopupTrans;
    /// <summary>
    /// Tutorial pointer; starts as the menu button's child "finger" and is moved under
    /// m_fingerTrans1 or m_fingerTrans2 as tutorial steps advance.
    /// </summary>
    private GameObject m_fingerObj;

    //tutorial equip stuff
    private Transform m_fingerTrans1; //used to go to shop
    private Transform m_fingerTrans2; //used to go to inventory

    //birthday button stuff
    private Transform m_bdayCharTrans; //used for activating and reenables bday stuff
    /// <summary>
    /// CharacterIndex of a seated character whose DaysBeforeBday is 0, or -1; taps on that
    /// character open BirthdayScene instead of SenpaiScene.
    /// </summary>
    private int m_bdayCharIndex = -1;
    /// <summary>
    /// Placed at local (-250, 550) on the birthday character's spot when one exists, and hidden
    /// during setup when none was found.
    /// </summary>
    private Transform m_bdayButtonTrans; //used to move the button around
    
    /***  UI stuffs ***/
    private GameObject m_backButtonObj;
    /// <summary>
    /// Exclamation badge on the menu's daily button; shown on menu open only while daily rewards
    /// are pending.
    /// </summary>
    private GameObject m_exclamationObj;
    private GameObject m_menuObj;
    /// <summary>
    /// HUD button that opens InteractionHUD; visible only while some seated character has
    /// InterestLevel 4.
    /// </summary>
    private GameObject m_interactionObj;
    /// <summary>
    /// Glow groups on the two upper corners; shown only when every character has more than 20 heart
    /// segments, as decided by _CheckCafeLoveMode.
    /// </summary>
    private GameObject m_interLeftGlowObj;
    private GameObject m_interRightGlowObj;
    /// <summary>
    /// Ad banner placeholder, detached from m_root in _InitializeUI and therefore destroyed
    /// separately in _DisposeScene.
    /// </summary>
    private GameObject m_bannerObj;
    /// <summary>
    /// UPPER_RIGHT, LOWER_RIGHT and LOWER_LEFT HUD groups, hidden while equip mode runs and shown
    /// again when it ends.
    /// </summary>
    private GameObject[] m_equipModeObjs;
    
    private UIButton m_menuButton;
    /// <summary>
    /// Its parent is the LOWER_RIGHT "exclamation" container, which the code shows or hides
    /// according to whether the cafe's sales list has entries.
    /// </summary>
    private UIButton m_salesButton;

    /// <summary>
    /// Daily shortcut inside the menu button's exclamation; its parent is visible only while daily
    /// rewards are waiting.
    /// </summary>
    private UIButton m_dailyButton;

    private TextMesh m_coinTextMesh;
    private TextMesh m_gemTextMesh;
    /// <summary>
    /// Label of the theme menu button; reads "Upgrade Cafe" until the cafe is upgraded and "Cafe
    /// Theme" after.
    /// </summary>
    private TextMesh m_themeButtonMesh;

    /// <summary>
    /// Reward-video button in the menu. _OnMenuButtonPress resets it to y 90 and _OnAdButtonPress
    /// slides it to y 215 before a second press opens the ad popup.
    /// </summary>
    private Transform m_adButtonTransform;

    /// <summary>
    /// News button renderer, swapped between the mail and mail_new assets by _UpdateMailSprite.
    /// </summary>
    private SVGRenderer m_mailRenderer;

    private GameObject m_salesNotifObj;

    /// <summary>
    /// Every map button this class registers with UIManager: area buttons, large-area seat buttons,
    /// the equip back button and both coffee stands. They are disabled while the menu is open and
    /// re-enabled when it closes.
    /// </summary>
    private List<UIButton> m_areaButtons; 
    /// <summary>
    /// Buttons of small areas 3, 4, 8 and 9 in that order, so [0] and [1] are the left pair and [2]
    /// and [3] the right pair.
    /// </summary>
    private List<UIButton> m_smallAreaButtons;
    /// <summary>
    /// [0] is large1 (area 10) and [1] is large2 (area 11).
    /// </summary>
    private List<UIButton> m_largeAreaButtons;
    /// <summary>
    /// Seat buttons of the large areas: [0] and [1] send 14 and 15 for large1, [2] and [3] send 16
    /// and 17 for large2. The helper methods at the end of the class rely on this fixed order.
    /// </summary>
    private List<UIButton> m_splitAreaButtons;

    public static GameScene Instance
    {
        get { return m_instance; }
    }

    public SceneState CurrentState
    {
        get { return m_currState; }
    }

    public SpriteRenderer[] AreaItemRenderers
    {
        get { return m_areaItemRenderers; }
    }

    public Transform[] AreaCharacterSpots
    {
        get { return m_areaCharacterSpots; }
    }

    /// <summary>
    /// False when the current theme had no wifi stand, otherwise the stand's own active flag.
    /// </summary>
    public bool IsWifiObjectActive
    {
        get
        {
            if (m_wifiObject == null)
            {
                return false;
            }
            return m_wifiObject.activeSelf;
        }
    }

    public override void LoadResources()
    {
        ResourceLoader.LoadResourcePack(ResourcePack.Main);
        ResourceLoader.LoadResourcePack(ResourcePack.Title);
        ResourceLoader.LoadResourcePack(ResourcePack.Game);
        ResourceLoader.LoadResourcePack(ResourcePack.Options);
        ResourceLoader.LoadResourcePack(ResourcePack.Character);
        ResourceLoader.LoadResourcePack(ResourcePack.Item);
    }

    /// <summary>
    /// The banner is destroyed explicitly because _InitializeUI unparented it from m_root, so it no
    /// longer sits in the scene's hierarchy; then the static instance is cleared.
    /// </summary>
    protected override void _DisposeScene()
    {
        if (m_bannerObj != null)
        {
            Destroy(m_bannerObj);
        }

        m_instance = null;
    }

    protected override bool _HasInitializeScene()
    {
        return m_hasInitialized;
    }

    /// <summary>
    /// Builds the scene in a fixed order: banner ad state, static instance, managers, world
    /// objects, then UI. Managers come first because building the theme reads GameManager's cafe,
    /// and _InitializeUI needs the m_root created by _InitializeObjects. The state becomes
    /// INITIALIZING so _UpdateScene can wait for the loading transition.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // Ads are touched only when an AdManager exists; the ads flag chooses between showing the
        // top banner and hiding it.
        if(PRIRORA.Ads.AdManager.Instance != null)
        {
            if (GameParam.IsAdsOn)
                PRIRORA.Ads.AdManager.Instance.ShowBannerTop();
            else
                PRIRORA.Ads.AdManager.Instance.HideBanner();
        }
        
        m_instance = this;

        _InitializeManagers();
        _InitializeObjects();
        _InitializeUI();

        m_currState = SceneState.INITIALIZING;
        m_hasInitialized = true;
    }

    /// <summary>
    /// Creates the GameManager whose cafe (GameManager.Instance.GetCafe) the theme, area and coffee
    /// code reads from here on.
    /// </summary>
    private void _InitializeManagers()
    {
        UtilityLib.CreateManager<GameManager>(this);
    }

    /// <summary>
    /// Per-frame state machine. INITIALIZING waits for the UI and the loading transition and then
    /// runs once, starting at most one startup popup or event; RUNNING drags the map and cycles
    /// speech bubbles; END starts a fade-in on each frame it stays there.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        Transform testTrans;
        string popUpText;
        List<Character> toShowCG;
        List<Character> toShowCG2;
        switch (m_currState)
        {
            case SceneState.INITIALIZING:
                // Both _HasUIInitialized (root loaded, no internet check running) and the
                // transition manager must be ready; until then the case does nothing and tries
                // again next frame.
                if (_HasUIInitialized() &&
                   TransitionAnimationManager.HasFinishedAnimation)
                {
                    // The state moves to RUNNING before anything else in this block, so the block
                    // runs exactly once.
                    m_currState = SceneState.RUNNING;

                    TransitionAnimationManager.CloseLoadingScreen();

                    //Enable banner if requirement is met
                    UIManager.IsActive = true;
                    // _InitializeUI left the banner inactive; it is turned on here only when ads
                    // are on.
                    if (m_bannerObj != null)
                    {
                        m_bannerObj.SetActive(GameParam.IsAdsOn);

                    }

                    // Without ads the menu's info root is raised to y 80.
                    if (m_menuObj != null && !GameParam.IsAdsOn)
                    {
                        testTrans = m_menuObj.transform.FindChild("info root");
                        if (testTrans != null)
                        {
                            testTrans.localPosition = Vector3.up * 80f;
                        }
                    }
                    // Fades the black overlay out with an empty completion callback.
                    TransitionAnimationManager.StartTransition
                    (TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT,
                    () => { return; });


                    // First branch, tutorial not done: the stored player name is compared with a
                    // fixed literal to choose between the end-of-tutorial popup and the opening
                    // popup that sends the player to the shop.
                    if (DataManager.Instance != null && 
                        !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                    {
                        // On a match the tutorial is marked done and today's news flagged, and the
                        // next _UnpauseScene gives the starter pack and then asks for the name.
                        if (DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString() == "\n\n\n\n\n")
                        {
                            //start 1st year tutorial
                            SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                            (new object[]{GenericScene.SetupType.GENERIC_ONE, "Congratulations!",
                            "A customer has visited your shop and you successfully completed the tutorial! Get more visits to earn your customer's affection!"});

                            DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
                            GameParam.IsNewDayNews = true;

                            GameParam.WillShowName = true;
                            GameParam.WillGiveStarterPack = true;
                            GameParam.WillReset = false;
                        }
                        else if(SceneManager.Instance != null)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                                (new object[]{GenericScene.SetupType.GENERIC_ONE, "Welcome!",
                                "We need items to attract customers to the 3rd Year building cafe." +
                                "\nTap the menu button and find the shop."});
                            // Starts the guided flow; _UnpauseScene, _OnMenuButtonPress and
                            // _OnChangeScreen all key off this state.
                            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_GO_TO_SHOP;
                        }
                    }
                    else if(DataManager.Instance != null && DataManager.Instance.IsTimeNegative())
                    {
                        if(SceneManager.Instance != null)
                        {
                            // Passing true skips the quit dialog and cancel sound and only resets
                            // the HUD.
                            _OnBackToGameButtonPress(true);
                            GameParam.WillCloseMenu = true;

                            popUpText = "Your clock has reversed since your last play session. The game will not update until: "
                                        + DataManager.Instance.GetRecordedTime();

                            SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                            (new object[]{GenericScene.SetupType.GENERIC_ONE, "Error",
                            popUpText});
                        }
                    }
                    else
                    {
                        //normal map stuff
                        toShowCG = new List<Character>();
                        // Third branch: collect characters with a new first CG, a new second CG or
                        // a new note, and publish the three lists through GameParam for other
                        // scenes.
                        toShowCG2 = new List<Character>();
                        List<Character> toShowNote = new List<Character>();
                        //check for new notes

                        foreach (Character c in CharacterManager.Instance.CharacterList)
                        {
                            if (c != null)
                            {
                                if (c.IsCGNew)
                                {
                                    toShowCG.Add(c);
                                }

                                if (c.IsNoteNew)
                                {
                                    toShowNote.Add(c);
                                }

                                if (c.IsCGNew2)
                                {
                                    toShowCG2.Add(c);
                                }
                            }

                        }
                        GameParam.s_newCGList = toShowCG;
                        GameParam.s_newCGListTwo = toShowCG2;
                       
                        GameParam.s_newNoteList = toShowNote;

                        // At most one event starts, in priority first CG, second CG, then note,
                        // and always for the first character found in CharacterList order. CG
                        // events switch behind a fade-in; the note scene opens directly.
                        if (toShowCG.Count > 0
                            && SceneManager.Instance != null)
                        {
                            TransitionAnimationManager.StartTransition
                            (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                            () =>
                            {
                                // Runs while the screen is black: resets the HUD without the quit
                                // dialog, marks the menu to stay closed on return, then opens the
                                // CG scene for that character.
                                _OnBackToGameButtonPress(true);
                                GameParam.WillCloseMenu = true;

                                SceneManager.Instance.SetCurrentSceneChild<CGEventScene>
                                (toShowCG[0].CharacterIndex, 1);
                            });
                        }
                        else if (toShowCG2.Count > 0
                            && SceneManager.Instance != null)
                        {
                            TransitionAnimationManager.StartTransition
                            (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                            () =>
                            {
                                _OnBackToGameButtonPress(true);
                                GameParam.WillCloseMenu = true;

                                // Differs from the first-CG call only by the extra argument 2.
                                SceneManager.Instance.SetCurrentSceneChild<CGEventScene>
                                (toShowCG2[0].CharacterIndex, 1, 2);
                            });
                        }
                        else if (toShowNote.Count > 0
                            && SceneManager.Instance != null)
                        {
                            GameParam.WillCloseMenu = true;
                            SceneManager.Instance.SetCurrentSceneChild<NoteEventScene>
                                (toShowNote[0].CharacterIndex, true);
                        }
                    }

                    m_hasInitialized = true;
                }
                break;
            case SceneState.RUNNING:

                // Dragging runs before the root check, since UpdateMapScroll depends only on the
                // background and menu.
                UpdateMapScroll();

                if (m_root == null)
                {
                    return;
                }

                /***** Speech Thingy ********/
                if (m_speechRoot == null)
                {
                    // The bubble is looked up again whenever the cached reference is null, which
                    // in Unity also covers a bubble destroyed together with a character it was
                    // parented to.
                    testTrans = m_root.transform.FindChild("speech root");
                    if (testTrans != null)
                    {
                        m_speechRoot = testTrans.gameObject;
                        UtilityLib.SafeSetActive(m_speechRoot, false);

                        Transform bubbleText = testTrans.FindChild("text");
                        if (bubbleText != null)
                        {
                            m_speechTMesh = bubbleText.GetComponent<TextMesh>();
                        }
                    }
                }

                // Speech runs only when at least one character qualifies for m_charTransforms.
                if (m_charTransforms != null)
                {
                    if (m_speechDuration > 0)
                    {
                        m_speechDuration -= dt;
                    }
                    else if(m_speechRoot != null
                        && m_speechDuration <= 0f)
                    {
                        // Half of the rolls show a bubble. A failed roll hides the bubble and
                        // leaves the duration at zero, so the roll repeats on the next frame.
                        float randTf = Random.Range(0f, 1f);
                        if (randTf > 0.5f)
                        {
                            m_speechRoot.SetActive(true);
                            // The int overload of Random.Range excludes its upper bound, so the
                            // pick is always a valid list index.
                            int randIndex = Random.Range(0, m_charTransforms.Count);
                            Vector3 newPos = Vector3.zero;

                            newPos = m_charTransforms[randIndex].position;

                            // Lifts the bubble 150 world units scaled by the screen aspect, 75
                            // units at an aspect y of 0.5, and parents it to the character so it
                            // follows that transform.
                            newPos.y += 150f * Main.Instance.AspectScale.y;
                            m_speechRoot.transform.position = newPos;
                            m_speechRoot.transform.parent = m_charTransforms[randIndex];

                            if(m_speechTMesh != null)
                            {
                                // Four lines with equal odds; case 2 greets the player by stored
                                // name and falls back to a generic line when the name is empty.
                                int randText = Random.Range(0, 4);
                                switch(randText)
                                {
                                    case 0:
                                        m_speechTMesh.text = "Hello!";
                                        break;
                                    case 1:
                                        m_speechTMesh.text = "Hi!";
                                        break;
                                    case 2:
                                        string playerName = DataManager.Instance.Get(DataManager.DataID.PlayerName) as string;
                                        if (playerName != string.Empty)
                                        {
                                            m_speechTMesh.text = playerName + "!";
                                        }
                                        else
                                        {
                                            m_speechTMesh.text = "How are you?";
                                        }
                                        break;
                                    case 3:
                                        m_speechTMesh.text = "How are you?";
                                        break;
                                }
                            }
                            // Only a shown bubble resets the timer, so a failed roll keeps the
                            // next roll one frame away.
                            m_speechDuration = m_speechTimeLimit;
                        }
                        else
                        {
                            m_speechRoot.SetActive(false);
                        }
                    }
                }
                  

                break;
            case SceneState.ENDING:

                break;
            case SceneState.END:
                TransitionAnimationManager.StartTransition
                (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, null);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Drags the background with the first touch while the menu is closed and the cafe is upgraded,
    /// returning how far it moved this frame as old x minus new x, positive for a leftward move.
    /// With the menu open or the cafe not upgraded it snaps the background to x 0. Returns 0
    /// whenever nothing was dragged.
    /// </summary>
    public float UpdateMapScroll()
    {
        if (m_bgThemeProper != null)
        {
            if (m_menuObj != null && !m_menuObj.activeInHierarchy
                && DataManager.Instance != null &&
                (bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
            {
                //scroll stuff
                Vector3 bgLocalPos = m_bgThemeProper.transform.localPosition;
                if (TapHandler.TouchCount > 0)
                {
                    TapHandler.Touch touch = TapHandler.GetTouch(0);
                    Vector3 touchWorld = UILib.ScreenToWorldPos(touch.position);

                    // A new touch records both anchors, so the first frame of a drag moves
                    // nothing.
                    if (touch.phase == TouchPhase.Began)
                    {
                        m_touchStartPos = touchWorld.x;
                        m_bgStartPos = bgLocalPos.x;
                    }

                    float dist = touchWorld.x - m_touchStartPos;
                    float currPos = bgLocalPos.x;

                    // The finger offset is doubled and scaled by aspect x. With both anchors at 0,
                    // a finger move of -300 and aspect 1, x becomes -600; clamped to the range
                    // m_maxX to 0 with m_maxX at -1339.82 it stays -600 and the method returns
                    // 600.
                    bgLocalPos.x = m_bgStartPos + dist * 2f * Main.Instance.AspectScale.x;

                    if (bgLocalPos.x > 0f) { bgLocalPos.x = 0f; }
                    if (bgLocalPos.x < m_maxX) { bgLocalPos.x = m_maxX; }

                    currPos -= bgLocalPos.x;

                    m_bgThemeProper.transform.localPosition = bgLocalPos;

                    return currPos;
                }
            }
            else
            {
                m_bgThemeProper.transform.localPosition = Vector3.zero;
            }
        }

        return 0f;
    }

    /// <summary>
    /// Runs whenever a child scene closes. In order: fade back in if no transition played, maybe
    /// show a birthday notice and stop, apply the no-ads layout, compensate corrupted data and
    /// stop, then rebuild the map and pick the next step among equip mode, starter pack or name
    /// prompt, keeping the menu closed, reopening it, or resuming a tutorial step. It finishes by
    /// scrolling to the expansion when asked and saving.
    /// </summary>
    protected override void _UnpauseScene()
    {
        if (TransitionAnimationManager.PreviousAnimation ==
            TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition
            (TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }

        //For the Bday Thingy
        if (DataManager.Instance != null &&
            (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) &&
            SceneManager.Instance != null)
        {
            // Shown once per flag reset: the PlayerPrefs key must already exist with value 0, and
            // it is set to 1 as soon as one character is found 0 to 3 days before a birthday. Only
            // the first such character in list order gets the BirthdayScene.
            bool popBirthday = false;

            if (PlayerPrefs.HasKey("hasSeenBdayNotif")
                && PlayerPrefs.GetInt("hasSeenBdayNotif") == 0)
            {
                for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; ++i)
                {
                    Character currChar = CharacterManager.Instance.CharacterList[i];
                    int daysToBday = currChar.DaysBeforeBday;
                    if (daysToBday < 4 && daysToBday >= 0)
                    {
                        PlayerPrefs.SetInt("hasSeenBdayNotif", 1);
                        PlayerPrefs.Save();
                        SceneManager.Instance.SetCurrentSceneChild<BirthdayScene>(currChar.CharacterIndex, true);
                        popBirthday = true;
                        break;
                    }
                }
            }

            // Returning here skips the rest of the unpause work; it runs again when BirthdayScene
            // closes.
            if (popBirthday)
            {
                return;
            }
        }
        //End of bday thingy

        if (!GameParam.IsAdsOn)
        {
            // Without ads the banner is hidden and the layout switches to the 1.16 background
            // scale and its matching scroll limit.
            if (m_bannerObj != null)
            {
                m_bannerObj.SetActive(GameParam.IsAdsOn);
            }

            if (m_menuObj != null)
            {
                Transform testTrans = m_menuObj.transform.FindChild("info root");
                if (testTrans != null)
                {
                    testTrans.localPosition = Vector3.up * 25f;
                }
            }
            
            if(m_bgThemeProper != null)
            {
                m_bgThemeProper.transform.localScale = Vector3.one * 1.16f;
            }

            // The HUD and menu are re-anchored to the screen before UPPER_RIGHT is measured.
            UILib.AutoPositionOnScreen(m_root);
            UILib.AutoPositionOnScreen(m_menuObj);

            // Same measurement as in _ResetTheme: assigning parent keeps the world position, so
            // UPPER_RIGHT's local x is read in background space and added to -1739.82; a reading
            // of 300 gives -1439.82. It is then put back under m_root.
            Transform upperRight = m_root.transform.FindChild("UPPER_RIGHT");
            upperRight.parent = m_bgRoot;
            m_maxX = -1739.82f + upperRight.localPosition.x;
            upperRight.parent = m_root.transform;
        }

        //Corrupted data compensation
        if (PlayerPrefs.HasKey("isDataCorrupt")
        && PlayerPrefs.GetInt("isDataCorrupt") == 1
        && SceneManager.Instance != null
        && DataManager.Instance != null)
        {
            // When isDataCorrupt is 1, grants 3000 coins and 50 gems, refreshes the counters and
            // shows an apology. The flag is cleared and saved so the grant happens once, and the
            // method stops before the map rebuild.
            DataManager.Instance.IncreaseCoins(3000);
            DataManager.Instance.IncreaseGems(50);

            _UpdateCounts();

            GameParam.WillCloseMenu = true;
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                (new object[]{GenericScene.SetupType.GENERIC_ONE, "Error",
                            "Unfortunately, your previous save data was corrupted. " +
                            "As a consolation, the school would like to offer you financial assistance for your loss."});

            PlayerPrefs.SetInt("isDataCorrupt", 0);
            PlayerPrefs.Save();
            return;
        }

        // UIManager is switched off during scene changes and equip returns; input resumes here.
        UIManager.IsActive = true;

        if (DataManager.Instance != null &&
            (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            // The bubble is moved to the scene Root and hidden before RefreshAreas because
            // RefreshAreas destroys the character objects it may be attached to.
            if (m_speechRoot != null)
            {
                m_speechRoot.transform.parent = Root.transform;
                UtilityLib.SafeSetActive(m_speechRoot, false);
            }

            // Areas are rebuilt first, then the HUD is reset without a quit prompt, then labels
            // and counters are refreshed.
            RefreshAreas();
            _OnBackToGameButtonPress(true);
            _UpdateScreen();

            // An item or coffee chosen in the inventory or shop is waiting to be placed.
            if (GameParam.s_equipItemIndex != -1)
            {
                _StartEquipMode();
            }
            else if (GameParam.WillShowName)
            {
                if (SceneManager.Instance != null)
                {
                    // The first unpause after the tutorial ends adds coffees 1 to 6 in amounts 3,
                    // 2, 3, 2, 1 and 1. Clearing WillGiveStarterPack makes the following unpause
                    // show the name prompt, since WillShowName stays set here.
                    if (GameParam.WillGiveStarterPack)
                    {
                        List<Coffee> coffeeStarterPack = GameManager.Instance.GetCafe.CoffeeList;
                        coffeeStarterPack[1].AddCount(3);
                        coffeeStarterPack[2].AddCount(2);
                        coffeeStarterPack[3].AddCount(3);
                        coffeeStarterPack[4].AddCount(2);
                        coffeeStarterPack[5].AddCount(1);
                        coffeeStarterPack[6].AddCount(1);
                        SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                            (new object[]{ GenericScene.SetupType.GENERIC_ONE, "Free beans",
                            "You got the coffee starter pack!\nThis is a place holder for the beans stater pack UI.."});

                        GameParam.WillGiveStarterPack = false;
                    }
                    else
                    {
                        SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                           (new object[]{GenericScene.SetupType.NAME_CHANGE, "Character Name",
                                 "Please enter your name:", null});
                    }
                }
            }
            else if (GameParam.WillCloseMenu)
            {
                // Callers that set WillCloseMenu before opening a child scene get the map back
                // with the menu closed; the flag is consumed once. Without it the menu reopens
                // below.
                GameParam.WillCloseMenu = false;
            }
            else
            {
                _OnMenuButtonPress();
            }
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_SHOP)
        {
            // Shows the tutorial pointer on the menu button, bobbing between 60 and 45 units below
            // its anchor each second while flickering.
            if (m_fingerObj != null)
            {
                m_fingerObj.SetActive(true);
                AnimationLib.PingPongLocalPosGameObject(m_fingerObj, Vector3.down * 60f, Vector3.down * 45f, 1f);
                AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGRenderer>(), 7f);
            }
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_TEA)
        {
            // Moves from WAIT_EQUIP_TEA to WAIT_EQUIP_TEA2 and explains tapping a circle; the
            // unpause after this popup closes enters equip mode.
            if (m_fingerObj != null)
            {
                m_fingerObj.SetActive(false);
            }
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_EQUIP_TEA2;

            SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                        (new object[]{ GenericScene.SetupType.GENERIC_ONE, "Equipping Items",
                            "Tap on any circle to equip the item!"});
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_TEA2
            || GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_COFFEE)
        {
            if (m_fingerObj != null)
            {
                m_fingerObj.SetActive(false);
            }

            // Area buttons are enabled directly here because the menu is hidden without
            // _OnBackToGameButtonPress, which returns early while the tutorial is unfinished.
            if (m_menuObj != null)
            {
                m_menuObj.SetActive(false);
                foreach (UIButton button in m_areaButtons)
                {
                    button.IsEnabled = true;
                }
            }

            _StartEquipMode();
        }
        else
        {
            // Any other tutorial state reopens the menu and hides the pointer; only
            // WAIT_GO_TO_INVENTORY shows it again, under the inventory button's anchor.
            _OnMenuButtonPress();
            m_fingerObj.SetActive(false);
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY)
            {
                m_fingerObj.SetActive(true);
                m_fingerObj.transform.parent = m_fingerTrans2;
                AnimationLib.PingPongLocalPosGameObject(m_fingerObj, Vector3.down * 60f, Vector3.down * 45f, 1f);
                AnimationLib.FlickerColorAlpha(m_fingerObj.GetComponent<SVGRenderer>(), 7f);
            }
        }

        // Scrolls the background to its limit m_maxX once, then clears the request.
        if (GameParam.WillCenterToExpansion)
        {
            Vector3 localP = m_bgThemeProper.transform.localPosition;
            localP.x = m_maxX;
            m_bgThemeProper.transform.localPosition = localP;
            GameParam.WillCenterToExpansion = false;
        }

        // Reached only when none of the early returns above fired.
        DataManager.Instance.SaveToDevice();
    }

    public GameObject FingerObj
    {
        get { return m_fingerObj; }
    }

    protected override void _PauseScene()
    {
    }


    /// <summary>
    /// Finds and wires the HUD under m_root; parts are looked up by path and mostly skipped when
    /// absent. The menu popup is configured fully and then hidden. At the end a pending birthday
    /// notice returns before the counters and screen are refreshed.
    /// </summary>
    private void _InitializeUI()
    {
        if (m_root == null)
        {
            return;
        }
        bool shortenUI = false;

        //Speech thingy
        Transform speechRoot = m_root.transform.FindChild("speech root");
        if (speechRoot != null)
        {
            // Same lookup as the RUNNING case in _UpdateScene; the bubble stays hidden until a
            // speech roll shows it.
            m_speechRoot = speechRoot.gameObject;
            UtilityLib.SafeSetActive(m_speechRoot, false);

            Transform bubbleText = speechRoot.FindChild("text");
            if (bubbleText != null)
            {
                m_speechTMesh = bubbleText.GetComponent<TextMesh>();
            }
        }

        UILib.AutoPositionOnScreen(m_root);

        // The prefab is expected to contain all three corner groups, since each lookup is used
        // directly.
        m_equipModeObjs = new GameObject[3];
        m_equipModeObjs[0] = m_root.transform.FindChild("UPPER_RIGHT").gameObject;
        m_equipModeObjs[1] = m_root.transform.FindChild("LOWER_RIGHT").gameObject;
        m_equipModeObjs[2] = m_root.transform.FindChild("LOWER_LEFT").gameObject;

        // Star effect kept at zero scale until a coffee level change grows it in
        // _UpdateCharactersAndItems.
        m_starAnimTrans = m_root.transform.FindChild("star root");
        m_starAnimTrans.localScale = Vector3.zero;

        // _UpdateCharactersAndItems already ran inside _InitializeObjects, before this button was
        // found, and stored the birthday character's spot in m_bdayCharTrans; the button is
        // attached to that spot here, or hidden when there is none.
        Transform bdayButtonTrans = m_root.transform.FindChild("bday button");
        if (bdayButtonTrans != null)
        {
            m_bdayButtonTrans = bdayButtonTrans;
            
            Transform scalerBdayTrans = bdayButtonTrans.GetChild(0);
            // The button's first child pulses between 0.6 and 0.75 scale every second.
            AnimationLib.PingPongLocalScaleGameObject(scalerBdayTrans.gameObject, Vector3.one * 0.6f, Vector3.one * 0.75f, 1f);

            if (m_bdayCharTrans == null)
            {
                m_bdayButtonTrans.gameObject.SetActive(false);
            }
            else
            {
                m_bdayButtonTrans.parent = m_bdayCharTrans;
                m_bdayButtonTrans.localPosition = new Vector3(-250f, 550f, 0f);
            }

        }

        Transform interactionObjTrans = m_root.transform.FindChild("UPPER_LEFT/interaction button");
        if(interactionObjTrans != null)
        {
            m_interactionObj = interactionObjTrans.gameObject;
            UIButton testButton = UILib.AddDefaultButton(interactionObjTrans, _OnInterActionButtonPress);
            testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load<SVGAsset>("Source/UI/HUD/btn_interact_onpress"));
        }

        // Both glow groups get sparkles and start hidden; _CheckCafeLoveMode right after decides
        // whether they show.
        Transform interObjGlowTransLeft = m_root.transform.FindChild("UPPER_LEFT/interaction glow");
        if(interObjGlowTransLeft != null)
        {
            m_interLeftGlowObj = interObjGlowTransLeft.gameObject;

            if (m_interLeftGlowObj != null)
            {
                Transform heartSparks = m_interLeftGlowObj.transform.FindChild("heartsSparkles");
                if (heartSparks != null)
                {
                    AnimationLib.AddSparkleAnimations(heartSparks.gameObject, 2f, 3.5f);
                }
            }

            m_interLeftGlowObj.SetActive(false);
        }

        Transform interObjGlowTransRight = m_root.transform.FindChild("UPPER_RIGHT/interaction glow");
        if(interObjGlowTransRight != null)
        {
            m_interRightGlowObj = interObjGlowTransRight.gameObject;

            if (m_interRightGlowObj != null)
            {
                Transform heartSparks = m_interRightGlowObj.transform.FindChild("heartsSparkles");
                if (heartSparks != null)
                {
                    AnimationLib.AddSparkleAnimations(heartSparks.gameObject, 2f, 3.5f);
                }
            }

            m_interRightGlowObj.SetActive(false);
        }

        // Runs again here because the call inside _UpdateCharactersAndItems happened before the
        // glow objects were found.
        _CheckCafeLoveMode();

        // The banner is moved to the top ad position, detached from m_root, and its spacer
        // stretched to the screen width by a tenth of the height. Whatever the ads flag, it ends
        // inactive here; the INITIALIZING step turns it on when ads are on.
        Transform bannerTrans = m_root.transform.FindChild("BANNER");
        if (bannerTrans != null)
        {
            UILib.PositionForAdTop(bannerTrans);
            m_bannerObj = bannerTrans.gameObject;
            m_bannerObj.transform.parent = null;
            m_bannerObj.SetActive(GameParam.IsAdsOn);

            Transform spaceTrans = bannerTrans.FindChild("bannerSpace");
            if (spaceTrans != null)
            {
                UtilityLib.SetLossyScale(spaceTrans,
                    new Vector3( Screen.width, Screen.height/10f, 1f));
            }

            m_bannerObj.SetActive(false);
        }

        Transform backButtonTrans = m_root.transform.FindChild("UPPER_LEFT/back button");
        if (backButtonTrans != null)
        {
            m_backButtonObj = backButtonTrans.gameObject;
        }

        // Plays the confirm sound before opening the menu; the pointer "finger" under this button
        // stays hidden until a tutorial step shows it.
        Transform menuButtonTrans = m_root.transform.FindChild("UPPER_RIGHT/menu button");
        if (menuButtonTrans != null)
        {
            m_menuButton = UILib.AddDefaultButton(menuButtonTrans, () =>
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }
                _OnMenuButtonPress();
            });
            m_menuButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                null, ResourceLoader.GetResource(SVGAssetID.MenuButtonPress));

            Transform fingerTrans = menuButtonTrans.FindChild("finger");
            if (fingerTrans != null)
            {
                m_fingerObj = fingerTrans.gameObject;
                m_fingerObj.SetActive(false);
            }
        }

        // The button lives under LOWER_RIGHT/exclamation, and that exclamation parent is what
        // other methods toggle; the button pulses between 0.9 and 1 scale.
        Transform salesButtonTrans = m_root.transform.FindChild("LOWER_RIGHT/exclamation/sales button");
        if(salesButtonTrans != null)
        {
            m_salesButton = UILib.AddDefaultButton(salesButtonTrans, _OnSalesButtonPress);
            m_salesButton.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE, null, null);

            m_salesNotifObj = salesButtonTrans.parent.gameObject;
            m_salesNotifObj.SetActive(true);
            AnimationLib.PingPongLocalScaleGameObject(salesButtonTrans.gameObject, Vector3.one * 0.9f, Vector3.one, 1f);
        }

        // The shortcut runs the daily flow and sets WillCloseMenu so the map returns with the menu
        // closed.
        Transform dailyButtonTrans = m_root.transform.FindChild("UPPER_RIGHT/menu button/exclamation/daily button");
        if (dailyButtonTrans != null)
        {
            m_dailyButton = UILib.AddDefaultButton(dailyButtonTrans, () =>
            {
                _OnDailyButtonPress();
                GameParam.WillCloseMenu = true;
            });
            m_dailyButton.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE, null, null);
            AnimationLib.PingPongLocalScaleGameObject(dailyButtonTrans.gameObject,
                Vector3.one * 0.9f, Vector3.one, 1f);
        }


        // Coin and gem labels with sparkles on their parents; the photo flow hides those parents
        // and _OnBackToGameButtonPress shows them again.
        Transform coinTextTrans = m_root.transform.FindChild("LOWER_LEFT/coin/text");
        if (coinTextTrans != null)
        {
            m_coinTextMesh = coinTextTrans.GetComponent<TextMesh>();

            AnimationLib.AddSparkleAnimations(coinTextTrans.parent.FindChild("sparkle root").gameObject, 1f, 3f);
        }

        Transform gemTextTrans = m_root.transform.FindChild("LOWER_LEFT/gem/text");
        if (gemTextTrans != null)
        {
            m_gemTextMesh = gemTextTrans.GetComponent<TextMesh>();
            AnimationLib.AddSparkleAnimations(gemTextTrans.parent.FindChild("sparkle root").gameObject, 1f, 3f);
        }

        // Hidden until EquipCoffeeScene shows it; the popup works on this transform rather than
        // creating its own.
        m_equipPopupTrans = m_root.transform.FindChild("equip popup");
        m_equipPopupTrans.gameObject.SetActive(false);

        // Menu popup: anchored to the screen, background stretched to full screen size, every
        // button wired, and the whole popup hidden at the end.
        Transform menuPopupTrans = m_root.transform.FindChild("menu popup");
        if (menuPopupTrans != null)
        {
            UILib.AutoPositionOnScreen(menuPopupTrans);
            m_menuObj = menuPopupTrans.gameObject;

            // Without ads the info root sits at y 25; the INITIALIZING step later raises it to 80.
            if (m_menuObj != null && !GameParam.IsAdsOn)
            {
                Transform testTrans = m_menuObj.transform.FindChild("info root");
                if (testTrans != null)
                {
                    testTrans.localPosition = Vector3.up * 25f;
                }
            }

            Transform bgTrans = menuPopupTrans.FindChild("bg");
            UtilityLib.SetLossyScale(bgTrans,
                new Vector3(Screen.width, Screen.height, 1f));

            // The reward-ad button starts visible only when a rewarded video is ready and no
            // tutorial is running.
            m_adButtonTransform = menuPopupTrans.FindChild("LOWER_RIGHT/ad button");
            if (m_adButtonTransform != null)
            {
                if (PRIRORA.Ads.AdManager.Instance.IsRewardedVideoAvailable() &&
                    GameParam.CurrentTutorialState == GameParam.TutorialState.NONE)
                {
                    m_adButtonTransform.gameObject.SetActive(true);
                    Vector3 newLocalP = m_adButtonTransform.localPosition;
                    newLocalP.x += 5f;

                    UIButton adButton = UILib.AddDefaultButton(m_adButtonTransform, _OnAdButtonPress);
                    adButton.SetAnimation(UIButton.HoverAnimTypes.NONE);
                }
                else
                {
                    m_adButtonTransform.gameObject.SetActive(false);
                }
            }

            // The mail icon is refreshed now and again when AnnouncementsScene finishes checking
            // for a new URL, which is only requested when no new URL is known and a new day's news
            // is flagged. Tapping does nothing until the tutorial is done.
            Transform newsTrans = menuPopupTrans.FindChild("LOWER_LEFT/news button");
            if (newsTrans != null)
            {
                m_mailRenderer = newsTrans.GetComponent<SVGRenderer>();

                _UpdateMailSprite();

                if(!GameParam.HasNewTumblrURL && GameParam.IsNewDayNews)
                {
                    AnnouncementsScene.CheckForNewURL(_UpdateMailSprite);
                }

                UILib.AddDefaultButton(newsTrans,
                () =>
                {
                    if (SceneManager.Instance != null
                    && DataManager.Instance != null
                    && (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                    {
                        SceneManager.Instance.SetCurrentSceneChild<AnnouncementsScene>();
                    }
                });
            }

            //***** back button stuff *******
            Transform backButtonTrans2 = menuPopupTrans.FindChild("UPPER_LEFT/back button");
            // Closes the menu with a cancel sound; it is a separate object from the UPPER_LEFT
            // back button used for equip mode.
            if (backButtonTrans2 != null)
            {
                UIButton backButton = UILib.AddDefaultButton(backButtonTrans2,
                    () =>
                    {
                        if (SoundManager.Instance != null)
                        {
                            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                        }
                        _OnBackToGameButtonPress();
                    });
                backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
            }

            //Sprite reference
            SVGAsset pressedSprite = Resources.Load<SVGAsset>("Source/UI/General/btn_wooden_square_pressed");

            // Photo, daily and options buttons use the shared wooden pressed sprite, the rest
            // MenuLongButtonPress. Each button tints its label TEXT_COLOR2 while pressed and
            // TEXT_COLOR otherwise.
            Transform photoButton = menuPopupTrans.FindChild("info root/photo button");
            if (photoButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(photoButton, _OnPhotoButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, pressedSprite);

                TextMesh textMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };

                if (shortenUI)
                {
                    Vector3 localPos = photoButton.localPosition;
                    localPos.y = -360f;
                    photoButton.localPosition = localPos;
                }
            }

            Transform senpaiButtonTrans = menuPopupTrans.FindChild("info root/senpai button");
            if (senpaiButtonTrans != null)
            {
                UIButton senpaiButton = UILib.AddDefaultButton(senpaiButtonTrans, _OnSenpaiButtonPress);
                senpaiButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));

                TextMesh textMesh = senpaiButton.transform.FindChild("text").GetComponent<TextMesh>();
                senpaiButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                senpaiButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };

                // The "new" ribbon shows while DatabaseManager reports the closet tutorial flag as
                // 0, and stays off when DatabaseManager is missing.
                bool hasNewCost = false;
                if (DatabaseManager.Instance != null)
                {
                    hasNewCost = (DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_CLOSET_TUTORIAL) == 0);
                }

                Transform newTrans = senpaiButtonTrans.FindChild("new");
                if(newTrans!=null)
                {
                    m_newRibbonObj = newTrans.gameObject;

                    AnimationLib.PingPongLerpLocalScaleGameObject(m_newRibbonObj, Vector3.one * 1.2f, 0.5f);
                    m_newRibbonObj.SetActive(hasNewCost);
                }
            }

            Transform shopButton = menuPopupTrans.FindChild("info root/shop button");
            if (shopButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(shopButton, _OnShopButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                TextMesh textMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };

                // Anchor that the tutorial pointer is moved under when the menu opens at
                // WAIT_GO_TO_SHOP.
                m_fingerTrans1 = shopButton.FindChild("fingerTrans");
            }

            Transform invButton = menuPopupTrans.FindChild("info root/inventory button");
            if (invButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(invButton, _OnInventoryButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                TextMesh textMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };

                // Anchor for the tutorial pointer at WAIT_GO_TO_INVENTORY.
                m_fingerTrans2 = invButton.FindChild("fingerTrans");
            }

            Transform themeButton = menuPopupTrans.FindChild("info root/theme button");
            if (themeButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(themeButton, _OnThemeButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                // Kept in a field so _UpdateScreen can relabel it once the cafe is upgraded.
                m_themeButtonMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    m_themeButtonMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    m_themeButtonMesh.color = GameParam.TEXT_COLOR2;
                };
            }

            // The object named "daily button" calls _OnDailyButtonPress and holds the exclamation
            // badge; the object named "progress button" opens CollectionScene.
            Transform progressButton = menuPopupTrans.FindChild("info root/daily button");
            if (progressButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(progressButton, _OnDailyButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, pressedSprite);
                TextMesh textMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };
                if (shortenUI)
                {
                    Vector3 localPos = progressButton.localPosition;
                    localPos.y = -360f;
                    progressButton.localPosition = localPos;
                }

                m_exclamationObj = progressButton.FindChild("exclamation").gameObject;
            }

            Transform collectionButton = menuPopupTrans.FindChild("info root/progress button");
            if (collectionButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(collectionButton, _OnProgressButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                TextMesh textMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };
            }

            Transform saveButton = menuPopupTrans.FindChild("info root/save button");
            if(saveButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(saveButton, _OnSaveBackupButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                TextMesh textMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };

                UtilityLib.SafeSetActive(saveButton, !shortenUI);
            }

            Transform redeemButton = menuPopupTrans.FindChild("info root/redeem button");
            if(redeemButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(redeemButton, _OnRedeemButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
                TextMesh textMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };
            }

            Transform optionsButton = menuPopupTrans.FindChild("info root/options button");
            if (optionsButton != null)
            {
                UIButton testButton = UILib.AddDefaultButton(optionsButton, _OnOptionsPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, pressedSprite);
                TextMesh textMesh = testButton.transform.FindChild("text").GetComponent<TextMesh>();
                testButton.HoverOffDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR;
                };
                testButton.HoverOverDeleg = () =>
                {
                    textMesh.color = GameParam.TEXT_COLOR2;
                };
                if (shortenUI)
                {
                    Vector3 localPos = optionsButton.localPosition;
                    localPos.y = -360f;
                    optionsButton.localPosition = localPos;

                    Transform infoTrans = menuPopupTrans.FindChild("info root");
                    localPos = infoTrans.localPosition;
                    localPos.y = -45f;
                    infoTrans.localPosition = localPos;
                }
            }

            // The menu starts closed; _OnMenuButtonPress opens it.
            m_menuObj.SetActive(false);
        }

        // Same one-time birthday check as in _UnpauseScene; when it fires, counters and screen are
        // refreshed by the unpause after BirthdayScene closes instead of here.
        if(DataManager.Instance != null
            && (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial)
        && SceneManager.Instance != null)
        {
            bool popBirthday = false;

            if (PlayerPrefs.HasKey("hasSeenBdayNotif")
                && PlayerPrefs.GetInt("hasSeenBdayNotif") == 0)
            {
                for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; ++i)
                {
                    Character currChar = CharacterManager.Instance.CharacterList[i];
                    int daysToBday = currChar.DaysBeforeBday;
                    if (daysToBday < 4 && daysToBday >= 0)
                    {
                        PlayerPrefs.SetInt("hasSeenBdayNotif", 1);
                        PlayerPrefs.Save();
                        SceneManager.Instance.SetCurrentSceneChild<BirthdayScene>(currChar.CharacterIndex, true);
                        popBirthday = true;
                        break;
                    }
                }
            }

            if (popBirthday)
            {
                return; //don't update the screen
            }

        }

        _UpdateCounts();
        _UpdateScreen();
    }

    /// <summary>
    /// Starts from the plain mail icon and switches to mail_new only when a new announcement URL is
    /// known and the hasViewedNews key is missing or 0.
    /// </summary>
    private void _UpdateMailSprite()
    {
        if (m_mailRenderer != null)
        {
            m_mailRenderer.vectorGraphics = Resources.Load<SVGAsset>("Source/UI/Menu/mail");

            if (GameParam.HasNewTumblrURL)
            {
                if (PlayerPrefs.HasKey("hasViewedNews"))
                {
                    if (PlayerPrefs.GetInt("hasViewedNews") == 0)
                    {
                        m_mailRenderer.vectorGraphics = Resources.Load<SVGAsset>("Source/UI/Menu/mail_new");
                    }
                }
                else
                {
                    m_mailRenderer.vectorGraphics = Resources.Load<SVGAsset>("Source/UI/Menu/mail_new");
                }
            }
        }
    }

    private void _RepositionTakePhotoButton()
    {
    }

    /// <summary>
    /// Gate for leaving INITIALIZING: the root prefab must exist and no internet check may be
    /// running.
    /// </summary>
    private bool _HasUIInitialized()
    {
        if (m_root == null)
        {
            return false;
        }
        else if (GameParam.IsCheckingInternet)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Instantiates the root prefab under the scene Root, anchors it, and builds the background for
    /// the equipped theme, 0 when DataManager is missing. ResetTheme validates the index and
    /// cascades into _ResetTheme, _InitializeAreaReferences and _UpdateCharactersAndItems.
    /// </summary>
    private void _InitializeObjects()
    {
        m_root = ResourceLoader.GetResource(PrefabID.GameRoot, true);

        if (m_root == null)
        {
            return;
        }
        m_root.transform.parent = Root.transform;
        UILib.AutoPositionOnScreen(m_root);

        int themeIndex = 0;
        if (DataManager.Instance != null)
        {
            themeIndex = DataManager.Instance.GetEquippedTheme();
        }
        // Found before ResetTheme, which toggles it by theme.
        m_particlePetalRoot = m_root.transform.FindChild("Particle System").gameObject;
        ResetTheme(themeIndex);
    }

    /// <summary>
    /// Rebuilds everything tied to the theme: reallocates the area arrays, replaces the background
    /// prefab, sets its sort order and scale, recomputes the scroll limit and finds the areas
    /// again. Runs on setup and on every theme change.
    /// </summary>
    private void _ResetTheme()
    {
        // Twelve areas, plus two extra spots and circles at indices 12 and 13 for the large areas'
        // second seats and the coffee stands.
        int AREA_COUNT = 12;

        m_areaTransforms = new Transform[AREA_COUNT];
        m_areaItemTransforms = new Transform[AREA_COUNT];
        m_areaCharacterSpots = new Transform[AREA_COUNT + 2];
        m_areaItemRenderers = new SpriteRenderer[AREA_COUNT];

        m_senpaiObjects = new GameObject[AREA_COUNT + 2];
        m_areaCircleRenderers = new SVGRenderer[AREA_COUNT+2];
        m_areaTables = new GameObject[10];

        m_backButtonObj = m_root.transform.FindChild("UPPER_LEFT/back button").gameObject;

        m_bgRoot = m_root.transform.FindChild("UPPER_LEFT/BGRoot");
        if (m_bgRoot != null)
        {
            // Theme prefabs are consecutive PrefabID values, so theme 0 loads THEME1_ROOT and
            // theme 10 loads THEME11_ROOT.
            PrefabID testPrefabId = (PrefabID)((int)PrefabID.THEME1_ROOT
                + GameManager.Instance.GetCafe.CafeTheme);

            // The old background is destroyed first; Unity destroys its children with it,
            // including character objects placed in its spots.
            if (m_bgThemeProper != null)
            {
                Destroy(m_bgThemeProper);
            }
            m_bgThemeProper = ResourceLoader.GetResource(testPrefabId, true);
            if (m_bgThemeProper != null)
            {
                // Whichever renderer type the prefab has gets m_bgSortingOrder.
                SVGRenderer testRendProper = m_bgThemeProper.GetComponent<SVGRenderer>();
                if (testRendProper != null)
                {
                    testRendProper.sortingOrder = m_bgSortingOrder;
                }
                else
                {
                    SpriteRenderer spriteRenderer = m_bgThemeProper.GetComponent<SpriteRenderer>();
                    if (spriteRenderer != null)
                    {
                        spriteRenderer.sortingOrder = m_bgSortingOrder;
                    }
                }

                m_bgThemeProper.transform.parent = m_bgRoot;
                m_bgThemeProper.transform.localPosition = Vector3.zero;

                // With ads the background scale is 1.07 and the limit base -1605; without ads 1.16
                // and -1739.82. _UnpauseScene reapplies the no-ads pair when ads are off.
                if(GameParam.IsAdsOn)
                {
                    m_bgThemeProper.transform.localScale = Vector3.one * 1.07f;
                }
                else
                {
                    m_bgThemeProper.transform.localScale = Vector3.one * 1.16f;
                }

                Transform upperRight = m_root.transform.FindChild("UPPER_RIGHT");

                // Assigning parent keeps the world position, so UPPER_RIGHT's local x is measured
                // in m_bgRoot space and added to the base; 200 with ads gives m_maxX -1405.
                upperRight.parent = m_bgRoot;
                if (GameParam.IsAdsOn)
                {
                    m_maxX = -1605f + upperRight.localPosition.x;
                }
                else
                {
                    m_maxX = -1739.82f + upperRight.localPosition.x;
                }
                upperRight.parent = m_root.transform;
            }

            _InitializeAreaReferences(m_bgThemeProper.transform);
        }

        // Shows the new theme's wifi stand when daily rewards are complete.
        SetWifiObjectEnable();
    }

    /// <summary>
    /// Finds areas, spots, tables, circles and coffee stands in the theme background and replaces
    /// every map button. Old buttons are removed from UIManager first so a theme change does not
    /// leave buttons of the destroyed background registered. Ends with a first placement of
    /// characters and items.
    /// </summary>
    private void _InitializeAreaReferences(Transform bgRoot)
    {
        // Stops when the background, any area array or the back button is missing.
        if (UtilityLib.CheckIfOneIsNull(
            bgRoot, m_areaTransforms, m_areaCharacterSpots, m_areaItemRenderers, m_senpaiObjects,
            m_areaCircleRenderers, m_backButtonObj))
        {
            return;
        }
        Transform hufferTransA = null;
        Transform hufferTransB = null;

        // The wifi stand may sit under either stand depending on the theme; coffee1 is tried
        // first.
        Transform wifiTrans = bgRoot.FindChild("coffee1/wifiStand");
        if(wifiTrans == null)
        {
            wifiTrans = bgRoot.FindChild("coffee2/wifiStand");
        }
        if(wifiTrans != null)
        {
            m_wifiObject = wifiTrans.gameObject;
            m_wifiObject.SetActive(false);
        }

        // The coffee1 and coffee2 renderers double as selection circles 12 and 13 and start
        // disabled; both stands are expected to exist.
        m_areaCircleRenderers[12] = bgRoot.FindChild("coffee1").GetComponent<SVGRenderer>();
        m_areaCircleRenderers[12].enabled = false;

        m_areaCircleRenderers[13] = bgRoot.FindChild("coffee2").GetComponent<SVGRenderer>();
        m_areaCircleRenderers[13].enabled = false;

        m_backButtonObj.SetActive(false);

        // Picks which stand graphic shows coffee slot 0 (A) and slot 1 (B). Case values are
        // CafeTheme numbers with the matching prefab named beside each; the second group swaps the
        // stands. Theme 11 matches no case and leaves both lookups null.
        switch (GameManager.Instance.GetCafe.CafeTheme)
        {
            //generic
            //PrefabID.THEME1_ROOT:
            case 0:
            //PrefabID.THEME3_ROOT:
            case 2:
            //PrefabID.THEME4_ROOT:
            case 3:
            //PrefabID.THEME8_ROOT:
            case 7:
            //PrefabID.THEME9_ROOT:
            case 8:
            //PrefabID.THEME10_ROOT:
            case 9:
                hufferTransA = bgRoot.FindChild("coffee1/coffeeSet/huffer");
                hufferTransB = bgRoot.FindChild("coffee2/huffer");
                break;
            //PrefabID.THEME2_ROOT:
            case 1:
            //PrefabID.THEME5_ROOT:
            case 4:
            //PrefabID.THEME6_ROOT:
            case 5:
            //PrefabID.THEME7_ROOT:
            case 6:
            //PrefabID.THEME11_ROOT:
            case 10:
                hufferTransA = bgRoot.FindChild("coffee2/huffer");
                hufferTransB = bgRoot.FindChild("coffee1/coffeeSet/huffer");
                break;
        }

        if (hufferTransA != null)
        {
            m_hufferRendA = hufferTransA.GetComponent<SVGRenderer>();
        }
        if (hufferTransB != null)
        {
            m_hufferRendB = hufferTransB.GetComponent<SVGRenderer>();
        }


        // Unregisters the previous theme's buttons before the lists are replaced.
        if (m_areaButtons != null)
        {
            foreach (UIButton button in m_areaButtons)
            {
                if (button != null)
                {
                    UIManager.RemoveButton(button);
                }
            }
        }
        m_areaButtons = new List<UIButton>();
        m_smallAreaButtons = new List<UIButton>();
        m_largeAreaButtons = new List<UIButton>();
        m_splitAreaButtons = new List<UIButton>();

        // Indices 0 to 9 map to small1 to small10, 10 and 11 to large1 and large2; the large areas
        // also supply the second spots 12 and 13.
        for (int i = 0; i < 12; ++i)
        {
            if (i < 10)
            {
                m_areaTransforms[i] = bgRoot.FindChild("small" + (i + 1));
            }
            else if (i == 10)
            {
                m_areaTransforms[i] = bgRoot.FindChild("large1");
                m_areaCharacterSpots[12] = m_areaTransforms[i].FindChild("charSpot2");
            }
            else if (i == 11)
            {
                m_areaTransforms[i] = bgRoot.FindChild("large2");
                m_areaCharacterSpots[13] = m_areaTransforms[i].FindChild("charSpot2");
            }

            if (m_areaTransforms[i] != null)
            {
                //find and store the item trans references
                m_areaItemTransforms[i] = m_areaTransforms[i].FindChild("item");
                if (m_areaItemTransforms[i] != null)
                {
                    m_areaItemRenderers[i] = m_areaItemTransforms[i].GetComponent<SpriteRenderer>(); ;
                }

                m_areaCharacterSpots[i] = m_areaTransforms[i].FindChild("charSpot");
                
                // Only small areas have tables; each table's prefab order is shifted by the area
                // offset once, right after the theme prefab is created.
                if (i < 10)
                {
                    m_areaTables[i] = m_areaTransforms[i].FindChild("table").gameObject;
                    if (m_areaTables[i] != null)
                    {
                        SpriteRenderer testRend = m_areaTables[i].GetComponent<SpriteRenderer>();
                        if (testRend != null)
                        {
                            testRend.sortingOrder += m_areaSortingOrder[i];
                        }
                    }
                }

                m_areaCircleRenderers[i] = m_areaTransforms[i].GetComponent<SVGRenderer>();
                m_areaCircleRenderers[i].enabled = false;

                // A per-iteration copy, so each lambda keeps its own area index instead of the
                // shared loop variable's final value.
                int index = i;

                UIButton areaButton = UILib.AddDefaultButton
                    (m_areaTransforms[i], 
                    ()=>{ _OnAreaButtonPress(index); });

                areaButton.SetAnimation(UIButton.HoverAnimTypes.NONE, null);
                m_areaButtons.Add(areaButton);
                UIManager.AddButton(areaButton);

                // Small areas 3 and 4 (left) and 8 and 9 (right) are grouped so they can be
                // switched against the large areas on the same side.
                if (index == 3 || index == 4 || index == 8 || index == 9)
                {
                    m_smallAreaButtons.Add(areaButton);
                }

                // Large areas also get one button per seat, sending 14 and 15 for large1 and 16
                // and 17 for large2; _OnAreaButtonPress decodes these values.
                if (index == 10)
                {
                    m_largeAreaButtons.Add(areaButton);

                    UIButton charaUIButton1 = UILib.AddDefaultButton
                    (m_areaTransforms[i].FindChild("charSpot"),
                        () => { _OnAreaButtonPress(14); });
                    charaUIButton1.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_areaButtons.Add(charaUIButton1);
                    UIManager.AddButton(charaUIButton1);

                    UIButton charaUIButton2 = UILib.AddDefaultButton
                    (m_areaTransforms[i].FindChild("charSpot2"),
                        () => { _OnAreaButtonPress(15); });
                    charaUIButton2.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_areaButtons.Add(charaUIButton2);
                    UIManager.AddButton(charaUIButton2);

                    m_splitAreaButtons.Add(charaUIButton1);
                    m_splitAreaButtons.Add(charaUIButton2);
                }
                else if (index == 11)
                {
                    m_largeAreaButtons.Add(areaButton);

                    UIButton charaUIButton1 = UILib.AddDefaultButton
                    (m_areaTransforms[i].FindChild("charSpot"),
                        () => { _OnAreaButtonPress(16); });
                    charaUIButton1.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_areaButtons.Add(charaUIButton1);
                    UIManager.AddButton(charaUIButton1);

                    UIButton charaUIButton2 = UILib.AddDefaultButton
                    (m_areaTransforms[i].FindChild("charSpot2"),
                        () => { _OnAreaButtonPress(17); });
                    charaUIButton2.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_areaButtons.Add(charaUIButton2);
                    UIManager.AddButton(charaUIButton2);

                    m_splitAreaButtons.Add(charaUIButton1);
                    m_splitAreaButtons.Add(charaUIButton2);

                }


            }
        }

        // Equip-mode back button: ignored during the tutorial; otherwise hides the circles and
        // itself, turns UIManager off, restores the HUD groups, and returns to the inventory, or
        // to the shop when a shop index is stored and then cleared. The pending equip item is
        // always cleared. _OnBackToGameButtonPress repeats this for the device back key.
        UIButton backButton = UILib.AddDefaultButton(
                m_backButtonObj.transform,
                () =>
                {
                    if(DataManager.Instance != null
                        && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                    {
                        return;
                    }

                    m_backButtonObj.SetActive(false);

                    if (m_areaCircleRenderers != null)
                    {
                        foreach (SVGRenderer rend in m_areaCircleRenderers)
                        {
                            if (rend != null)
                            {
                                rend.enabled = false;
                            }
                        }
                    }
                    UIManager.IsActive = false;

                    if (m_equipModeObjs != null)
                    {
                        foreach (GameObject obj in m_equipModeObjs)
                        {
                            if (obj != null)
                            {
                                obj.SetActive(true);
                            }
                        }
                    }
                    
                    if(GameParam.s_shopSelectedIndex == -1)
                    {
                        _OnChangeScreen<InventoryScene>(GameParam.s_equipItemIndex);
                    }
                    else
                    {
                        _OnChangeScreen<ShopScene>(GameParam.s_shopSelectedIndex);
                        GameParam.s_shopSelectedIndex = -1;
                    }


                    GameParam.s_equipItemIndex = -1;
                }
            );
        backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
            ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        m_areaButtons.Add(backButton);
        UIManager.AddButton(backButton);

        // Stand buttons send 12 and 13; the theme-dependent swap happens in _OnAreaButtonPress.
        UIButton coffeeButton1 = UILib.AddDefaultButton
            (m_areaCircleRenderers[12].transform, () => { _OnAreaButtonPress(12); });
        coffeeButton1.SetAnimation(UIButton.HoverAnimTypes.NONE);
        m_areaButtons.Add(coffeeButton1);
        UIManager.AddButton(coffeeButton1);

        UIButton coffeeButton2 = UILib.AddDefaultButton
            (m_areaCircleRenderers[13].transform, () => { _OnAreaButtonPress(13); });
        coffeeButton2.SetAnimation(UIButton.HoverAnimTypes.NONE);
        m_areaButtons.Add(coffeeButton2);
        UIManager.AddButton(coffeeButton2);

        // isInit true skips the star effect, whose transform is not found until _InitializeUI runs
        // later.
        _UpdateCharactersAndItems(true);
    }

    /// <summary>
    /// Rebuilds the visible cafe from CurrentAreaArray: stand fill art, each spot's character
    /// prefab, sort orders, head art, animation and button set, then each area's item sprite, table
    /// and spot offset. Characters are destroyed and re-created on each call, which keeps the
    /// additive sort-order changes from piling up.
    /// </summary>
    private void _UpdateCharactersAndItems(bool isInit=false)
    {
        //set spots first. Characters update
        m_charTransforms = null;
        

        // Stand art follows slot 0's fill ratio: above 0.8 picks the full asset, 0.1 or less the
        // empty one, anything between the half one, each offset by CoffeeIndex. A ratio of 0.45
        // with coffee 3 gives TEA_0_5 + 3.
        if (m_hufferRendA != null)
        {
            SVGAssetID newSVG = SVGAssetID.Size;
            SVGAsset oldSVG = m_hufferRendA.vectorGraphics;
            float tVolume = (GameManager.Instance.GetCafe.CoffeeSet[0].GetVolume(0)
                / GameManager.Instance.GetCafe.CoffeeSet[0].FullVolume);
            if (tVolume > 0.8f)
            {
                newSVG = (SVGAssetID)((int)SVGAssetID.TEA + GameManager.Instance.GetCafe.CoffeeSet[0].CoffeeIndex);
            }
            else if (tVolume <= 0.1f)
            {
                newSVG = (SVGAssetID)((int)SVGAssetID.TEA_0 + GameManager.Instance.GetCafe.CoffeeSet[0].CoffeeIndex);
            }
            else
            {
                newSVG = (SVGAssetID)((int)SVGAssetID.TEA_0_5 + GameManager.Instance.GetCafe.CoffeeSet[0].CoffeeIndex);
            }
            m_hufferRendA.vectorGraphics = ResourceLoader.GetResource(newSVG);

            // When the art changed after setup, the star grows to full scale at the stand over 0.5
            // seconds and snaps back to zero when done.
            if (!isInit && oldSVG != m_hufferRendA.vectorGraphics)
            {
                m_starAnimTrans.position = m_hufferRendA.transform.position;
                var anim = AnimationLib.LerpLocalScaleGameObject(m_starAnimTrans.gameObject,
                    Vector3.one, 0.5f);
                anim.onEnd = () =>
                {
                    m_starAnimTrans.localScale = Vector3.zero;
                };
            }
        }

        // Slot 1's stand shows only when the cafe is expanded and the slot holds coffee; otherwise
        // it is hidden.
        if (m_hufferRendB != null)
        {
            if (GameManager.Instance.GetCafe.IsCafeExpanded
                && GameManager.Instance.GetCafe.CoffeeSet[1] != null)
            {
                SVGAssetID newSVG = SVGAssetID.Size;
                SVGAsset oldSVG = m_hufferRendB.vectorGraphics;
                float tVolume = (GameManager.Instance.GetCafe.CoffeeSet[1].GetVolume(1)
                    / GameManager.Instance.GetCafe.CoffeeSet[1].FullVolume);
                if (tVolume > 0.8f)
                {
                    newSVG = (SVGAssetID)((int)SVGAssetID.TEA + GameManager.Instance.GetCafe.CoffeeSet[1].CoffeeIndex);
                }
                else if (tVolume <= 0.1f)
                {
                    newSVG = (SVGAssetID)((int)SVGAssetID.TEA_0 + GameManager.Instance.GetCafe.CoffeeSet[1].CoffeeIndex);
                }
                else
                {
                    newSVG = (SVGAssetID)((int)SVGAssetID.TEA_0_5 + GameManager.Instance.GetCafe.CoffeeSet[1].CoffeeIndex);
                }
                m_hufferRendB.vectorGraphics = ResourceLoader.GetResource(newSVG);
                m_hufferRendB.transform.gameObject.SetActive(true);

                if (!isInit && oldSVG != m_hufferRendB.vectorGraphics)
                {
                    m_starAnimTrans.position = m_hufferRendB.transform.position;
                    var animator = AnimationLib.LerpLocalScaleGameObject(m_starAnimTrans.gameObject,
                        Vector3.one, 0.5f);
                    animator.onEnd = () =>
                    {
                        m_starAnimTrans.localScale = Vector3.zero;
                    };
                }
            }
            else
            {
                m_hufferRendB.transform.gameObject.SetActive(false);
            }
        }

        // CurrentAreaArray indices 12 and 13 refer to the large areas' second spots; the length
        // guards keep those indices away from the twelve-entry item arrays.
        for (int i = 0; i < GameManager.Instance.GetCafe.CurrentAreaArray.Length; ++i)
        {
            //reset item stuffs
            if (i < m_areaItemTransforms.Length)
            {
                if (m_areaItemTransforms[i].gameObject != null)
                {
                    m_areaItemTransforms[i].gameObject.SetActive(true);
                }
            }
            if (i < m_areaItemRenderers.Length)
            {
                if (m_areaItemRenderers[i] != null)
                {
                    m_areaItemRenderers[i].enabled = true;
                }
            }
            if (i < m_areaCharacterSpots.Length)
            {
                int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;
                Transform charSpot = m_areaCharacterSpots[i];

                // Spots are reset to 0.3 scale at the origin on each pass, except 12 and 13; item
                // cases further down may move them again.
                if (charSpot != null
                    && i != 13 && i != 12)
                {
                    charSpot.localScale = Vector3.one * 0.3f;
                    charSpot.localPosition = Vector3.zero;
                }

                // The "white table" sibling is hidden here and shown again only for item 52.
                if (charSpot != null && charSpot.parent!=null)
                {
                    UtilityLib.SafeSetActive(charSpot.parent.FindChild("white table"), false);
                }

                //reset spot stuffs
                if (charIndex != -1)
                {
                    // The old prefab in this spot is destroyed before a fresh one is made, so the
                    // sort shifts below start from the prefab's own values.
                    if (m_senpaiObjects[i] != null)
                    {
                        Destroy(m_senpaiObjects[i]);
                    }

                    Character dupChar = CharacterManager.Instance.GetCharacterFromIndex(charIndex);

                    PrefabID testPrefabId = dupChar.GetCharacterPrefabID();

                    GameObject spotObj = ResourceLoader.GetResource(testPrefabId, true);
                    m_senpaiObjects[i] = spotObj;
                    spotObj.transform.parent = m_areaCharacterSpots[i];
                    spotObj.transform.localScale = Vector3.one;
                    spotObj.transform.localPosition = Vector3.zero;

                    // For character indices 23, 24 and 25 the bunny part is shown only in theme 8.
                    if (charIndex == 23 || charIndex == 24 || charIndex == 25)
                    {
                        Transform bunnyTrans = spotObj.transform.FindChild("torso/head/bunny");
                        if(bunnyTrans!=null)
                        {
                            bunnyTrans.gameObject.SetActive(GameManager.Instance.GetCafe.CafeTheme == 8);
                        }
                    }

                    // A birthday today records the character and attaches the button at (-250,
                    // 550) on its spot. During the first build the button is not found yet, so the
                    // spot is kept for _InitializeUI.
                    if((bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                    {
                        int daysToBday = dupChar.DaysBeforeBday;
                        if (daysToBday == 0)
                        {
                            m_bdayCharIndex = charIndex;
                            if (m_bdayButtonTrans != null)
                            {
                                m_bdayButtonTrans.gameObject.SetActive(true);
                                m_bdayButtonTrans.parent = m_areaCharacterSpots[i];
                                m_bdayButtonTrans.localPosition = new Vector3(-250f, 550f, 0f);
                            }
                            else
                            {
                                m_bdayCharTrans = m_areaCharacterSpots[i];
                            }
                        }
                    }

                    int itemIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea.ItemIndex;

                    // Every child renderer, inactive ones included, is shifted by the area offset;
                    // items 50, 52 and 58 add 900 outside spots 12 and 13, and item 4 subtracts
                    // 2000. A renderer at 5 in area 2 becomes 5 - 15000 = -14995, or -14095 with
                    // item 52. Spots 12 and 13 lie past m_areaSortingOrder and get no area offset.
                    SpriteRenderer[] spRends = spotObj.GetComponentsInChildren<SpriteRenderer>(true);
                    foreach (SpriteRenderer rend in spRends)
                    {
                        if (rend != null && i < m_areaSortingOrder.Length)
                        {
                            rend.sortingOrder += m_areaSortingOrder[i];
                        }

                        if(GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null)
                        {
                            if (itemIndex == 52 || itemIndex == 50 || itemIndex == 58)
                            {
                                //large window
                                if (i != 13 && i != 12)
                                {
                                    rend.sortingOrder += 900;
                                }
                            }
                            else if (itemIndex == 4)
                            {
                                rend.sortingOrder -= 2000;
                            }
                        }
                    }

                    // The same adjustments for SVG renderers.
                    SVGRenderer[] svgRends = spotObj.GetComponentsInChildren<SVGRenderer>(true);
                    foreach (SVGRenderer rend in svgRends)
                    {
                        if (rend != null && i < m_areaSortingOrder.Length)
                        {
                            rend.sortingOrder += m_areaSortingOrder[i];
                        }

                        if (GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null)
                        {
                            if (itemIndex == 52 || itemIndex == 50 || itemIndex == 58)
                            {
                                //large window
                                if (i != 13 && i != 12)
                                {
                                    rend.sortingOrder += 900;
                                }
                            }
                            else if (itemIndex == 4)
                            {
                                rend.sortingOrder -= 2000;
                            }
                        }
                    }


                    // Characters 1 and 8 wearing costume index 1 keep their prefab head. Everyone
                    // else gets the current face, or in theme 8 (other than characters 23 to 25)
                    // headgear set 3 at CurrentSpecial.
                    if(charIndex == 1
                        && CharacterManager.Instance.CharacterList[charIndex].CurrentBody.CostumeCharacterIndex == 1)
                    {
                        //do nothing
                    }
                    else if(charIndex == 8
                        && CharacterManager.Instance.CharacterList[charIndex].CurrentBody.CostumeCharacterIndex == 1)
                    {
                        //do nothing
                    }
                    else
                    {
                        Transform testTrans = spotObj.transform.FindChild("torso/head");
                        if(testTrans!=null)
                        {
                            SVGRenderer testRend = testTrans.GetComponent<SVGRenderer>();
                            if(testRend!=null)
                            {
                                Character tCharacter = CharacterManager.Instance.CharacterList[charIndex];

                                if (GameManager.Instance.GetCafe.CafeTheme == 8
                                    && charIndex != 23
                                    && charIndex != 24
                                    && charIndex != 25)
                                {
                                    testRend.vectorGraphics = ResourceLoader.GetResource(tCharacter.CharacterHeadGearList[3][tCharacter.CurrentSpecial]);
                                }
                                else
                                {
                                    testRend.vectorGraphics = tCharacter.GetCharacterFaceSVG();
                                }
                            }
                        }
                    }
                    // A second head, when the prefab has one, gets the same art with no costume
                    // exception.
                    Transform testTransB = spotObj.transform.FindChild("torsoB/head");
                    if (testTransB != null)
                    {
                        SVGRenderer testRend = testTransB.GetComponent<SVGRenderer>();
                        if (testRend != null)
                        {
                            Character tCharacter = CharacterManager.Instance.CharacterList[charIndex];

                            if (GameManager.Instance.GetCafe.CafeTheme == 8
                                    && charIndex != 23
                                    && charIndex != 24
                                    && charIndex != 25)
                            {
                                testRend.vectorGraphics = ResourceLoader.GetResource(tCharacter.CharacterHeadGearList[3][tCharacter.CurrentSpecial]);
                            }
                            else
                            {
                                testRend.vectorGraphics = tCharacter.GetCharacterFaceSVG();
                            }
                        }
                    }

                    // Button set for occupied areas: a character on small area 3 or 4 with an item
                    // enables the left small buttons and disables large1 and its seats; a
                    // character on large1 with an item disables the small ones and enables the two
                    // seat buttons. Areas 8, 9 and 11 do the same on the right.
                    if ((GameManager.Instance.GetCafe.CurrentAreaArray[i].AreaIndex == 3
                        && GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null)
                       || (GameManager.Instance.GetCafe.CurrentAreaArray[i].AreaIndex == 4
                       && GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null))
                    {
                        SmallOrLargeAreaButtonsLeft(true);
                    }
                    else if (GameManager.Instance.GetCafe.CurrentAreaArray[i].AreaIndex == 10
                       && GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null)
                    {
                        SmallOrLargeAreaButtonsLeft(false);
                        SplitLargeAreaButtonsLeft(true);
                    }

                    if ((GameManager.Instance.GetCafe.CurrentAreaArray[i].AreaIndex == 8
                        && GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null)
                       || (GameManager.Instance.GetCafe.CurrentAreaArray[i].AreaIndex == 9
                       && GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null))
                    {
                        SmallOrLargeAreaButtonsRight(true);
                    }
                    else if (GameManager.Instance.GetCafe.CurrentAreaArray[i].AreaIndex == 11
                       && GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null)
                    {
                        SmallOrLargeAreaButtonsRight(false);
                        SplitLargeAreaButtonsRight(true);
                    }

                    // Animation is chosen in priority: favorite item, the per-item entry in
                    // GameDatabase.CHAR_ANIM, sittable items, item 52, item 69, themes 9 and 10,
                    // then idle.
                    Animator testAnim = spotObj.GetComponent<Animator>();
                    if (testAnim != null)
                    {
                        // The favorite item plays the special animation and turns the large area's
                        // seat buttons off so the area button itself takes the taps.
                        if (itemIndex == CharacterManager.Instance.CharacterList[charIndex].FavoriteItemIndex)
                        {
                            testAnim.Play(CharacterManager.m_characterSpecialAnimation[charIndex]);

                            if(GameManager.Instance.GetCafe.CurrentAreaArray[i].AreaIndex == 10)
                            {
                                SplitLargeAreaButtonsLeft(false);
                            }
                            else if(GameManager.Instance.GetCafe.CurrentAreaArray[i].AreaIndex == 11)
                            {
                                SplitLargeAreaButtonsRight(false);
                            }

                            // Character 0's chair is drawn 100 below its left foot, or at -21100
                            // when no foot renderer is found.
                            if(charIndex == 0)
                            {
                                int footOrder = -21000;

                                Transform footTrans = spotObj.transform.FindChild("leftThigh/leftFoot");
                                if (footTrans != null)
                                {
                                    SVGRenderer rend = footTrans.GetComponent<SVGRenderer>();
                                    if (rend != null)
                                    {
                                        footOrder = rend.sortingOrder;
                                    }
                                }

                                Transform wheelTrans = spotObj.transform.FindChild("chair");
                                if (wheelTrans != null)
                                {
                                    SVGRenderer wheelRend = wheelTrans.GetComponent<SVGRenderer>();
                                    if (wheelRend != null)
                                    {
                                        wheelRend.sortingOrder = footOrder - 100;
                                    }
                                }
                            }
                            // In themes 9 and 10 a tabled favorite item switches to kneeling;
                            // characters 23 and 24 use their own kneeling clips regardless of the
                            // table.
                            if(GameManager.Instance.GetCafe.CafeTheme == 9
                                || GameManager.Instance.GetCafe.CafeTheme == 10)
                            {
                                if (charIndex != 23 && charIndex != 24)
                                {
                                    Item favoriteItem = GameManager.Instance.GetCafe.ItemList[itemIndex];
                                    bool tableCheck = favoriteItem.IsTabled;
                                    if (tableCheck)
                                    {
                                        testAnim.Play("Kneeling");
                                    }
                                }
                                else if (charIndex == 23)
                                {
                                    testAnim.Play("TeaSpecialKneeling");
                                }
                                else if (charIndex == 24)
                                {
                                    testAnim.Play("ArcherySpecialKneeling");
                                }
                            }
                        }
                        else if (GameDatabase.CHAR_ANIM[charIndex].ContainsKey(itemIndex))
                        {
                            string tAnimName = "null";
                            GameDatabase.CHAR_ANIM[charIndex].TryGetValue(itemIndex, out tAnimName);
                            if (tAnimName != "null")
                            {
                                testAnim.Play(tAnimName);
                            }
                        }
                        else if (GameDatabase.SITTABLE_ITEMS.Contains(itemIndex))
                        {
                            if(CharacterManager.Instance.CharacterList[charIndex].CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
                            {
                                testAnim.Play("SittingApron");
                            }
                            else
                            {
                                testAnim.Play("Sitting");
                            }
                        }
                        //Large window hack
                        else if (itemIndex == 52)
                        {
                            // Item 52 seats the character and, outside spots 12 and 13, mirrors
                            // the spot (x scale -0.3) and shifts it 131 units left.
                            testAnim.Play("Sitting");
                            if (charSpot != null
                                && i != 13 && i != 12)
                            {
                                charSpot.localScale = new Vector3(-0.3f, 0.3f, 1);
                                charSpot.localPosition = Vector3.left * 131;
                            }
                        }
                        else if (itemIndex == 69)
                        {
                            // Item 69 kneels with an outfit-specific clip, or one of four plain
                            // kneeling clips with equal odds.
                            if (CharacterManager.Instance.CharacterList[charIndex].CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
                            {
                                testAnim.Play("KneelingApron");
                            }
                            else if (CharacterManager.Instance.CharacterList[charIndex].CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
                            {
                                testAnim.Play("KneelingCape");
                            }
                            else if (CharacterManager.Instance.CharacterList[charIndex].CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
                            {
                                testAnim.Play("KneelingShortTorso");   
                            }
                            else
                            {
                                int testR = Random.Range(0, 4);

                                switch (testR)
                                {
                                    case 0:
                                        testAnim.Play("Kneeling");
                                        break;
                                    case 1:
                                        testAnim.Play("Kneeling2");
                                        break;
                                    case 2:
                                        testAnim.Play("Kneeling3");
                                        break;
                                    case 3:
                                        testAnim.Play("Kneeling4");
                                        break;
                                }
                            }
                        }
                        else if(GameManager.Instance.GetCafe.CafeTheme == 9
                            || GameManager.Instance.GetCafe.CafeTheme == 10)
                        {
                            // Themes 9 and 10 kneel at any tabled item with the same outfit rules,
                            // and idle otherwise.
                            Item curItem = GameManager.Instance.GetCafe.ItemList[itemIndex];
                            bool tableCheck = curItem.IsTabled;
                            if (tableCheck)
                            {
                                if (CharacterManager.Instance.CharacterList[charIndex].CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
                                {
                                    testAnim.Play("KneelingApron");
                                }
                                else if (CharacterManager.Instance.CharacterList[charIndex].CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
                                {
                                    testAnim.Play("KneelingCape");
                                }
                                else if (CharacterManager.Instance.CharacterList[charIndex].CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
                                {
                                    testAnim.Play("KneelingShortTorso");
                                }
                                else
                                {
                                    int testR = Random.Range(0, 4);

                                    switch (testR)
                                    {
                                        case 0:
                                            testAnim.Play("Kneeling");
                                            break;
                                        case 1:
                                            testAnim.Play("Kneeling2");
                                            break;
                                        case 2:
                                            testAnim.Play("Kneeling3");
                                            break;
                                        case 3:
                                            testAnim.Play("Kneeling4");
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                testAnim.Play(CharacterManager.m_characterIdleAnimation[charIndex]);
                            }
                        }
                        else
                        {
                            testAnim.Play(CharacterManager.m_characterIdleAnimation[charIndex]);
                        }
                    }

                    // More than 20 heart segments adds a blush and makes the character eligible
                    // for speech bubbles.
                    bool tCheck = (DataManager.Instance.GetSenpaiHeartSegments(charIndex) > 20);
                    if (tCheck)
                    {
                        if (m_charTransforms == null)
                        {
                            m_charTransforms = new List<Transform>();
                        }
                        InteractionHUD.AddBlush(spotObj, charIndex);
                        m_charTransforms.Add(spotObj.transform);
                    }
                }
                else
                {

                    // An empty spot drops any character left from an earlier pass.
                    if (m_senpaiObjects[i] != null)
                    {
                        Destroy(m_senpaiObjects[i]);
                    }
                }

                // Item handling runs whether or not a character sits in the area.
                Item testItem = GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea;
                if (testItem != null)
                {
                    //Large Window hack
                    if (testItem.ItemIndex == 52
                        && charSpot != null && charSpot.parent != null)
                    {
                        UtilityLib.SafeSetActive(charSpot.parent.FindChild("white table"), true);
                    }

                    // Small areas show their table only for tabled items, drawn 10 below the item:
                    // item 2 in area 2 gives -5 - 15000 - 10 = -15015.
                    if (i < m_areaTables.Length)
                    {
                        m_areaTables[i].gameObject.SetActive(testItem.IsTabled);
                        if (testItem.IsTabled)
                        {
                            SpriteRenderer testRend = m_areaTables[i].GetComponent<SpriteRenderer>();
                            if (testRend != null)
                            {
                                testRend.sortingOrder = GameScene.m_itemSortingOrder[testItem.ItemIndex]
                                + GameScene.m_areaSortingOrder[i] - 10;
                            }
                        }

                    }

                    // A filled large area hides the tables of small areas 3 and 4 (large1) or 8
                    // and 9 (large2).
                    if (i == 10)
                    {
                        m_areaTables[3].gameObject.SetActive(false);
                        m_areaTables[4].gameObject.SetActive(false);
                    }
                    else if (i == 11)
                    {
                        m_areaTables[8].gameObject.SetActive(false);
                        m_areaTables[9].gameObject.SetActive(false);
                    }

                    // The item sprite takes offset, scale and base order from the per-item tables
                    // plus the area offset; item 42 keeps x at -1 while y and z are forced
                    // positive.
                    if (i < m_areaItemTransforms.Length)
                    {
                        Vector3 localPos = m_areaItemTransforms[i].localPosition;
                        localPos.x = GameScene.m_itemLocalPos[testItem.ItemIndex].x;
                        localPos.y = GameScene.m_itemLocalPos[testItem.ItemIndex].y;
                        m_areaItemTransforms[i].localPosition = localPos;

                        Vector3 localScale = m_areaItemTransforms[i].localScale;

                        localScale = Vector3.one * GameScene.m_itemScale[testItem.ItemIndex];

                        if (testItem.ItemIndex == 42)
                        {
                            localScale.x = -1;
                        }

                        localScale.y = Mathf.Abs(localScale.y);
                        localScale.z = Mathf.Abs(localScale.z);

                        m_areaItemTransforms[i].localScale = localScale;

                        m_areaItemRenderers[i].sortingOrder = GameScene.m_itemSortingOrder[testItem.ItemIndex] + GameScene.m_areaSortingOrder[i];
                        m_areaItemRenderers[i].sprite = testItem.GetSprite;
                        m_areaItemRenderers[i].enabled = true;
                    }

                    //This sets the local position of the character spots standing
                    if (testItem.ItemIndex == 9 || testItem.ItemIndex == 10)
                    {
                        // Per-item spot offsets override the reset above: items 9 and 10 use (30,
                        // -70), item 1 (0, -70), item 4 (120, 40).
                        m_areaCharacterSpots[i].localPosition = new Vector3(30f, -70f, 0f);
                    }
                    else if (testItem.ItemIndex == 1)
                    {
                        m_areaCharacterSpots[i].localPosition = new Vector3(0f, -70f, 0f);
                    }
                    else if (testItem.ItemIndex == 4)
                    {
                        m_areaCharacterSpots[i].localPosition = new Vector3(120f, 40f, 0f);
                    }

                    // In themes 9 and 10 a tabled item moves the spot again: theme 9 uses (20, 10)
                    // for areas 0 to 4 and (50, 50) for 5 to 9, theme 10 the reverse.
                    if (GameManager.Instance.GetCafe.CafeTheme == 9)
                    {
                        if (testItem.IsTabled)
                        {
                            if (i < 5)
                            {
                                m_areaCharacterSpots[i].localPosition = new Vector3(20f, 10f, 0f);
                            }
                            else if (i < 10)
                            {
                                m_areaCharacterSpots[i].localPosition = new Vector3(50f, 50f, 0f);
                            }
                        }
                    }
                    else if (GameManager.Instance.GetCafe.CafeTheme == 10)
                    {
                        if (testItem.IsTabled)
                        {
                            if (i < 5)
                            {
                                m_areaCharacterSpots[i].localPosition = new Vector3(50f, 50f, 0f);
                            }
                            else if (i < 10)
                            {
                                m_areaCharacterSpots[i].localPosition = new Vector3(20f, 10f, 0f);
                            }
                        }
                    }

                    // Items 17 to 19 put the spot at (95, -50) and the table 10 below the item.
                    if (testItem.ItemIndex == 17
                        || testItem.ItemIndex == 18
                        || testItem.ItemIndex == 19)
                    {
                        m_areaCharacterSpots[i].localPosition = new Vector3(95f, -50f, 0f);
                        SpriteRenderer testRend = m_areaTables[i].GetComponent<SpriteRenderer>();
                        if (testRend != null)
                        {
                            testRend.sortingOrder = GameScene.m_itemSortingOrder[testItem.ItemIndex] + GameScene.m_areaSortingOrder[i] - 10;
                        }
                    }

                    // When the seated character's favorite is one of items 1, 2, 38, 43 or 50 and
                    // that item is here, the item sprite is hidden.
                    if (charIndex != -1)
                    {
                        //hide transform with the same index as the senpai's favorite
                        if (testItem.ItemIndex == 1
                        || testItem.ItemIndex == 2
                        || testItem.ItemIndex == 38
                        || testItem.ItemIndex == 43
                        || testItem.ItemIndex == 50
                            )
                        {
                            if(CharacterManager.Instance.CharacterList[charIndex].FavoriteItemIndex == testItem.ItemIndex)
                            {
                                m_areaItemTransforms[i].gameObject.SetActive(false);
                            }
                        }
                    }
                }
                else
                {
                    if (i == 10)
                    {
                        m_areaTransforms[10].gameObject.SetActive(false);
                    }
                    if (i == 11)
                    {
                        m_areaTransforms[11].gameObject.SetActive(false);
                    }

                    if (i < m_areaTransforms.Length)
                    {
                        m_areaTransforms[i].gameObject.SetActive(true);
                    }
                    // Empty small areas show their bare table at -10 plus the area offset, and the
                    // item sprite is cleared.
                    if (i < m_areaTables.Length)
                    {
                        m_areaTables[i].gameObject.SetActive(true);
                        SpriteRenderer testRend = m_areaTables[i].GetComponent<SpriteRenderer>();
                        if (testRend != null)
                        {
                            testRend.sortingOrder = -10 + GameScene.m_areaSortingOrder[i];
                        }
                    }

                    if (i < m_areaItemRenderers.Length && m_areaItemRenderers[i] != null)
                    {
                        m_areaItemRenderers[i].enabled = false;
                        m_areaItemRenderers[i].sprite = null;
                    }
                        
                    

                    if (m_areaCharacterSpots[i] != null)
                    {
                        m_areaCharacterSpots[i].localPosition = Vector3.zero;
                    }
                }
            }
        }

        // Rechecks the corner glow after heart values may have changed.
        _CheckCafeLoveMode();

        // An unexpanded cafe hides areas 5 to 9 and 11, keeping 0 to 4 and large1.
        if (!GameManager.Instance.GetCafe.IsCafeExpanded)
        {
            if (m_areaTransforms != null)
            {
                for (int i = 5; i < m_areaTransforms.Length; ++i)
                {
                    if (i < m_areaTransforms.Length)
                    {
                        if (i != 10 && i != 12)
                        {
                            if (m_areaTransforms[i] != null)
                            {
                                m_areaTransforms[i].gameObject.SetActive(false);
                            }
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// The glow shows only when every character has more than 20 heart segments; the first at 20 or
    /// below turns it off, and an empty character list leaves it on. List positions are passed as
    /// character indices.
    /// </summary>
    private void _CheckCafeLoveMode()
    {
        bool glowCheck = true;
        for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; ++i)
        {
            if (DataManager.Instance.GetSenpaiHeartSegments(i) <= 20)
            {
                glowCheck = false;
                break;
            }
        }

        UtilityLib.SafeSetActive(m_interLeftGlowObj, glowCheck);
        UtilityLib.SafeSetActive(m_interRightGlowObj, glowCheck);
    }

    private void _OnPausePress()
    {
        if (m_currState != SceneState.RUNNING)
        {
            return;
        }


    }

    /// <summary>
    /// Blocked while a tutorial step is active. Otherwise hides the interaction, menu and sales
    /// buttons and opens InteractionHUD with the character objects; WillCloseMenu keeps the menu
    /// closed on return.
    /// </summary>
    private void _OnInterActionButtonPress()
    {
        if (DataManager.Instance != null
            && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial)
            && GameParam.CurrentTutorialState != GameParam.TutorialState.NONE)
        {
            return;
        }
        if (SceneManager.Instance != null)
        {
            GameParam.WillCloseMenu = true;
            if (m_interactionObj != null)
            {
                m_interactionObj.SetActive(false);
            }
            m_menuButton.transform.gameObject.SetActive(false);
            m_salesButton.transform.parent.gameObject.SetActive(false);
            SceneManager.Instance.SetCurrentSceneChild<InteractionHUD>(m_senpaiObjects);
        }
    }

    /// <summary>
    /// Opens the menu: logs the screen, moves the pointer to the shop anchor at WAIT_GO_TO_SHOP,
    /// disables map buttons, sets the daily badge, disables HUD buttons, prepares the ad button and
    /// freezes character animations until _OnBackToGameButtonPress resumes them.
    /// </summary>
    private void _OnMenuButtonPress()
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Menu Screen");
        }

        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_SHOP && m_fingerObj != null)
        {
            m_fingerObj.transform.parent = m_fingerTrans1;
        }

        if (m_menuObj != null)
        {
            m_menuObj.SetActive(true);
            foreach (UIButton button in m_areaButtons)
            {
                button.IsEnabled = false;
            }
        }
        UtilityLib.SafeSetActive(m_exclamationObj, false);

        //daily rewards
        if (GameParam.IsNewDayRewards ||
                (PlayerPrefs.HasKey("hasReceivedDaily")
                && PlayerPrefs.GetInt("hasReceivedDaily") == 0))
        {
            // The badge shows when a new day's rewards are flagged or hasReceivedDaily is stored
            // as 0, and the clock has not gone backwards.
            if (SceneManager.Instance != null && !DataManager.Instance.IsTimeNegative())
            {
                UtilityLib.SafeSetActive(m_exclamationObj, true);
            }
        }

        m_menuButton.IsEnabled = false;
        m_salesButton.IsEnabled = false;
        m_interactionObj.SetActive(false);

        // The ad button starts collapsed at y 90 on every open. With a video ready it shows on two
        // of four random outcomes (2 or 3), never during a tutorial; without one it is hidden and
        // AdManager is asked to fetch.
        if (m_adButtonTransform != null)
        {
            Vector3 offset = m_adButtonTransform.localPosition;
            offset.y = 90f;
            m_adButtonTransform.localPosition = offset;

            if (PRIRORA.Ads.AdManager.Instance.IsRewardedVideoAvailable())
            {
                offset = m_adButtonTransform.localPosition;
                offset.x += 5f;
                

                int randResult = Random.Range(0, 4);
                m_adButtonTransform.gameObject.SetActive((randResult>=2)
                    && GameParam.CurrentTutorialState == GameParam.TutorialState.NONE);

                UIButton adButton = UILib.AddDefaultButton(m_adButtonTransform, (_OnAdButtonPress));
                adButton.SetAnimation(UIButton.HoverAnimTypes.NONE);
            }
            else
            {
                m_adButtonTransform.gameObject.SetActive(false);
                PRIRORA.Ads.AdManager.Instance.FetchRewardedVideo();
            }
        }

        SetSenpaiAnimations(false);
    }

    /// <summary>
    /// The device back key takes the full path: cancel a pending equip or ask to quit when the menu
    /// is closed, otherwise close the menu.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        _OnBackToGameButtonPress(false);
    }

    /// <summary>
    /// Returns the map to idle: closes the menu, re-enables map buttons, restores coins, gems and
    /// menu button, shows sales only for a non-empty sales list, updates the interaction button and
    /// resumes animations. With isUnpause false and the menu closed it first cancels a pending
    /// equip or asks to quit. Does nothing before the tutorial ends.
    /// </summary>
    private void _OnBackToGameButtonPress(bool isUnpause = false)
    {
        if (DataManager.Instance != null 
            && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }
        

        if (m_menuObj != null)
        {
            if (!isUnpause && !m_menuObj.activeInHierarchy)
            {
                // Mirrors the equip back button built in _InitializeAreaReferences.
                if (GameParam.s_equipItemIndex != -1)
                {
                    m_backButtonObj.SetActive(false);

                    if (m_areaCircleRenderers != null)
                    {
                        foreach (SVGRenderer rend in m_areaCircleRenderers)
                        {
                            if (rend != null)
                            {
                                rend.enabled = false;
                            }
                        }
                    }
                    UIManager.IsActive = false;

                    if (m_equipModeObjs != null)
                    {
                        foreach (GameObject obj in m_equipModeObjs)
                        {
                            if (obj != null)
                            {
                                obj.SetActive(true);
                            }
                        }
                    }

                    if (GameParam.s_shopSelectedIndex == -1)
                    {
                        _OnChangeScreen<InventoryScene>(GameParam.s_equipItemIndex);
                    }
                    else
                    {
                        _OnChangeScreen<ShopScene>(GameParam.s_shopSelectedIndex);
                        GameParam.s_shopSelectedIndex = -1;
                    }

                    GameParam.s_equipItemIndex = -1;
                }
                else if(SceneManager.Instance != null)
                {
                    GameParam.WillCloseMenu = true;
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                    (new object[]{GenericScene.SetupType.QUIT_APPLICATION,
                                "Exit game?", "Are you sure you want to exit the game?"});

                    if (SoundManager.Instance != null)
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                    }
                }
            }

            // The cancel sound plays only when the player closes a visible menu.
            if(m_menuObj.activeSelf && !isUnpause)
            {
                if(SoundManager.Instance!=null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
                }
            }

            m_menuObj.SetActive(false);
        }
        foreach (UIButton button in m_areaButtons)
        {
            button.IsEnabled = true;
        }
        m_coinTextMesh.transform.parent.gameObject.SetActive(true);
        m_gemTextMesh.transform.parent.gameObject.SetActive(true);

        m_menuButton.transform.gameObject.SetActive(true);
        if(GameManager.Instance != null
            && GameManager.Instance.GetCafe.SalesListArea != null
            && GameManager.Instance.GetCafe.SalesListArea.Count > 0)
        {
            m_salesButton.transform.parent.gameObject.SetActive(true);
        }

        m_menuButton.IsEnabled = true;
        m_salesButton.IsEnabled = true;

        // Same test as _UpdateScreen: the button shows when any seated character has InterestLevel
        // 4.
        if (m_interactionObj != null)
        {
            bool activateCheck = false;
            if (GameManager.Instance != null)
            {
                foreach (Area area in GameManager.Instance.GetCafe.CurrentAreaArray)
                {
                    if (area != null && area.CharacterIndexInArea != -1)
                    {
                        Character tChar = CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea);
                        if (tChar != null && tChar.InterestLevel == 4)
                        {
                            activateCheck = true;
                            break;
                        }
                    }
                }
            }

            m_interactionObj.SetActive(activateCheck);
        }

        SetSenpaiAnimations(true);
    }

    /// <summary>
    /// Two-step button: a press below y 215 slides it to 215 over 0.5 seconds, and a press at 215
    /// or above opens AdPopUpScene.
    /// </summary>
    private void _OnAdButtonPress()
    {
        if (m_adButtonTransform == null)
        {
            return;
        }

        if (m_adButtonTransform.localPosition.y < 215f)
        {
            Vector3 tOffset = m_adButtonTransform.localPosition;
            tOffset.y = 215f;
            AnimationLib.LerpLocalPosGameObject(m_adButtonTransform.gameObject, tOffset, 0.5f);
        }
        else
        {
            _OnChangeScreen<AdPopUpScene>();
        }
    }

    /// <summary>
    /// Switches to child scene T behind a fade-in, closing the menu and re-enabling map buttons
    /// while the screen is black. Works only in RUNNING. Before the tutorial ends only ShopScene at
    /// WAIT_GO_TO_SHOP and InventoryScene at WAIT_GO_TO_INVENTORY or EQUIP_COFFEE_TEXT go through;
    /// other calls only hide the interaction button.
    /// </summary>
    private void _OnChangeScreen<T>(params object[] param) where T : Scene, new()
    {
        if (m_currState != SceneState.RUNNING)
        {
            return;
        }

        m_interactionObj.SetActive(false);

        if ((bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            UIManager.IsActive = false;
            TransitionAnimationManager.StartTransition
            (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            () =>
            {
                if (m_menuObj != null)
                {
                    m_menuObj.SetActive(false);
                    foreach (UIButton button in m_areaButtons)
                    {
                        button.IsEnabled = true;
                    }
                }
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<T>(param);
                }
            });
        }
        else if(GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_SHOP && new T() is ShopScene )
        {
            // new T() builds an instance only to test its type, which the new() constraint allows.
            UIManager.IsActive = false;
            TransitionAnimationManager.StartTransition
            (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            () =>
            {
                if (m_menuObj != null)
                {
                    m_menuObj.SetActive(false);
                    foreach (UIButton button in m_areaButtons)
                    {
                        button.IsEnabled = true;
                    }
                }
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<T>(param);
                }
            });
        }
        else if(( GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY 
            && new T() is InventoryScene )
         || (GameParam.CurrentTutorialState == GameParam.TutorialState.EQUIP_COFFEE_TEXT
            && new T() is InventoryScene))
        {
            UIManager.IsActive = false;
            TransitionAnimationManager.StartTransition
            (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            () =>
            {
                if (m_menuObj != null)
                {
                    m_menuObj.SetActive(false);
                    foreach (UIButton button in m_areaButtons)
                    {
                        button.IsEnabled = true;
                    }
                }
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<T>(param);
                }
            });
        }
    }

    /// <summary>
    /// WillCloseMenu brings the map back with the menu closed.
    /// </summary>
    private void _OnSalesButtonPress()
    {
        GameParam.WillCloseMenu = true;
        _OnChangeScreen<SalesScene>();
    }

    private void _OnNotesButtonPress()
    {
        GameParam.WillCloseMenu = true;
        _OnChangeScreen<NotesScene>();
    }

    /// <summary>
    /// Hides coins, gems, menu and sales after requesting the scene change;
    /// _OnBackToGameButtonPress restores them. During the tutorial it stops right after the
    /// request, which _OnChangeScreen ignores then.
    /// </summary>
    private void _OnPhotoButtonPress()
    {
        _OnChangeScreen<PictureSaveScene>();

        if (DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }
        m_coinTextMesh.transform.parent.gameObject.SetActive(false);
        m_gemTextMesh.transform.parent.gameObject.SetActive(false);
        m_menuButton.transform.gameObject.SetActive(false);
        m_salesButton.transform.parent.gameObject.SetActive(false);

        m_interactionObj.SetActive(false);


        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// With rewards pending and a sane clock it resets the HUD, starts an internet check when
    /// offline and opens DailyScene at once without a fade; otherwise DailyMenuScene opens through
    /// _OnChangeScreen.
    /// </summary>
    private void _OnDailyButtonPress()
    {
        if (DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        if (GameParam.IsNewDayRewards ||
                (PlayerPrefs.HasKey("hasReceivedDaily")
                && PlayerPrefs.GetInt("hasReceivedDaily") == 0))
        {
            if (SceneManager.Instance != null && !DataManager.Instance.IsTimeNegative())
            {
                _OnBackToGameButtonPress(true);
                if(!GameParam.IsInternetAvailable && Main.Instance != null)
                {
                    Main.Instance.StartCoroutine(Main.Instance.CheckIfInternetAvailable());
                }
                SceneManager.Instance.SetCurrentSceneChild<DailyScene>();
            }
            else
            {
                _OnChangeScreen<DailyMenuScene>();
            }
        }
        else
        {
            _OnChangeScreen<DailyMenuScene>();
        }
    }

    /// <summary>
    /// SenpaiScene is told to run the costume tutorial when the "new" ribbon is visible.
    /// </summary>
    private void _OnSenpaiButtonPress()
    {
        if(DatabaseManager.Instance != null && m_newRibbonObj!=null)
        {
            GameParam.IsCostumeTutorial = m_newRibbonObj.activeSelf;
        }
        _OnChangeScreen<SenpaiScene>();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        
    }

    private void _OnShopButtonPress()
    {
        _OnChangeScreen<ShopScene>();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        
    }

    private void _OnInventoryButtonPress()
    {
        _OnChangeScreen<InventoryScene>();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnThemeButtonPress()
    {
        _OnChangeScreen<ThemeScene>();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnProgressButtonPress()
    {
        _OnChangeScreen<CollectionScene>();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnRedeemButtonPress()
    {
        _OnChangeScreen<ReferralScene>();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnSaveBackupButtonPress()
    {
        _OnChangeScreen<SaveDataScene>();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    private void _OnOptionsPress()
    {
        _OnChangeScreen<OptionsScene>();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// Enables or disables the Animator on every character object; false freezes them while the
    /// menu or a character screen is up.
    /// </summary>
    public void SetSenpaiAnimations(bool play)
    {
        if (m_senpaiObjects != null)
        {
            foreach (GameObject spot in m_senpaiObjects)
            {
                if (spot != null)
                {
                    Animator anim = spot.GetComponent<Animator>();
                    if (anim != null)
                    {
                        anim.enabled = play;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refreshes HUD details after state changes: mail icon, interaction button, daily shortcut,
    /// heart row, cafe name, theme label and counters.
    /// </summary>
    private void _UpdateScreen()
    {
        _RepositionTakePhotoButton();

        _UpdateMailSprite();

        if (m_interactionObj != null)
        {
            bool activateCheck = false;
            if (GameManager.Instance != null)
            {
                foreach (Area area in GameManager.Instance.GetCafe.CurrentAreaArray)
                {
                    if (area != null && area.CharacterIndexInArea != -1)
                    {
                        Character tChar = CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea);
                        if(tChar != null && tChar.InterestLevel == 4)
                        {
                            activateCheck = true;
                            break;
                        }
                    }
                }
                
            }

            m_interactionObj.SetActive(activateCheck);
        }

        // The shortcut's parent is hidden first and shown only when rewards are pending, the clock
        // is sane and the tutorial is done.
        if(m_dailyButton != null)
        {
            UtilityLib.SafeSetActive(m_dailyButton.transform.parent, false);
            if (GameParam.IsNewDayRewards ||
                (PlayerPrefs.HasKey("hasReceivedDaily")
                && PlayerPrefs.GetInt("hasReceivedDaily") == 0))
            {
                if (SceneManager.Instance != null && !DataManager.Instance.IsTimeNegative()
                    && DataManager.Instance != null
                    && (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    UtilityLib.SafeSetActive(m_dailyButton.transform.parent, true);
                }
            }
        }

        if (m_menuObj != null)
        {
            Transform tMenuTrans = m_menuObj.transform;
            Transform infoTrans = tMenuTrans.FindChild("info root");
            if (infoTrans != null)
            {
                // Sums InterestLevel + 1 over all characters, divides by 26 and rounds; children
                // named 0 to 4 show when their index is below the result. A sum of 78 gives 3, so
                // children 0 to 2 show.
                float avInterestLvl = 0;
                foreach (Character tC in CharacterManager.Instance.CharacterList)
                {
                    if (tC != null)
                    {
                        avInterestLvl += (tC.InterestLevel + 1);
                    }
                }
                int numHeart = Mathf.RoundToInt(avInterestLvl / 26f);
                for (int i = 0; i < 5; ++i)
                {
                    UtilityLib.SafeSetActive(infoTrans.FindChild(i.ToString()), (i < numHeart));
                }

                // The label is the stored cafe name followed by " Cafe".
                string campusName = " Cafe";

                UtilityLib.ChangeText(infoTrans.FindChild("text"),
                    DataManager.Instance.Get(DataManager.DataID.CafeName).ToString() + campusName);
            }
            
            if(DataManager.Instance != null)
            {
                if((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
                {
                    UtilityLib.ChangeText(m_themeButtonMesh, "Cafe Theme");
                }
                else
                {
                    UtilityLib.ChangeText(m_themeButtonMesh, "Upgrade Cafe");
                }
            }
        }

        _UpdateCounts();
    }

    /// <summary>
    /// Refreshes the closet ribbon, the coin and gem labels clamped to 0 and their maxima, and the
    /// sales container. With isFirst false and a numeric label it animates from the shown value to
    /// the new one over one second, such as 120 to 150; every call in this class uses the default,
    /// so here the labels are set directly.
    /// </summary>
    public void _UpdateCounts(bool isFirst=true)
    {
        if(DatabaseManager.Instance!=null)
        {
            bool hasNewCost = false;
            hasNewCost = (DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_CLOSET_TUTORIAL) == 0);
            m_newRibbonObj.SetActive(hasNewCost);
        }

        if (m_coinTextMesh != null)
        {
            int oldCoins = -1;
            // The value from DataManager is unboxed as SecureInt and converted to int before
            // clamping.
            if (int.TryParse(m_coinTextMesh.text, out oldCoins)
                && !isFirst)
            {
                AnimationLib.CountAnimation(m_coinTextMesh, oldCoins,
                Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins),
                0, GameParam.MAX_COINS), 1f);
            }
            else
            {
                m_coinTextMesh.text =
                    Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins),
                    0, GameParam.MAX_COINS).ToString();
            }
        }

        if (m_gemTextMesh != null)
        {
            int oldGems = -1;
            if (int.TryParse(m_gemTextMesh.text, out oldGems)
                && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, oldGems,
                Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems),
                0, GameParam.MAX_GEMS), 1f);
            }
            else
            {
                m_gemTextMesh.text =
                    Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems),
                    0, GameParam.MAX_GEMS).ToString();
            }
        }

        // The sales container follows the sales list: shown when it has entries, hidden otherwise.
        if (GameManager.Instance != null)
        {
            if (GameManager.Instance.GetCafe.SalesListArea != null
            && GameManager.Instance.GetCafe.SalesListArea.Count > 0)
            {
                m_salesButton.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                m_salesButton.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Enters equip mode: hides the menu, HUD groups and interaction button, shows the back button
    /// and enables the circles valid for the pending choice. Coffee enables stand circle 12, plus
    /// 13 when the cafe is expanded.
    /// </summary>
    private void _StartEquipMode()
    {
        if (m_menuObj != null)
        {
            m_menuObj.SetActive(false);
        }
        if (m_equipModeObjs != null)
        {
            foreach (GameObject obj in m_equipModeObjs)
            {
                if (obj != null)
                {
                    obj.SetActive(false);
                }
            }
        }
        m_interactionObj.SetActive(false);

        if (m_backButtonObj != null)
        {
            m_backButtonObj.SetActive(true);
        }
        
        bool expandCafe = GameManager.Instance.GetCafe.IsCafeExpanded;
        if (GameParam.s_isCoffeeEquip)
        {
            if (m_areaCircleRenderers != null)
            {
                m_areaCircleRenderers[12].enabled = true;
                if (expandCafe)
                {
                    m_areaCircleRenderers[13].enabled = true;
                }
            }
        }
        else
        {
            // ItemSize 2 marks a large item. Small items light circles 0 to 4, plus 5 to 9 when
            // expanded; large items light area 10, plus 11 when expanded. Circles not set here
            // stay as they were.
            Item item = GameManager.Instance.GetCafe.ItemList[(int)GameParam.s_equipItemIndex];
            bool isLargeItem = item.ItemSize == 2;

            if (m_areaCircleRenderers != null)
            {
                for (int i = 0; i < m_areaCircleRenderers.Length; ++i)
                {
                    if(m_areaCircleRenderers[i]==null)
                    {
                        continue;
                    }

                    if (i < 10)
                    {
                        if (i < 5 || expandCafe)
                        {
                            m_areaCircleRenderers[i].enabled = !isLargeItem;
                        }
                    }
                    else if (i > 11)
                    {
                        m_areaCircleRenderers[i].enabled = false;
                    }
                    else if (i == 10 || expandCafe)
                    {
                        m_areaCircleRenderers[i].enabled = isLargeItem;
                    }
                        
                }
            }
        }
    }

    /// <summary>
    /// Central tap handler: 0 to 11 are areas, 12 and 13 stands, 14 to 17 large-area seats. It
    /// opens a character when nothing is pending, opens the coffee popup from a stand, or places
    /// the pending coffee or item and returns to inventory or shop. Taps are ignored while another
    /// scene is current, the menu is open, or a tutorial step other than the two equip steps is
    /// active.
    /// </summary>
    private void _OnAreaButtonPress(int index)
    {
        if (index < 0)
        {
            return;
        }

        if(SceneManager.Instance != null && !(SceneManager.Instance.CurrentScene is GameScene))
        {
            return;
        }
        if(m_menuObj.activeSelf)
        {
            return;
        }
        if(DataManager.Instance != null
            && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial)
        && GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_EQUIP_TEA2 
        && GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_EQUIP_COFFEE)
        {
            return;
        }

        bool expandCafe = GameManager.Instance.GetCafe.IsCafeExpanded;

        // Coffee equip or nothing pending: area taps open characters and stand taps handle coffee.
        if (GameParam.s_isCoffeeEquip || GameParam.s_equipItemIndex == -1)
        {
            if (index < 12)
            {
                Area[] areaArr = GameManager.Instance.GetCafe.CurrentAreaArray;
                int charIndex = areaArr[index].CharacterIndexInArea;
                // For a large area with nobody in its first seat, the second seat is checked (10
                // maps to 12, 11 to 13).
                if (index>9 && charIndex == -1 && index+2 < 14)
                {
                    charIndex = areaArr[index+2].CharacterIndexInArea;
                }

                if (charIndex != -1)
                {
                    SetSenpaiAnimations(false);
                    // A birthday character opens BirthdayScene instead; IsFromCafe marks the
                    // origin for SenpaiScene.
                    if(charIndex == m_bdayCharIndex)
                    {
                        _OnBdayButtonPress();
                    }
                    else
                    {
                        GameParam.IsFromCafe = true;
                        _OnChangeScreen<SenpaiScene>(charIndex);
                    }
                }
                return;
            }
            else if (index > 13 && index <= 17)
            {
                // Seat buttons map into the area array: 14 to 10, 15 to 12, 16 to 11, 17 to 13.
                int tIndex = -1;

                switch (index)
                {
                    case 14:
                        tIndex = GameManager.Instance.GetCafe.CurrentAreaArray[10].CharacterIndexInArea;
                        break;
                    case 15:
                        tIndex = GameManager.Instance.GetCafe.CurrentAreaArray[12].CharacterIndexInArea;
                        break;
                    case 16:
                        tIndex = GameManager.Instance.GetCafe.CurrentAreaArray[11].CharacterIndexInArea;
                        break;
                    case 17:
                        tIndex = GameManager.Instance.GetCafe.CurrentAreaArray[13].CharacterIndexInArea;
                        break;

                }

                if (tIndex != -1)
                {
                    SetSenpaiAnimations(false);
                    if (tIndex == m_bdayCharIndex)
                    {
                        _OnBdayButtonPress();
                    }
                    else
                    {
                        GameParam.IsFromCafe = true;
                        _OnChangeScreen<SenpaiScene>(tIndex);
                    }
                }
                return;
            }
            else
            {
                // With nothing pending a stand opens EquipCoffeeScene. In themes 1, 4, 5, 6 and 10
                // the stands trade places first, so in theme 1 a tap on 12 becomes 13 and opens
                // slot 1.
                if (GameParam.s_equipItemIndex == -1)
                {
                    switch (GameManager.Instance.GetCafe.CafeTheme)
                    {
                        //PrefabID.THEME2_ROOT:
                        case 1:
                        //PrefabID.THEME5_ROOT:
                        case 4:
                        //PrefabID.THEME6_ROOT:
                        case 5:
                        //PrefabID.THEME7_ROOT:
                        case 6:
                        //PrefabID.THEME11_ROOT:
                        case 10:
                            if (index == 13)
                            {
                                index = 12;
                            }
                            else
                            {
                                index = 13;
                            }
                            break;
                    }
                    if(SceneManager.Instance != null)
                    {
                        SceneManager.Instance.SetCurrentSceneChild<EquipCoffeeScene>(m_equipPopupTrans, index - 12);
                    }
                    return;
                }
                else
                {
                    if(GameManager.Instance != null)
                    {
                        // Coffee from the inventory uses one unit unless it is coffee 0, and the
                        // slot is swapped when IsThemeReversed holds for the equipped theme: stand
                        // 13 gives slot 1, or slot 0 in a reversed theme.
                        Coffee testCoffee = GameManager.Instance.GetCafe.CoffeeList[(int)GameParam.s_equipItemIndex];
                        if (GameParam.s_equipItemIndex != 0)
                        {
                            testCoffee.SubCount(); 
                        }

                        int coffeeIndex = index - 12;

                        if(DataManager.Instance != null)
                        {
                            bool hasCoffeeInterchange = GameDatabase.IsThemeReversed(DataManager.Instance.GetEquippedTheme());
                            if (hasCoffeeInterchange)
                            {
                                if (coffeeIndex == 1)
                                {
                                    coffeeIndex = 0;
                                }
                                else if (coffeeIndex == 0)
                                {
                                    coffeeIndex = 1;
                                }
                            }
                        }

                        

                        GameManager.Instance.GetCafe.SetCoffee(testCoffee, coffeeIndex);
                        DataManager.Instance.SaveToDevice();

                        // Placing coffee 4 leaves index 0 pending instead of clearing it.
                        if(GameParam.s_equipItemIndex == 4)
                        {
                            GameParam.s_equipItemIndex = 0;
                        }
                        else
                        {
                            GameParam.s_equipItemIndex = -1;
                        }
                    }

                }
            }
        }
        else
        {
            if (GameParam.s_equipItemIndex == -1)
            {
                if (GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea != -1)
                {
                    SetSenpaiAnimations(false);

                    if(GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea == m_bdayCharIndex)
                    {
                        _OnBdayButtonPress();
                    }
                    else
                    {
                        GameParam.IsFromCafe = true;
                        _OnChangeScreen<SenpaiScene>(GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea);
                    }
                }
                
                return;
            }

            //Prevent item equip on area D
            if (!expandCafe
               && index > 4
               && index != 14 && index != 15 && index != 10)
            {
                // Without expansion only areas 0 to 4, large1 (10) and its seats 14 and 15 take
                // items; a tap on area 7 is ignored.
                return;
            }

            Item item = GameManager.Instance.GetCafe.ItemList[(int)GameParam.s_equipItemIndex];
            // A large item is redirected to a large area: small 3 or 4 and seats 14 or 15 become
            // 10, small 8 or 9 and seats 16 or 17 become 11, and 10 or 11 stay. Other small areas
            // and the stands reject it. A small item is accepted only on 0 to 9.
            bool isLargeItem = item.ItemSize == 2;

            //got a large item
            if (isLargeItem)
            {
                //left side, preliminarily place it in remapped area index 10
                if (index < 10)
                {
                    if (index == 3 || index == 4)
                    {
                        index = 10;
                    }
                    //right side, preliminarily place it in remapped area index 11
                    else if (index == 8 || index == 9)
                    {
                        index = 11;
                    }
                    else
                    {
                        return;
                    }
                }
                //if pointer is hovering on index gratear than 10
                else
                {
                    if (index == 12 || index == 13)
                    {
                        return;
                    }
                    //left side
                    else if (index == 14 || index == 15)
                    {
                        index = 10;
                    }
                    //right side
                    else if (index == 16 || index == 17)
                    {
                        index = 11;
                    }

                }
            }
            //not large item
            else
            {
                //if pointer is hovering on index greater than 9
                if (index < 0 || index > 9)
                {
                    return;
                }
            }

            // The placement is written and saved at once.
            GameManager.Instance.GetCafe.SetItemInArea(index, item);
            DataManager.Instance.SaveToDevice();

        }

        // Leaves equip mode visually for both coffee and item placement.
        if (m_areaCircleRenderers != null)
        {
            foreach (SVGRenderer rend in m_areaCircleRenderers)
            {
                if (rend != null)
                {
                    rend.enabled = false;
                }
            }
        }
        m_backButtonObj.SetActive(false);
        // Placing at WAIT_EQUIP_COFFEE advances to SUSPEND_GAME_TEXT, saves and shows the waiting
        // message, skipping the rebuild and return below. Placing at WAIT_EQUIP_TEA2 advances to
        // EQUIP_COFFEE_TEXT, which lets _OnChangeScreen open the inventory.
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_TEA2
            || GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_COFFEE)
        {
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_COFFEE)
            {
                GameParam.CurrentTutorialState = GameParam.TutorialState.SUSPEND_GAME_TEXT;

                if(DataManager.Instance!=null)
                {
                    DataManager.Instance.SaveToDevice();
                }

                SceneManager.Instance.SetCurrentSceneChild<GenericScene>
                        (new object[]{ GenericScene.SetupType.GENERIC_ONE, "Waiting Game",
                            "Great! It takes time before the customers visit. Suspend or close the app to wait. For this tutorial, reopen the app right away."});
                return;
            }
            else
            {
                GameParam.CurrentTutorialState = GameParam.TutorialState.EQUIP_COFFEE_TEXT;
            }

            
        }

        // Rebuilds the map with the new placement and blocks input while returning.
        RefreshAreas();
        UIManager.IsActive = false;

        // A half-second alpha change on the coin label from 0.99 to 1 whose end callback restores
        // the HUD groups, returns to inventory or shop and clears the pending item.
        AnimationBehavior animBehave =
        AnimationLib.LerpAlphaColorChange(m_coinTextMesh, 0.99f, 1f, 0.5f);
        animBehave.onEnd = () =>
        {
            if (m_equipModeObjs != null)
            {
                foreach (GameObject obj in m_equipModeObjs)
                {
                    if (obj != null)
                    {
                        obj.SetActive(true);
                    }
                }
            }

            if (GameParam.s_shopSelectedIndex == -1)
            {
                _OnChangeScreen<InventoryScene>(GameParam.s_equipItemIndex);
            }
            else
            {
                _OnChangeScreen<ShopScene>(GameParam.s_shopSelectedIndex);
                GameParam.s_shopSelectedIndex = -1;
            }

            GameParam.s_equipItemIndex = -1;
        };
    }

    /// <summary>
    /// Opens BirthdayScene for the character recorded by _UpdateCharactersAndItems.
    /// </summary>
    private void _OnBdayButtonPress()
    {
        if(SceneManager.Instance == null)
        {
            return;
        }

        SceneManager.Instance.SetCurrentSceneChild<BirthdayScene>(m_bdayCharIndex);
    }


    /// <summary>
    /// Shows the wifi stand once daily rewards are complete and plays wifiOn when internet is
    /// available.
    /// </summary>
    public void SetWifiObjectEnable()
    {
        if (m_wifiObject != null && DataManager.Instance != null && DataManager.Instance.HasCompletedDailyRewards)
        {
            m_wifiObject.SetActive(true);
            if (GameParam.IsInternetAvailable)
            {
                Animator anim = m_wifiObject.GetComponent<Animator>();
                if (anim != null)
                {
                    anim.Play("wifiOn");
                }
            }
        }
    }

    /// <summary>
    /// Accepts theme indices 0 to 11 and ignores others. Petals show for themes 9 and 10; the theme
    /// is stored on the cafe before the rebuild because _ResetTheme reads it to choose the prefab
    /// and stand layout.
    /// </summary>
    public void ResetTheme(int themeIndex)
    {
        if(themeIndex < 0 || themeIndex > 11)
        {
            return;
        }

        if(m_particlePetalRoot != null)
        {
            m_particlePetalRoot.SetActive(themeIndex == 9 || themeIndex == 10);
        }

        GameManager.Instance.GetCafe.CafeTheme = themeIndex;
        _ResetTheme();
    }

    /// <summary>
    /// Public entry that rebuilds characters and items with the star effect enabled.
    /// </summary>
    public void RefreshAreas()
    {
        _UpdateCharactersAndItems();
    }

    /// <summary>
    /// Only the upper bound is checked before IsFromCafe is set and the character screen opens.
    /// </summary>
    public void MoveToSenpaiScene(int charIndex)
    {
        if(CharacterManager.Instance == null)
        {
            return;
        }

        if (charIndex < CharacterManager.Instance.CharacterList.Count)
        {
            GameParam.IsFromCafe = true;
            _OnChangeScreen<SenpaiScene>(charIndex);
        }
    }

    /// <summary>
    /// switchToSmall true enables small areas 3 and 4 and disables large1 and its seats; false does
    /// the opposite. These helpers index the button lists by fixed positions, so every small, large
    /// and seat button must have been created.
    /// </summary>
    public void SmallOrLargeAreaButtonsLeft(bool switchToSmall)
    {
        m_smallAreaButtons[0].IsEnabled = switchToSmall;
        m_smallAreaButtons[1].IsEnabled = switchToSmall;
        m_largeAreaButtons[0].IsEnabled = !switchToSmall;
        m_splitAreaButtons[0].IsEnabled = !switchToSmall;
        m_splitAreaButtons[1].IsEnabled = !switchToSmall;
    }

    /// <summary>
    /// Right-side counterpart for areas 8, 9, large2 and seats 16 and 17.
    /// </summary>
    public void SmallOrLargeAreaButtonsRight(bool switchToSmall)
    {
        m_smallAreaButtons[2].IsEnabled = switchToSmall;
        m_smallAreaButtons[3].IsEnabled = switchToSmall;

        m_largeAreaButtons[1].IsEnabled = !switchToSmall;
        m_splitAreaButtons[2].IsEnabled = !switchToSmall;
        m_splitAreaButtons[3].IsEnabled = !switchToSmall;
    }

    /// <summary>
    /// Always disables the left small buttons; split true enables the seat buttons and disables
    /// large1, false the reverse.
    /// </summary>
    public void SplitLargeAreaButtonsLeft(bool split)
    {
        m_smallAreaButtons[0].IsEnabled = false;
        m_smallAreaButtons[1].IsEnabled = false;

        m_largeAreaButtons[0].IsEnabled = !split;
        m_splitAreaButtons[0].IsEnabled = split;
        m_splitAreaButtons[1].IsEnabled = split;
    }

    /// <summary>
    /// Right-side counterpart for areas 8, 9, large2 and seats 16 and 17.
    /// </summary>
    public void SplitLargeAreaButtonsRight(bool split)
    {
        m_smallAreaButtons[2].IsEnabled = false;
        m_smallAreaButtons[3].IsEnabled = false;

        m_largeAreaButtons[1].IsEnabled = !split;
        m_splitAreaButtons[2].IsEnabled = split;
        m_splitAreaButtons[3].IsEnabled = split;
    }

    /// <summary>
    /// Sets the left pair (areas 3 and 4) and right pair (areas 8 and 9) of small buttons
    /// independently.
    /// </summary>
    public void ActivateSmallAreaButtons(bool left, bool right)
    {
        if(left)
        {
            m_smallAreaButtons[0].IsEnabled = true;
            m_smallAreaButtons[1].IsEnabled = true;
        }
        else
        {
            m_smallAreaButtons[0].IsEnabled = false;
            m_smallAreaButtons[1].IsEnabled = false;
        }

        if (right)
        {
            m_smallAreaButtons[2].IsEnabled = true;
            m_smallAreaButtons[3].IsEnabled = true;
        }
        else
        {
            m_smallAreaButtons[2].IsEnabled =false;
            m_smallAreaButtons[3].IsEnabled = false;
        }
    }

    /// <summary>
    /// Sets the large1 and large2 area buttons independently.
    /// </summary>
    public void ActivateLargeAreaButtons(bool left, bool right)
    {
        if (left)
        {
            m_largeAreaButtons[0].IsEnabled = true;
        }
        else
        {
            m_largeAreaButtons[0].IsEnabled = false;
        }
        if (right)
        {
            m_largeAreaButtons[1].IsEnabled = true;
        }
        else
        {
            m_largeAreaButtons[1].IsEnabled = false;
        }
    }

    /// <summary>
    /// Sets the large1 seats (14, 15) and large2 seats (16, 17) independently.
    /// </summary>
    public void ActivateSplitAreaButtons(bool left, bool right)
    {
        if (left)
        {
            m_splitAreaButtons[0].IsEnabled = true;
            m_splitAreaButtons[1].IsEnabled = true;
        }
        else
        {
            m_splitAreaButtons[0].IsEnabled = false;
            m_splitAreaButtons[1].IsEnabled = false;
        }
        if (right)
        {
            m_splitAreaButtons[2].IsEnabled = true;
            m_splitAreaButtons[3].IsEnabled = true;
        }
        else
        {
            m_splitAreaButtons[2].IsEnabled = false;
            m_splitAreaButtons[3].IsEnabled = false;
        }
    }

    /// <summary>
    /// Coffee popup for one stand slot, drawn on the equip popup transform handed over by
    /// GameScene. It cycles through coffees 0 to 6 by arrows or swipes and equips, refills or jumps
    /// to the shop; cancel and the device back key hide it and exit.
    /// </summary>
    private class EquipCoffeeScene : Scene
    {
        private Transform m_root;

        /// <summary>
        /// Coffee now in the slot (coffee 0 when the slot is empty) and the coffee being shown.
        /// </summary>
        private Coffee m_toChange;
        private Coffee m_showing;

        private TextMesh m_labelMesh;

        /// <summary>
        /// CoffeeList index of the shown coffee, wrapping between 0 and 6.
        /// </summary>
        private int m_currIndex = 0;

        private SpriteRenderer m_rend;

        private TextMesh m_countMesh;

        private UIButton m_equipButton;

        /// <summary>
        /// Stand slot 0 or 1, passed by _OnAreaButtonPress.
        /// </summary>
        private int m_equipIndex;

        private Transform m_volumeTrans;

        /// <summary>
        /// False when a coffee other than 0 has no stock; the button then leads to the shop.
        /// </summary>
        private bool m_canEquip;

        /// <summary>
        /// Two text meshes with the same text, the second a child of the first; the pressed state
        /// hides the first one's renderer.
        /// </summary>
        private TextMesh m_equipMesh1;
        private TextMesh m_equipMesh2;

        public EquipCoffeeScene ()
        {
        }
        /// <summary>
        /// Expects exactly two parameters, the popup transform and the slot index; anything else
        /// leaves m_root null, so _HasInitializeScene stays false. Finds the popup parts, wires the
        /// buttons and draws the first coffee.
        /// </summary>
        protected override void _InitializeScene(params object[] param)
        {
            if(GoogleAnalyticsV3.instance != null)
            {
                GoogleAnalyticsV3.instance.LogScreen("Cafe Screen");
            }

            if(param == null || param.Length != 2)
            {
                return;
            }
            GameParam.WillCloseMenu = true;
            m_root = (Transform)param[0];
            m_equipIndex = (int)param[1];

            m_toChange = DataManager.Instance.GetEquippedCoffeeIndex()[m_equipIndex];
            if(m_toChange == null)
            {
                m_toChange = GameManager.Instance.GetCafe.CoffeeList[0];
            }
            m_currIndex = m_toChange.CoffeeIndex;

            m_root.gameObject.SetActive(true);

            UtilityLib.SetLossyScale(m_root.FindChild("bg"),
                 new Vector3(Screen.width, Screen.height, 1));

            Transform labelTrans = m_root.FindChild("popup/label");
            if (labelTrans != null)
            {
                m_labelMesh = labelTrans.GetComponent<TextMesh>();
            }

            Transform countTrans = m_root.FindChild("popup/count");
            if (countTrans != null)
            {
                m_countMesh = countTrans.GetComponent<TextMesh>();
            }

            m_volumeTrans = m_root.FindChild("loading/loading bar");

            Transform testTrans = m_root.FindChild("spriteObj");
            if (testTrans != null)
            {
                m_rend = testTrans.GetComponent<SpriteRenderer>();
            }

            Transform leftArrow = m_root.FindChild("left arrow");
            if(leftArrow != null)
            {
                UIButton testButton = UILib.AddDefaultButton(leftArrow, _OnPrevButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            }

            Transform rightArrow = m_root.FindChild("right arrow");
            if(rightArrow != null)
            {
                UIButton testButton = UILib.AddDefaultButton(rightArrow, _OnNextButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
            }

            Transform cancelButton = m_root.FindChild("cancel button");
            if (cancelButton != null)
            {
                // Cancel uses the same exit path as the device back key.
                UIButton testButton = UILib.AddDefaultButton(cancelButton, OnDeviceBackButtonPress);
                testButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
                Transform textTrans = cancelButton.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                // Released: text at y 5 and visible; pressed: text at y -3.48 with the outer
                // renderer hidden.
                testButton.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0, 5f, 0f);
                    textMesh.enabled = true;
                };

                testButton.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0f);
                    textMesh.enabled = false;
                };
            }

            Transform equipButton = m_root.FindChild("equip button");
            if(equipButton != null)
            {
                m_equipButton = UILib.AddDefaultButton(equipButton, _OnEquipButtonPress);
                m_equipButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                    null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
                Transform textTrans = equipButton.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                m_equipMesh1 = textTrans.GetComponent<TextMesh>();
                m_equipMesh2 = textTrans.GetChild(0).GetComponent<TextMesh>();

                m_equipButton.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0, 5f, 0f);
                    textMesh.enabled = true;
                };

                m_equipButton.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0f);
                    textMesh.enabled = false;
                };
            }

            _UpdateScreen();
        }

        /// <summary>
        /// Swipes are polled on every frame.
        /// </summary>
        protected override void _UpdateScene(float dt)
        {
            _DetectSwipes(dt);
        }

        /// <summary>
        /// Restores and redraws the popup when PreviousAnimation is NONE, then fades out; other
        /// returns leave it unchanged.
        /// </summary>
        protected override void _UnpauseScene()
        {
            if (TransitionAnimationManager.PreviousAnimation ==
                    TransitionAnimationManager.TransitionTypes.NONE)
            {
                UIManager.IsActive = true;
                m_root.gameObject.SetActive(true);
                _UpdateScreen();
                TransitionAnimationManager.StartTransition
                (TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
            }
        }

        /// <summary>
        /// Hides the popup and clears the equip button's hover state and pressed sprite before
        /// leaving.
        /// </summary>
        public override void OnDeviceBackButtonPress()
        {
            m_root.gameObject.SetActive(false);
            m_equipButton.NotifyButtonDownIsHovering(false);
            m_equipButton.SetUnpressedSprite(null);
            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        }

        protected override bool _HasInitializeScene()
        {
            if(m_root == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Coffee 0 shows no count and can always be equipped; others show "x N" and need N above
        /// 0. When the shown coffee is the slot's coffee the popup offers a refill, with bar width
        /// 500 × (1 − fill ratio), so 0.25 gives 375. Button text is Refill or Equip, or Shop Now
        /// without stock, and _OnEquipButtonPress reads that text.
        /// </summary>
        private void _UpdateScreen()
        {
            m_showing = GameManager.Instance.GetCafe.CoffeeList[m_currIndex];
            m_rend.sprite = m_showing.GetSprite;

            if (m_showing.CoffeeIndex == 0)
            {
                m_countMesh.text = string.Empty;
                m_canEquip = true;
            }
            else
            {
                m_countMesh.text = "x " + m_showing.Count;
                if(m_showing.Count==0)
                {
                    m_canEquip = false;
                }
                else
                {
                    m_canEquip = true;
                }
            }

            if (m_showing.CoffeeIndex == m_toChange.CoffeeIndex)
            {
                m_labelMesh.text = "Refill " + m_showing.CoffeeName + "?";
                m_volumeTrans.parent.gameObject.SetActive(true);

                float volP = Mathf.Clamp(m_toChange.GetVolume(m_equipIndex) / m_toChange.FullVolume, 0, 1);
                m_volumeTrans.localScale = new Vector3(500f * (1f - volP), 39.34f, 1f);

                if (m_canEquip)
                {
                    m_equipMesh1.text = "Refill";
                    m_equipMesh2.text = "Refill";
                }
                else
                {
                    m_equipMesh1.text = "Shop Now";
                    m_equipMesh2.text = "Shop Now";
                }
            }
            else
            {
                m_labelMesh.text = "Replace with " + m_showing.CoffeeName + "?";
                m_volumeTrans.parent.gameObject.SetActive(false);

                if (m_canEquip)
                {
                    m_equipMesh1.text = "Equip";
                    m_equipMesh2.text = "Equip";
                }
                else
                {
                    m_equipMesh1.text = "Shop Now";
                    m_equipMesh2.text = "Shop Now";
                }
            }
        }

        /// <summary>
        /// A swipe is a horizontal move beyond 10% of screen width from the touch start: rightward
        /// selects the previous coffee, leftward the next. The start resets to 0, which means no
        /// swipe pending, so one drag steps once.
        /// </summary>
        private void _DetectSwipes(float dt)
        {
            if (TapHandler.TouchCount < 1)
            {
                return;
            }

            TapHandler.Touch tTouch = TapHandler.GetTouch(0);

            if (tTouch.phase == TouchPhase.Began)
            {
                m_startSwipePos = tTouch.position.x;
            }
            else if (tTouch.phase != TouchPhase.Canceled
                && m_startSwipePos != 0)
            {
                float dist = tTouch.position.x - m_startSwipePos;
                if (Mathf.Abs(dist) > Screen.width * 0.1f)
                {
                    if (dist > 0)
                    {
                        _OnPrevButtonPress();
                    }
                    else
                    {
                        _OnNextButtonPress();
                    }
                    m_startSwipePos = 0;
                }
            }
        }

        private float m_startSwipePos;

        /// <summary>
        /// Wraps 6 back to 0; indices follow CoffeeList.
        /// </summary>
        private void _OnNextButtonPress()
        {
            ++m_currIndex;
            if(m_currIndex > 6)
            {
                m_currIndex = 0;
            }
            _UpdateScreen();
        }

        private void _OnPrevButtonPress()
        {
            --m_currIndex;
            if(m_currIndex <0)
            {
                m_currIndex = 6;
            }
            _UpdateScreen();
        }
        

        /// <summary>
        /// Without stock it fades to ShopScene. Otherwise it plays the coffee sound; a refill of a
        /// slot already full, floored volume equal to FullVolume, shows an error and keeps the
        /// popup. Else the coffee goes into the slot, one unit is used, data is saved and the popup
        /// closes. Refill mode is recognized by the "Refill" text set in _UpdateScreen, so both
        /// must change together.
        /// </summary>
        private void _OnEquipButtonPress()
        {
            if(!m_canEquip)
            {
                //go to shop
                UIManager.IsActive = false;
                TransitionAnimationManager.StartTransition
                (TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                () =>
                {
                    m_root.gameObject.SetActive(false);
                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.SetCurrentSceneChild<ShopScene>();
                    }
                });
                return;
            }
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Coffee);
            m_equipButton.SetUnpressedSprite(null);
            
            if(GameManager.Instance != null)
            {
                //refill 
                if(m_equipMesh1!=null
                    && m_equipMesh1.text == "Refill")
                {
                    Coffee[] tCoffees = GameManager.Instance.GetCafe.CoffeeSet;
                    if(tCoffees != null)
                    {
                        if(tCoffees[m_equipIndex] != null)
                        {
                            if(Mathf.FloorToInt(tCoffees[m_equipIndex].GetVolume(m_equipIndex))
                                == tCoffees[m_equipIndex].FullVolume)
                            {
                                if (SceneManager.Instance != null)
                                {
                                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[]{GenericScene.SetupType.GENERIC_ONE, "Error",
                            "This coffee container is already full."});
                                }
                                return;
                            }
                        }
                    }
                }

                GameManager.Instance.GetCafe.SetCoffee(m_showing, m_equipIndex);
                m_showing.SubCount();
            }

            if(DataManager.Instance != null)
            {
                DataManager.Instance.SaveToDevice();
            }

            m_root.gameObject.SetActive(false);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        }
    }
}
