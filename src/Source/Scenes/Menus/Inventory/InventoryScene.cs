/*
 * Builds and runs the inventory menu, where the player picks a coffee, an unlocked item or a
 * bought cafe theme to equip, or removes a placed item. Initialization sorts the unlocked items
 * into coin-priced items followed by all others, each in ascending cost, and collects the bought
 * theme ids. These lists, the current tab, the page index and the selected index are the state the
 * handlers share. Tab, arrow, swipe and scroller input change that state and then call
 * _UpdateScreen, which redraws the page label, the slot grid through _PopulateImages, and the
 * counters. A first tap on a slot only highlights it and a second tap acts on it, while tutorial
 * states decide which taps count and where a pointing finger is shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;
using PRIRORA.UI;
using PRIRORA.Animation;
using PRIRORA.Security;
using SVGImporter;

/// <summary>
/// Coffee and items share one index space: page 0 holds the coffee slots and item pages start at 1.
/// Item k of the unlocked list therefore has combined index k+9, shown in slot k mod 9 of page
/// k/9+1.
/// </summary>
public class InventoryScene : Scene
{
    /// <summary>
    /// Slots per grid page. It also separates coffee indices (0–8) from item indices (9 and up) in
    /// the shared index space.
    /// </summary>
    private const int MAX_ITEMS_PER_PAGE = 9;
    
    /// <summary>
    /// Page count of the tab on screen. It is set to the item page count at init and overwritten on
    /// every switch to the items or themes tab, so the paging code reads this value rather than the
    /// per-tab counts.
    /// </summary>
    private int MAX_PAGES = 15;

    private GameObject m_rootObj = null;

    /// <summary>
    /// On the items tab this runs from 1 to MAX_PAGES because page 0 is the coffee page. On the
    /// themes tab it runs from 0 to MAX_PAGES-1. The coffee tab forces it to 0.
    /// </summary>
    private int m_currentPageIndex = 0;

    // - Tab
    private int m_itemMaxPages = 0;
    private int m_themeMaxPages = 0;
    /// <summary>
    /// -1 means nothing is highlighted; otherwise it holds page * per-page + slot for the current
    /// tab. Each tap is compared with it to tell a first tap (select) from a second tap on the same
    /// slot (equip).
    /// </summary>
    private int m_currentSelectedIndex = -1;
    /// <summary>
    /// ItemIndex of the placed item waiting for unequip confirmation; _OnUnEquip reads it when the
    /// popup is confirmed.
    /// </summary>
    private int m_toUnEquipIndex = -1;
    private TextMesh m_pageTextMesh = null;
    private TextMesh m_coinTextMesh = null;
    private TextMesh m_gemTextMesh = null;

    private UIScrollerButton m_scrollButton = null;
    private SVGAsset m_embossedButtonSVG = null;

    private UIButton m_coffeeButton = null;
    private UIButton m_decorButton = null;
    private UIButton m_themeButton = null;

    private Transform m_coffeeButtonTrans = null;
    private Transform m_decorButtonTrans = null;
    private Transform m_themeButtonTrans = null;

    private Transform m_coffeeIconTrans = null;
    private Transform m_decorIconTrans = null;
    private Transform m_themeIconTrans = null;

    private SVGRenderer m_coffeeRend = null;
    private SVGRenderer m_decorRend = null;
    private SVGRenderer m_themeRend = null;

    /// <summary>
    /// Read from the coffee tab icon at init. It is reapplied to every tab icon before the active
    /// tab's icon is turned white.
    /// </summary>
    private Color m_unselectedTabColor = Color.white;

    /// <summary>
    /// Bought theme ids in ascending order. A theme slot's combined index is a position in this
    /// array, not a theme id.
    /// </summary>
    private int[] m_unlockedThemeList = null;

    private ShopScene.TabTypes m_currTab = ShopScene.TabTypes.COFFEE;
    private ImageUIObj[] m_imageObjs = null;
    /// <summary>
    /// Coin-priced unlocked items first, then the rest, each group ascending by cost; item slots
    /// map into it at combined index minus 9.
    /// </summary>
    private List<Item> m_unlockedItemList = null;

    // - Theme
    private ThemeScene.ThemeUIObj[] m_themeObjs = null;

    /// <summary>
    /// Popup hierarchy that is hidden at init and later handed to the confirm-unequip scene, which
    /// shows and hides it.
    /// </summary>
    private GameObject m_popupObj = null;

    // - Useful objs for GC reduction
    private GameObject m_bgObj = null;

    // - Notifications
    private GameObject m_salesNotifObj = null;
    /// <summary>
    /// Starts inactive and is not touched again in this scene.
    /// </summary>
    private GameObject m_notesNotifObj = null;
    
    // - Swipe
    private float m_startSwipePos = 0;

    // - Popup Widgets
    private ImageUIObj m_selectedUIObj = null;
    /// <summary>
    /// Detail panel for the highlighted slot; the 'nonselect' object is shown whenever this one is
    /// hidden.
    /// </summary>
    private GameObject m_selectedObj = null;
    private GameObject m_noSelectedObj = null;

    public InventoryScene() : base()
    {
    }

    /// <summary>
    /// Shown only while page 0 of the coffee/items grid is displayed, and hidden on the theme tab.
    /// </summary>
    GameObject m_firstPageObj = null;

    private static TransitionAnimationManager.OnFinishTransitionAnim aha = null;

    /// <summary>
    /// The optional param[0] is an item index to preselect. When it matches an unlocked item, the
    /// scene opens on the items tab at that item's page with the item highlighted.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("Inventory Screen");
        }

        // Without the root prefab nothing else is built, and _HasInitializeScene then reports
        // failure.
        m_rootObj = ResourceLoader.GetResource(PrefabID.InventoryRoot);
        if (m_rootObj == null)
        {
            return;
        }

        // [Items] Setup unlocked item list
        m_unlockedItemList = new List<Item>();
        List<Item> cashGroup = new List<Item>();
        List<Item> gemGroup = new List<Item>();

        // Go through cafe's all item list
        // Add into cash or gem group based on the unlocking currency, in reverse order
        List<Item> cafeItems = GameManager.Instance.GetCafe.ItemList;
        // Unlocked entries are split by currency and placed by cost as they are met in the cafe's
        // item list; null and locked entries are skipped.
        foreach (Item iter in cafeItems)
        {
            if (iter != null && iter.IsUnlocked)
            {
                // Counts the entries costing more than this item and stops at the first one
                // costing the same or less. This keeps each group in descending cost, with later
                // equal-cost items in front. Example: costs 30, 10, 20 give [30], then [30,10],
                // then 20 stops at 10 for index 1, giving [30,20,10].
                int insertIndex = 0;
                // Every currency other than coins lands in the gem group.
                if ((int)iter.Currency == (int)GameParam.Currency.COIN)
                {
                    foreach (Item iter2 in cashGroup)
                    {
                        if (iter.ItemCost >= iter2.ItemCost)
                        {
                            break;
                        }
                        else
                        {
                            insertIndex++;
                        }
                    }

                    cashGroup.Insert(insertIndex, iter);
                }
                else
                {
                    foreach (Item iter2 in gemGroup)
                    {
                        if (iter.ItemCost >= iter2.ItemCost)
                        {
                            break;
                        }
                        else
                        {
                            insertIndex++;
                        }
                    }

                    gemGroup.Insert(insertIndex, iter);
                }
            }
        }

        // Since lists are reversed, unreverse them again
        cashGroup.Reverse();
        // Reversing gives ascending cost. Because equal-cost items were inserted in front, it also
        // restores their cafe-list order: A and B both costing 5 become [B,A] and then [A,B].
        gemGroup.Reverse();

        // Add the currency groups in a certain order into the unlocked item list
        foreach (Item iter in cashGroup)
        {
            m_unlockedItemList.Add(iter);
        }

        foreach (Item iter in gemGroup)
        {
            m_unlockedItemList.Add(iter);
        }

        // Only a single parameter triggers preselection; a null or differently sized param array
        // leaves the scene on the coffee tab at page 0.
        if (param != null && param.Length == 1)
        {
            for (int i = 0; i < m_unlockedItemList.Count; i++)
            {
                // The parameter is cast to SecureInt and compared with each ItemIndex, so the
                // caller must pass a value that unboxes to that type.
                if (m_unlockedItemList[i] != null &&
                    m_unlockedItemList[i].ItemIndex == (SecureInt)param[0])
                {
                    // The -2 and +2 cancel, so list position i becomes combined index i+9.
                    // Example: i=0 gives 9, which is slot 0 of page 1.
                    m_currentSelectedIndex = i + MAX_ITEMS_PER_PAGE - 2 + 2;
                    break;
                }
            }

            // Only a found item switches to the items tab; otherwise the selection stays -1.
            if (m_currentSelectedIndex >= 0)
            {
                m_currTab = ShopScene.TabTypes.ITEMS;
            }
            // Integer division: indices 9 to 17 give page 1, and an unmatched -1 truncates to page
            // 0.
            m_currentPageIndex = m_currentSelectedIndex / MAX_ITEMS_PER_PAGE;
        }

        // Rounds up so a partial page counts: 10 items give 2 pages, 0 items give 0 pages.
        m_itemMaxPages = Mathf.CeilToInt((float)m_unlockedItemList.Count / MAX_ITEMS_PER_PAGE);
        MAX_PAGES = m_itemMaxPages;

        // [Themes] Setup unlocked item list
        List<int> unlockedThemeList = new List<int>();
        // Theme ids 0 through 10 are checked; bought ids are kept in ascending order.
        for (int i = 0; i < 11; i++)
        {
            if (DataManager.Instance.IsThemeBought(i))
            {
                unlockedThemeList.Add(i);
            }
        }

        // Same round-up as the items: a bought count just over one page's worth gives two theme
        // pages.
        m_themeMaxPages = Mathf.CeilToInt((float)unlockedThemeList.Count / ThemeScene.MAX_THEMES_PER_PAGE);
        m_unlockedThemeList = unlockedThemeList.ToArray();

        // Positioning
        UILib.AutoPositionOnScreen(m_rootObj.transform);

        // The full-screen background is scaled in world terms to the screen's pixel size.
        m_rootObj.transform.Find("bg")
            .SetLossyScale(new Vector3(Screen.width, Screen.height, 1));

        Transform scroller = m_rootObj.transform.Find("MIDDLE_CENTER/frame/scroller");
        if (scroller != null)
        {
            // The scroller's travel is scaled by the horizontal aspect factor. Its segment count
            // starts at the item page count, and dragging it calls _OnGoToPage with the new
            // segment.
            m_scrollButton = new UIScrollerButton(
                scroller, 
                0, 
                432f * Main.Instance.AspectScale.x, 
                null);
            m_scrollButton.Segments = MAX_PAGES;

            m_scrollButton.ChangeSegmentDelegate = _OnGoToPage;

            m_scrollButton.JumpClickTrans = 
                m_rootObj.transform.FindChild("MIDDLE_CENTER/frame");
        }

        Transform first = m_rootObj.transform.Find("MIDDLE_CENTER/frame/first");
        if (first != null)
        {
            m_firstPageObj = first.gameObject;
        }
        // Scroller background; it is shown and hidden together with the arrows according to the
        // active tab's page count.
        m_scrollBGTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame/bg");

        Transform select = m_rootObj.transform.Find("MIDDLE_CENTER/select");
        if (select != null)
        {
            // The detail panel reuses ImageUIObj so it can show a name and a sprite like a grid
            // slot.
            m_selectedUIObj = new ImageUIObj(select, 0);
            m_selectedObj = select.gameObject;
        }

        Transform noSelectObj = m_rootObj.transform.Find("MIDDLE_CENTER/nonselect");
        if (noSelectObj != null)
        {
            m_noSelectedObj = noSelectObj.gameObject;
        }

        Transform salesButton = m_rootObj.transform.Find("LOWER_RIGHT/sales button");
        if (salesButton != null)
        {
            UIButton btn = UILib.AddDefaultButton(salesButton, _OnSalesButtonPress);
			btn.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
            // The notification badge is the button's first child. _UpdateCounts later toggles the
            // badge's parent, which is the sales button itself.
            m_salesNotifObj = salesButton.GetChild(0).gameObject;
            m_salesNotifObj.SetActive(true);
        }

        Transform notesButton = m_rootObj.transform.Find("LOWER_RIGHT/notes button");
        if (notesButton != null)
        {
            UIButton btn = UILib.AddDefaultButton(notesButton, _OnNotesButtonPress);
			btn.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE);
            m_notesNotifObj = notesButton.GetChild(0).gameObject;
            m_notesNotifObj.SetActive(false);
        }

        Transform backButton = m_rootObj.transform.Find("UPPER_LEFT/back button");
        if (backButton != null)
        {
            UIButton btn = UILib.AddDefaultButton(backButton, _OnBackButtonPress);
			btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        // The arrow world positions are captured here. The tutorial finger is detached to world
        // space and placed on these positions in _CheckForAnimationChange.
        m_leftButtonTrans = m_rootObj.transform.Find("MIDDLE_CENTER/left arrow");
        if (m_leftButtonTrans != null)
        {
            m_leftWorldPos = m_leftButtonTrans.position;

            UIButton btn = UILib.AddDefaultButton(m_leftButtonTrans, _OnPrevButtonPress);
			btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

        m_rightButtonTrans = m_rootObj.transform.Find("MIDDLE_CENTER/right arrow");
        if (m_rightButtonTrans != null)
        {
            m_rightWorldPos = m_rightButtonTrans.position;

            UIButton btn = UILib.AddDefaultButton(m_rightButtonTrans, _OnNextButtonPress);
			btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

        Transform coinTextMeshObj = m_rootObj.transform.Find("LOWER_LEFT/coin/text");
        if (coinTextMeshObj != null)
        {
            m_coinTextMesh = coinTextMeshObj.GetComponent<TextMesh>();
        }
        Transform gemTextMesh = m_rootObj.transform.Find("LOWER_LEFT/gem/text");
        if (gemTextMesh != null)
        {
            m_gemTextMesh = gemTextMesh.GetComponent<TextMesh>();
        }

        Transform pageNumObj = m_rootObj.transform.Find("MIDDLE_CENTER/page number");
        if (pageNumObj != null)
        {
            m_pageTextMesh = pageNumObj.GetComponent<TextMesh>();
        }

        // Text colour applied to a tab label while the pointer hovers over the tab.
        Color pressColor = new Color(0.7372549f, 0.18431373f, 0.18431373f);

        // - Item Tab
        m_imageObjRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root");
        if (m_imageObjRoot != null)
        {
            m_imageObjs = new ImageUIObj[MAX_ITEMS_PER_PAGE];
            for (int i = 0; i < MAX_ITEMS_PER_PAGE; i++)
            {
                // Slots are children named "0" to "8"; a missing child leaves a null entry in
                // m_imageObjs.
                Transform currUIObj = m_imageObjRoot.FindChild(i.ToString());
                if (currUIObj != null)
                {
                    // Copying the loop variable gives each lambda its own slot number; capturing i
                    // directly would share one variable across every closure.
                    int index = i;
                    UIButton btn = UILib.AddDefaultButton(currUIObj, () => { _OnEquipButtonPress(index); });
					btn.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_imageObjs[i] = new ImageUIObj(currUIObj, index);                    
                }
            }
        }

        // - Theme Tab
        m_themeObjRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/theme root");
        if (m_themeObjRoot != null)
        {
            // Theme slots are built the same way but route taps to _OnEquipThemeButtonPress.
            m_themeObjs = new ThemeScene.ThemeUIObj[ThemeScene.MAX_THEMES_PER_PAGE];
            for (int i = 0; i < ThemeScene.MAX_THEMES_PER_PAGE; i++)
            {
                Transform currUIObj = m_themeObjRoot.FindChild(i.ToString());
                if (currUIObj != null)
                {
                    int index = i;
                    UIButton btn = UILib.AddDefaultButton(currUIObj, () => { _OnEquipThemeButtonPress(index); });
					btn.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_themeObjs[i] = new ThemeScene.ThemeUIObj(currUIObj, index);
                }
            }
            // The theme grid starts hidden; _PopulateImages toggles it against the item grid.
            m_themeObjRoot.gameObject.SetActive(false);
        }

        Transform tabs = m_rootObj.transform.FindChild("MIDDLE_CENTER/tabs");
        if (tabs != null)
        {
            // This SVG is swapped onto the active tab button to mark it as the current tab.
            m_embossedButtonSVG = Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_current_embossed");

            // Cafe
            {
                // The three tab blocks share one pattern: a press switches the tab, a pressed
                // sprite swap is set, and hover closures recolour the label. Unlike the other
                // lookups here, these blocks assume that the text and icon children exist.
                m_coffeeButton = UILib.AddDefaultButton(
                    tabs.FindChild("coffee tab"),
                    () => { _PopulateImages(ShopScene.TabTypes.COFFEE); });
                m_coffeeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                    Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));
                
                m_coffeeButtonTrans = m_coffeeButton.transform.FindChild("text");
                m_coffeeIconTrans = m_coffeeButton.transform.FindChild("icon");
                m_coffeeRend = m_coffeeIconTrans.GetChild(0).GetComponent<SVGImporter.SVGRenderer>();
                // Taken from the coffee icon only, so all three tabs share the coffee icon's
                // starting colour as their unselected colour.
                m_unselectedTabColor = m_coffeeRend.color;

                TextMesh tMesh = m_coffeeButtonTrans.GetComponent<TextMesh>();
                Color defColor = tMesh.color;
                // Each closure captures its own label mesh and starting colour, so hover-off
                // restores exactly that tab's original colour.
                m_coffeeButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };

                m_coffeeButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }

            // Decor
            {
                // The decor tab selects the ITEMS tab type.
                m_decorButton = UILib.AddDefaultButton(
                    tabs.FindChild("decor tab"),
                    () => { _PopulateImages(ShopScene.TabTypes.ITEMS); });
                m_decorButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                    Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));

                m_decorButtonTrans = m_decorButton.transform.FindChild("text");
                m_decorIconTrans = m_decorButton.transform.FindChild("icon");
                m_decorRend = m_decorIconTrans.GetChild(0).GetComponent<SVGImporter.SVGRenderer>();

                TextMesh tMesh = m_decorButtonTrans.GetComponent<TextMesh>();
                Color defColor = tMesh.color;
                m_decorButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };

                m_decorButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }

            // Theme
            {
                m_themeButton = UILib.AddDefaultButton(
                    tabs.FindChild("theme tab"),
                    () => { _PopulateImages(ShopScene.TabTypes.THEMES); });
                m_themeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                    Resources.Load<SVGAsset>("Source/UI/Shop/svg/board_hole_short_current"));

                m_themeButtonTrans = m_themeButton.transform.FindChild("text");
                m_themeIconTrans = m_themeButton.transform.FindChild("icon");
                m_themeRend = m_themeIconTrans.GetChild(0).GetComponent<SVGImporter.SVGRenderer>();

                TextMesh tMesh = m_themeButtonTrans.GetComponent<TextMesh>();
                Color defColor = tMesh.color;
                m_themeButton.HoverOffDeleg = () =>
                {
                    tMesh.color = defColor;
                };

                m_themeButton.HoverOverDeleg = () =>
                {
                    tMesh.color = pressColor;
                };
            }
        }

        // Popup
        Transform popup = m_rootObj.transform.FindChild("Popup");
        // The popup starts hidden and is shown only by the confirm-unequip scene.
        if (popup != null)
        {
            m_popupObj = popup.gameObject;
            m_popupObj.SetActive(false);
        }
        Transform bg = m_rootObj.transform.FindChild("BG1");
        if (bg != null)
        {
            m_bgObj = bg.gameObject;
            m_bgObj.SetActive(false);
        }

        // Initial screen update for item tab
        _UpdateScreen();

        // Tutorial steps that lead into this screen show an explanation dialog and advance the
        // state. The new state then decides which tab presses _PopulateImages accepts and where
        // _UnpauseScene puts the finger.
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY)
        {
            SVGRenderer rend = GameScene.Instance.FingerObj.GetComponent<SVGRenderer>();
            rend.color = Color.white;
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
                GenericScene.SetupType.GENERIC_ONE,
                "Menu Navigation",
                "Let's find and equip the Cute Tea Set.");

            // While this state holds, _PopulateImages ignores every tab except the items tab, and
            // _UnpauseScene points the finger at the decor tab.
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_PRESS_ITEM_TAB2;
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.EQUIP_COFFEE_TEXT)
        {
            SVGRenderer rend = GameScene.Instance.FingerObj.GetComponent<SVGRenderer>();
            rend.color = Color.white;
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
                GenericScene.SetupType.GENERIC_ONE,
                "Menu Navigation",
                "Customers won't visit your shop if you run out of coffee! Equip the unlimited Basic Beans for now.");

            // While this state holds, only the coffee tab press is accepted, and _UnpauseScene
            // points the finger at the coffee tab.
            GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB;
        }
    }

    /// <summary>
    /// Readiness depends only on the root prefab having loaded. Once it has, the screen fades in
    /// from black.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(m_rootObj))
        {
            return false;
        }

        TransitionAnimationManager.StartTransition(
            TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);

        return true;
    }

    protected override void _UpdateScene(float dt)
    {
        if (m_scrollButton != null)
        {
            // The scroller is ticked each frame before swipes are read.
            m_scrollButton.Update(dt);
        }

        _DetectSwipes(dt);
    }

    /// <summary>
    /// Runs when the scene becomes current again. It re-shows the root that the sales and notes
    /// transitions hid, re-enables UI input, and places the tutorial finger for the current step.
    /// </summary>
    protected override void _UnpauseScene()
    {
        // A fade is started only when no transition animation is recorded as the previous one.
        if ((int)TransitionAnimationManager.PreviousAnimation == (int)TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(
                TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }

        Root.SetActive(true);
        UIManager.IsActive = true;

        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_TEA2 ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
        {
            // During the swipe steps, the finger position depends on the current page, so the
            // page-based logic is reused.
            GameScene.Instance.FingerObj.SetActive(true);
            _CheckForAnimationChange(m_currentPageIndex);
        } 
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_ITEM_TAB2)
        {
            GameObject fingerObj = GameScene.Instance.FingerObj;
            fingerObj.SetActive(true);
            // The finger is parented to the tab so it follows the tab; _CheckForAnimationChange
            // detaches it again later.
            fingerObj.transform.parent = m_decorButton.transform;
            fingerObj.transform.localPosition = Vector3.zero;

            SVGRenderer svgRend = fingerObj.GetComponent<SVGRenderer>();
            AnimationLib.FlickerColorAlpha(svgRend, 7);
        }
        else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB)
        {
            GameObject fingerObj = GameScene.Instance.FingerObj;
            fingerObj.SetActive(true);
            fingerObj.transform.parent = m_coffeeButton.transform;
            fingerObj.transform.localPosition = Vector3.zero;

            SVGRenderer svgRend = fingerObj.GetComponent<SVGRenderer>();
            AnimationLib.FlickerColorAlpha(svgRend, 7);
        }

        _UpdateScreen();
    }
    
    // Only x-axis
    void _DetectSwipes(float dt)
    {
        // The coffee tab has a single page, so swipes are ignored there, as are frames without a
        // touch.
        if (TapHandler.TouchCount < 1 ||
            m_currTab == ShopScene.TabTypes.COFFEE)
            return;

        TapHandler.Touch touch = TapHandler.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            // Touches that begin in the top or bottom bands never start a swipe. With ads on, the
            // bands are the top 30% and the bottom 20%; otherwise they are 25% each.
            if (GameParam.IsAdsOn)
            {
                // top
                if (touch.position.y > Screen.height * 0.7f)
                    return;

                // bottom
                if (touch.position.y < Screen.height * 0.2f)
                    return;
            }
            else
            {
                // top
                if (touch.position.y > Screen.height * 0.75f)
                    return;

                // bottom
                if (touch.position.y < Screen.height * 0.25f)
                    return;
            }

            // Only a begun touch records a start point; moves and stationary frames compare
            // against it below.
            m_startSwipePos = touch.position.x;
        }
        else if (touch.phase != TouchPhase.Canceled &&
                 m_startSwipePos != 0)
        {
            // A horizontal drag longer than 10% of the screen width turns one page. Example: on a
            // 1000-pixel-wide screen, dragging from 500 to 620 gives +120, which is over 100, so
            // the previous page is shown.
            float swipe = touch.position.x - m_startSwipePos;
            if (Mathf.Abs(swipe) > Screen.width * 0.1f)
            {
                if (swipe > 0) // left
                {
                    _OnPrevButtonPress();
                }
                else // right
                {
                    _OnNextButtonPress();
                }
                // Clearing the start point stops one long drag from turning more than one page.
                m_startSwipePos = 0;
            }
        }
    }

    /// <summary>
    /// Opening the sales screen is allowed only after the tutorial is done, or when no DataManager
    /// exists.
    /// </summary>
    void _OnSalesButtonPress()
    {
        if (DataManager.Instance == null ||
            (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            // Input is disabled before the fade so no other button fires mid-transition. The root
            // is hidden only when the fade-in completes, and then the child scene is opened.
            UIManager.IsActive = false;

            TransitionAnimationManager.StartTransition(
                TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                () => {
                    Root.SetActive(false);
                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.SetCurrentSceneChild<SalesScene>();
                    }
                }
            );
        }
    }

    /// <summary>
    /// Works like the sales button but opens the notes screen.
    /// </summary>
    void _OnNotesButtonPress()
    {
        if (DataManager.Instance == null ||
            (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
        {
            UIManager.IsActive = false;

            TransitionAnimationManager.StartTransition(
                TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                () =>
                {
                    Root.SetActive(false);
                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.SetCurrentSceneChild<NotesScene>();
                    }
                }
            );
        }
    }

    /// <summary>
    /// The first tap on a theme slot highlights it. A second tap on the same slot equips that
    /// theme, applies it to the game scene and saves it.
    /// </summary>
    void _OnEquipThemeButtonPress(int index)
    {
        // Update current selected_index only
        int totalIndex = m_currentPageIndex * ThemeScene.MAX_THEMES_PER_PAGE + index;
        // The combined index is page * themes-per-page + slot, so slot 1 on page 2 with four
        // themes per page would be 9.
        if (totalIndex != m_currentSelectedIndex)
        {
            m_currentSelectedIndex = totalIndex;
        }
        // Equip if selected item was previously high-lighted 
        else
        {
            if (DataManager.Instance != null &&
                GameScene.Instance != null)
            {
                // Slots past the end of the bought list do nothing on a second tap.
                if (totalIndex < m_unlockedThemeList.Length)
                {
                    int equipIndex = m_unlockedThemeList[totalIndex];

                    // Tapping the theme that is already equipped returns here, so neither the
                    // redraw nor the confirm sound happens.
                    if (DataManager.Instance.GetEquippedTheme() == equipIndex)
                    {
                        return;
                    }

                    DataManager.Instance.SetEquippedTheme(equipIndex);
                    GameScene.Instance.ResetTheme(equipIndex);
                    DataManager.Instance.SaveToDevice();
                }
            }
        }

        // willChangePage false keeps the page and the new highlight, and the tutorial gate in
        // _PopulateImages lets this redraw through.
        _PopulateImages(ShopScene.TabTypes.THEMES, false);
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// The first tap on a slot highlights it. A second tap on the same slot either equips the
    /// coffee or item, or opens the confirmation to remove an item that is already placed.
    /// </summary>
    void _OnEquipButtonPress(int index)
    {
        // Page 0 gives indices 0 to 8, which are coffee slots; pages 1 and up give 9 and higher,
        // which are items.
        int totalIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + index;
        // Update current selected_index only
        if (totalIndex != m_currentSelectedIndex)
        {
            m_currentSelectedIndex = totalIndex;
            _PopulateImages(m_currTab, false);
        }
        // Equip if selected item was previously highlighted 
        else
        {
            // Item
            if (totalIndex >= MAX_ITEMS_PER_PAGE)
            {
                // Subtracting 2 here and later reading list[totalIndex - 9 + 2] means the list
                // position is the original combined index minus 9. Example: slot 0 of page 1 is 9,
                // becomes 7, and reads list[0]. The confirm scene receives this reduced value.
                totalIndex -= 2;

                // Once the tutorial is done, an item already placed in the cafe is not equipped
                // again. Instead, its ItemIndex is kept and the unequip confirmation opens on the
                // popup, with _OnUnEquip as the callback.
                if (DataManager.Instance != null &&
                (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    List<Item> itemsInCafe = GameManager.Instance.GetCafe.ItemsInCafe;
                    Item selectedItem = m_unlockedItemList[totalIndex - MAX_ITEMS_PER_PAGE + 2];

                    foreach (Item iter in itemsInCafe)
                    {
                        if (iter != null && iter.ItemIndex == selectedItem.ItemIndex)
                        {
                            m_toUnEquipIndex = iter.ItemIndex;

                            if (SceneManager.Instance != null)
                            {
                                // Arguments must stay in this order and count: the popup
                                // transform, the callback, the reduced index and the item list.
                                // The confirm scene ignores any other count.
                                SceneManager.Instance.SetCurrentSceneChild<InventoryConfirmUnequipScene>(
                                    m_popupObj.transform,
                                    (InventoryConfirmUnequipScene.OnUnequipDeleg)_OnUnEquip,
                                    totalIndex,
                                    m_unlockedItemList);
                            }
                            return;
                        }
                    }
                }
                else
                {
                    // Reached when the tutorial is unfinished or no DataManager exists. With
                    // nothing placed, equipping is refused except at the tea-swipe step, and the
                    // coffee steps always refuse item equips.
                    List<Item> itemsInCafe = GameManager.Instance.GetCafe.ItemsInCafe;
                    if (itemsInCafe.Count == 0 &&
                        GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_SWIPE_TO_TEA2)
                    {
                        return;
                    }
                    else
                    {
                        if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE ||
                            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB)
                        {
                            return;
                        }
                    }
                }

                // Equipping during the tea-swipe step advances the tutorial to its equip step.
                if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_TEA2)
                {
                    GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_EQUIP_TEA;
                }

                // The choice is passed on through GameParam's static fields and the scene is left;
                // this scene does not place the item itself.
                GameParam.s_equipItemIndex = m_unlockedItemList[totalIndex - MAX_ITEMS_PER_PAGE + 2].ItemIndex;
                GameParam.s_isCoffeeEquip = false;

                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.ExitCurrentScene();
                }
            }
            // Coffee
            else
            {
                // Before the tutorial is done, coffee can be equipped only at the coffee-swipe
                // step.
                if (DataManager.Instance != null &&
                    !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    if (GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
                    {
                        return;
                    }
                }

                // Coffee slots start at slot 2, so subtracting 2 gives the display position. The
                // swaps below undo the slot remap in _OnTabButtonPress. Example: slot 5 becomes 3
                // and maps to coffee 5; slot 6 becomes 4 and maps to coffee 3; slot 7 becomes 5
                // and maps to coffee 4.
                totalIndex -= 2;

                if (totalIndex == 5)
                {
                    totalIndex = 4;
                }
                else if (totalIndex == 4)
                {
                    totalIndex = 3;
                }
                else if (totalIndex == 3)
                {
                    totalIndex = 5;
                }

                // Coffee 0 is shown as "Unlimited" and skips the stock check; any other coffee
                // must have at least one unit.
                if (totalIndex != 0)
                {
                    Coffee selectedCoffee = GameManager.Instance.GetCafe.CoffeeList[totalIndex];
                    if (selectedCoffee.Count < 1)
                    {
                        return;
                    }
                }

                if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
                {
                    GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_EQUIP_COFFEE;
                }

                GameParam.s_isCoffeeEquip = true;
                GameParam.s_equipItemIndex = totalIndex;

                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.ExitCurrentScene();
                }

                _UpdateScreen();
            }
        }
    }

    /// <summary>
    /// Callback for the confirm popup. It removes the stored item from the cafe and plays the
    /// cancel sound. Saving is done afterwards by the confirm scene.
    /// </summary>
    void _OnUnEquip()
    {
        // Indices outside 0–69 are ignored, including the -1 the field starts with.
        if (m_toUnEquipIndex < 0 ||
            m_toUnEquipIndex >= 70)
        {
            return;
        }

        // The stored value is an ItemIndex, and here it is used as a position in the cafe's
        // ItemList.
        GameManager.Instance.GetCafe.RemoveItemInArea(GameManager.Instance.GetCafe.ItemList[m_toUnEquipIndex]);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
    }

    public override void OnDeviceBackButtonPress()
    {
        _OnBackButtonPress();
    }

    /// <summary>
    /// Leaving is allowed only when the tutorial is inactive, finished, or at the inventory-entry
    /// or suspend-text step. Back presses during other tutorial steps are ignored.
    /// </summary>
    void _OnBackButtonPress()
    {
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.NONE ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_GO_TO_INVENTORY ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.DONE ||
            GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT)
        {
            // Input stays off until the fade-in ends and the scene exits.
            UIManager.IsActive = false;

            TransitionAnimationManager.StartTransition(
                TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
                () => {
                    if (SceneManager.Instance != null)
                    {
                        SceneManager.Instance.ExitCurrentScene();
                    }
                }
            );

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
            }
        }
    }

    /// <summary>
    /// Advances one page and wraps around. Tabs with fewer than two pages ignore the press.
    /// </summary>
    void _OnNextButtonPress()
    {
        if (m_currTab == ShopScene.TabTypes.ITEMS &&
            m_itemMaxPages < 2)
        {
            return;
        }

        if (m_currTab == ShopScene.TabTypes.THEMES &&
            m_themeMaxPages < 2)
        {
            return;
        }

        // Choose loop amount
        if (m_currTab == ShopScene.TabTypes.ITEMS)
        {
            // Item pages run from 1 to MAX_PAGES, so the last page resets to 0 and the increment
            // below lands on 1. Example: with 3 pages, 3 goes to 1.
            if (m_currentPageIndex >= MAX_PAGES)
            {
                m_currentPageIndex = 0;
            }
        }
        else
        {
            // Theme pages run from 0 to MAX_PAGES-1, so the last page resets to -1 and the
            // increment gives 0.
            if (m_currentPageIndex >= MAX_PAGES - 1)
            {
                m_currentPageIndex = -1;
            }
        }

        m_currentPageIndex++;
        _CheckForAnimationChange(m_currentPageIndex);
        _UpdateScreen();
    }

    /// <summary>
    /// Goes back one page and wraps around, mirroring _OnNextButtonPress.
    /// </summary>
    void _OnPrevButtonPress()
    {
        if (m_currTab == ShopScene.TabTypes.ITEMS &&
            m_itemMaxPages < 2)
        {
            return;
        }

        if (m_currTab == ShopScene.TabTypes.THEMES &&
            m_themeMaxPages < 2)
        {
            return;
        }

        if (m_currTab == ShopScene.TabTypes.ITEMS &&
            m_currentPageIndex <= 1)
        {
            // Items at page 1 jump to MAX_PAGES+1, so the decrement lands on the last item page.
            // Example: with 3 pages, 1 goes to 3.
            m_currentPageIndex = MAX_PAGES + 1;
        }
        else if (m_currTab == ShopScene.TabTypes.THEMES &&
            m_currentPageIndex <= 0)
        {
            // Themes at page 0 jump to MAX_PAGES, so the decrement gives the last theme page.
            m_currentPageIndex = MAX_PAGES;
        }

        m_currentPageIndex--;
        _CheckForAnimationChange(m_currentPageIndex);
        _UpdateScreen();
    }

    /// <summary>
    /// Receives the scroller's segment number, which starts at 0.
    /// </summary>
    void _OnGoToPage(int newPageIndex)
    {
        // Items are shifted by one to skip the coffee page, so segment 0 opens page 1. The result
        // is then clamped to 0 through MAX_PAGES-1.
        if (m_currTab == ShopScene.TabTypes.ITEMS)
            newPageIndex++;
        m_currentPageIndex = Mathf.Clamp(newPageIndex, 0, MAX_PAGES - 1);
        _CheckForAnimationChange(m_currentPageIndex);
        _UpdateScreen();
    }

    Transform m_leftButtonTrans        = null;
    Transform m_rightButtonTrans       = null;
    Transform m_scrollBGTrans          = null;
    Transform m_imageObjRoot           = null;
    Transform m_themeObjRoot           = null;

    Vector3 m_leftWorldPos  = Vector3.zero;
    Vector3 m_rightWorldPos = Vector3.zero;

    AnimationBehavior m_leftAnimation   = null;
    AnimationBehavior m_rightAnimation  = null;
    AnimationBehavior m_selectAnimation = null;

    SVGRenderer m_tutSVGrend = null;
    
    /// <summary>
    /// Moves the tutorial finger for the current page. On a page past the target it flickers over
    /// the left arrow, on a page before it over the right arrow, and on the target page it bobs
    /// over the slot to tap.
    /// </summary>
    void _CheckForAnimationChange(int currentPage)
    {
        // Nothing happens outside the tutorial, so the finger is never touched in normal play.
        if (GameParam.CurrentTutorialState == GameParam.TutorialState.NONE)
        {
            return;
        }

        GameObject fingerObj = GameScene.Instance.FingerObj;

        // The finger's renderer is looked up once and cached for later calls.
        if (m_tutSVGrend == null)
        {
            m_tutSVGrend = fingerObj.GetComponent<SVGRenderer>();
        }
        if (fingerObj == null || m_tutSVGrend == null)
        {
            return;
        }

        // Set to world
        fingerObj.transform.parent = null;

        // The target page is 0, except at the coffee-swipe step, where page 1 is also treated as
        // the target. Being on it puts the finger on a slot instead of an arrow.
        int halfwayPage = 0;

        if (currentPage == 1 &&
            GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
        {
            halfwayPage = currentPage;
        }

        // Each branch deletes the other two animations, then returns if its own is already
        // running. Calling this again on the same side therefore does not stack animations.
        if (currentPage > halfwayPage)
        {
            if (m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
                m_rightAnimation = null;
            }
            if (m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
                m_selectAnimation = null;
            }
            if (m_leftAnimation != null)
            {
                return;
            }

            fingerObj.transform.position = m_leftWorldPos;
            m_leftAnimation = AnimationLib.FlickerColorAlpha(m_tutSVGrend, 7);
        }
        else if (currentPage < halfwayPage)
        {
            if (m_selectAnimation != null)
            {
                m_selectAnimation.Delete();
                m_selectAnimation = null;
            }
            if (m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
                m_leftAnimation = null;
            }
            if (m_rightAnimation != null)
            {
                return;
            }

            fingerObj.transform.position = m_rightWorldPos;
            m_rightAnimation = AnimationLib.FlickerColorAlpha(m_tutSVGrend, 7);
        }
        else
        {
            m_tutSVGrend.color = Color.white;
            if (m_rightAnimation != null)
            {
                m_rightAnimation.Delete();
                m_rightAnimation = null;
            }
            if (m_leftAnimation != null)
            {
                m_leftAnimation.Delete();
                m_leftAnimation = null;
            }
            if (m_selectAnimation != null)
            {
                return;
            }            

            // Setup for 1st page item
            int itemIndex = 0;

            // At the coffee-swipe step the finger points at slot 2, which holds coffee 0 under the
            // slot remap in _OnTabButtonPress; otherwise it points at slot 0.
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE)
            {
                itemIndex = 2;
            }

            Vector3 pos1 = m_imageObjs[itemIndex].m_root.position;
            Vector3 pos2 = pos1;
            // The finger moves between the slot position and 15 units below it over 1 second.
            pos2.y -= 15;
            m_selectAnimation = AnimationLib.PingPongWorldPosGameObject(fingerObj,
                pos1, pos2, 1.0f);
        }
    }

    /// <summary>
    /// Common redraw after any page or state change: the page label, then the grid, then the
    /// counters.
    /// </summary>
    void _UpdateScreen()
    {
        // The label shows the page index plus one. The scroller segment is derived from that same
        // number.
        _UpdatePageNumber(m_currentPageIndex + 1);
        _PopulateImages(m_currTab, false);
        _UpdateCounts();
    }

    void _UpdatePageNumber(int newNumber)
    {
        if (m_scrollButton != null)
        {
            // Items set the segment back to the page index. Themes keep the passed number, which
            // is one above their page index.
            if (m_currTab == ShopScene.TabTypes.ITEMS)
            {
                m_scrollButton.CurrentSegment = newNumber - 1;
            }
            else if (m_currTab == ShopScene.TabTypes.THEMES)
            {
                m_scrollButton.CurrentSegment = newNumber;
            }
        }

        if (m_pageTextMesh == null)
        {
            return;
        }
        // Shown as "n/total" using the active tab's MAX_PAGES.
        m_pageTextMesh.text = newNumber.ToString() + "/" + MAX_PAGES.ToString();
    }

    void _UpdateCounts()
    {
        if (m_coinTextMesh != null)
        {
            // Stored values are SecureInt and are converted to int before clamping, so the label
            // always shows a value between 0 and the game's maximum.
            m_coinTextMesh.text = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(
                DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString();
        }
        if (m_gemTextMesh != null)
        {
            m_gemTextMesh.text = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(
                DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();
        }

        if (GameManager.Instance != null)
        {
            // The sales button, which is the badge's parent, is shown only while the cafe's sales
            // list has entries.
            if (GameManager.Instance.GetCafe.SalesListArea != null &&
                GameManager.Instance.GetCafe.SalesListArea.Count > 0)
            {
                m_salesNotifObj.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                m_salesNotifObj.transform.parent.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Switches to newTab and redraws its grid. willChangePage true marks a tab press, which clears
    /// the highlight and resets the page. false is a redraw that keeps the current page and
    /// selection.
    /// </summary>
    void _PopulateImages(ShopScene.TabTypes newTab, bool willChangePage = true)
    {
        // While the tutorial is unfinished, each tab step accepts only its own tab and advances
        // the state. Other steps ignore tab presses but let redraws through. If no DataManager
        // exists, nothing is gated.
        if (DataManager.Instance != null &&
            !(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) &&
            GameParam.CurrentTutorialState != GameParam.TutorialState.NONE)
        {
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_ITEM_TAB2)
            {
                if (newTab != ShopScene.TabTypes.ITEMS)
                {
                    return;
                }

                GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_SWIPE_TO_TEA2;
                // The state has just changed to a swipe step, so the finger is moved to match the
                // current page.
                _CheckForAnimationChange(m_currentPageIndex);
            }
            else if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_PRESS_COFFEE_TAB)
            {
                if (newTab != ShopScene.TabTypes.COFFEE)
                {
                    return;
                }

                GameParam.CurrentTutorialState = GameParam.TutorialState.WAIT_SWIPE_TO_COFFEE;
                _CheckForAnimationChange(m_currentPageIndex);
            }
            else
            {
                if (willChangePage)
                {
                    return;
                }
            }
        }

        // Only real tab presses drop the highlight.
        if (willChangePage)
        {
            m_currentSelectedIndex = -1;
        }

        // Every tab is first reset to its enabled, unselected look. The chosen tab is then
        // disabled, enlarged, tinted white and given the embossed sprite, so pressing the active
        // tab again does nothing.
        m_coffeeButton.IsEnabled = true;
        m_decorButton.IsEnabled = true;
        m_themeButton.IsEnabled = true;

        m_coffeeIconTrans.localScale = Vector3.one;
        m_decorIconTrans.localScale = Vector3.one;
        m_themeIconTrans.localScale = Vector3.one;

        m_coffeeRend.color = m_unselectedTabColor;
        m_decorRend.color = m_unselectedTabColor;
        m_themeRend.color = m_unselectedTabColor;

        // Unselected tab labels sit lower; the active one is raised to 0.48.
        m_coffeeButtonTrans.localPosition = new Vector3(-31.9f, -3.4f, 0);
        m_decorButtonTrans.localPosition = new Vector3(-31.9f, -3.4f, 0);
        m_themeButtonTrans.localPosition = new Vector3(-44.27f, -3.4f, 0);

        m_coffeeButton.SetUnpressedSprite();
        m_decorButton.SetUnpressedSprite();
        m_themeButton.SetUnpressedSprite();

        m_currTab = newTab;

        bool isThemeTab = newTab == ShopScene.TabTypes.THEMES;

        // The item grid serves both coffee and items, and the theme grid is used only for themes.
        m_imageObjRoot.SafeSetActive(!isThemeTab);
        m_themeObjRoot.SafeSetActive(isThemeTab);

        switch (m_currTab)
        {
            // Coffee fits on one page, so the arrows and the scroller are hidden and the page is
            // forced to 0.
            case ShopScene.TabTypes.COFFEE:
                {
                    m_leftButtonTrans.SafeSetActive(false);
                    m_rightButtonTrans.SafeSetActive(false);
                    m_scrollBGTrans.SafeSetActive(false);
                    m_scrollButton.transform.SafeSetActive(false);

                    m_coffeeIconTrans.localScale = Vector3.one * 1.1f;
                    m_coffeeButtonTrans.localPosition = new Vector3(-31.9f, 0.48f, 0);
                    m_coffeeRend.color = Color.white;

                    m_coffeeButton.IsEnabled = false;
                    m_coffeeButton.SetPressedSprite();
                    m_coffeeButton.ChangeSVG(m_embossedButtonSVG);

                    m_scrollButton.Segments = 1;
                    m_scrollButton.CurrentSegment = 1;

                    m_currentPageIndex = 0;

                    _OnTabButtonPress(true);
                }
                break;
            // Paging controls appear only when there are at least two item pages.
            case ShopScene.TabTypes.ITEMS:
                {
                    m_leftButtonTrans.SafeSetActive(m_itemMaxPages > 1);
                    m_rightButtonTrans.SafeSetActive(m_itemMaxPages > 1);
                    m_scrollBGTrans.SafeSetActive(m_itemMaxPages > 1);
                    m_scrollButton.transform.SafeSetActive(m_itemMaxPages > 1);

                    MAX_PAGES = m_itemMaxPages;

                    m_decorIconTrans.localScale = Vector3.one * 1.1f;
                    m_decorButtonTrans.localPosition = new Vector3(-31.9f, 0.48f, 0);
                    m_decorRend.color = Color.white;

                    m_decorButton.IsEnabled = false;
                    m_decorButton.SetPressedSprite();
                    m_decorButton.ChangeSVG(m_embossedButtonSVG);

                    m_scrollButton.Segments = MAX_PAGES;

                    // A tab press opens the first item page, which is page 1, since page 0 is
                    // coffee.
                    if (willChangePage)
                    {
                        m_currentPageIndex = 1;
                    }

                    _OnTabButtonPress(false);
                }
                break;
            // Themes reuse the same paging controls, sized by the theme page count.
            case ShopScene.TabTypes.THEMES:
                {
                    m_leftButtonTrans.SafeSetActive(m_themeMaxPages > 1);
                    m_rightButtonTrans.SafeSetActive(m_themeMaxPages > 1);
                    m_scrollBGTrans.SafeSetActive(m_themeMaxPages > 1);
                    m_scrollButton.transform.SafeSetActive(m_themeMaxPages > 1);

                    m_themeIconTrans.localScale = Vector3.one * 1.1f;
                    m_themeButtonTrans.localPosition = new Vector3(-44.27f, 0.48f, 0);
                    m_themeRend.color = Color.white;

                    MAX_PAGES = m_themeMaxPages;

                    m_themeButton.IsEnabled = false;
                    m_themeButton.SetPressedSprite();
                    m_themeButton.ChangeSVG(m_embossedButtonSVG);

                    m_scrollButton.Segments = MAX_PAGES;

                    // A tab press opens theme page 0. The scroller segment is set to 1 here, while
                    // _UpdatePageNumber uses the page index plus one for themes.
                    if (willChangePage)
                    {
                        m_currentPageIndex = 0;
                        m_scrollButton.CurrentSegment = 1;
                    }

                    _OnThemeTabButtonPress();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Draws the current theme page. Each slot shows a bought theme's preview and an equipped
    /// marker, and the highlighted slot also fills the detail panel.
    /// </summary>
    void _OnThemeTabButtonPress()
    {
        if (m_themeObjs == null || DataManager.Instance == null)
        {
            return;
        }

        if (m_firstPageObj != null)
        {
            m_firstPageObj.SetActive(false);
        }
        if (m_selectedObj != null)
        {
            m_selectedObj.SetActive(false);
        }

        int equippedIndex = DataManager.Instance.GetEquippedTheme();

        for (int i = 0; i < m_themeObjs.Length; i++)
        {
            // Theme slots map to positions in the bought-theme list, not directly to theme ids.
            int totalIndex = m_currentPageIndex * ThemeScene.MAX_THEMES_PER_PAGE + i;

            // Slots past the last bought theme are hidden.
            m_themeObjs[i].SetActive(totalIndex < m_unlockedThemeList.Length);
            if (totalIndex >= 0 &&
                totalIndex < m_unlockedThemeList.Length)
            {
                int actualIndex = m_unlockedThemeList[totalIndex];

                // Change form
                if (totalIndex == m_currentSelectedIndex)
                {
                    m_themeObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFramePressed));
                    if (m_selectedObj != null)
                    {
                        m_selectedObj.SetActive(true);
                    }

                    if (m_selectedUIObj != null)
                    {
                        if (totalIndex < GameDatabase.CAFE_THEME_NAMES.Length)
                        {
                            m_selectedUIObj.SetName(GameDatabase.CAFE_THEME_NAMES[actualIndex]);
                        }
                        // The bitmap sprite is cleared in the detail panel because themes have no
                        // item sprite.
                        m_selectedUIObj.SetSprite2((Sprite)null, 0.7f);
                    }
                }
                else
                {
                    m_themeObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFrame));
                }

                // The preview and the equipped marker both use the real theme id taken from the
                // bought list.
                m_themeObjs[i].SetSprite(GetCafePreview(actualIndex));
                m_themeObjs[i].SetIsEquipped(actualIndex == equippedIndex);
            }
        }

        if (m_selectedObj != null &&
            m_noSelectedObj != null)
        {
            // Exactly one of the detail panel and the placeholder is shown after the redraw.
            m_noSelectedObj.SetActive(!m_selectedObj.activeInHierarchy);
        }
    }

    /// <summary>
    /// Maps a theme id to its preview sprite through the theme enum; an id with no matching case
    /// returns null.
    /// </summary>
    public static Sprite GetCafePreview(int index)
    {
        switch ((GameParam.CafeThemeNames)index)
        {
            case GameParam.CafeThemeNames.BEIGE_ONE:
                return ResourceLoader.GetResource(SpriteID.Cafe1);
            case GameParam.CafeThemeNames.BEIGE_TWO:
                return ResourceLoader.GetResource(SpriteID.Cafe2);
            case GameParam.CafeThemeNames.CREAM:
                return ResourceLoader.GetResource(SpriteID.Cafe3);
            case GameParam.CafeThemeNames.GREEN:
                return ResourceLoader.GetResource(SpriteID.Cafe4);
            case GameParam.CafeThemeNames.PINK:
                return ResourceLoader.GetResource(SpriteID.Cafe5);
            case GameParam.CafeThemeNames.TURQOISE:
                return ResourceLoader.GetResource(SpriteID.Cafe6);
            case GameParam.CafeThemeNames.BLUE:
                return ResourceLoader.GetResource(SpriteID.Cafe7);
            case GameParam.CafeThemeNames.BROWN:
                return ResourceLoader.GetResource(SpriteID.Cafe8);
            case GameParam.CafeThemeNames.RED_ONE:
                return ResourceLoader.GetResource(SpriteID.Cafe9);
            case GameParam.CafeThemeNames.RED_TWO:
                return ResourceLoader.GetResource(SpriteID.Cafe10);
            case GameParam.CafeThemeNames.ORANGE:
                return ResourceLoader.GetResource(SpriteID.Cafe11);
            default:
                return null;
        }
    }

    /// <summary>
    /// Draws the coffee or item grid for the current page. The caller's isCoffee flag is not read;
    /// the page index alone decides which content is shown.
    /// </summary>
    void _OnTabButtonPress(bool isCoffee)
    {
        if (m_imageObjs == null || DataManager.Instance == null)
        {
            return;
        }

        if (m_firstPageObj != null)
        {
            // The 'first' overlay is visible only on page 0, which is the coffee page.
            m_firstPageObj.SetActive(m_currentPageIndex == 0);
        }
        if (m_selectedObj != null)
        {
            m_selectedObj.SetActive(false);
        }

        List<Item> itemsInCafe = GameManager.Instance.GetCafe.ItemsInCafe;

        for (int i = 0; i < m_imageObjs.Length; i++)
        {
            // Combined index of this slot, in the same space as the selection and the taps.
            int totalIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + i;

            // Every slot is turned on first; item slots past the list end and coffee slots 0 and 1
            // are turned off again below.
            m_imageObjs[i].SetActive(true);
            if (totalIndex == m_currentSelectedIndex)
            {
                m_imageObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFramePressed));
            }
            else
            {
                m_imageObjs[i].SetFrameSprite(ResourceLoader.GetResource(SVGAssetID.InventoryFrame));
            }

            // On page 0, indices 0 to 6 are coffees; indices 7 and 8 instead hide slots 0 and 1.
            if (totalIndex < MAX_ITEMS_PER_PAGE)
            {
                // coffee
                if (totalIndex < MAX_ITEMS_PER_PAGE - 2)
                {
                    Coffee currCoffee = GameManager.Instance.GetCafe.CoffeeList[totalIndex];
                    int listIndex = i;

                    // Coffees are drawn into a different slot than their loop slot: i=3 goes to
                    // slot 6, i=4 to slot 7, i=5 to slot 5, and the rest to i+2. Coffee 0
                    // therefore lands in slot 2 and coffee 6 in slot 8.
                    if (listIndex == 3)
                    {
                        listIndex = 4;
                    }
                    else if (listIndex == 4)
                    {
                        listIndex = 5;
                    }
                    else if (listIndex == 5)
                    {
                        listIndex = 3;
                    }

                    listIndex += 2;

                    m_imageObjs[listIndex].SetName(currCoffee.CoffeeName);

                    float extraScale = 0.6f;
                    m_imageObjs[listIndex].SetIsInUse(false);
                    // Coffee 0 has no stock count and uses the smaller 0.45 scale; the others show
                    // "x" followed by their count.
                    if (totalIndex != 0)
                    {
                        m_imageObjs[listIndex].SetCountText("x" + currCoffee.Count);
                    }
                    else
                    {
                        extraScale = 0.45f;
                        m_imageObjs[listIndex].SetCountText("Unlimited");
                    }
                    // The scale table is read at the coffee's own index, and the sprite is raised
                    // 13 units.
                    m_imageObjs[listIndex].SetSprite2(
                        currCoffee.GetSprite, ShopScene.m_itemScales[totalIndex] * extraScale);
                    m_imageObjs[listIndex].SetSpritePos(Vector3.up * 13);

                    // Change form
                    if (listIndex == m_currentSelectedIndex)
                    {
                        // The detail panel follows the coffee drawn in the selected slot, which is
                        // listIndex, not i.
                        if (m_selectedObj != null)
                        {
                            m_selectedObj.SetActive(true);
                        }

                        if (m_selectedUIObj != null)
                        {
                            m_selectedUIObj.SetName(currCoffee.CoffeeName);
                            m_selectedUIObj.SetSprite2(currCoffee.GetSprite, ShopScene.m_itemScales[totalIndex]);
                        }
                    }
                }
                // else - Cup
                else
                {
                    m_imageObjs[0].SetActive(false);
                    m_imageObjs[1].SetActive(false);
                }
            }
            // Items
            else
            {
                // Subtracting 9 turns combined index 9 into list position 0.
                int actualIndex = totalIndex - MAX_ITEMS_PER_PAGE;

                // Empty trailing slots on the last item page are hidden.
                if (actualIndex >= m_unlockedItemList.Count)
                {
                    m_imageObjs[i].SetActive(false);
                    continue;
                }

                // An empty count text also hides the count background.
                m_imageObjs[i].SetCountText(string.Empty);

                m_imageObjs[i].SetIsInUse(false);
                Item loadObj = m_unlockedItemList[actualIndex];

                // Check if item is being used
                if (itemsInCafe != null)
                {
                    // An item is marked as in use if any non-null item placed in the cafe has the
                    // same ItemIndex.
                    foreach (Item iter in itemsInCafe)
                    {
                        if (iter != null)
                        {
                            if (iter.ItemIndex == loadObj.ItemIndex)
                            {
                                m_imageObjs[i].SetIsInUse(true);
                                break;
                            }
                        }
                    }
                }

                string name = loadObj.ItemName;

                m_imageObjs[i].SetName(name);
                // Items read the scale table 7 entries past their ItemIndex; the grid uses 0.6 of
                // that scale and the detail panel uses the full scale.
                m_imageObjs[i].SetSprite2(
                    loadObj.GetSprite, ShopScene.m_itemScales[loadObj.ItemIndex + 5 + 2] * 0.6f);
                m_imageObjs[i].SetSpritePos(Vector3.zero);

                // Change form
                if (totalIndex == m_currentSelectedIndex)
                {
                    if (m_selectedObj != null)
                    {
                        m_selectedObj.SetActive(true);
                    }

                    if (m_selectedUIObj != null)
                    {
                        m_selectedUIObj.SetName(name);
                        m_selectedUIObj.SetSprite2(
                            loadObj.GetSprite, ShopScene.m_itemScales[loadObj.ItemIndex + 5 + 2]);
                    }
                }
            }
        }

        // Exactly one of the detail panel and the placeholder is shown after the redraw.
        if (m_selectedObj != null && m_noSelectedObj != null)
        {
            m_noSelectedObj.SetActive(!m_selectedObj.activeInHierarchy);
        }
    }

    /// <summary>
    /// Wraps one grid slot's child objects, which are found by name. Every setter checks its target
    /// for null first, so a slot missing a child simply ignores that part.
    /// </summary>
    private class ImageUIObj
    {
        SVGRenderer m_sRend = null;
        SpriteRenderer m_sRend2 = null;

        SVGRenderer m_frameRend = null;
        GameObject m_isInUseObj = null;

        UIText m_nameMesh = null;

        GameObject m_countBgObj = null;
        TextMesh m_countMesh = null;

        /// <summary>
        /// Public so the tutorial finger can be placed on the slot's world position.
        /// </summary>
        public Transform m_root = null;

        int m_index = -1;

        /// <summary>
        /// A null root leaves every field null, so every later call on this slot does nothing.
        /// </summary>
        public ImageUIObj(Transform root, int index)
        {
            if (root == null)
            {
                return;
            }

            m_root = root;
            m_index = index;

            Transform countBgTrans = root.FindChild("back");
            if (countBgTrans != null)
            {
                m_countBgObj = countBgTrans.gameObject;
            }

            Transform countTrans = root.FindChild("count");
            if (countTrans != null)
            {
                m_countMesh = countTrans.GetComponent<TextMesh>();
            }

            Transform spriteTrans = root.FindChild("spriteObj");
            if (spriteTrans != null)
            {
                m_sRend = spriteTrans.GetComponent<SVGRenderer>();
            }

            Transform spriteTrans2 = root.FindChild("spriteObj2");
            if (spriteTrans2 != null)
            {
                m_sRend2 = spriteTrans2.GetComponent<SpriteRenderer>();
            }

            Transform ownedTrans = root.FindChild("owned");
            if (ownedTrans != null)
            {
                m_isInUseObj = ownedTrans.gameObject;
            }

            Transform nameMeshTrans = root.FindChild("name");
            if (nameMeshTrans != null)
            {
                m_nameMesh = new UIText(nameMeshTrans);
            }

            // The frame renderer sits on the slot root itself.
            m_frameRend = root.GetComponent<SVGRenderer>();

            ResetAll();
        }

        /// <summary>
        /// Clears the in-use marker and, by default, the vector sprite. It does nothing unless both
        /// the in-use marker and the name label exist.
        /// </summary>
        public void ResetAll(bool isSpriteIncluded = true)
        {
            if (UtilityLib.CheckIfOneIsNull(m_isInUseObj, m_nameMesh))
            {
                return;
            }

            if (isSpriteIncluded && m_sRend != null)
            {
                m_sRend.vectorGraphics = null;
            }
            m_isInUseObj.SetActive(false);
        }

        public int GetIndex()
        {
            return m_index;
        }

        public void SetName(string name)
        {
            if (m_nameMesh != null)
            {
                m_nameMesh.text = name;
            }
        }

        public void SetIsInUse(bool isInUse)
        {
            if (m_isInUseObj != null)
            {
                m_isInUseObj.SetActive(isInUse);
            }
        }

        public void SetFrameSprite(SVGAsset t)
        {
            if (m_frameRend != null)
            {
                m_frameRend.vectorGraphics = t;
            }
        }

        /// <summary>
        /// Because the frame renderer is on the root, this shows or hides the whole slot; without a
        /// frame renderer it does nothing.
        /// </summary>
        public void SetActive(bool isActive)
        {
            if (m_frameRend != null)
            {
                m_frameRend.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// The count background is shown only for text longer than one character. "x5" and
        /// "Unlimited" show it; an empty string hides it.
        /// </summary>
        public void SetCountText(string newText)
        {
            if (m_countBgObj != null)
            {
                m_countBgObj.SetActive((newText.Length > 1));
            }
            if (m_countMesh != null)
            {
                m_countMesh.text = newText;
            }
        }

        /// <summary>
        /// The vector and bitmap renderers are used one at a time. Setting the vector sprite hides
        /// and clears the bitmap one.
        /// </summary>
        public void SetSprite(SVGAsset t, float scale = 0.7f)
        {
            if (m_sRend != null)
            {
                m_sRend.gameObject.SetActive(true);
                m_sRend.vectorGraphics = t;
                m_sRend.transform.localScale = Vector3.one * scale;

                if (m_sRend2 != null)
                {
                    m_sRend2.sprite = null;
                    m_sRend2.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A call with only a sprite binds to this overload rather than the optional-scale one
        /// below, so the current scale is kept.
        /// </summary>
        public void SetSprite2(Sprite s)
        {
            if (m_sRend2 != null)
            {
                m_sRend2.gameObject.SetActive(true);
                m_sRend2.sprite = s;
                
                if (m_sRend != null)
                {
                    m_sRend.gameObject.SetActive(false);
                }
            }
        }

        public void SetSpritePos(Vector3 pos)
        {
            if (m_sRend2 != null)
            {
                m_sRend2.transform.localPosition = pos;
            }
        }

        /// <summary>
        /// Shows the bitmap renderer with the given scale and hides the vector renderer.
        /// </summary>
        public void SetSprite2(Sprite s, float scale = 0.7f)
        {
            if (m_sRend2 != null)
            {
                m_sRend2.gameObject.SetActive(true);
                m_sRend2.sprite = s;
                m_sRend2.transform.localScale = Vector3.one * scale;

                if (m_sRend != null)
                {
                    m_sRend.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Child scene that asks the player to confirm removing a placed item. It invokes the given
    /// callback, hides the popup, exits and saves.
    /// </summary>
    private class InventoryConfirmUnequipScene : Scene
    {
        Transform m_root = null;
        OnUnequipDeleg m_deleg = null;
        
        public delegate void OnUnequipDeleg();

        string m_itemName = string.Empty;

        UIText m_labelMesh = null;

        public InventoryConfirmUnequipScene() : base()
        {
        }

        /// <summary>
        /// Expects exactly four arguments: the popup transform, the callback, the reduced combined
        /// index and the item list. Any other count returns early, and readiness then fails.
        /// </summary>
        protected override void _InitializeScene(params object[] param)
        {
            if (param.Length != 4)
            {
                return;
            }

            m_root = (Transform)param[0];
            m_deleg = (OnUnequipDeleg)param[1];
            int actualSelectedIndex = (int)param[2];
            List<Item> itemList = (List<Item>)param[3];

            if (m_root == null)
            {
                return;
            }

            // Populate 
            Transform iconSvgRendTrans = m_root.FindChild("spriteObj");
            // The popup is expected to contain both icon children. The vector icon is shown by
            // default and the bitmap icon hidden until the branch below decides.
            SVGRenderer iconSvgRend = iconSvgRendTrans.GetComponent<SVGRenderer>();
            iconSvgRend.gameObject.SetActive(true);
            Transform iconSpriteRendTrans = m_root.FindChild("spriteObj2");
            SpriteRenderer iconSpriteRend = iconSpriteRendTrans.GetComponent<SpriteRenderer>();
            iconSpriteRend.gameObject.SetActive(false);

            OnUnequipDeleg tmp = m_deleg;

            // Coffee
            if (actualSelectedIndex < MAX_ITEMS_PER_PAGE - 2)
            {
                // Indices below 7 are read as positions in the coffee list.
                Coffee currCoffee = GameManager.Instance.GetCafe.CoffeeList[actualSelectedIndex];

                m_itemName = currCoffee.CoffeeName;

                iconSpriteRend.sprite = currCoffee.GetSprite;
            }
            // Item
            else
            {
                // Callers pass the combined index already reduced by 2, so subtracting 9 and
                // adding 2 gives the list position. Example: 7 reads list[0].
                Item loadObj = itemList[
                    actualSelectedIndex - MAX_ITEMS_PER_PAGE + 2];

                // Line breaks in the item name are flattened so the prompt reads as one line.
                m_itemName = loadObj.ItemName.Replace("\n", " ");

                iconSvgRend.gameObject.SetActive(false);
                iconSpriteRend.gameObject.SetActive(true);

                iconSpriteRend.sprite = loadObj.GetSprite;
                // The same 7-entry offset into the scale table as the grid, at 0.75 of that scale.
                iconSpriteRend.transform.localScale = Vector3.one * 
                    ShopScene.m_itemScales[loadObj.ItemIndex + 5 + 2] * 0.75f;
            }

            m_deleg += tmp;
            
            // The popup becomes visible here, and both exit paths hide it again.
            m_root.gameObject.SetActive(true);

            Transform bgTrans = m_root.FindChild("bg");
            // The popup's backdrop is stretched to the screen like the scene background.
            bgTrans.SetLossyScale(new Vector3(Screen.width, Screen.height, 1));

            Transform labelTrans = m_root.FindChild("popup/label");
            if (labelTrans != null)
            {
                m_labelMesh = new UIText(labelTrans);
                // The prompt is built as "Unequip <name>?".
                m_labelMesh.SetText("Unequip " + m_itemName + "?");
            }

            Transform backButtonTrans = m_root.FindChild("cancel button");
            if (backButtonTrans != null)
            {
                // The cancel button shares the device-back handler, so both simply close the popup
                // without calling the callback.
                UIButton button = UILib.AddDefaultButton(backButtonTrans, OnDeviceBackButtonPress);
				button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                Transform textTrans = backButtonTrans.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                // Hovering moves the label down and hides it; hover-off restores the label's
                // position and visibility.
                button.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0, 5f, 0);
                    textMesh.enabled = true;
                };

                button.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }

            Transform yesButtonTrans = m_root.FindChild("unequip button");
            if (yesButtonTrans != null)
            {
                // The unequip button gets the same hover handling but a different pressed sprite.
                UIButton button = UILib.AddDefaultButton(yesButtonTrans, _OnConfirmButtonPress);
                button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                Transform textTrans = yesButtonTrans.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                button.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0, 5f, 0);
                    textMesh.enabled = true;
                };

                button.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh.enabled = false;
                };
            }
        }

        /// <summary>
        /// Hides the popup before leaving the child scene; the callback is not invoked.
        /// </summary>
        public override void OnDeviceBackButtonPress()
        {
            m_root.gameObject.SetActive(false);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        }

        /// <summary>
        /// Ready only when both the popup root and the callback were set from valid parameters.
        /// </summary>
        protected override bool _HasInitializeScene()
        {
            if (UtilityLib.CheckIfOneIsNull(m_root, m_deleg))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The callback runs before the save, so the removal it performs is included when the data
        /// is written.
        /// </summary>
        void _OnConfirmButtonPress()
        {
            if (m_deleg != null)
            {
                m_deleg();
            }

            m_root.gameObject.SetActive(false);
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }

            if (DataManager.Instance != null)
            {
                DataManager.Instance.SaveToDevice(); 
            }
        }
    }
}
