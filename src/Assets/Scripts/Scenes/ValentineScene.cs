/*
 * Shows the valentine roster: 23 character portraits spread over three pages of eight slots, a
 * count of characters given chocolate, and page arrows plus swiping to move between pages.
 * _UpdateScreen is the single refresh path; it moves the page marker and refills every slot from
 * m_currPageIndex after init, after each page change and on unpause. In the white day event, each
 * slot's heart becomes a gift button that opens ValentinePopupScene for that character, the count
 * ribbon is hidden and the banner sprite is replaced. The info button opens ValentineInfoScene as
 * a child scene.
 */
using UnityEngine;
using PRIRORA.UI;
using SVGImporter;
using System.Collections.Generic;

public class ValentineScene : Scene
{
    /// <summary>
    /// Slots per page, matching the children "0" to "7" under the photo root.
    /// </summary>
    private const int SENPAI_PER_PAGE = 8;
    /// <summary>
    /// Three pages of 8 give 24 slots for 23 characters, so the last slot of the third page stays
    /// hidden.
    /// </summary>
    private const int MAX_PAGES = 3;

    private int m_currPageIndex = 0;

    private GameObject m_rootObj = null;

    private GameObject m_listObj = null;
    private GameObject[] m_uiObjs = null;
    private SVGRenderer[] m_uiRends = null;
    private GameObject[] m_uiHeartObjs = null;
    private Transform m_pageTrans = null;

    /// <summary>
    /// Screen x where the tracked touch began; 0 means no swipe is being tracked, so a touch
    /// starting at exactly x 0 is ignored.
    /// </summary>
    private float m_startSwipePos = 0f;

    protected override void _InitializeScene(params object[] param)
    {
        // Root
        m_rootObj = ResourceLoader.GetResource(PrefabID.ValentineRoot, true);
        if (m_rootObj == null) { return; }

        Transform backTrans     = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        Transform infoTrans     = m_rootObj.transform.FindChild("UPPER_RIGHT/info button");
        Transform givenCountTrans = m_rootObj.transform.FindChild("UPPER_CENTER/given/count");

        Transform glowTrans     = m_rootObj.transform.FindChild("MIDDLE_CENTER/glow root");
        Transform photoTrans    = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root");
        Transform pageTrans     = m_rootObj.transform.FindChild("MIDDLE_CENTER/page number");
        Transform bgTrans       = m_rootObj.transform.FindChild("bg");
        Transform leftTrans     = m_rootObj.transform.FindChild("MIDDLE_CENTER/left arrow");
        Transform rightTrans    = m_rootObj.transform.FindChild("MIDDLE_CENTER/right arrow");

        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1f));
        UILib.AutoPositionOnScreen(m_rootObj);

        // White Day Skin
        if(GameParam.IsWhiteDayEvent)
        {
            // Replace Back Ribbon to another one.
            Transform backRibbonTrans = m_rootObj.transform.FindChild("UPPER_CENTER/ribbon");
            if (backRibbonTrans != null)
            {
                SVGRenderer renderer = backRibbonTrans.GetComponent<SVGRenderer>();
                if (renderer != null)
                {
                    renderer.vectorGraphics = 
                        ResourceLoader.GetResource(SVGAssetID.WhiteDayRibbon);
                }
            }

            // Hide Gives and stats.
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/given"), false);

            // Replace Heart Icon in photoroot
            if (photoTrans != null)
            {
                // ii is copied into index so each button lambda keeps its own slot number rather
                // than the loop variable's final value.
                for (int ii = 0; ii < 8; ++ii)
                {
                    int index = ii;
                    Transform prefabPhotoRoot = photoTrans.FindChild(ii.ToString());
                    if (prefabPhotoRoot != null)
                    {
                        Transform heartTrans = prefabPhotoRoot.FindChild("heart");
                        if (heartTrans != null)
                        {
                            SVGRenderer renderer = heartTrans.GetComponent<SVGRenderer>();
                            if (renderer != null)
                            {
                                renderer.vectorGraphics = 
                                    ResourceLoader.GetResource(SVGAssetID.WhiteDayGift);
                            }

                            // The heart is active only for characters with the given flag, so only
                            // those slots offer a gift.
                            UIButton button = UILib.AddDefaultButton(heartTrans, 
                                () => { _OnHeartButtonPress(index); });
                            button.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE, null, null);
                        }
                    }
                }
            }
        }

        // Back Button
        if (backTrans != null)
        {
            UIButton backButton = UILib.AddDefaultButton(backTrans, OnDeviceBackButtonPress);
            backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
                null,
                ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        // Info button
        if(infoTrans!=null)
        {
            UILib.AddDefaultButton(infoTrans, _OnInfoButtonPress);
        }

        // Given 
        if(givenCountTrans!=null)
        {
            // Counts the given flags of all 23 characters; for example, 5 flags shows "5/23".
            int givenSenpaiCount = 0;
            // Iterate through all characters.
            for (int index = 0; index < 23; ++index)
            {
                if (DataManager.Instance.HasGivenSenpaiChoco(index))
                {
                    ++givenSenpaiCount;
                }
            }

            UtilityLib.ChangeText(givenCountTrans, givenSenpaiCount.ToString() + "/" + 23.ToString());

            // Once every character has a chocolate, the ribbon switches to a green sprite loaded
            // by path from Resources.
            if (givenSenpaiCount == 23)
            {
                Transform ribbonTrans = m_rootObj.transform.FindChild("UPPER_CENTER/given");
                if(ribbonTrans!=null)
                {
                    SVGRenderer renderer = ribbonTrans.GetComponent<SVGRenderer>();
                    if(renderer!=null)
                    {
                        renderer.vectorGraphics = 
                            Resources.Load<SVGAsset>("Source/UI/Valentines/giftgiven_green");
                    }
                }
            }
        }

        // Prev Page Button
        if(leftTrans!=null)
        {
            UIButton btn = UILib.AddDefaultButton(leftTrans, _OnPrevButtonPress);
            btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                null,
                ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));

        }

        // Next Page Button
        if(rightTrans!=null)
        {
            UIButton btn = UILib.AddDefaultButton(rightTrans, _OnNextButtonPress);
            btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP,
                null,
                ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));

        }

        // Set Sparkle Animation
        if(glowTrans!=null)
        {
            AnimationLib.AddSparkleAnimations(glowTrans.gameObject, 1f, 3f);
        }

        // Photo Root
        if(photoTrans!=null)
        {
            // Slots are cached once, so page changes only swap sprites, colors and visibility.
            // Each slot needs "heart" and "face" children, or these lookups throw.
            m_uiObjs = new GameObject[SENPAI_PER_PAGE];
            m_uiHeartObjs = new GameObject[SENPAI_PER_PAGE];
            m_uiRends = new SVGRenderer[SENPAI_PER_PAGE];

            for(int ii = 0; ii < SENPAI_PER_PAGE; ++ii)
            {
                Transform prefabPhotoRoot = photoTrans.FindChild(ii.ToString());
                if (prefabPhotoRoot != null)
                {
                    m_uiObjs[ii] = prefabPhotoRoot.gameObject;
                    m_uiHeartObjs[ii] = prefabPhotoRoot.FindChild("heart").gameObject;
                    m_uiRends[ii] = prefabPhotoRoot.FindChild("face").GetComponent<SVGRenderer>();
                }
            }

        }

        // Page Number Trans
        if(pageTrans!=null)
        {
            // The "curr" marker is slid sideways by _UpdatePageNumber to show the current page.
            m_pageTrans = pageTrans.FindChild("curr");
        }


        _UpdateScreen();
    }

    protected override void _UpdateScene(float dt)
    {
        _DetectSwipes(dt);
    }

    protected override void _UnpauseScene()
    {
        // Rebuilds the grid when the scene resumes, so flags changed while a child popup was open
        // show up.
        _UpdateScreen();
    }

    public override void OnDeviceBackButtonPress()
    {
        if(SceneManager.Instance!=null)
            SceneManager.Instance.ExitCurrentScene();
    }

    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
            return false;

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }

        return true;
    }

    /// <summary>
    /// Checks swipe input.
    /// </summary>
    /// <param name="dt"></param>
    private void _DetectSwipes(float dt)
    {
        // Only the first touch is read.
        if (TapHandler.TouchCount < 1)
            return;

        if (m_listObj != null)
        {
            if (!m_listObj.activeInHierarchy)
                return;
        }

        TapHandler.Touch touch = TapHandler.GetTouch(0);

        if (touch.phase == TouchPhase.Began)
        {
            // The start is recorded on Began; later frames of the same touch compare against it.
            m_startSwipePos = touch.position.x;
        }
        else if(touch.phase != TouchPhase.Canceled && m_startSwipePos!=0f)
        {
            float diff = touch.position.x - m_startSwipePos;

            // The threshold is 10% of screen width; for example, 108 pixels on a 1080-wide screen.
            if (Mathf.Abs(diff) > (Screen.width * 0.1f))
            {
                // Dragging right (positive diff) goes back a page, and dragging left goes forward.
                if(diff > 0f)
                    _OnPrevButtonPress();
                else
                    _OnNextButtonPress();

                // Resetting to 0 means one drag flips at most one page; another flip needs a new
                // touch.
                m_startSwipePos = 0f;
            }
        }
    }

    private void _OnInfoButtonPress()
    {
        if(SceneManager.Instance!=null)
            SceneManager.Instance.SetCurrentSceneChild<ValentineInfoScene>();
    }

    private void _OnNextButtonPress()
    {
        // Keeps the page within 0 to 2; presses at either end do nothing, and the screen is not
        // refreshed.
        if (m_currPageIndex >= MAX_PAGES - 1)
            return;

        ++m_currPageIndex;
        _UpdateScreen();
    }

    private void _OnPrevButtonPress()
    {
        if (m_currPageIndex <= 0)
            return;

        --m_currPageIndex;
        _UpdateScreen();
    }

    private void _UpdateScreen()
    {
        _UpdatePageNumber(m_currPageIndex + 1);
        _PopulateImages();
    }

    private void _OnHeartButtonPress(int index)
    {
        // Maps slot to roster index; for example, slot 3 on the second page (index 1) gives 8 + 3
        // = 11.
        int characterIndex = (m_currPageIndex * 8) + index;

        if (SceneManager.Instance != null)
            SceneManager.Instance.SetCurrentSceneChild<ValentinePopupScene>(characterIndex);
    }

    private void _UpdatePageNumber(int newNumber)
    {
        if (m_pageTrans != null)
        {
            // Pages 1, 2 and 3 place the marker at -50, 0 and +50; any other number leaves it
            // where it is.
            switch (newNumber)
            {
                case 1:
                    m_pageTrans.localPosition = Vector3.left * 50f;
                    break;
                case 2:
                    m_pageTrans.localPosition = Vector3.zero;
                    break;
                case 3:
                    m_pageTrans.localPosition = Vector3.right * 50f;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Populates senpai portrait into the UI.
    /// </summary>
    private void _PopulateImages()
    {
        if (m_uiObjs == null || DataManager.Instance==null)
            return;

        List<Character> characterList = CharacterManager.Instance.CharacterList;

        for (int index = 0; index < m_uiObjs.Length; ++index)
        {
            // For example, slot 7 on the third page gives 16 + 7 = 23, which is past the last
            // character, so that slot is hidden.
            int characterIndex = m_currPageIndex * 8 + index;
            if (characterIndex >= 23)
            {
                m_uiObjs[index].SetActive(false);
            }
            else
            {
                Character character = characterList[characterIndex];
                    
                m_uiObjs[index].SetActive(true);
                // Each portrait starts as a black silhouette and turns white only when the
                // conditions below hold.
                m_uiRends[index].color = Color.black;
                m_uiRends[index].vectorGraphics = character.GetCharacterFaceSVG();
                // The heart mirrors the given flag; in the white day skin, this also decides which
                // gift buttons are visible.
                m_uiHeartObjs[index].SetActive(DataManager.Instance.HasGivenSenpaiChoco(characterIndex));

                // Revealed only if the character is in the cafe or has visited at least once, and
                // has also been marked as seen.
                if (GameManager.Instance.GetCafe.IsCharacterInCafe(character.CharacterIndex) || character.VisitCount>0)
                {
                    if(DataManager.Instance.IsSenpaiSeen(character.CharacterIndex))
                    {
                        m_uiRends[index].color = Color.white;
                    }
                }
            }
        }
    }

}
