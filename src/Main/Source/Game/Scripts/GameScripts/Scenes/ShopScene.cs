/*
 * Runs the shop screen, where the player pages through coffee beans, cafe items and cafe themes,
 * buys them with coins or gems, swaps one currency for the other, and opens the sales, notes and
 * gem-store screens. _InitializeScene wires the ShopRoot prefab's buttons, tabs, nine grid slots
 * and four theme cards. Tab presses, arrows, swipes and the scroller then all lead to
 * _UpdateScreen, which redraws the page number, the grid or theme cards, and the currency
 * counters. Coffees and items share one flat index that starts one slot before each page and is
 * shifted by m_buffer when two exchange packs lead the list; s_itemOrder turns item positions into
 * database keys and m_itemScales supplies sprite scales. A first press on a slot selects it and a
 * second opens the nested ShopConfirmPopupScene, whose callback sets m_isItemBought so a star
 * plays when the shop is unpaused. GameParam tutorial states gate many handlers and steer a
 * pointing finger across the pages.
 */
using UnityEngine;
using System.Collections.Generic;

/*
* \brief 	Scene for the in-game shop
*/

public class ShopScene : Scene {

    /// <summary>
    /// Assigned in _InitializeScene only after the root prefab has loaded, so it stays null if
    /// loading failed. IAPPopupScene reads it through Instance to refresh the shop's coin and gem
    /// counters after a store purchase.
    /// </summary>
    private static ShopScene s_instance = null;

    /// <summary>
    /// Static accessor for the current shop; null until the first _InitializeScene that finds its
    /// prefab.
    /// </summary>
    public static ShopScene Instance
    {
        get
        {
            return s_instance;
        }
    }

    /// <summary>
    /// The three shop tabs. m_currTab holds the active one, and it decides paging and wrapping,
    /// whether swipes count, and which of _OnTabButtonPress or _OnThemeTabButtonPress fills the
    /// view.
    /// </summary>
    public enum TabTypes {
        COFFEE,
        ITEMS,
        THEMES
    } // TabTypes

    private enum BuyState
    {
        BUYING_FEW,
        BUYING_MANY,
        NONE
    } // BuyState

    /// <summary>
    /// Scale factors passed to SetSprite2 for grid slots and the selection panel, and read by the
    /// confirm popup at 75% and 80%. Entries below 7 are read by coffee position (flat index + 1 -
    /// m_buffer, so 1 to 6 when m_buffer is 2). Entries from 7 on are read as database key plus 7,
    /// so the item with key 69 uses entry 76. The table needs at least 77 entries while 69 is the
    /// largest key in s_itemOrder.
    /// </summary>
    public static readonly float[] m_itemScales =
    {
        1.56f,    // 0

        1.17f,    // 1
        1.17f,    // 2
        1.17f,    // 3

        1.17f,    // 4
        
        1.105f,   // 5
        1.105f,   // 6
        0.6097f,  // 7

        0.65f,    // 8
        0.78f,    // 9
        0.585f,   // 10
        0.65f,    // 11
        0.845f,   // 12
        1.04f,    // 13
        0.845f,   // 14
        0.845f,   // 15
        
        0.52f,    // 16
        0.52f,    // 17
        0.78f,    // 18
        0.78f,    // 19
        0.78f,    // 20
      
        0.455f,   // 21
        0.585f,   // 22
        0.65f,    // 23

        1.17f,    // 24
        1.17f,    // 25
        1.17f,    // 26
        1.105f,   // 27
        1.105f,   // 28
        1.105f,   // 29
        1.105f,   // 30
        1.105f,   // 31
        0.9425f,  // 32
        
        0.975f,    // 33
        1.04f,    // 34
        0.65f,    // 35
        1.17f,    // 36
        0.91f,    // 37
        0.91f,    // 38
        1.04f,    // 39
        1.04f,    // 40
        1.04f,    // 41
        1.17f,    // 42

        0.715f,    // 43
        0.715f,    // 44
        0.715f,    // 45
        1.3f,    // 46
        1.3f,    // 47

        1.3f,    // 48
        0.715f,    // 49
        1.3065f,    // 50
        0.975f,    // 51        
        
        1.08875f,    // 52
        0.78f,    // 53
        1.04f,    // 54
        0.715f,    // 55
        
        0.9581f,    // 56
        0.52f,    // 57
        1.105f,    // 58
        0.52f,    // 59
        0.6097f,    // 60
        0.975f,    // 61
        1.17f,    // 62
        0.65325f,    // 63
        0.845f,    // 64
        
        0.455f,   // 65
        0.845f,    // 66
        0.56615f,    // 67
        0.91f,    // 68
        0.91f,    // 69
        0.91f,    // 70 Garden pixel
        0.91f,    // 71 Garden pixel
        0.8775f,    // 72 GrassField pixel
        1.30f,    // 73 UFO pixel
        
        0.52f,    // 74
        1.1375f,    // 75 magical ufo
        0.52f    // 76 expansion sign
    }; // m_itemScales

    // Our items in-game are indexed differently than how 
    // how they are listed in our .csv database, so this
    // field keeps track of the mapping of our in-game item order
    // to our database's dictionary keys
    private static readonly int[] s_itemOrder =
    {
        // Misc
        25,     // 0 paw print
        26,     // 1 paw print
        34,     // 2 berry spice bush
        32,     // 3 Wolfie statue
        33,     // 4 warm fireplace

        // Tree
        21,     // 5 chocolate statue
        22,     // 6 cookie house
        24,     // 7 candy cotton tree
        44,     // 8 sugar pile
        45,     // 9 candy cane fence right
        23,     // 10 gingerbread tree
        39,     // 11 sour gate fence
        40,     // 12 candy cane fence top
        41,     // 13 candy cane fence left
        20,     // 14 chocolate spout

        // Wolf
        55,     // 15 wolf cookie jar
        8,      // 16 Fluffy Old Lady
        6,      // 17 Banana Lady
        47,     // 18 Rage Bobo
        57,     // 19 Wolfmageddon
        17,     // 20 Red Riding Hood
        18,     // 21 HansTheKnight
        10,     // 22 Phillip the Warlock
        11,     // 23 Father Walter
        12,     // 24 Kadabra the Fire Mage
        13,     // 25 Cheap Seamstress
        48,     // 26 Meshtar
        51,     // 27 Creepy cultist
        61,     // 28 Dante the skeleton warrior
        68,     // 29 Labyrinthine Wolf

        // Rabbit
        46,     // 30 Pale Rider
        15,     // 31 Ancient Merchant
        16,     // 32 Beggar Lime
        28,     // 33 Carrot Cake Lady
        65,     // 34 Easter Rabbit 1
        29,     // 35 Rabbit King
        38,     // 36 Executioner
        35,     // 37 Dapper Dan
        36,     // 38 Noble Gustav
        37,     // 39 Silent Khui
        62,     // 40 Mysterious Rabbit
        30,     // 41 Alchemist Mu
        31,     // 42 Bumbling Wizard
        63,     // 43 rabbit silvercrest
        19,     // 44 Large Bunny

        // Kitty
        43,     // 45 Nekomata
        27,     // 46 Bandit Leader
        14,     // 47 Lizard Lady
        5,      // 48 Burglar
        7,      // 49 Orange Host
        42,     // 50 punk kitty
        2,      // 51 Orphan kitty
        59,     // 52 Broken Robot
        9,      // 53 Bearded Merchant
        0,      // 54 Nerd Kitty
        3,      // 55 Hyper Samurai
        50,     // 56 half naked kitty
        64,     // 57 kitty tiger
        54,     // 58 kitty fighter
        66,     // 59 toadstool kitty
        4,      // 60 Mad Scientist
        1,      // 61 Cool Kitty
        49,     // 62 Mad Training Kitty
        60,     // 63 Mini Max Kitty
        69,     // 64 kitty cop

        // Gastropod
        53,     // 65 Lady Goa
        56,     // 66 awkward crab
        58,     // 67 giant turbo snail
        67,     // 68 Undergrounder Ed
        52,     // 69 Turtle mage
    };

    /// <summary>
    /// Detail panel for the selected slot, built from MIDDLE_CENTER/select. It is refilled by
    /// _OnTabButtonPress and _OnThemeTabButtonPress when a slot's flat index equals
    /// m_currentSelectedIndex.
    /// </summary>
    private ShopScene.ImageUIObj
        m_selectedUIObj = null;

    // General UI Items
	private GameObject 
        m_rootObj = null,
        m_popupObj = null,
        m_iapPopObj = null,
        m_salesNotifObj = null,
        m_notesNotifObj = null,
        m_starRoot = null,
        m_selectedObj = null,
        m_noSelectedObj = null,
        m_firstPageObj = null;

    /// <summary>
    /// The arrows and scroller background are hidden on the coffee tab and on a locked themes tab.
    /// m_iapTrans is moved sideways by _UpdateCounts depending on whether the sales button is
    /// shown.
    /// </summary>
    private Transform 
        m_leftButtonTrans = null,
        m_rightButtonTrans = null,
        m_scrollBGTrans = null,
        m_iapTrans = null;

    /// <summary>
    /// m_pageTextMesh shows the page over the total. The coin and gem meshes also serve as the
    /// start value of the count animation, because _UpdateCounts parses their current text.
    /// </summary>
    private TextMesh 
        m_pageTextMesh = null,
        m_coinTextMesh = null,
        m_gemTextMesh = null;

    /// <summary>
    /// Handles to running animations, kept so each can be deleted before a replacement starts. The
    /// first three are the tutorial finger's left-arrow flicker, right-arrow flicker and slot
    /// bobbing, and _CheckForAnimationChange keeps at most one of them alive. m_starAnim is the
    /// star burst from _AnimateBoughtItem.
    /// </summary>
    private PRIRORA.Animation.AnimationBehavior
        m_leftAnimation = null,
        m_rightAnimation = null,
        m_selectAnimation = null,
        m_starAnim = null;

    /// <summary>
    /// m_buffer is 0 or 2 and offsets every coffee and item index. m_currentSelectedIndex is -1 for
    /// no selection; otherwise it holds a flat index (page * 9 + slot - 1) on the coffee and items
    /// tabs, or page * 4 + slot on the themes tab.
    /// </summary>
    private int 
        m_buffer = 0,           // Number of switcheroo items i.e. gem/coin packages
        m_currentPageIndex = 0,
        m_currentSelectedIndex = -1; // The page indices that the user navigates around

    /// <summary>
    /// Raised by _OnBuyItem when a confirm popup finishes a purchase. Cleared by _AnimateBoughtItem
    /// once the star animation has started on the next unpause.
    /// </summary>
    private bool m_isItemBought = false;
    
    // Scroll UI Items
    private PRIRORA.UI.UIScrollerButton m_scrollButton;

    /// <summary>
    /// Not const because it is recomputed per tab. It is 9 for coffee and items (ceil(79 / 9) with
    /// m_buffer 2, ceil(77 / 9) with 0) and 3 for themes (ceil(11 / 4)).
    /// </summary>
    private int MAX_PAGES = 15;

    /// <summary>
    /// Must match the nine grid children named 0 to 8 under photo root. The grid is built with a
    /// literal 9, and _AnimateBoughtItem and the tutorial finger pick a slot modulo this value.
    /// </summary>
    private const int 
        MAX_ITEMS_PER_PAGE = 9;

    private const float BASE_ITEM_SCALE = 1.3f;

    // Tabs
    private Transform
        m_coffeeButtonTrans = null,
        m_decorButtonTrans = null,
        m_themeButtonTrans = null,
        m_coffeeIconTrans = null,
        m_decorIconTrans = null,
        m_themeIconTrans = null;
    /// <summary>
    /// Graphic placed on whichever tab is active, through ChangeSVG in _PopulateImages.
    /// </summary>
    private SVGImporter.SVGAsset m_embossedButtonSVG;
    /// <summary>
    /// The active tab's button is disabled, so pressing it again does nothing. _PopulateImages
    /// re-enables all three before choosing the new one.
    /// </summary>
    private PRIRORA.UI.UIButton 
        m_coffeeButton = null,
        m_decorButton = null,
        m_themeButton = null;
    /// <summary>
    /// Icon renderers of the three tabs. The active one is tinted white and the others get
    /// m_unselectedTabColor.
    /// </summary>
    private SVGImporter.SVGRenderer 
        m_coffeeRend = null,
        m_decorRend = null,
        m_themeRend = null;

    /// <summary>
    /// Taken from the coffee tab icon's starting color during init, so unselected tabs return to
    /// the color the prefab was built with.
    /// </summary>
    private Color m_unselectedTabColor = Color.white;

    // Get Items Images
    private Transform m_imageObjRoot = null;
    /// <summary>
    /// The nine grid slots, indexed by child name. An entry stays null if its child is not found.
    /// </summary>
    private ImageUIObj[] m_imageObjs = null;

    // Theme Items
    private Transform m_themeObjRoot = null;
    /// <summary>
    /// The four theme cards shown per page on the themes tab; card i shows theme page * 4 + i.
    /// </summary>
    private ThemeScene.ThemeUIObj[] m_themeObjs = null;
    /// <summary>
    /// m_themeLockObj is the overlay that covers the themes tab until the cafe is upgraded.
    /// m_themePopupObj is the root handed to the theme purchase popup.
    /// </summary>
    private GameObject
        m_themeLockObj = null,
        m_themePopupObj = null;
    /// <summary>
    /// Card buttons kept so they can be disabled while themes are locked and re-enabled by
    /// _OnUnlockThemeButtonPress.
    /// </summary>
    private PRIRORA.UI.UIButton[] m_themeButtons = null;
    /// <summary>
    /// Inverse of the saved HasUpgradedCafe flag. It blocks equip presses and swipes on the themes
    /// tab and controls the lock overlay and the paging controls.
    /// </summary>
    private bool m_isThemeLocked = true;

    /// <summary>
    /// Turns a horizontal drag into one page change. A touch start counts only inside a middle band
    /// of the screen height, and its x is stored in m_startSwipePos. Any later phase except
    /// Canceled compares the current x with that start, and beyond 10% of the screen width a drag
    /// to the right goes back a page while a drag to the left goes forward. Example: on a
    /// 1080-pixel-wide screen, the threshold is 108, so moving from x 600 to 450 (distance -150)
    /// calls _OnNextButtonPress once.
    /// </summary>
    private void _DetectSwipes(float dt)
    {
        if(TapHandler.TouchCount < 1)
        {
            return;
        }

        // The coffee tab has a single page, and a locked themes tab is covered by its overlay, so
        // neither reacts to swipes.
        if(m_currTab == TabTypes.COFFEE)
        {
            return;
        }
        else if(m_currTab == TabTypes.THEMES && m_isThemeLocked)
        {
            return;
        }

        // Only the first touch is tracked; further fingers have no effect.
        TapHandler.Touch touch = TapHandler.GetTouch(0);

        // Detect start swipe
        if(touch.phase == TouchPhase.Began)
        {
            // Fail swipe if we touch near the top or bottom
            if(GameParam.IsAdsOn)
            {
                // With ads on, the accepted band runs from 20% to 70% of the height. With ads off
                // it runs from 25% to 75%, so the band sits 5% lower when ads are shown.
                if(touch.position.y > (float)Screen.height * 0.7f)
                {
                    return;
                }
                else if(touch.position.y < (float)Screen.height * 0.2f)
                {
                    return;
                }
            }
            else
            {
                if(touch.position.y > (float)Screen.height * 0.75f)
                {
                    return;
                }
                else if(touch.position.y < (float)Screen.height * 0.25f)
                {
                    return;
                }
            }

            // Arms the swipe. The value 0 means not armed, and the check below relies on that.
            m_startSwipePos = touch.position.x;
        }
        // Detect end swipe
        else if(touch.phase != TouchPhase.Canceled)
        {
            // Not armed: either the touch began outside the band or this swipe has already turned
            // a page.
            if(m_startSwipePos == 0.0f)
            {
                return;
            }

            // A positive distance means the finger moved right.
            float dist = touch.position.x - m_startSwipePos;
            if(Mathf.Abs(dist) > (float)Screen.width * 0.1f)
            {
                if(dist > 0)
                {
                    _OnPrevButtonPress();
                }
                else
                {
                    _OnNextButtonPress();
                }

                // Disarm after firing, so one long drag turns only one page. A fresh touch start
                // is needed for the next page.
                m_startSwipePos = 0.0f;
            }
        }

    } // _DetectSwipes

    /// <summary>
    /// Builds the shop from the ShopRoot prefab. It finds each child by path, attaches button
    /// handlers, creates the nine grid slots and four theme cards, prepares the tabs and popups,
    /// and then draws the first screen. A single optional parameter opens the items tab with one
    /// entry preselected. If the prefab does not load, the method returns at once, and m_rootObj
    /// stays null, so _HasInitializeScene reports failure.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        // Reports the screen view when the analytics tracker exists.
        if(GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Shop Screen");
        }

        m_rootObj = ResourceLoader.GetResource(PrefabID.ShopRoot);
        if(m_rootObj == null)
        {
            return;
        }

        // Published as soon as the root prefab exists, before the rest of the setup below runs.
        s_instance = this;

        // Adds two exchange packs in front of the coffees, 20 gems for coins and 500 coins for
        // gems. This shifts every later flat index by 2.
        if(GameParam.IsConversionAvailable)
        {
            m_buffer = 2;
        }

        // Check if user has upgraded Cafe
        m_isThemeLocked = !(bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe);

        // Compute the number of pages
        int numItems = 70 + 7 + m_buffer;
        // Total slots are 70 item positions, plus 7 for the skipped first slot and six coffee
        // positions, plus the exchange packs. With m_buffer 2 that is 79 slots, and ceil(79 / 9)
        // gives 9 pages.
        MAX_PAGES = Mathf.CeilToInt(numItems / (float)MAX_ITEMS_PER_PAGE);

        // Start the shop scene somewhere if the param is given
        if(param != null && param.Length == 1)
        {
            // The parameter plus m_buffer becomes the selected flat index, and integer division by
            // 9 gives its page. Example: 10 with m_buffer 2 gives flat index 12 on page 1, which
            // _OnTabButtonPress draws in slot 4 (9 + 4 - 1 = 12). _UpdateScreen below keeps this
            // page because it redraws with willChangePage false.
            m_currTab = TabTypes.ITEMS;
            m_currentSelectedIndex = (int)param[0] + m_buffer;
            m_currentPageIndex = m_currentSelectedIndex/MAX_ITEMS_PER_PAGE;
        }

        UILib.AutoPositionOnScreen(m_rootObj.transform);

		Transform bgTrans = m_rootObj.transform.FindChild("bg");
        // Scales the background so that its size matches the screen width and height in pixels.
        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1));

        // Get Main UI Items
		Transform i_scrollTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/scroller");
        if(i_scrollTrans != null)
        {
            // scroller position values are arbitrary and chose to fit scroll art
            m_scrollButton = 
                new PRIRORA.UI.UIScrollerButton(i_scrollTrans, 0, 
                    432 * Main.Instance.AspectScale.x, null);
            // Starts with one segment per page and reports drags through _OnGoToPage.
            // _PopulateImages later resets Segments for each tab.
            m_scrollButton.Segments = MAX_PAGES;
            m_scrollButton.ChangeSegmentDelegate = _OnGoToPage;

            m_scrollButton.JumpClickTrans = 
                m_rootObj.transform.FindChild("MIDDLE_CENTER/frame");
           
        }
        m_scrollBGTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/bg");
        Transform i_firstTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/first");
        if(i_firstTrans != null)
        {
            // Shown only on page 0 of the grid by _OnTabButtonPress; hidden on the themes tab.
            m_firstPageObj = i_firstTrans.gameObject;
        }

        Transform i_selectTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/select");
        if(i_selectTrans != null)
        {
            // The selection panel reuses ImageUIObj with index 0. Only its setters are used, not
            // its index.
            m_selectedUIObj = new ImageUIObj(i_selectTrans, 0);
            m_selectedObj = i_selectTrans.gameObject;
        }

        Transform i_noselectTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/nonselect");
        if(i_noselectTrans != null)
        {
            m_noSelectedObj = i_noselectTrans.gameObject;
        }

        Transform salesTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/sales button");
        if(salesTrans != null)
        {
            PRIRORA.UI.UIButton salesButton = UILib.AddDefaultButton(salesTrans, _OnSalesButtonPress);
            salesButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);

            // The first child of the sales button is its notification badge, which starts visible.
            // _UpdateCounts then shows or hides the whole button.
            m_salesNotifObj = salesTrans.GetChild(0).gameObject;
            m_salesNotifObj.SetActive(true);
        }

        Transform iapTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/iap button");
        if(iapTrans != null)
        {
            m_iapTrans = iapTrans;

            PRIRORA.UI.UIButton iapButton = UILib.AddDefaultButton(iapTrans, _OnIAPButtonPress);
            iapButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

            Transform textTrans = iapTrans.FindChild("text");
            MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

            // While the hover state is on, the label drops to y -3.48 and its renderer is hidden;
            // when it ends, the label goes back to y 5 and is shown. The same pattern is used on
            // the other red and blue buttons below.
            iapButton.HoverOffDeleg = 
                () => 
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;
                };

            iapButton.HoverOverDeleg = 
                () =>
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };

            AnimationLib.AddSparkleAnimations(iapTrans.FindChild("sparkle root").gameObject);
        }

        Transform notesTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/notes button");
        if(notesTrans != null)
        {
            PRIRORA.UI.UIButton iapButton = UILib.AddDefaultButton(notesTrans, _OnNotesButtonPress);
            iapButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);

            m_notesNotifObj = notesTrans.GetChild(0).gameObject;
            // The notes badge starts hidden.
            m_notesNotifObj.SetActive(false);
        }

        // Upper Left buttons
        Transform backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if(backTrans != null)
        {
            PRIRORA.UI.UIButton backButton = UILib.AddDefaultButton(backTrans, _OnBackButtonPress);
            backButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        // Middle Buttons
        m_leftButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/left arrow");
        if(m_leftButtonTrans != null)
        {
            // The arrows' world positions are saved for the tutorial finger, which
            // _CheckForAnimationChange unparents and moves to these points.
            m_leftWorldPos = m_leftButtonTrans.position;

            PRIRORA.UI.UIButton prevButton = UILib.AddDefaultButton(m_leftButtonTrans, _OnPrevButtonPress);
            prevButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }
        m_rightButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/right arrow");
        if(m_rightButtonTrans != null)
        {
            m_rightWorldPos = m_rightButtonTrans.position;

            PRIRORA.UI.UIButton nextButton = UILib.AddDefaultButton(m_rightButtonTrans, _OnNextButtonPress);
            nextButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

		Transform coinTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text");
        if(coinTextTrans != null)
        {
            m_coinTextMesh = coinTextTrans.GetComponent<TextMesh>();
            AnimationLib.AddSparkleAnimations(coinTextTrans.parent.FindChild("sparkle root").gameObject);
        }
		Transform gemTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text");
        if(gemTextTrans != null)
        {
            m_gemTextMesh = gemTextTrans.GetComponent<TextMesh>();
            AnimationLib.AddSparkleAnimations(gemTextTrans.parent.FindChild("sparkle root").gameObject);
        }
        
		Transform pageNumTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/page number");
        if(pageNumTrans != null)
        {
            m_pageTextMesh = pageNumTrans.GetComponent<TextMesh>();
        }

        // Create All our photo objects
        Color pressColor = new Color(0.7372549f, 0.18431373f, 0.18431373f);
        m_imageObjRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root");
        if(m_imageObjRoot != null)
        {
            // Grid slots are the children named 0 to 8; a slot whose child is not found leaves a
            // null entry.
            m_imageObjs = new ImageUIObj[9];
            for(int i = 0; i < 9; i++)
            {
                Transform t_imgTrans = m_imageObjRoot.FindChild(i.ToString());
                if(t_imgTrans != null)
                {
                    int index = i; // Set up for lambda

                    // Each slot is a button that reports its slot number. _OnBuyButtonPress
                    // converts that number to a flat index using the current page.
                    PRIRORA.UI.UIButton buyButton = UILib.AddDefaultButton(t_imgTrans,
                        () =>
                        {
                            _OnBuyButtonPress(index);
                        });

                    buyButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.NONE);
                               
                    // ImageUIObj caches the slot's child renderers and texts and clears its owned
                    // and highlight markers.
                    m_imageObjs[i] = new ImageUIObj(t_imgTrans, index);
                }
            }

            Transform starRoot = m_imageObjRoot.FindChild("star root");
            if(starRoot != null)
            {
                m_starRoot = starRoot.gameObject;
                // The star burst starts collapsed. _AnimateBoughtItem reparents it to the bought
                // slot and scales it up.
                starRoot.localScale = Vector3.zero;
            }
        }

        // Sized for four cards even when the theme root is not found, so the loops over it here
        // and in _OnUnlockThemeButtonPress always have an array to walk.
        m_themeButtons = new PRIRORA.UI.UIButton[4];

        // Create all our theme objects
        m_themeObjRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root");
        if(m_themeObjRoot != null)
        {
            m_themeObjs = new ThemeScene.ThemeUIObj[4];
            for(int i = 0; i < 4; i++)
            {
                Transform t_imgTrans = m_themeObjRoot.FindChild(i.ToString());
                if(t_imgTrans != null)
                {
                    int index = i; // Set up for lambda

                    // A card press goes to _OnEquipButtonPress with its slot number, 0 to 3.
                    PRIRORA.UI.UIButton boughtButton = UILib.AddDefaultButton(t_imgTrans, () => { _OnEquipButtonPress(index); });
                    boughtButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.NONE);

                    m_themeButtons[i] = boughtButton;

                    m_themeObjs[i] = new ThemeScene.ThemeUIObj(t_imgTrans, index);
                }
            }

            Transform themePopupTrans = m_themeObjRoot.FindChild("Theme Popup");
            if(themePopupTrans != null)
            {
                m_themePopupObj = themePopupTrans.gameObject;
                m_themePopupObj.SetActive(false);
            }
            
            Transform lockTrans = m_themeObjRoot.FindChild("lock popup");
            if(lockTrans != null)
            {
                m_themeLockObj = lockTrans.gameObject;
                // While locked, the overlay background is stretched to full screen and its buy
                // button is wired to the 200-gem unlock. All theme card buttons are disabled so
                // nothing under the overlay reacts.
                if(m_isThemeLocked)
                {
                    UtilityLib.SetLossyScale(lockTrans.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
                    Transform buyButtonTrans = lockTrans.FindChild("buy button");
                    if(buyButtonTrans != null)
                    {
                        PRIRORA.UI.UIButton buyButton = UILib.AddDefaultButton(buyButtonTrans, _OnUnlockThemeButtonPress);
                        buyButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

                        Transform textTrans = buyButtonTrans.FindChild("text");
                        MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                        buyButton.HoverOffDeleg = 
                            () => 
                            {
                                textTrans.localPosition = new Vector3(0, 8.63f, 0);
                                textMesh.enabled = true;
                            };

                        buyButton.HoverOverDeleg = 
                            () =>
                            {
                                textTrans.localPosition = new Vector3(0, 0.15f, 0);
                                textMesh.enabled = false;
                            };
                    }

                    if(m_themeButtons != null)
                    {
                        foreach(PRIRORA.UI.UIButton button in m_themeButtons)
                        {
                            if(button != null)
                            {
                                button.IsEnabled = false;
                            }
                        }
                    }
                }
                else
                {
                    // Already unlocked: the overlay is switched off and stays off.
                    lockTrans.gameObject.SetActive(false);
                }

                // The whole theme root starts hidden; _PopulateImages shows it only on the themes
                // tab.
                m_themeObjRoot.gameObject.SetActive(false);
            }

        }

        // Create tabs
        Transform i_tabsTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs");
        if(i_tabsTrans != null)
        {
            // Loaded once and applied to whichever tab becomes active.
            m_embossedButtonSVG = Resources.Load<SVGImporter.SVGAsset>("Source/UI/Shop/svg/board_hole_current_embossed");
            {
                Transform coffeeTabTrans = i_tabsTrans.FindChild("coffee tab");
                // Each tab press calls _PopulateImages with willChangePage left at true, which
                // clears the selection and moves to that tab's first page.
                m_coffeeButton = UILib.AddDefaultButton(coffeeTabTrans, 
                    () => 
                    { 
                        _PopulateImages(TabTypes.COFFEE);
                    });
                m_coffeeButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                    Resources.Load<SVGImporter.SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));

                // The text, the icon and the icon's first-child renderer are cached for restyling
                // in _PopulateImages. They are dereferenced directly, so the prefab must contain
                // them.
                m_coffeeButtonTrans = m_coffeeButton.transform.FindChild("text");
                m_coffeeIconTrans = m_coffeeButton.transform.FindChild("icon");
                m_coffeeRend = m_coffeeIconTrans.GetChild(0).GetComponent<SVGImporter.SVGRenderer>();

                m_unselectedTabColor = m_coffeeRend.color;

                // Hovering tints the tab label with pressColor and leaving restores the color read
                // here. Each closure captures its own mesh and color.
                TextMesh tMesh = m_coffeeButtonTrans.GetComponent<TextMesh>();
                Color defColor = tMesh.color;
                m_coffeeButton.HoverOffDeleg = 
                    () => 
                    { 
                        tMesh.color = defColor;
                    };
                m_coffeeButton.HoverOverDeleg = 
                    () => 
                    { 
                        tMesh.color = pressColor;
                    };
            }
            {
                // Same setup as the coffee tab, bound to the items tab.
                Transform decorTabTrans = i_tabsTrans.FindChild("decor tab");
                m_decorButton = UILib.AddDefaultButton(decorTabTrans, 
                    () => 
                    { 
                        _PopulateImages(TabTypes.ITEMS);
                    });
                m_decorButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                    Resources.Load<SVGImporter.SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));

                m_decorButtonTrans = m_decorButton.transform.FindChild("text");
                m_decorIconTrans = m_decorButton.transform.FindChild("icon");
                m_decorRend = m_decorIconTrans.GetChild(0).GetComponent<SVGImporter.SVGRenderer>();

                TextMesh tMesh = m_decorButtonTrans.GetComponent<TextMesh>();
                Color defColor = tMesh.color;
                m_decorButton.HoverOffDeleg = 
                    () => 
                    { 
                        tMesh.color = defColor;
                    };
                m_decorButton.HoverOverDeleg = 
                    () => 
                    { 
                        tMesh.color = pressColor;
                    };

            }
            {
                // Same setup for the themes tab, whose label sits further left (-44.27) in
                // _PopulateImages.
                Transform themeTabTrans = i_tabsTrans.FindChild("theme tab");
                m_themeButton = UILib.AddDefaultButton(themeTabTrans, 
                    () => 
                    { 
                        _PopulateImages(TabTypes.THEMES);
                    });
                m_themeButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                    Resources.Load<SVGImporter.SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));
                
                m_themeButtonTrans = m_themeButton.transform.FindChild("text");
                m_themeIconTrans = m_themeButton.transform.FindChild("icon");
                m_themeRend = m_themeIconTrans.GetChild(0).GetComponent<SVGImporter.SVGRenderer>();

                TextMesh tMesh = m_themeButtonTrans.GetComponent<TextMesh>();
                Color defColor = tMesh.color;
                m_themeButton.HoverOffDeleg = 
                    () => 
                    { 
                        tMesh.color = defColor;
                    };
                m_themeButton.HoverOverDeleg = 
                    () => 
                    { 
                        tMesh.color = pressColor;
                    };
            }
        }

        // Get the popup obj
		Transform popupTrans = m_rootObj.transform.FindChild("Popup");
        if(popupTrans != null)
        {
            m_popupObj = popupTrans.gameObject;
            // Hidden until ShopConfirmPopupScene activates it as its root.
            m_popupObj.SetActive(false);
        }

        Transform iapPopupTrans = m_rootObj.transform.FindChild("iap popup");
        if(iapPopupTrans != null)
        {
            m_iapPopObj = iapPopupTrans.gameObject;
            // Hidden until IAPPopupScene activates it.
            m_iapPopObj.SetActive(false);
        }
        
        // isFirst true writes the counters directly instead of animating from whatever text the
        // prefab holds. _UpdateScreen then draws the current tab: coffee by default, or items when
        // a parameter was given.
        _UpdateCounts(true);
        _UpdateScreen();

        #region Tutorial Flags
        // At the go-to-shop step of the tutorial, the finger is made opaque, a dialog is pushed
        // and the state advances. When the dialog closes, _UnpauseScene sees WAIT_PRESS_ITEM_TAB
        // and parents the finger to the items tab.
        if(GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_SHOP)
        {
            SVGImporter.SVGRenderer svgFinger = GameScene.Instance.FingerObj.GetComponent<SVGImporter.SVGRenderer>();
            svgFinger.color = Color.white;
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                "Menu Navigation",
                "Let's find and buy the Cute Tea Set.");
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_PRESS_ITEM_TAB;

        }
        #endregion
    } // _InitializeScene

    /// <summary>
    /// Reports readiness once the root prefab has loaded, and starts the black fade-out transition
    /// at that point.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if(UtilityLib.CheckIfOneIsNull(m_rootObj))
        {
            return false;
        }

        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        return true;
    } // _HasInitializeScene

    /// <summary>
    /// Each frame, the scroller handles its drag first, then swipes are checked.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        if(m_scrollButton != null)
        {
           m_scrollButton.Update(dt);
        }

        _DetectSwipes(dt);
    } // _UpdateScene

    /// <summary>
    /// Runs when control returns to the shop from a child scene. It first plays the bought-item
    /// star if a purchase just finished, and fades out only if no transition ran. It then
    /// reactivates the root and input, advances the tutorial guidance, and redraws so that changed
    /// counts, ownership and the sales badge show.
    /// </summary>
    protected override void _UnpauseScene()
    {

        _AnimateBoughtItem();

        // Avoids starting a second fade when a transition has already played.
        if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }

        // Undoes the hidden root and disabled input left by the handlers that opened the child
        // scene.
        Root.SetActive(true);
        UIManager.IsActive = true;

        #region Tutorial Flags
        // Back from a dialog during the swipe step: the finger is re-pointed for the current page.
        if(GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_TEA)
        {
            _CheckForAnimationChange(m_currentPageIndex);
        }
        else if(GameParam.CurrentTutorialState == GameParam.TutorialState.EQUIP_TEXT)
        {
            // EQUIP_TEXT is set by the confirm popup after the tutorial purchase. This shows the
            // next instruction and moves on to the inventory step.
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                "Equip Items",
                "Now we should place the Cute Tea Set in our cafe. Let's go back to the main menu and go to the inventory.");
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_GO_TO_INVENTORY;
        }
        else if(GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_ITEM_TAB)
        {
            // Places the finger on the items tab, where _PopulateImages waits for the tutorial
            // press, and makes it flicker.
            GameObject newFingerObj = GameScene.Instance.FingerObj;

            newFingerObj.SetActive(true);
            newFingerObj.transform.parent = m_decorButton.transform;
            newFingerObj.transform.localPosition = Vector3.zero;
            AnimationLib.FlickerColorAlpha(newFingerObj.GetComponent<SVGImporter.SVGRenderer>());
        }
        else if(GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY)
        {
            // After the purchase step, the swipe guidance animations are deleted. The finger then
            // bobs between y -120 and -105 under the UPPER_LEFT group.
            if(m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
            }
            if(m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
            }
            if(m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
            }

            GameObject newFingerObj = GameScene.Instance.FingerObj;
            newFingerObj.SetActive(true);
            newFingerObj.transform.parent = m_rootObj.transform.FindChild("UPPER_LEFT");
            AnimationLib.PingPongLocalPosGameObject(newFingerObj, new Vector3(60, -150 + 30, 0), new Vector3(60, -150 + 45, 0));
        }
        #endregion

        // Redraws last, after tutorial state changes, so the screen reflects them.
        _UpdateScreen();

    } // _UnpauseScene

    /// <summary>
    /// Blocked until the tutorial is done. Input is disabled, then after the fade the shop root is
    /// hidden and the sales scene is pushed as a child; _UnpauseScene reverses both.
    /// </summary>
    private void _OnSalesButtonPress()
    {
        if(DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }

        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, 
            () =>
            {
                Root.SetActive(false);
                if(SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<SalesScene>();
                }
            });
    } // _OnSalesButtonPress

    /// <summary>
    /// Also blocked during the tutorial. Opens the gem store on top without a fade and passes it
    /// the popup root to show.
    /// </summary>
    private void _OnIAPButtonPress()
    {
        if(DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }

        if(SceneManager.Instance != null)
        {
            UIManager.IsActive = false;
            SceneManager.Instance.SetCurrentSceneChild<IAPPopupScene>(m_iapPopObj);
        }
    } // _OnIAPButtonPress

    /// <summary>
    /// Same flow as the sales button, pushing the notes scene instead.
    /// </summary>
    private void _OnNotesButtonPress()
    {
        if(DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, 
            () =>
            {
                Root.SetActive(false);
                if(SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<NotesScene>();
                }
            });
    }

    /// <summary>
    /// Handles a press on theme card index. The flat theme index is page * 4 + slot; for example,
    /// card 2 on page 1 is theme 6. A first press only selects. A second press on the selected
    /// theme opens the theme purchase popup if the theme is not bought yet, and does nothing more
    /// for an owned one. The cards are redrawn without changing page either way.
    /// </summary>
    private void _OnEquipButtonPress(int index)
    {
        if(m_isThemeLocked)
        {
            return;
        }

        int actIndex = m_currentPageIndex * 4 + index;
        if(actIndex != m_currentSelectedIndex)
        {
            m_currentSelectedIndex = actIndex;
        }
        else
        {
            if(DataManager.Instance != null && GameScene.Instance != null)
            {
                if(!DataManager.Instance.IsThemeBought(actIndex))
                {
                    if(SceneManager.Instance != null)
                    {
                        SceneManager.Instance.SetCurrentSceneChild<ThemeScene.ThemeShopConfirmPopupScene>(m_themePopupObj.transform, 
                            new ThemeScene.ThemeShopConfirmPopupScene.OnDeleteDeleg(_OnBuyItem), actIndex);
                    }
                }
            }
        }

        _PopulateImages(TabTypes.THEMES, false);
    }

    /// <summary>
    /// Spends 200 gems to unlock the themes tab. The card buttons are re-enabled first, before the
    /// gem check. With fewer than 200 gems, an error dialog appears and nothing else changes.
    /// </summary>
    private void _OnUnlockThemeButtonPress()
    {
        if(m_themeButtons != null)
        {
            foreach(PRIRORA.UI.UIButton button in m_themeButtons)
            {
                if(button != null)
                {
                    button.IsEnabled = true;
                }
            }
        }
        if(DataManager.Instance != null)
        {
            if((PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) < 200)
            {
                if(SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                        "Error",
                        "You do not have enough gems to unlock more themes."); 
                }
            }
            else
            {
                // The gems are deducted, the upgrade flag is saved and written to the device, and
                // the overlay is removed before the shop exits.
                DataManager.Instance.DecreaseGems(200);
                DataManager.Instance.Save(DataManager.DataID.HasUpgradedCafe, true);
                m_isThemeLocked = false;

                DataManager.Instance.SaveToDevice();

                if(m_themeLockObj != null)
                {
                    m_themeLockObj.SetActive(false);
                }

                // These GameParam flags are set before the fade, and then the shop scene exits.
                GameParam.WillCenterToExpansion = true;
                GameParam.WillCloseMenu = true;
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                    () =>
                    {
                        if(SceneManager.Instance != null)
                        {
                            SceneManager.Instance.ExitCurrentScene();
                        }
                    });
            }
        }
    }

    /// <summary>
    /// Handles a press on grid slot index (0 to 8). The flat index is page * 9 + slot - 1, so slot
    /// 0 of page 0 is -1 and slot 0 of page 1 is 8. A first press selects and redraws. A second
    /// press on the same slot opens ShopConfirmPopupScene with _OnBuyItem as its callback, unless
    /// one of the checks below returns first.
    /// </summary>
    private void _OnBuyButtonPress(int index)
    {
        int actIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + index - 1; // Need to -1 because we are purposely skipping an image
        if(actIndex != m_currentSelectedIndex)
        {
            m_currentSelectedIndex = actIndex;
            _PopulateImages(m_currTab, false);
        }
        else
        {
            // A flat index of 6 + m_buffer or more is an item; with m_buffer 2 that means 8 and
            // up. The s_itemOrder position is flat - 6 - m_buffer, so flat 8 maps to position 0.
            if(actIndex > 6 + m_buffer - 1)
            {
                Item item = GameManager.Instance.GetCafe.ItemList[s_itemOrder[actIndex - 7 + 1 - m_buffer]]; // Account for our m_buffer and two coffee beans
                // During the tutorial, only the item whose ItemIndex is 6 can proceed, and
                // choosing it also hides the pointing finger.
                if(DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    if(item.ItemIndex != 6)
                    {
                        return;
                    }
                    else
                    {
                        if(GameScene.Instance != null)
                        {
                            GameScene.Instance.FingerObj.SetActive(false);
                        }
                    }
                }

                // An owned item opens no popup.
                if(item.IsUnlocked)
                {
                    return;
                }
            }
            else
            {

                // Coffee and exchange packs cannot be bought during the tutorial.
                if(DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    return;
                }
            }


            // The popup receives the shared Popup object, the refresh callback and the flat index,
            // and builds its own display from them.
            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<ShopConfirmPopupScene>(m_popupObj.transform, 
                    new ShopConfirmPopupScene.OnDeleteDeleg(_OnBuyItem), actIndex);
            }
        }
    } // _OnBuyButtonPress

    /// <summary>
    /// Equips an entry straight from the shop and is skipped during the tutorial. If an item with
    /// ItemIndex equal to itemIndex already stands in the cafe, the confirm popup is reopened in
    /// unequip mode instead, and the method stops. Otherwise, after a fade, the GameParam equip
    /// fields are set from realIndex and the shop scene exits.
    /// </summary>
    private void _OnUseNow(int realIndex, int itemIndex = -1)
    {
        if(DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            return;
        }

        // A negative itemIndex, the default, skips the in-cafe check.
        if(GameManager.Instance != null && itemIndex >= 0)
        {
            List<Item> itemsInCafe = GameManager.Instance.GetCafe.ItemsInCafe;
            if(itemsInCafe != null)
            {
                for(int i = 0; i < itemsInCafe.Count; i++)
                {
                    if(itemsInCafe[i] != null && itemsInCafe[i].ItemIndex == itemIndex)
                    {
                        if(SceneManager.Instance != null)
                        {
                            SceneManager.Instance.SetCurrentSceneChild<ShopConfirmPopupScene>(m_popupObj.transform, 
                                new ShopConfirmPopupScene.OnDeleteDeleg(_OnBuyItem), realIndex, true);
                        } 
                        return;
                    }
                }
            }
        }
        if(SceneManager.Instance != null)
        {
            UIManager.IsActive = false;
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                () =>
                {
                    // Example with m_buffer 2: flat 4 is a coffee, equips coffee index 3 and
                    // records shop index 2. Flat 10 is an item, equips itemIndex and records shop
                    // index 8.
                    if(realIndex - m_buffer < 6) // JANKY - Includes all the beans and skipping 1 button
                    {
                        GameParam.s_isCoffeeEquip = true;
                        GameParam.s_equipItemIndex = realIndex + 1 - m_buffer;
                        GameParam.s_shopSelectedIndex = realIndex - m_buffer;
                    }
                    else
                    {
                        GameParam.s_isCoffeeEquip = false;
                        GameParam.s_equipItemIndex = itemIndex;
                        GameParam.s_shopSelectedIndex = realIndex - m_buffer;
                    }

                    SceneManager.Instance.ExitCurrentScene();

                });
        }
    } // _OnUseNow

    /// <summary>
    /// Callback chained after each confirm-popup transaction. It flags the star for the next
    /// unpause and redraws ownership and counters right away.
    /// </summary>
    private void _OnBuyItem()
    {
        m_isItemBought = true;
        _UpdateScreen();
    } // _OnBuyItem

    /// <summary>
    /// Plays the star burst on the slot of the selected entry. Any previous star animation is
    /// deleted first, and the star collapses to zero scale when the 0.5 second grow ends.
    /// </summary>
    private void _AnimateBoughtItem()
    {
        if(!m_isItemBought)
        {
            return;
        }

        // This is the inverse of flat = page * 9 + slot - 1; for example, flat 12 gives (12 + 1) %
        // 9 = slot 4.
        int index = (m_currentSelectedIndex + 1) % MAX_ITEMS_PER_PAGE;
        m_starRoot.transform.parent = m_imageObjs[index].m_root;
        m_starRoot.transform.localPosition = Vector3.zero;
        m_starRoot.transform.localScale = Vector3.zero;
        if(m_starAnim != null)
        {
            m_starAnim.Delete();
        }
       
        m_starAnim = AnimationLib.LerpLocalScaleGameObject(m_starRoot, Vector3.one, 0.5f);
        m_starAnim.onEnd = 
            () =>
            {
                m_starRoot.transform.localScale = Vector3.zero;                
            };
        
        m_isItemBought = false;

    } // _AnimateBoughtItem

    /// <summary>
    /// The device back key behaves exactly like the on-screen back button.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        _OnBackButtonPress();
    }

    /// <summary>
    /// Leaves the shop after a fade, but only with no tutorial running or at the listed tutorial
    /// steps. At other steps the press does nothing except play the cancel sound.
    /// </summary>
    private void _OnBackButtonPress()
    {
        #region Tutorial Flags
        if(GameParam.CurrentTutorialState == GameParam.TutorialState.NONE
            || GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY
            || GameParam.CurrentTutorialState == GameParam.TutorialState.DONE
            || GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
        {
        #endregion
            UIManager.IsActive = false;
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                () =>
                {
                    if(SceneManager.Instance != null)
                    {
                        SceneManager.Instance.ExitCurrentScene();
                    }
                });

            #region Tutorial Flags
        }
            #endregion

            // The cancel sound plays on every press, whether or not the shop exits.
            if(SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }
    } // _OnBackButtonPress

    /// <summary>
    /// Advances one page and wraps at the last one. The items tab wraps to page 1, because page 0
    /// holds the skipped slot, exchange packs and coffees; other tabs wrap to page 0. Example on
    /// items with MAX_PAGES 9: page 8 becomes 0 and then 1.
    /// </summary>
    private void _OnNextButtonPress()
    {
        if(m_currentPageIndex >= MAX_PAGES - 1)
        {
            if(m_currTab == TabTypes.ITEMS)
            {
                m_currentPageIndex = 0; 
            }
            else
            {
                m_currentPageIndex = -1;
            }
        }
        m_currentPageIndex++;

        _CheckForAnimationChange(m_currentPageIndex);
        
        _UpdateScreen();
    } // _OnNextButtonPress

    /// <summary>
    /// Goes back one page, wrapping to MAX_PAGES - 1 from page 1 or below on items, or from page 0
    /// on themes. Example on themes with MAX_PAGES 3: page 0 becomes 3 and then 2.
    /// </summary>
    private void _OnPrevButtonPress()
    {
        if((m_currTab == TabTypes.ITEMS && m_currentPageIndex <= 1) || (m_currTab == TabTypes.THEMES && m_currentPageIndex <= 0))
        {
            m_currentPageIndex = MAX_PAGES;
        }
        m_currentPageIndex--;

        _CheckForAnimationChange(m_currentPageIndex);

        _UpdateScreen();
    } // _OnPrevButtonPress  

    /// <summary>
    /// Scroller callback. On items the scroller has MAX_PAGES - 1 segments that start at page 1, so
    /// segment s becomes page s + 1. The result is clamped to valid pages; for example, segment 7
    /// on items gives page 8.
    /// </summary>
    private void _OnGoToPage(int newPageIndex)
    {
        if(m_currTab == TabTypes.ITEMS)
        {
            newPageIndex++;
        }
        m_currentPageIndex = Mathf.Clamp(newPageIndex, 0, MAX_PAGES - 1);

        _CheckForAnimationChange(m_currentPageIndex);

        _UpdateScreen();

    } // _OnGoToPage

    /// <summary>
    /// Guides the tutorial finger toward a target page while the state is WAIT_SWIPE_TO_TEA. The
    /// target is floor((m_buffer + 24) / 9), which is page 2 for m_buffer 0 or 2. Beyond the
    /// target, the finger flickers on the left arrow; before it, on the right arrow; on it, the
    /// finger bobs over one slot. Each branch deletes the other two animations and returns if its
    /// own is already running, so repeated calls on the same side do not restart it.
    /// </summary>
    private void _CheckForAnimationChange(int currentPage)
    {
        if(GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_SWIPE_TO_TEA)
        {
            return;
        }

        GameObject fingerObj = GameScene.Instance.FingerObj;
        if(m_tutSVGrend == null)
        {
            m_tutSVGrend = fingerObj.GetComponent<SVGImporter.SVGRenderer>();
        }
        if(fingerObj == null || m_tutSVGrend == null)
        {
            return;
        }

        // Parent to things
        fingerObj.transform.parent = null;
        // By this point the finger has been unparented, so the world positions set below place it
        // regardless of where it was attached before.
        int page = Mathf.FloorToInt((m_buffer + 24) / 9f);

        // Past the target page, the finger points back with the left arrow.
        if(currentPage > page)
        {
		    if(m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
                m_rightAnimation = null;
            }
		    if(m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
                m_selectAnimation = null;
            }

            if(m_leftAnimation != null)
            {
                return;
            }
            
            fingerObj.transform.position = m_leftWorldPos;
            m_leftAnimation = AnimationLib.FlickerColorAlpha(m_tutSVGrend);
        }
        else if(currentPage < page)
        {
		    if(m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
                m_selectAnimation = null;
            }

            if(m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
                m_leftAnimation = null;
            }

            if(m_rightAnimation != null)
            {
                return;
            }

            fingerObj.transform.position = m_rightWorldPos;
            m_rightAnimation = AnimationLib.FlickerColorAlpha(m_tutSVGrend);
        }
        else
        {
            // On the target page, the finger is set to opaque white before the bobbing starts.
            m_tutSVGrend.color = Color.white;

		    if(m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
                m_rightAnimation = null;
            }
            if(m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
                m_leftAnimation = null;
            }

            if(m_selectAnimation != null)
            {
                return;
            }

            // Bobs between the centre of slot (6 + m_buffer) % 9, which is slot 8 when m_buffer is
            // 2, and 15 units below it.
            Vector3 pos1 = m_imageObjs[(6 + m_buffer) % MAX_ITEMS_PER_PAGE].m_root.position;
            Vector3 pos2 = pos1;
            pos2.y -= 15;

            m_selectAnimation = AnimationLib.PingPongWorldPosGameObject(fingerObj, pos1, pos2);
        }
    } // _CheckForAnimationChange

    /// <summary>
    /// Redraws in a fixed order: the page number and scroller position, then the current tab's
    /// slots without resetting page or selection, then the counters and the sales button.
    /// </summary>
    private void _UpdateScreen()
    {
        _UpdatePageNumber(m_currentPageIndex + 1);
        _PopulateImages(m_currTab, false);
        _UpdateCounts();
    } // _UpdateScreen

    /// <summary>
    /// For items, the scroller's CurrentSegment is set to the page index, because its segment list
    /// starts at page 1. For themes it is set to the page index plus 1. On the coffee tab it keeps
    /// the value _PopulateImages gave it.
    /// </summary>
    private void _UpdatePageNumber(int newNumber)
    {
        if(m_scrollButton != null)
        {
            if(m_currTab == TabTypes.ITEMS)
            {
                m_scrollButton.CurrentSegment = newNumber - 1;
            }
            else if(m_currTab == TabTypes.THEMES)
            {
                m_scrollButton.CurrentSegment = newNumber;
            }
        }

        if(m_pageTextMesh == null)
        {
            return;
        }
        // Shows newNumber over MAX_PAGES, for example 2/9 on the first items page.
        m_pageTextMesh.text = newNumber.ToString() + "/" + MAX_PAGES.ToString();
    } // _UpdatePageNumber

    /// <summary>
    /// Public so IAPPopupScene can refresh the counters after a gem purchase. Each counter animates
    /// from the number now displayed to the stored value clamped to 0 through its maximum. It
    /// writes the value directly instead when isFirst is set or the text is not a number. The sales
    /// button shows only while the cafe's SalesListArea has entries, and the store button moves to
    /// x -218.8 when it shows or -91.71 when it is hidden.
    /// </summary>
    public void _UpdateCounts(bool isFirst = false)
    {
        if(m_coinTextMesh != null)
        {
            int num = -1;
            // int.TryParse leaves num at 0 on failure, but then the else branch writes the number
            // directly, so num is used only after a successful parse.
            if(int.TryParse(m_coinTextMesh.text, out num) && !isFirst)
            {
                AnimationLib.CountAnimation(m_coinTextMesh, num, Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS));
            }
            else
            {
                m_coinTextMesh.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString();
            }
        }

        if(m_gemTextMesh != null)
        {
            int num = -1;
            if(int.TryParse(m_gemTextMesh.text, out num) && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, num, Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS));
            }
            else
            {
                m_gemTextMesh.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();
            }
        }

        if(GameManager.Instance != null)
        {
            if(GameManager.Instance.GetCafe.SalesListArea != null && GameManager.Instance.GetCafe.SalesListArea.Count > 0)
            {
                // The badge's parent is the sales button itself, so this shows or hides the whole
                // button.
                m_salesNotifObj.transform.parent.gameObject.SetActive(true);

                if(m_iapTrans != null)
                {
                    m_iapTrans.localPosition = new Vector3(-218.8f, 65.94f, 0);
                }
            }
            else
            {
                m_salesNotifObj.transform.parent.gameObject.SetActive(false);

                if(m_iapTrans != null)
                {
                    m_iapTrans.localPosition = new Vector3(-91.71f, 65.94f, 0);
                }
            }
        }
    } // _UpdateCounts

    /// <summary>
    /// Switches the visible tab and redraws it. With willChangePage true (a tab press), the
    /// selection is cleared and the tab's first page is shown; with false, both are kept for a
    /// plain redraw. All tab buttons first get their unselected look and the paging controls are
    /// shown. The chosen tab is then styled as active, its page count and scroller are set, and its
    /// slots are filled.
    /// </summary>
    private void _PopulateImages(TabTypes newTab, bool willChangePage = true)
    {
        #region Tutorial Flags
        // While the tutorial runs, at WAIT_PRESS_ITEM_TAB any call for a tab other than items
        // returns, redraws included. An items call at that step advances to WAIT_SWIPE_TO_TEA and
        // starts the finger guidance. At later tutorial steps, only calls with willChangePage true
        // are dropped, so tab presses are ignored but redraws still run.
        if(DataManager.Instance != null && !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial)
            && GameParam.CurrentTutorialState != GameParam.TutorialState.NONE)
        {
            if(GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_ITEM_TAB)
            {
                if(newTab != TabTypes.ITEMS)
                {
                    return;
                }
                GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_SWIPE_TO_TEA;
                _CheckForAnimationChange(m_currentPageIndex);
            }
            else if(willChangePage)
            {
                return;
            }
        }
        #endregion

        // A tab change clears the selection so the detail panel does not carry over.
        if(willChangePage)
        {
            m_currentSelectedIndex = -1;
        }

        // All three tabs are reset to their unselected style here, so the switch below only has to
        // style the active one.
        m_coffeeButton.IsEnabled = true;
        m_decorButton.IsEnabled = true;
        m_themeButton.IsEnabled = true;

        m_coffeeIconTrans.localScale = Vector3.one;
        m_decorIconTrans.localScale = Vector3.one;
        m_themeIconTrans.localScale = Vector3.one;

        m_coffeeRend.color = m_unselectedTabColor;
        m_decorRend.color = m_unselectedTabColor;
        m_themeRend.color = m_unselectedTabColor;

        m_coffeeButtonTrans.localPosition = new Vector3(-31.9f, -3.4f, 0);
        m_decorButtonTrans.localPosition = new Vector3(-31.9f, -3.4f, 0);
        m_themeButtonTrans.localPosition = new Vector3(-44.27f, -3.4f, 0);

        m_coffeeButton.SetUnpressedSprite();
        m_decorButton.SetUnpressedSprite();
        m_themeButton.SetUnpressedSprite();

        // HACK !
        UtilityLib.SafeSetActive(m_leftButtonTrans, true);
        UtilityLib.SafeSetActive(m_rightButtonTrans, true);
        UtilityLib.SafeSetActive(m_scrollBGTrans, true);
        UtilityLib.SafeSetActive(m_scrollButton.transform, true);

        // m_currTab changes only here and in _InitializeScene, so paging, swipes and later redraws
        // all follow the tab chosen here.
        m_currTab = newTab;
        bool isThemeTab = newTab == TabTypes.THEMES;
        // The grid and the theme cards are never shown together, and the lock overlay appears only
        // on the themes tab while it is locked.
        UtilityLib.SafeSetActive(m_imageObjRoot, !isThemeTab);
        UtilityLib.SafeSetActive(m_themeObjRoot, isThemeTab);
        UtilityLib.SafeSetActive(m_themeLockObj, isThemeTab && m_isThemeLocked);

        switch(m_currTab)
        {
            // Coffee has a single page, so the arrows and scroller are hidden, the page is fixed
            // at 0, and the scroller is reduced to one segment.
            case TabTypes.COFFEE:

                // HACK !!
                UtilityLib.SafeSetActive(m_leftButtonTrans, false);
                UtilityLib.SafeSetActive(m_rightButtonTrans, false);
                UtilityLib.SafeSetActive(m_scrollBGTrans, false);
                UtilityLib.SafeSetActive(m_scrollButton.transform, false);

                m_coffeeIconTrans.localScale = Vector3.one * 1.1f;
                m_coffeeButtonTrans.localPosition = new Vector3(-31.9f, 0.48f, 0);
                m_coffeeRend.color = Color.white;
                m_coffeeButton.IsEnabled = false;
                m_coffeeButton.SetPressedSprite();
                m_coffeeButton.ChangeSVG(m_embossedButtonSVG);

                // A single segment with CurrentSegment 1, matching the one-based value the themes
                // tab also uses for its first page.
                m_scrollButton.Segments = 1;
                m_scrollButton.CurrentSegment = 1;

                m_currentPageIndex = 0;

                _OnTabButtonPress(true);
                break;

            case TabTypes.ITEMS:

                // This only raises m_buffer to 2; it is not set back to 0 here.
                if(GameParam.IsConversionAvailable)
                {
                    m_buffer = 2;
                }

                // Same page count as in _InitializeScene. The scroller gets one segment fewer
                // because the items tab's pages start at 1.
                MAX_PAGES = Mathf.CeilToInt((70 + m_buffer + 7)/ 9f);

                m_decorIconTrans.localScale = Vector3.one * 1.1f;
                m_decorButtonTrans.localPosition = new Vector3(-31.9f, 0.48f, 0);
                m_decorRend.color = Color.white;
                m_decorButton.IsEnabled = false;
                m_decorButton.SetPressedSprite();
                m_decorButton.ChangeSVG(m_embossedButtonSVG);
                m_scrollButton.Segments = MAX_PAGES - 1;
                if(willChangePage)
                {
                    // A tab change opens items at page 1, where item position 0 sits in slot 0
                    // when m_buffer is 2.
                    m_currentPageIndex = 1;
                }

                _OnTabButtonPress(false);

                break;

            // Themes show four cards per page over 11 themes, which gives 3 pages. The paging
            // controls appear only once themes are unlocked.
            case TabTypes.THEMES:

                // HACK !!
                UtilityLib.SafeSetActive(m_leftButtonTrans, !m_isThemeLocked);
                UtilityLib.SafeSetActive(m_rightButtonTrans, !m_isThemeLocked);
                UtilityLib.SafeSetActive(m_scrollBGTrans, !m_isThemeLocked);
                UtilityLib.SafeSetActive(m_scrollButton.transform, !m_isThemeLocked);

                m_themeIconTrans.localScale = Vector3.one * 1.1f;
                m_themeButtonTrans.localPosition = new Vector3(-44.27f, 0.48f, 0);
                m_themeRend.color = Color.white;

                // ceil(11 / 4) = 3, and the 11 must stay in step with the index < 11 check in
                // _OnThemeTabButtonPress.
                MAX_PAGES = Mathf.CeilToInt(11 / 4f);

                m_themeButton.IsEnabled = false;
                m_themeButton.SetPressedSprite();
                m_themeButton.ChangeSVG(m_embossedButtonSVG);
                m_scrollButton.Segments = MAX_PAGES;

                if(willChangePage)
                {
                    m_currentPageIndex = 0;
                    // Scroller segment 1 is page 0 on this tab, matching _UpdatePageNumber's page
                    // + 1 for themes.
                    m_scrollButton.CurrentSegment = 1;
                }

                _OnThemeTabButtonPress();

                break;

            default:

                break;
        }

    } // _PopulateImages

    /// <summary>
    /// Fills the four theme cards for the current page. Card i shows theme page * 4 + i and is
    /// hidden past theme 10, so page 2 shows themes 8 to 10 and hides the fourth card. The selected
    /// theme gets the pressed frame and fills the detail panel with its name, gem price and
    /// ownership. The length checks against the name and price tables skip those fields for indexes
    /// the tables do not cover.
    /// </summary>
    private void _OnThemeTabButtonPress()
    {
        if(m_themeObjs == null || DataManager.Instance == null)
        {
            return;
        }

        if(m_firstPageObj != null)
        {
            m_firstPageObj.SetActive(false);
        }
        if(m_selectedObj != null)
        {
            m_selectedObj.SetActive(false);
        }

        for(int i = 0; i < m_themeObjs.Length; i++)
        {
            int index = m_currentPageIndex * 4 + i;
            bool isOwned = DataManager.Instance.IsThemeBought(index);

            // Theme indexes 11 and above hide their card.
            m_themeObjs[i].SetActive(index < 11);

            if(index == m_currentSelectedIndex)
            {
                m_themeObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.ShopFramePressed));

                if(m_selectedObj != null)
                {
                    m_selectedObj.SetActive(true);
                }

                if(m_selectedUIObj != null)
                {
                    if(index < GameDatabase.CAFE_THEME_NAMES.Length)
                    {
                        m_selectedUIObj.SetName(GameDatabase.CAFE_THEME_NAMES[index]);
                    }
                    if(index < GameDatabase.CAFE_THEME_PRICES.Length)
                    {
                        m_selectedUIObj.SetCost(GameDatabase.CAFE_THEME_PRICES[index]);
                    }
                    m_selectedUIObj.SetIsOwned(isOwned);
                    m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                    // Shows the bitmap renderer with no sprite and hides the vector one, so the
                    // panel has no picture for themes.
                    m_selectedUIObj.SetSprite2(null, 0.7f);
                }
            }
            else
            {
                m_themeObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.ShopFrame));
            }

            // The preview comes from GetCafePreview, which returns null past theme 10, where the
            // card is already hidden.
            m_themeObjs[i].SetSprite(GetCafePreview(index));
            m_themeObjs[i].SetIsOwned(isOwned, false);
            if(index < GameDatabase.CAFE_THEME_PRICES.Length)
            {
                m_themeObjs[i].SetCost(GameDatabase.CAFE_THEME_PRICES[index]);
            }
        }

        // The placeholder shows whenever the selection panel is not active.
        if(m_selectedObj != null && m_noSelectedObj != null)
        {
            m_noSelectedObj.SetActive(!m_selectedObj.activeInHierarchy);
        }
    }

    /// <summary>
    /// Maps theme index 0 to 10 to the eleven cafe preview sprites; any other index returns null.
    /// Public and static, so it can be called without a shop instance.
    /// </summary>
    public static Sprite GetCafePreview(int index)
    {
        switch(index)
        {
            case 0 :
                return ResourceLoader.GetResource(SpriteID.Cafe1);

            case 1 :
                return ResourceLoader.GetResource(SpriteID.Cafe2);
            case 2 :
                return ResourceLoader.GetResource(SpriteID.Cafe3);
            case 3 :
                return ResourceLoader.GetResource(SpriteID.Cafe4);
            case 4 :
                return ResourceLoader.GetResource(SpriteID.Cafe5);
            case 5 :
                return ResourceLoader.GetResource(SpriteID.Cafe6);
            case 6 :
                return ResourceLoader.GetResource(SpriteID.Cafe7);
            case 7 :
                return ResourceLoader.GetResource(SpriteID.Cafe8);
            case 8 :
                return ResourceLoader.GetResource(SpriteID.Cafe9);
            case 9 :
                return ResourceLoader.GetResource(SpriteID.Cafe10);
            case 10 :
                return ResourceLoader.GetResource(SpriteID.Cafe11);
            default :
                return null;
        }
    }


    /// <summary>
    /// Fills the nine grid slots for the current page on the coffee and items tabs; slot i shows
    /// flat index page * 9 + i - 1. Below 6 + m_buffer, the entry is an exchange pack (flats 0 and
    /// 1 when conversion is available, with flat -1 hidden) or a coffee. From 6 + m_buffer on, it
    /// is an item. With m_buffer 2, page 0 holds the hidden slot, two packs and coffees 1 to 6, and
    /// page 1 starts with item position 0.
    /// </summary>
    private void _OnTabButtonPress(bool isCoffee)
    {
        if(m_imageObjs == null || DataManager.Instance == null)
        {
            return;
        }

        if(m_firstPageObj != null)
        {
            m_firstPageObj.SetActive(m_currentPageIndex == 0);
        }
        if(m_selectedObj != null)
        {
            m_selectedObj.SetActive(false);
        }
        
        for(int i = 0; i < m_imageObjs.Length; i++)
        {
            // Every slot is shown again first, because an earlier page may have hidden it.
            m_imageObjs[i].SetActive(true);

            int actIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + i - 1; // Need to subtract 1 because we are skipping 1 image

            #region Get Image
            if(actIndex == m_currentSelectedIndex)
            {
                m_imageObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.ShopFramePressed));
            }
            else
            {
                m_imageObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.ShopFrame));
            }

            #region Coffee
            if(actIndex < 6 + m_buffer)
            {
                // These prices must match what ShopConfirmPopupScene charges (1000 coins for 20
                // gems, 15 gems for 500 coins), because the popup builds its own text and
                // transaction from the flat index.
                if(actIndex < m_buffer && GameParam.IsConversionAvailable) // Add two buttons in the beginning
                {
                    m_imageObjs[i].SetIsOwned(false);

                    if(actIndex == 0)
                    {
                        m_imageObjs[i].SetName("20 Gems");
                        m_imageObjs[i].SetCost(1000);
                        m_imageObjs[i].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                        m_imageObjs[i].SetSprite(ResourceLoader.GetResource(SVGAssetID.ShopExchangeGem), 1f);
                    }
                    else if(actIndex == 1)
                    {
                        m_imageObjs[i].SetName("500 Coins");
                        m_imageObjs[i].SetCost(15);
                        m_imageObjs[i].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                        m_imageObjs[i].SetSprite(ResourceLoader.GetResource(SVGAssetID.ShopExchangeCoin), 1f);
                    }
                    else
                    {
                        // Flat -1, the skipped first slot, is hidden.
                        m_imageObjs[i].SetActive(false);
                    }
                }
                else
                {
                    // The CoffeeList index is flat + 1 - m_buffer, so with m_buffer 2, flat 2
                    // reads CoffeeList[1].
                    Coffee coffee = GameManager.Instance.GetCafe.CoffeeList[actIndex + 1 - m_buffer];
                    #region Admins confounded code to have the critical+jackpots end on bottom instead of top
                    // The coffee read for slot 5 is drawn in slot 6, slot 6's in slot 7, and slot
                    // 7's in slot 5. ShopConfirmPopupScene mirrors this with its own remap of the
                    // pressed flat index (4 to 6, 5 to 4, 6 to 5). With m_buffer 2, pressing slot
                    // 5 (flat 4) makes the popup read flat 6, whose coffee this loop drew in slot
                    // 5.
                    int index = i;
                    if(index == 5)
                    {
                        index = 6;
                    }
                    else if(index == 6)
                    {
                        index = 7;
                    }
                    else if(index == 7)
                    {
                        index = 5;
                    }
                    #endregion

                    m_imageObjs[index].SetName(coffee.CoffeeName);
                    m_imageObjs[index].SetCost((int)coffee.Cost);
                    m_imageObjs[index].SetIsOwned(false);
                    if(coffee.Currency == Item.CurrencyType.COIN)
                    {
                        m_imageObjs[index].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                    }
                    else
                    {
                        m_imageObjs[index].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                    }
                    // The scale uses the flat index the coffee was read from, not the slot it is
                    // drawn in.
                    m_imageObjs[index].SetSprite2(coffee.GetSprite, m_itemScales[actIndex + 1 - m_buffer]);

                    // Get Selected
                    if(index - 1 == m_currentSelectedIndex)
                    {
                        // Selection is compared against the slot the coffee is drawn in (index -
                        // 1, that slot's flat index on page 0), so the panel describes the coffee
                        // under the pressed slot.
                        if(m_selectedObj != null)
                        {
                            m_selectedObj.SetActive(true);
                        }

                        if(m_selectedUIObj !=  null)
                        {
                            m_selectedUIObj.SetName(coffee.CoffeeName);
                            m_selectedUIObj.SetCost((int)coffee.Cost);
                            m_selectedUIObj.SetIsOwned(false);
                            if(coffee.Currency == Item.CurrencyType.COIN)
                            {
                                m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                            }
                            else
                            {
                                m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                            }
                            m_selectedUIObj.SetSprite2(coffee.GetSprite, m_itemScales[actIndex + 1 - m_buffer]);
                        }
                    }
                }
            }
            #endregion
            #region Items
            else
            {
                // The item position in s_itemOrder is flat - 6 - m_buffer; for example, flat 8
                // with m_buffer 2 gives position 0.
                int index = actIndex - 7 + 1 - m_buffer;
                // Positions at or past ItemList.Count, such as the tail of the last page, leave
                // the slot hidden.
                if(index >= GameManager.Instance.GetCafe.ItemList.Count)
                {
                    m_imageObjs[i].SetActive(false);

                }
                else
                {
                    m_imageObjs[i].SetActive(true);
                    // s_itemOrder turns the display position into the ItemList key.
                    Item item = GameManager.Instance.GetCafe.ItemList[s_itemOrder[index]];
                    m_imageObjs[i].SetName(item.ItemName);
                    m_imageObjs[i].SetCost(item.ItemCost);
                    m_imageObjs[i].SetIsOwned(item.IsUnlocked);
                    if(item.Currency == Item.CurrencyType.COIN)
                    {
                        m_imageObjs[i].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                    }
                    else
                    {
                        m_imageObjs[i].SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                    }
                    // The scale index is the database key plus 7, the same position as index
                    // derived again.
                    m_imageObjs[i].SetSprite2(item.GetSprite, m_itemScales[s_itemOrder[actIndex + 1 - m_buffer - 7] + 7]);

                    // Get Selected
                    if(actIndex == m_currentSelectedIndex)
                    {
                        if(m_selectedObj != null)
                        {
                            m_selectedObj.SetActive(true);
                        }

                        if(m_selectedUIObj != null)
                        {
                            m_selectedUIObj.SetName(item.ItemName);
                            m_selectedUIObj.SetCost(item.ItemCost);
                            m_selectedUIObj.SetIsOwned(item.IsUnlocked);
                            if(item.Currency == Item.CurrencyType.COIN)
                            {
                                m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconCoin));
                            }
                            else
                            {
                                m_selectedUIObj.SetIconSprite(ResourceLoader.GetResource(SVGAssetID.IconGem));
                            }
                            m_selectedUIObj.SetSprite2(item.GetSprite, m_itemScales[s_itemOrder[actIndex + 1 - m_buffer - 7] + 7]);
                        }
                    }
                }
            }
            #endregion
            #endregion
        }

        // The placeholder shows when no slot on this page is selected.
        if(m_selectedObj != null && m_noSelectedObj != null)
        {
            m_noSelectedObj.SetActive(!m_selectedObj.activeInHierarchy);
        }
    } // _OnTabButtonPress

    // Logs the indices of the gem-priced items, sorted by cost
    public static void _PrintSortedItems()
    {
        List<Item> items = GameManager.Instance.GetCafe.ItemList;
        List<Item> sortedItems = new List<Item>();
        foreach(Item item in items)
        {
            if(item.Currency == Item.CurrencyType.COIN)
            {
                continue;
            }

            // Insertion into descending cost order: the new item goes before the first entry whose
            // cost it meets or exceeds, so among equal costs the later item comes first. Example:
            // costs 50, 20, 80 build [80, 50, 20], and the Reverse below turns that into ascending
            // [20, 50, 80].
            int insertIndex = 0;
            foreach(Item sortedItem in sortedItems)
            {
                if(item.ItemCost >= sortedItem.ItemCost)
                {
                    break;
                }
                insertIndex++;
            }
            sortedItems.Insert(insertIndex, item);
        }
        // After reversing, the cheapest gem item comes first and ties keep their original order.
        sortedItems.Reverse();

        string output = string.Empty;
        foreach(Item item in sortedItems)
        {
            // The output is the ItemIndex values joined by commas, with a trailing comma.
            output = output + item.ItemIndex + ",";
        }
        Debug.Log(output);
    } // _PrintSortedItems

    #region ImageUIObj Override
    /// <summary>
    /// Wraps one shop slot prefab. It caches the slot's child renderers and texts by name, and its
    /// setters do nothing for a child that was not found. A slot shows either a vector image
    /// (spriteObj) or a bitmap (spriteObj2), and SetSprite and SetSprite2 each show one and hide
    /// the other.
    /// </summary>
    private class ImageUIObj
    {
        /// <summary>
        /// Public so the star burst and the tutorial finger can be placed at the slot.
        /// </summary>
        public Transform m_root = null;

        private SVGImporter.SVGRenderer 
            m_sRend = null,
            m_iconRend,
            m_frameRend;
        private SpriteRenderer m_sRend2 = null;
        private GameObject 
            m_highlightObj = null,
            m_isOwnedObj = null;
        private PRIRORA.UI.UIText m_nameMesh;
        private TextMesh m_costMesh = null; 
        /// <summary>
        /// Returned by GetIndex; stays -1 when the root is null.
        /// </summary>
        private int m_index = -1;

        public ImageUIObj(Transform root, int index)
        {
            // With a null root, every field stays unset, so every setter and ResetAll do nothing.
            if(root == null)
            {
                return;
            }
            m_index = index;
            m_root = root;
            Transform sObj = root.FindChild("spriteObj");
            if(sObj != null)
            {
                m_sRend = sObj.GetComponent<SVGImporter.SVGRenderer>();
            }

            Transform sObj2 = root.FindChild("spriteObj2");
            if(sObj2 != null)
            {
                m_sRend2 = sObj2.GetComponent<SpriteRenderer>();
            }

            Transform t_isOwnedTrans = root.FindChild("owned");
            if(t_isOwnedTrans != null)    
            {
                m_isOwnedObj = t_isOwnedTrans.gameObject;
            }

            Transform t_nameTrans = root.FindChild("name");
            if(t_nameTrans != null)
            {
                // The name goes through a UIText wrapper rather than a plain TextMesh.
                m_nameMesh = new PRIRORA.UI.UIText(t_nameTrans, PRIRORA.UI.UIText.AnimType.NONE);
            }

            Transform t_costTrans = root.FindChild("cost");
            if(t_costTrans != null)
            {
                m_costMesh = t_costTrans.GetComponent<TextMesh>();
            }

            Transform t_highlightTrans = root.FindChild("highlight");
            if(t_highlightTrans != null)
            {
                m_highlightObj = t_highlightTrans.gameObject;
                m_highlightObj.SetActive(false);
            }

            Transform t_iconTrans = root.FindChild("icon");
            if(t_iconTrans != null)
            {
                m_iconRend = t_iconTrans.GetComponent<SVGImporter.SVGRenderer>();
            }

            // The root's own renderer is the frame, so SetActive and SetFrameSprite act on the
            // whole slot.
            m_frameRend = root.GetComponent<SVGImporter.SVGRenderer>();
            ResetAll();   
        }

        /// <summary>
        /// Clears the owned and highlight markers, and the vector image too when isSpriteIncluded
        /// is true. It does nothing at all if the cost, highlight, owned or name child was not
        /// found.
        /// </summary>
        public void ResetAll(bool isSpriteIncluded = true)
        {
            if(UtilityLib.CheckIfOneIsNull(m_costMesh, m_highlightObj, m_isOwnedObj, m_nameMesh))
            {
                return;
            }

            if(isSpriteIncluded && m_sRend != null)
            {
                m_sRend.vectorGraphics = null;
            }

            m_highlightObj.SetActive(false);
            m_isOwnedObj.SetActive(false);
        }

        public int GetIndex()
        {
            return m_index;
        }

        /// <summary>
        /// Hides or shows the root object itself, which contains every child of the slot.
        /// </summary>
        public void SetActive(bool isActive)
        {
            if(m_frameRend != null)
            {
                m_frameRend.gameObject.SetActive(isActive);
            }
        }

        public void SetFrameSprite(SVGImporter.SVGAsset t)
        {
            if(m_frameRend != null)
            {
                m_frameRend.vectorGraphics = t;
            }
        }

        public void SetCost(int cost)
        {
            if(m_costMesh != null)
            {
                m_costMesh.text = cost.ToString();
            }
        }

        public void SetName(string name)
        {
            if(m_nameMesh != null)
            {
                m_nameMesh.text = name;
            }
        }

        public void SetIsOwned(bool isOwned)
        {
            if(m_isOwnedObj != null)
            {
                m_isOwnedObj.SetActive(isOwned);
            }
        }

        public void SetHighlightActive(bool isActive)
        {
            if(m_highlightObj != null)
            {
                m_highlightObj.SetActive(isActive);
            }
        }

        public void SetIconSprite(SVGImporter.SVGAsset t)
        {
            if(m_iconRend != null)
            {
                m_iconRend.vectorGraphics = t;
            }
        }

        /// <summary>
        /// Shows the vector image at a uniform scale, and clears and hides the bitmap. Does nothing
        /// when spriteObj was not found, even if spriteObj2 was.
        /// </summary>
        public void SetSprite(SVGImporter.SVGAsset t, float scale = 0.7f)
        {
            if(m_sRend != null)
            {
                m_sRend.gameObject.SetActive(true);
                m_sRend.vectorGraphics = t;
                m_sRend.transform.localScale = Vector3.one * scale;

                if(m_sRend2 != null)
                {
                    m_sRend2.sprite = null;
                    m_sRend2.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A one-argument call binds to this overload rather than the one with an optional scale,
        /// so the bitmap's current scale is kept.
        /// </summary>
        public void SetSprite2(Sprite s)
        {
            if(m_sRend2 != null)
            {
                m_sRend2.gameObject.SetActive(true);
                m_sRend2.sprite = s;

                if(m_sRend != null)
                {
                    m_sRend.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows the bitmap at a uniform scale and hides the vector image; a null sprite leaves the
        /// slot without a picture.
        /// </summary>
        public void SetSprite2(Sprite s, float scale = 0.7f)
        {
            if(m_sRend2 != null)
            {
                m_sRend2.gameObject.SetActive(true);
                m_sRend2.sprite = s;
                m_sRend2.transform.localScale = Vector3.one * scale;

                if(m_sRend != null)
                {
                    m_sRend.gameObject.SetActive(false);
                }
            }
        }
    } // ImageUIObj
    #endregion
    #region Popup Scenes

    /// <summary>
    /// Confirm popup for one flat shop index, built on the shared Popup object. Its parameters are
    /// the popup root, a callback, the flat index and, if a fourth is passed, unequip mode.
    /// _InitializeScene picks the case (exchange pack, coffee with a quantity picker, or item),
    /// checks affordability, and builds m_deleg as the transaction followed by the caller's
    /// callback. Confirming runs that delegate and closes the popup, except for items outside the
    /// tutorial, which switch to a use-now button that equips the item and leaves the shop.
    /// </summary>
    private class ShopConfirmPopupScene : Scene
    {
        public delegate void OnDeleteDeleg();

        private Transform m_root = null;
        /// <summary>
        /// The transaction to run on confirm, with the caller's callback chained after it;
        /// _HasInitializeScene requires it to be non-null.
        /// </summary>
        private OnDeleteDeleg m_deleg = null;
        private string m_itemName = string.Empty;
        private int m_itemIndex = -1;
        /// <summary>
        /// The flat index as pressed; for coffee slots it is remapped to the coffee drawn in that
        /// slot.
        /// </summary>
        private int m_realIndex = -1;
        private GameObject m_firstObj = null;
        private GameObject m_secondObj = null;
        private PRIRORA.UI.UIText m_labelMesh = null;
        private PRIRORA.UI.UIButton m_buyButton = null;
        /// <summary>
        /// True when a fourth parameter was passed. The header and label then read unequip, and
        /// confirming removes the item instead of buying it.
        /// </summary>
        private bool m_isUnequip = false;

        /// <summary>
        /// The popup's own copy of the shop's offset, derived the same way from GameParam.
        /// </summary>
        private int m_buffer = 0;
        private GameObject 
            m_coffeeCountObj = null,
            m_coffeeCountObj2 = null;
        private TextMesh 
            m_toBuyCoffeeMesh = null,
            m_buttonCostMesh = null,
            m_buttonCostMesh2 = null;
        private Coffee m_toBuyCoffee = null;
        /// <summary>
        /// The quantity starts at 1, and the total is always the quantity times the coffee's cost
        /// cast to int.
        /// </summary>
        private int m_numberToBuy = 1;
        private int m_totalCoffeeCost = 0;
        private PRIRORA.UI.UIButton
            m_leftButton = null,
            m_rightButton = null;

        private SVGImporter.SVGRenderer
            m_leftButtonRend = null,
            m_rightButtonRend = null;

        SVGImporter.SVGAsset 
            m_unpressedSVG,
            m_disabledSVG;

        /// <summary>
        /// Hold time on each arrow, used for auto-repeat in _UpdateScene.
        /// </summary>
        private float
            m_leftButtonTimer = 0.0f,
            m_rightButtonTimer = 0.0f;

        /// <summary>
        /// With fewer than three parameters, it returns with every field null, so
        /// _HasInitializeScene reports failure.
        /// </summary>
        protected override void _InitializeScene(params object[] param)
        {
            if(param.Length < 3)
            {
                return;
            }
            m_root = (Transform)param[0];
            m_deleg = (OnDeleteDeleg)param[1];
            m_realIndex = (int)param[2];
            // Any fourth parameter selects unequip mode, whatever its value, because only the
            // count is checked.
            m_isUnequip = param.Length == 4;
            
            if(m_root == null)
            {
                return;
            }

            if(GameParam.IsConversionAvailable)
            {
                m_buffer = 2;
            }

            Transform t_headerTrans = m_root.FindChild("popup/text/text");
            if(t_headerTrans != null)
            {
                TextMesh t_headerMesh = t_headerTrans.GetComponent<TextMesh>();
                if(m_isUnequip)
                {
                    t_headerMesh.text = "Confirm Unequip";
                }
                else
                {
                    t_headerMesh.text = "Confirm Purchase";
                }
            }

            Transform coffeeCountTrans = m_root.FindChild("bar");
            if(coffeeCountTrans != null)
            {
                m_coffeeCountObj = coffeeCountTrans.gameObject;
            }

            Transform coffeeCount2Trans = m_root.FindChild("popup/coffee");
            if(coffeeCount2Trans != null)
            {
                m_coffeeCountObj2 = coffeeCount2Trans.gameObject;
            }

            // Both quantity displays start hidden; the coffee branch shows them, then hides them
            // again if the coffee cannot be afforded.
            m_coffeeCountObj.SetActive(false);
            m_coffeeCountObj2.SetActive(false);

            // Set up images
            Transform sObjTrans = m_root.FindChild("spriteObj");
            SVGImporter.SVGRenderer sRend = sObjTrans.GetComponent<SVGImporter.SVGRenderer>();
            // The preview reuses the grid's scale table at 75% for the vector image and 80% for
            // the bitmap; flats 0 and 1 keep the prefab's scale.
            if(m_realIndex > 1)
            {
                // Items use key + 7, as in the grid, and coffees use flat + 1 - m_buffer.
                if(m_realIndex >= 6 + m_buffer)
                {
                    sRend.transform.localScale = Vector3.one * 
                        ShopScene.m_itemScales[ShopScene.s_itemOrder[m_realIndex - 7 +  1 - m_buffer] + 7] * 0.75f;
                }
                else
                {
                    sRend.transform.localScale = Vector3.one * 
                        ShopScene.m_itemScales[m_realIndex + 1 - m_buffer] * 0.75f;
                }
            }
            sRend.gameObject.SetActive(true);

            Transform sObjTrans2 = m_root.FindChild("spriteObj2");
            // Default bitmap height. An affordable coffee moves it to 6 and the label from -129.8
            // to -159.
            sObjTrans2.localPosition = Vector3.up * 51.45f;
            SpriteRenderer sRend2 = sObjTrans2.GetComponent<SpriteRenderer>();
            if(m_realIndex > 1)
            {
                if(m_realIndex >= 6 + m_buffer)
                {
                    sRend2.transform.localScale = Vector3.one *
                        ShopScene.m_itemScales[ShopScene.s_itemOrder[m_realIndex - 7 + 1 - m_buffer] + 7] * 0.8f;
                }
                else
                {
                    sRend2.transform.localScale = Vector3.one * 
                        ShopScene.m_itemScales[m_realIndex + 1 - m_buffer] * 0.8f;
                }
            }
            sRend2.gameObject.SetActive(false);

            Transform currencyIconTrans = m_root.FindChild("buy button/text/icon");
            SVGImporter.SVGRenderer iconRend = currencyIconTrans.GetComponent<SVGImporter.SVGRenderer>();
            // The currency icon is hidden in unequip mode, where the button shows text only.
            iconRend.gameObject.SetActive(!m_isUnequip);

            Transform t_costTrans = m_root.FindChild("buy button/text");

            Transform labelTrans = m_root.FindChild("popup/label");
            // Default label height, moved lower for an affordable coffee.
            labelTrans.localPosition = Vector3.down * 129.8f;


            // Get the arrow buttons
            m_toBuyCoffeeMesh = m_root.FindChild("bar/text").GetComponent<TextMesh>();
            Transform leftButtonTrans = m_root.FindChild("bar/left button");
            Transform rightButtonTrans = m_root.FindChild("bar/right button");
            // Three arrow looks: normal, pressed and max; the max look also marks an arrow as
            // disabled.
            m_unpressedSVG = Resources.Load<SVGImporter.SVGAsset>("Source/UI/Shop/btn_arrow");
            SVGImporter.SVGAsset m_pressedSVG = Resources.Load<SVGImporter.SVGAsset>("Source/UI/Shop/btn_arrow_pressed");
            m_disabledSVG = Resources.Load<SVGImporter.SVGAsset>("Source/UI/Shop/btn_arrow_max");
            if(leftButtonTrans != null)
            {
                m_leftButtonRend = leftButtonTrans.GetComponent<SVGImporter.SVGRenderer>();
                m_leftButtonRend.vectorGraphics = m_unpressedSVG;
                m_leftButton = UILib.AddDefaultButton(leftButtonTrans, _OnDecreaseCoffeeBuy);
                m_leftButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_pressedSVG);
                // The left arrow starts disabled because the quantity starts at its minimum of 1.
                m_leftButton.IsEnabled = false;
                m_leftButtonRend.vectorGraphics = m_disabledSVG;
            }

            if(rightButtonTrans != null)
            {
                m_rightButtonRend = rightButtonTrans.GetComponent<SVGImporter.SVGRenderer>();
                m_rightButtonRend.vectorGraphics = m_unpressedSVG;
                m_rightButton = UILib.AddDefaultButton(rightButtonTrans, _OnIncreaseCoffeeBuy);
                m_rightButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_pressedSVG);
            }


            // isAffordable and m_deleg are set in each case below. moneyRunOut keeps the caller's
            // callback so it can be appended after whichever transaction is chosen.
            bool isAffordable = false;
            OnDeleteDeleg moneyRunOut = m_deleg;
            #region Coffee
            // Flat indexes below 6 + m_buffer: exchange packs at 0 and 1 when conversion is
            // available, otherwise a coffee.
            if(m_realIndex < 6 + m_buffer)
            {
                if(m_realIndex == 0 && GameParam.IsConversionAvailable) // Gem Package 20
                {
                    m_itemName = "20 Gems";

                    sRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.ShopExchangeGem);
                    iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);

                    // 20 Gems costs 1000 coins, and the transaction takes the coins and adds the
                    // gems.
                    isAffordable = (PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) >= 1000;

                    if(isAffordable)
                    {
                        m_deleg = () =>
                        {
                            if(DataManager.Instance != null)
                            {
                                DataManager.Instance.DecreaseCoins(1000);
                                DataManager.Instance.IncreaseGems(20);
                            }
                        };
                    }
                    

                    // The buy button has two text meshes, its label and a child copy, so both get
                    // the price.
                    UtilityLib.ChangeText(t_costTrans, "1000");
                    UtilityLib.ChangeText(t_costTrans.FindChild("text"), "1000");
                }
                else if(m_realIndex == 1 && GameParam.IsConversionAvailable) // 500 Coins
                {
                    m_itemName = "500 Coins";
                    sRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.ShopExchangeCoin);
                    iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                    // 500 Coins costs 15 gems, and the transaction adds the coins and takes the
                    // gems.
                    isAffordable = (PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= 15;
                    if(isAffordable)
                    {
                        m_deleg = () => 
                        {
                            if(DataManager.Instance != null)
                            {
                                DataManager.Instance.IncreaseCoins(500);
                                DataManager.Instance.DecreaseGems(15);

                            }
                        };
                    }
                    UtilityLib.ChangeText(t_costTrans, "15");
                    UtilityLib.ChangeText(t_costTrans.FindChild("text"), "15");
                }
                else
                {
                    #region Admins confounded code to have the critical+jackpots end on bottom instead of top
                    // This mirrors the grid's slot swap so the popup describes the coffee drawn in
                    // the pressed slot. With m_buffer 2, flat 4 becomes 6 and reads CoffeeList[5],
                    // the coffee drawn in slot 5.
                    if(m_realIndex == 4)
                    {
                        m_realIndex = 6;
                    }
                    else if(m_realIndex == 5)
                    {
                        m_realIndex = 4;
                    }
                    else if(m_realIndex == 6)
                    {
                        m_realIndex = 5;
                    }
                    #endregion

                    // Same CoffeeList index rule as the grid. The count text shows the coffee's
                    // current Count, next to its bean sprite.
                    m_toBuyCoffee = GameManager.Instance.GetCafe.CoffeeList[m_realIndex + 1 - m_buffer];
                    Transform count = m_root.FindChild("popup/coffee/text");
                    int quantity = m_toBuyCoffee.Count;
                    UtilityLib.ChangeText(count, quantity.ToString());
                    UtilityLib.ChangeSprite(m_root.FindChild("popup/coffee/gem"), _GetCoffeeSprite(m_toBuyCoffee.CoffeeIndex));

                    m_coffeeCountObj.SetActive(true);
                    m_coffeeCountObj2.SetActive(true);

                    m_numberToBuy = 1;
                    // Writes quantity 1. The cost meshes are assigned only further down, where the
                    // total is then written to them directly.
                    _OnCoffeeNumberChange();

                    m_itemName = m_toBuyCoffee.CoffeeName;
                    sRend.gameObject.SetActive(false);
                    sRend2.sprite = m_toBuyCoffee.GetSprite;
                    sRend2.gameObject.SetActive(true);

                    if(m_realIndex == 5 + m_buffer)
                    {
						// Since curretly in the shop the index is -1 from from when 
                        // it's tested for in the BuyItem function
                        m_itemIndex = 0; 
                    }

                    m_totalCoffeeCost = (int)m_toBuyCoffee.Cost;
                    // For coffee, m_deleg becomes an empty delegate, so the confirm handler
                    // proceeds and the caller's callback can be chained onto it;
                    // _OnConfirmButtonPress charges the final total itself.
                    if(m_toBuyCoffee.Currency == Item.CurrencyType.COIN)
                    {
                        iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                        isAffordable = (PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) >= m_totalCoffeeCost;
                        if(isAffordable)
                        {
                            // Coffee is paid for when the purchase is confirmed
                            m_deleg = () => { };
                        }
                    }
                    else
                    {
                        iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                        isAffordable = (PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= m_totalCoffeeCost;
                        if(isAffordable)
                        {
                            // Coffee is paid for when the purchase is confirmed
                            m_deleg = () => { };
                        }
                    }

                    // If the coffee cannot be afforded, the quantity controls are hidden; if it
                    // can, the layout shifts to make room for them.
                    if(!isAffordable)
                    {
                        m_coffeeCountObj.SetActive(false);
                        m_coffeeCountObj2.SetActive(false);
                    }
                    else
                    {
                        labelTrans.localPosition = Vector3.down * 159;
                        sObjTrans2.localPosition = Vector3.up * 6;

                        // The right arrow is disabled at once if even two units cannot be
                        // afforded. Example: a unit cost of 100 with a balance of 150 gives a
                        // check of 200, which fails.
                        if(!_IsTotalCoffeeAffordable(m_totalCoffeeCost + (int)m_toBuyCoffee.Cost))
                        {
                            m_rightButton.IsEnabled = false;
                            m_rightButtonRend.vectorGraphics = m_disabledSVG;
                        }
                    }

                    m_buttonCostMesh = t_costTrans.GetComponent<TextMesh>();
                    m_buttonCostMesh2 = t_costTrans.FindChild("text").GetComponent<TextMesh>();
                    UtilityLib.ChangeText(m_buttonCostMesh, m_totalCoffeeCost.ToString());
                    UtilityLib.ChangeText(m_buttonCostMesh2, m_totalCoffeeCost.ToString());
                }
            }
            #endregion
            #region Items
            else
            {
                // Same position rule as the grid. The item's ItemIndex is kept for use-now
                // equipping.
                Item item = GameManager.Instance.GetCafe.ItemList[ShopScene.s_itemOrder[m_realIndex - 7 + 1 - m_buffer]];
                m_itemIndex = item.ItemIndex;
                if(m_isUnequip)
                {
                    UtilityLib.ChangeText(t_costTrans, "Unequip");
                    UtilityLib.ChangeText(t_costTrans.FindChild("text"), "Unequip");
                }
                else
                {
                    UtilityLib.ChangeText(t_costTrans, item.ItemCost.ToString());
                    UtilityLib.ChangeText(t_costTrans.FindChild("text"), item.ItemCost.ToString());
                }

                // Line breaks in item names become spaces for the one-line label.
                m_itemName = item.ItemName.Replace("\n", " ");
                sRend.gameObject.SetActive(false);
                sRend2.gameObject.SetActive(true);
                sRend2.sprite = item.GetSprite;

                if(item.Currency == Item.CurrencyType.COIN)
                {
                    iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                    isAffordable = (PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) >= item.ItemCost;
                    if(isAffordable)
                    {
                        // On confirm, the captured item is charged its price and then unlocked.
                        m_deleg = () =>
                        {
                            if(DataManager.Instance != null)
                            {
                                DataManager.Instance.DecreaseCoins(item.ItemCost);
                            }
                            item.UnlockItem();
                        };
                    }
                }
                else
                {
                    iconRend.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                    isAffordable = (PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= item.ItemCost;
                    if(isAffordable)
                    {
                        m_deleg = () =>
                        {
                            if(DataManager.Instance != null)
                            {
                                DataManager.Instance.DecreaseGems(item.ItemCost);
                            }
                            item.UnlockItem();
                        };
                    }
                }
            }
            #endregion

            // Multicast order makes the chosen transaction run before the caller's refresh.
            m_deleg += moneyRunOut;

            m_root.gameObject.SetActive(true);

            // Set bg scale
            Transform bgTrans = m_root.FindChild("bg");
            UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1));


            // Add label text
            if(labelTrans != null)
            {
                // Three messages: unequip, buy, or not enough currency. The not-enough message
                // pairs with the disabled buy button below.
                m_labelMesh = new PRIRORA.UI.UIText(labelTrans, PRIRORA.UI.UIText.AnimType.NONE);
                if(m_isUnequip)
                {
                    m_labelMesh.SetText("Unequip " + m_itemName + "?");
                }
                else if(isAffordable)
                {
                    m_labelMesh.SetText("Buy " + m_itemName + "?");
                }
                else
                {
                    m_labelMesh.SetText("You don't have enough to buy " + m_itemName);
                }
            }

            Transform t_cancelTrans = m_root.FindChild("cancel button");
            if(t_cancelTrans != null)
            {
                // Cancel calls OnDeviceBackButtonPress, so it follows the same tutorial rule as
                // the device back key.
                PRIRORA.UI.UIButton t_cancelButton = UILib.AddDefaultButton(t_cancelTrans, OnDeviceBackButtonPress);
                t_cancelButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                Transform textTrans = t_cancelTrans.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                t_cancelButton.HoverOffDeleg = 
                    () => 
                    { 
                        textTrans.localPosition = new Vector3(0, 5, 0);
                        textMesh.enabled = true;
                    };

                t_cancelButton.HoverOverDeleg = 
                    () => 
                    { 
                        textTrans.localPosition = new Vector3(0, -3.48f, 0);
                        textMesh.enabled = false;
                    };
            }

            Transform t_buyTrans = m_root.FindChild("buy button");
            if(t_buyTrans != null)
            {
                m_buyButton = UILib.AddDefaultButton(t_buyTrans, _OnConfirmButtonPress);
                m_buyButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                Transform textTrans = t_buyTrans.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                // In buy mode the button label is moved right to x 35.2, beside the currency icon.
                // In unequip mode, where the icon is hidden, it is centred.
                if(!m_isUnequip)
                {
                    textTrans.localPosition = new Vector3(35.2f, 5, 0);
                    textMesh.enabled = true;

                    m_buyButton.HoverOffDeleg = 
                        () => 
                        { 
                            textTrans.localPosition = new Vector3(35.2f, 5, 0);
                            textMesh.enabled = true;
                        };

                    m_buyButton.HoverOverDeleg = 
                        () => 
                        { 
                            textTrans.localPosition = new Vector3(35.2f, -3.48f, 0);
                            textMesh.enabled = false;
                        };
                    // When the price cannot be met, the button is shown pressed and disabled, and
                    // its label is hidden as in its pressed state.
                    if(!isAffordable)
                    {
                        m_buyButton.SetPressedSprite();
                        m_buyButton.IsEnabled = false;
                        textTrans.localPosition = new Vector3(35.2f, -3.48f, 0);
                        textMesh.enabled = false;
                    }
                }
                else
                {
                    textTrans.localPosition = new Vector3(0, 5, 0);
                    textMesh.enabled = true;

                    m_buyButton.HoverOffDeleg = 
                        () => 
                        { 
                            textTrans.localPosition = new Vector3(0, 5, 0);
                            textMesh.enabled = true;
                        };

                    m_buyButton.HoverOverDeleg = 
                        () => 
                        { 
                            textTrans.localPosition = new Vector3(0, -3.48f, 0);
                            textMesh.enabled = false;
                        };
                }
                // m_firstObj is the buy button and m_secondObj the use-now button;
                // _OnConfirmButtonPress swaps them after an item purchase.
                m_firstObj = t_buyTrans.gameObject;
            }

            Transform t_useTrans = m_root.FindChild("use now button");
            if(t_useTrans != null)
            {
                PRIRORA.UI.UIButton t_useButton = 
                    UILib.AddDefaultButton(t_useTrans, _OnUseNow);
                        
                t_useButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                Transform textTrans = t_useTrans.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                t_useButton.HoverOffDeleg = 
                    () => 
                    { 
                        textTrans.localPosition = new Vector3(0, 5, 0);
                        textMesh.enabled = true;
                    };

                t_useButton.HoverOverDeleg = 
                    () => 
                    { 
                        textTrans.localPosition = new Vector3(0, -3.48f, 0);
                        textMesh.enabled = false;
                    };

                m_secondObj = t_useTrans.gameObject;
            }

            // The buy button is visible first, and the use-now button replaces it only after an
            // item purchase.
            m_firstObj.SetActive(true);
            m_secondObj.SetActive(false);
        } // _InitializeScene

        /// <summary>
        /// Closes the popup when no tutorial is running or at DONE or SUSPEND_GAME_TEXT; at other
        /// tutorial steps the popup stays open. The cancel sound plays every time.
        /// </summary>
        public override void OnDeviceBackButtonPress()
        {
            #region Tutorial Flags
            if(GameParam.CurrentTutorialState == GameParam.TutorialState.NONE
                || GameParam.CurrentTutorialState == GameParam.TutorialState.DONE
                || GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
            {
                m_buyButton.SetUnpressedSprite();
                m_root.gameObject.SetActive(false);
                if(SceneManager.Instance != null)
                {
                    SceneManager.Instance.ExitCurrentScene();
                }
            }
            #endregion

            if(SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }
        } // OnDeviceBackButtonPress

        /// <summary>
        /// All four of root, delegate, buy button and use-now button must exist before the popup
        /// counts as ready.
        /// </summary>
        protected override bool _HasInitializeScene()
        {
            if(UtilityLib.CheckIfOneIsNull(m_root, m_deleg, m_firstObj, m_secondObj))
            {
                return false;
            }
            return true;
        } // _HasInitializeScene

        /// <summary>
        /// While an enabled arrow is held, the first repeat fires once the hold passes 0.6 s, and
        /// the timer then drops back to 0.5 s, so further steps come about every 0.1 s. Releasing
        /// the arrow, or the arrow becoming disabled, resets the timer. Example: a 0.85 s hold
        /// gives repeats near 0.6, 0.7 and 0.8 s, depending on frame timing.
        /// </summary>
        protected override void _UpdateScene(float dt)
        {
            if(m_rightButton != null)
            {
                if(m_rightButton.IsEnabled && m_rightButton.IsTouchOnButton)
                {
                    m_rightButtonTimer += dt;

                    if(m_rightButtonTimer > 0.6f)
                    {
                        _OnIncreaseCoffeeBuy();
                        m_rightButtonTimer = 0.5f;
                    }
                }
                else
                {
                    m_rightButtonTimer = 0.0f;
                }
            }

            if(m_leftButton != null)
            {
                if(m_leftButton.IsEnabled && m_leftButton.IsTouchOnButton)
                {
                    m_leftButtonTimer += dt;

                    if(m_leftButtonTimer > 0.6f)
                    {
                        _OnDecreaseCoffeeBuy();
                        m_leftButtonTimer = 0.5f;
                    }
                }
                else
                {
                    m_leftButtonTimer = 0.0f;
                }
            }

        } // _UpdateScene

        /// <summary>
        /// Writes the quantity and total to the counter and both button texts.
        /// </summary>
        private void _OnCoffeeNumberChange()
        {
            if(m_toBuyCoffeeMesh == null)
            {
                return;
            }

            UtilityLib.ChangeText(m_toBuyCoffeeMesh, m_numberToBuy.ToString());

            UtilityLib.ChangeText(m_buttonCostMesh, m_totalCoffeeCost.ToString());
            UtilityLib.ChangeText(m_buttonCostMesh2, m_totalCoffeeCost.ToString());
        } // _OnCoffeeNumberChange

        /// <summary>
        /// Adds one unit and recomputes the total. The left arrow is re-enabled, and the right one
        /// is disabled when one more unit would exceed the balance. Example: with a unit cost of
        /// 100 and 250 coins, going from 1 to 2 gives a total of 200 and a check of 300, which
        /// disables the right arrow.
        /// </summary>
        private void _OnIncreaseCoffeeBuy()
        {
            if(m_toBuyCoffee == null || !m_rightButton.IsEnabled)
            {
                m_rightButton.IsEnabled = false;
                m_rightButtonRend.vectorGraphics = m_disabledSVG;
                return;
            }

            m_numberToBuy++;
            m_totalCoffeeCost = m_numberToBuy * (int)m_toBuyCoffee.Cost;

            m_leftButton.IsEnabled = true;
            m_leftButtonRend.vectorGraphics = m_unpressedSVG;

            if(!_IsTotalCoffeeAffordable(m_totalCoffeeCost + (int)m_toBuyCoffee.Cost))
            {
                m_rightButton.IsEnabled = false;
                m_rightButtonRend.vectorGraphics = m_disabledSVG;
            }

            _OnCoffeeNumberChange();
        } // _OnIncreaseCoffeeBuy

        /// <summary>
        /// Removes one unit and never goes below 1. It re-enables the right arrow and disables the
        /// left one when the quantity reaches 1.
        /// </summary>
        private void _OnDecreaseCoffeeBuy()
        {
            if(m_toBuyCoffee == null || m_numberToBuy == 1 || !m_leftButton.IsEnabled)
            {
                m_leftButton.IsEnabled = false;
                m_leftButtonRend.vectorGraphics = m_disabledSVG;
                return;
            }

            m_numberToBuy--;
            m_totalCoffeeCost = m_numberToBuy * (int)m_toBuyCoffee.Cost;

            m_rightButton.IsEnabled = true;
            m_rightButtonRend.vectorGraphics = m_unpressedSVG;

            if(m_numberToBuy < 2)
            {
                m_leftButton.IsEnabled = false;
                m_leftButtonRend.vectorGraphics = m_disabledSVG;
            }

            _OnCoffeeNumberChange();
        } // _OnDecreaseCoffeeBuy

        /// <summary>
        /// Compares the cost against the coin or gem balance, depending on the coffee's currency.
        /// </summary>
        private bool _IsTotalCoffeeAffordable(int cost)
        {
            bool isAffordable = false;

            if(m_toBuyCoffee.Currency == Item.CurrencyType.COIN)
            {
                isAffordable = (PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins) >= cost;
            }
            else
            {
                isAffordable = (PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= cost;
            }

            return isAffordable;
        } // _IsTotalCoffeeAffordable

        /// <summary>
        /// Acts only after an item purchase has made the use-now button visible. After a fade, it
        /// sets the GameParam equip fields and leaves both the popup and the shop. For items, the
        /// recorded shop index is flat - m_buffer; for example, flat 10 with m_buffer 2 gives 8.
        /// </summary>
        private void _OnUseNow()
        {
            if(m_secondObj.activeSelf && SceneManager.Instance != null)
            {
                UIManager.IsActive = false;
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                    () =>
                    {
                        // Equip the object, because we want to switch its image to play nice w our direction lines!
                        // We are assuming the first six are coffee types

                        if(m_realIndex - m_buffer < 6) // JANKY - Includes all the beans and skipping 1 button
                        {
                            GameParam.s_isCoffeeEquip = true;
                            GameParam.s_equipItemIndex = m_realIndex + 1 - m_buffer;
                            GameParam.s_shopSelectedIndex = m_realIndex - m_buffer;
                        }
                        else
                        {
                            GameParam.s_isCoffeeEquip = false;
                            GameParam.s_equipItemIndex = m_itemIndex;
                            GameParam.s_shopSelectedIndex = m_realIndex - m_buffer;
                        }
                        SceneManager.Instance.ExitCurrentScene();
                        SceneManager.Instance.ExitCurrentScene(); // Extra exit, since double screen stuff
                    });

                if(SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }
            }
        } // _OnUseNow

        /// <summary>
        /// Runs the purchase and decides what follows. Unequip removes the item and closes. Coffee
        /// and exchange packs close right away. During the tutorial, the popup closes and moves the
        /// tutorial to EQUIP_TEXT. Otherwise the save is written and the buy button is swapped for
        /// use-now with a bought message.
        /// </summary>
        private void _OnConfirmButtonPress()
        {
            // Can do check if item second obj for use, but this is nicer i think
            if(!m_isUnequip && m_deleg != null)
            {
                // Coffee is added in the chosen quantity and its total is charged here, before
                // m_deleg runs the empty transaction and the caller's refresh.
                if(m_toBuyCoffee != null)
                {
                    m_toBuyCoffee.AddCount(m_numberToBuy);
                    if(m_toBuyCoffee.Currency == Item.CurrencyType.COIN)
                    {
                        DataManager.Instance.DecreaseCoins(m_totalCoffeeCost);
                    }
                    else
                    {
                        DataManager.Instance.DecreaseGems(m_totalCoffeeCost);
                    }
                }

                m_deleg();
            }

            m_buyButton.SetUnpressedSprite();
            if(!m_isUnequip)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
            }
            else
            {
                GameManager.Instance.GetCafe.RemoveItemInArea(
                    GameManager.Instance.GetCafe.ItemList[ShopScene.s_itemOrder[m_itemIndex]]);
                
                m_root.gameObject.SetActive(false);
                SceneManager.Instance.ExitCurrentScene();
                return;
            }

            // Logic to take care of if they bought a coffee
            if(m_realIndex - m_buffer < 6)  // JANKY - Includes all the beans and skipping 1 button
            {
                // realIndex - m_buffer below 6 covers the exchange packs and every coffee.
                m_root.gameObject.SetActive(false);
                SceneManager.Instance.ExitCurrentScene();
                return;
            }

            // TUTORIAL!
            if(!(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
            {
                // The shop's _UnpauseScene shows the equip dialog when it sees EQUIP_TEXT.
                m_root.gameObject.SetActive(false);
                GameParam.CurrentTutorialState = GameParam.TutorialState.EQUIP_TEXT;
                SceneManager.Instance.ExitCurrentScene();
                return;
            }

            if(DataManager.Instance != null)
            {
                // Item purchases outside the tutorial are written to the device before the use-now
                // option appears.
                DataManager.Instance.SaveToDevice();
            }

            m_firstObj.SetActive(false);
            m_secondObj.SetActive(true);
            m_labelMesh.SetText("You bought " + m_itemName + "!");
        } // _OnConfirmButtonPress

        /// <summary>
        /// Returns the bean sprite for CoffeeIndex 1 to 6 from Resources; any other index,
        /// including 0, returns null.
        /// </summary>
        private Sprite _GetCoffeeSprite(int coffeeIndex)
        {
            switch(coffeeIndex)
            {
                case 1 :
                    return Resources.Load<Sprite>("Source/UI/Shop/premiumbeans");
                case 2 :
                    return Resources.Load<Sprite>("Source/UI/Shop/gourmetbeans");
                case 3 :
                    return Resources.Load<Sprite>("Source/UI/Shop/goldenbeans");
                case 4 :
                    return Resources.Load<Sprite>("Source/UI/Shop/magicbeans");
                case 5 :
                    return Resources.Load<Sprite>("Source/UI/Shop/megagourmetbeans");
                case 6 :
                    return Resources.Load<Sprite>("Source/UI/Shop/megamagicbeans");
            }

            return null;
        } // _GetCoffeeSprite
    } // ShopConfirmPopupScene

    /// <summary>
    /// Gem store popup shown on the shop's iap popup object. Two buttons start store purchases of
    /// two gem packs. On success, gems are added, this popup's and the shop's counters refresh, ads
    /// are turned off and a dialog appears; every failure callback shows a failure dialog.
    /// </summary>
    private class IAPPopupScene : Scene
    {
        public delegate void OnDeleteDeleg();

        private GameObject m_root = null;

        private TextMesh 
            m_gemCountMesh = null;

        protected override void _InitializeScene(params object[] param)
        {

            // Exactly one parameter is expected: the popup root GameObject.
            if(param.Length != 1)
            {
                return;
            }

            m_root = (GameObject)param[0];

            if(m_root == null)
            {
                return;
            }

            m_root.SetActive(true);
            UILib.AutoPositionOnScreen(m_root);

            // Set bg scale
            Transform bgTrans = m_root.transform.FindChild("bg");
            UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1));

            Transform t_backTrans = m_root.transform.FindChild("UPPER_LEFT/back button");
            Transform t_gemTrans = m_root.transform.FindChild("gem");
            Transform t_fewButtonTrans = m_root.transform.FindChild("few gems/buy button");
            Transform t_lotsButtonTrans = m_root.transform.FindChild("many gems/buy button");

            if(t_backTrans != null)
            {
                PRIRORA.UI.UIButton backButton = UILib.AddDefaultButton(t_backTrans, OnDeviceBackButtonPress);
                backButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
            }

            if(t_gemTrans != null)
            {
                AnimationLib.AddSparkleAnimations(t_gemTrans.FindChild("sparkle root").gameObject);

                m_gemCountMesh = t_gemTrans.FindChild("text").GetComponent<TextMesh>();
                // The first fill writes the number directly rather than animating.
                _UpdateGemCount(true);
            }

            if(t_fewButtonTrans != null)
            {
                PRIRORA.UI.UIButton fewButton = UILib.AddDefaultButton(t_fewButtonTrans, _OnTryBuyFewGems);
                fewButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                Transform fewTextTrans = t_fewButtonTrans.FindChild("text"); // For huge font
                Transform fewTextTrans2 = fewTextTrans.GetChild(0); // For normal font
                MeshRenderer fewTextMesh = fewTextTrans.GetComponent<MeshRenderer>();

                fewButton.HoverOffDeleg = 
                    () => 
                    { 
                        fewTextTrans.localPosition = new Vector3(0, 5, 0);
                        fewTextMesh.enabled = true;
                    };

                fewButton.HoverOverDeleg = 
                    () => 
                    { 
                        fewTextTrans.localPosition = new Vector3(0, -3.48f, 0);
                        fewTextMesh.enabled = false;
                    };

                // The price text comes from a literal here, not from the store.
                string displayPrice = "$0.99";

                UtilityLib.ChangeText(fewTextTrans, displayPrice);
                UtilityLib.ChangeText(fewTextTrans2, displayPrice);
            }

            if(t_lotsButtonTrans != null)
            {
                PRIRORA.UI.UIButton lotsButton = UILib.AddDefaultButton(t_lotsButtonTrans, _OnTryBuyManyGems);
                lotsButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                Transform manyTextTrans = t_lotsButtonTrans.FindChild("text");     // For huge font      
                Transform manyTextTrans2 = manyTextTrans.GetChild(0);  // For normal font

                MeshRenderer manyTextMesh = manyTextTrans.GetComponent<MeshRenderer>();

                lotsButton.HoverOffDeleg = 
                    () => 
                    { 
                        manyTextTrans.localPosition = new Vector3(0, 5, 0);
                        manyTextMesh.enabled = true;
                    };

                lotsButton.HoverOverDeleg = 
                    () => 
                    { 
                        manyTextTrans.localPosition = new Vector3(0, -3.48f, 0);
                        manyTextMesh.enabled = false;
                    };

                string displayPrice = "$2.99";

                UtilityLib.ChangeText(manyTextTrans, displayPrice);
                UtilityLib.ChangeText(manyTextTrans2, displayPrice);
            }

        } // _InitializeScene

        /// <summary>
        /// Hides the popup and exits with the cancel sound, with no tutorial check.
        /// </summary>
        public override void OnDeviceBackButtonPress()
        {
            if(SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }

            m_root.gameObject.SetActive(false);

            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        } // OnDeviceBackButtonPress

        // Checkers
        protected override bool _HasInitializeScene()
        {
            if(UtilityLib.CheckIfOneIsNull(m_root))
            {
                return false;
            }

            // Fades only when no transition has already played.
            if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
            {
                TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
            }

            return true;
        } // _HasInitializeScene

        /// <summary>
        /// Same logic as the gem half of the shop's _UpdateCounts, applied to this popup's counter.
        /// </summary>
        private void _UpdateGemCount(bool isFirst = false)
        {
            if(m_gemCountMesh != null)
            {
                int num = -1;
                if(int.TryParse(m_gemCountMesh.text, out num) && !isFirst)
                {
                    AnimationLib.CountAnimation(m_gemCountMesh, num, Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS));
                }
                else
                {
                    m_gemCountMesh.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();
                }
            }
        } // _UpdateGemCount

        // BUY --------------------------------------------------------
        private void _OnTryBuyFewGems()
        {
            // GameParam.WillReset is cleared before the store call, and the loading screen is
            // created after PurchaseItem returns.
            if(SoomlaIAPManager.Instance != null)
            {
                GameParam.WillReset = false;
                // The success callback receives the ProductID. The four failure paths all end in
                // _OnPurchaseFailed, and the lambdas call it with its default argument.
                SoomlaIAPManager.Instance.PurchaseItem(ProductID.FewGems, null, _OnBuyFewGemsSuccess,
                    () => _OnPurchaseFailed(), () => _OnPurchaseFailed(), _OnPurchaseFailed, () => _OnPurchaseFailed());
                TransitionAnimationManager.CreateLoadingScreen();
            }

        } // _OnTryBuyFewGems

        private void _OnTryBuyManyGems()
        {
            if(SoomlaIAPManager.Instance != null)
            {
                GameParam.WillReset = false;
                SoomlaIAPManager.Instance.PurchaseItem(ProductID.LotsOfGems, null, _OnBuyManyGemsSuccess,
                    () => _OnPurchaseFailed(), () => _OnPurchaseFailed(), _OnPurchaseFailed, () => _OnPurchaseFailed());
                TransitionAnimationManager.CreateLoadingScreen();
            }
        } // _OnTryBuyManyGems

        /// <summary>
        /// Its defaulted ProductID parameter lets it be passed directly where a ProductID callback
        /// is expected, and called with no argument from the lambdas. It shows the failure dialog.
        /// </summary>
        private void _OnPurchaseFailed(ProductID productBought = ProductID.Size)
        {
            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                    "Failed",
                    "Purchase failed.");
            }
        } // _OnPurchaseFailed

        /// <summary>
        /// Adds 50 gems and updates the counters here and in the shop, then hides the ad banner. It
        /// appends a timestamped line to the save and logs the value returned, turns ads off in
        /// GameParam and in the database, and shows a success dialog.
        /// </summary>
        private void _OnBuyFewGemsSuccess(ProductID productBought)
        {

            if(DataManager.Instance != null)
            {
                DataManager.Instance.IncreaseGems(50);
                _UpdateGemCount();

                if(ShopScene.Instance != null)
                {
                    ShopScene.Instance._UpdateCounts();
                }

                if(PRIRORA.Ads.AdManager.Instance != null)
                {
                    PRIRORA.Ads.AdManager.Instance.HideBanner();
                }

                if(DataManager.Instance != null)
                {
                    Debug.Log(DataManager.Instance.AppendStringToSave("50gems " + System.DateTime.Now.ToString() + "\n"));
                }

                GameParam.IsAdsOn = false;
                if(DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON, false);
                }
                if(SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                        "Success",
                        "Purchase success!");
                }
            }
        } // _OnBuyFewGemsSuccess

        /// <summary>
        /// Same steps as the small pack, with 250 gems and its own log line.
        /// </summary>
        private void _OnBuyManyGemsSuccess(ProductID productBought)
        {
            if(DataManager.Instance != null)
            {
                DataManager.Instance.IncreaseGems(250);
                _UpdateGemCount();

                if(ShopScene.Instance != null)
                {
                    ShopScene.Instance._UpdateCounts();
                }
                if(PRIRORA.Ads.AdManager.Instance != null)
                {
                    PRIRORA.Ads.AdManager.Instance.HideBanner();
                }
                if(DataManager.Instance != null)
                {
                    Debug.Log(DataManager.Instance.AppendStringToSave("250gems " + System.DateTime.Now.ToString() + "\n"));
                }


                GameParam.IsAdsOn = false;
                if(DatabaseManager.Instance != null)
                {
                    DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON, false);
                }
                if(SceneManager.Instance != null)
                {
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                        "Success",
                        "Purchase success!");
                }
            }
        } // _OnBuyManyGemsSuccess
    } // IAPScene
    #endregion
    #region Private Fields

    /// <summary>
    /// 0 means no swipe is armed; _DetectSwipes sets it on a touch start in the accepted band and
    /// clears it after a page turn.
    /// </summary>
    private float m_startSwipePos = 0.0f;

    /// <summary>
    /// Starts on coffee unless _InitializeScene receives a parameter, which switches to items.
    /// </summary>
    private TabTypes m_currTab = TabTypes.COFFEE;

    // Tutorial
    private Vector3
        m_leftWorldPos = Vector3.zero,
        m_rightWorldPos = Vector3.zero;
    /// <summary>
    /// Cached on the first call of _CheckForAnimationChange from the finger object and reused
    /// afterwards.
    /// </summary>
    private SVGImporter.SVGRenderer m_tutSVGrend = null;
    #endregion
}
