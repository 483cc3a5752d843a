/*
 * Drives a paged theme shop screen where four slots show cafe theme previews one page at a time,
 * alongside coin and gem counters and buttons that fade into the sales, notes or previous scene.
 * Pages change from the arrow buttons or from horizontal swipes polled each update, and page
 * changes and selections funnel into _UpdateScreen, which redraws the page label, the slots and
 * the counters. Until the HasUpgradedCafe flag is set, a lock popup covers the grid, slot buttons
 * are disabled and paging is ignored; paying 200 gems sets the flag and leaves the scene. Tapping
 * a slot selects it, and tapping it again equips an owned theme or opens the nested confirm popup
 * scene, whose purchase callback plays a star animation on the slot. The page index and the
 * selected index are shared state, and the selected index is global: page times four plus slot.
 */
using UnityEngine;
using PRIRORA.Security;

public class ThemeScene : Scene
{
	/// <summary>
	/// Slot count per page: it sizes the slot and button arrays built in _InitializeScene and is
	/// the stride that turns a page and a slot into a global theme index.
	/// </summary>
	private const int MAX_ITEMS_PER_PAGE = 4;
	public const int MAX_THEMES_PER_PAGE = MAX_ITEMS_PER_PAGE;
	/// <summary>
	/// Page count used for wrapping and for the page label; the initial 2 is overwritten in
	/// _InitializeScene as soon as the root prefab is found.
	/// </summary>
	private int MAX_PAGES = 2;
	
	private GameObject m_rootObj;
	
	/// <summary>
	/// Zero-based page being shown; the arrow handlers wrap it into the range 0 to MAX_PAGES - 1.
	/// </summary>
	private int m_currentPageIndex = 0;
	
	private TextMesh m_pageTextMesh;
	
	private TextMesh m_coinTextMesh;
	private TextMesh m_gemTextMesh;
	
	private ThemeUIObj[] m_imageObjs;
	
	private GameObject m_salesNotifObj;
	private GameObject m_notesNotifObj;
	
	private GameObject m_popupObj;
	private GameObject m_lockPopupObj;
	
	// these are for indication when the item is bought
	private GameObject m_starRoot;
	private PRIRORA.Animation.AnimationBehavior m_starAnim;
	
	/// <summary>
	/// Global theme index (page * 4 + slot) of the highlighted slot, or -1 when nothing is
	/// selected; a second tap on the same index triggers equip or purchase.
	/// </summary>
	private int m_currentSelectedIndex = -1;
	
	/// <summary>
	/// Starts true and is set from the negated HasUpgradedCafe flag; while true, slot taps and page
	/// changes are ignored.
	/// </summary>
	private bool m_isLocked = true;
	
	/// <summary>
	/// Indexed by slot position; an entry stays null when the matching slot child is missing, so
	/// every loop over the array null-checks each element.
	/// </summary>
	private PRIRORA.UI.UIButton[] m_themeButtons;
	
	// the last swipe position (used for swipe gestures)
	private float m_startSwipePos;
	
	#region Scene implementation
	protected override void _InitializeScene (params object[] param)
	{
		// Without the root object nothing else is set up, and _HasInitializeScene keeps reporting
		// not ready.
		m_rootObj = ResourceLoader.GetResource(PrefabID.ThemeRoot, true);
		if (m_rootObj == null)
			return;
			
		UILib.AutoPositionOnScreen(m_rootObj.transform);
		
		Transform bgTrans = m_rootObj.transform.FindChild("bg");
		// Stretches the background so its world scale matches the screen size in pixels.
		UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));
		
		// The stored value is unboxed as a bool; the screen is locked until the cafe upgrade has
		// been bought.
		m_isLocked = !(bool)(DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe));
		
		float test = 11;
		// Float division keeps the fraction so the ceiling rounds up: 11 / 4 = 2.75 gives 3 pages.
		// That matches the 11 previews GetCafePreview returns for indices 0 to 10.
		MAX_PAGES = Mathf.CeilToInt(test / MAX_ITEMS_PER_PAGE);

		#region other UI components
		Transform popupTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup");
		if (popupTrans != null)
		{
			m_popupObj = popupTrans.gameObject;
			// The popup starts hidden; its transform is handed to the confirm popup scene, which
			// shows and hides it.
			m_popupObj.SetActive(false);
		}
		#endregion
		
		#region left buttons
		Transform salesTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/sales button");
		if (salesTrans != null)
		{	
			PRIRORA.UI.UIButton sButton = UILib.AddDefaultButton(salesTrans, _OnSalesButtonPress);
			sButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
			
			// Child 0 is the notification badge; _UpdateCounts later toggles this badge's parent,
			// which is the sales button itself.
			Transform notifTrans = salesTrans.GetChild(0);
			m_salesNotifObj = notifTrans.gameObject;
			m_salesNotifObj.SetActive(true);
		}
		
		Transform booksTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/notes button");
		if (booksTrans != null)
		{	
			PRIRORA.UI.UIButton bButton = UILib.AddDefaultButton(booksTrans, _OnNotesButtonPress);
			bButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.POPUP_SCALE);
			
			Transform notifTrans = booksTrans.GetChild(0);
			m_notesNotifObj = notifTrans.gameObject;
			// The notes badge starts hidden, and nothing else in this class shows it.
			m_notesNotifObj.SetActive(false);
		}
		
		Transform backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if (backTrans != null)
		{
			PRIRORA.UI.UIButton bButton = UILib.AddDefaultButton(backTrans, _OnBackButtonPress);
			bButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, 
				svgImage: ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}
		#endregion
		
		#region middle buttons
		Transform prevTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/left arrow");
		if (prevTrans != null)
		{	
			PRIRORA.UI.UIButton pButton = UILib.AddDefaultButton (prevTrans, _OnPrevButtonPress);
			pButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, 
				svgImage: ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
		}
		
		Transform nextTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/right arrow");
		if (nextTrans != null)
		{	
			PRIRORA.UI.UIButton nButton = UILib.AddDefaultButton (nextTrans, _OnNextButtonPress);			
			nButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, 
				svgImage: ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
		}
		#endregion
		
		Transform coinTrans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text");
		if (coinTrans != null)
		{
			Transform sparkleRoot = coinTrans.parent.FindChild("sparkle root");
			m_coinTextMesh = coinTrans.GetComponent<TextMesh>();
			AnimationLib.AddSparkleAnimations(sparkleRoot.gameObject, 1, 3);
		}
		
		Transform gemTrans = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text");
		if (gemTrans != null)
		{
			Transform sparkleRoot = gemTrans.parent.FindChild("sparkle root");
			m_gemTextMesh = gemTrans.GetComponent<TextMesh>();
			AnimationLib.AddSparkleAnimations(sparkleRoot.gameObject, 1, 3);
		}
		
		Transform pageNumberTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/page number");
		if (pageNumberTrans != null)
			m_pageTextMesh = pageNumberTrans.GetComponent<TextMesh>();
			
		// Allocated before the slot lookup so that the lock branch below can loop over it even
		// when the photo root is missing.
		m_themeButtons = new PRIRORA.UI.UIButton[MAX_ITEMS_PER_PAGE];
		
		Transform costumeRootTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/photo root");
		if (costumeRootTrans != null)
		{
			// retrieving all costume child objects
			m_imageObjs = new ThemeUIObj[MAX_ITEMS_PER_PAGE];
			for (int cCntr = 0; cCntr < MAX_ITEMS_PER_PAGE; ++cCntr)
			{
				// Slot children are named by their index, "0" to "3"; a missing child leaves null
				// entries in both arrays.
				Transform childTrans = costumeRootTrans.FindChild(cCntr.ToString());
				
				if (childTrans != null)
				{
					// adding costume click delegates
					int index = cCntr; 
					PRIRORA.UI.UIButton costumeButton = UILib.AddDefaultButton(childTrans, 
					() =>{ this._OnEquipButtonPress(index); });
					costumeButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.NONE);
					m_themeButtons[cCntr] = costumeButton;
					
					ThemeUIObj themeUiObj = new ThemeUIObj(childTrans, index);
					m_imageObjs[cCntr] = themeUiObj;
				}
			}
			
			// setting up star animations
			Transform starTrans = costumeRootTrans.FindChild("star root");
			if (starTrans != null)
			{
				m_starRoot = starTrans.gameObject;
				// The star starts at zero scale, so it stays invisible until _OnBuyItem grows it.
				starTrans.localScale = Vector3.zero;
			}
		}
		
		Transform lockPopupTrans = m_rootObj.transform.FindChild ("MIDDLE_CENTER/lock popup");
		if (lockPopupTrans != null)
		{
			m_lockPopupObj = lockPopupTrans.gameObject;
			
			// Locked: the lock popup stays visible with its unlock button, and the slot buttons
			// are disabled so taps cannot select themes.
			if (m_isLocked == true)
			{
				Transform bgTrans2 = lockPopupTrans.FindChild("bg");
				UtilityLib.SetLossyScale(bgTrans2, new Vector3(Screen.width, Screen.height, 1.0f));
				
				Transform buyButtonTrans = lockPopupTrans.FindChild("buy button");
				if (buyButtonTrans != null)
				{
					PRIRORA.UI.UIButton buyButton = UILib.AddDefaultButton(buyButtonTrans, _OnUnlockThemeButtonPress);
					buyButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP,
						svgImage: ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));
					
					Transform textTrans = buyButtonTrans.FindChild("text");
					MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
					// Hovering over the button lowers and hides its label; hovering off puts the
					// label back at its resting height and shows it again.
					buyButton.HoverOffDeleg = ()=>
					{
						textTrans.localPosition = new Vector3(0.0f, 8.63f, 0.0f);
						textMesh.enabled = true;
					};
					buyButton.HoverOverDeleg = ()=>
					{
						textTrans.localPosition = new Vector3(0.0f, 0.15f, 0.0f);
						textMesh.enabled = false;
					};
				}
				
				if (m_themeButtons != null)
				{
					foreach (PRIRORA.UI.UIButton tButton in m_themeButtons)
					{
						if (tButton != null)
							tButton.IsEnabled = false;
					}
				}
			}
			else
			{
				lockPopupTrans.gameObject.SetActive(false);
			}
		}
		
		// The first update writes the counter values directly instead of animating from whatever
		// placeholder text the meshes hold; _UpdateScreen then calls _UpdateCounts again without
		// the flag.
		_UpdateCounts(true);
		_UpdateScreen();
	}
	
	protected override bool _HasInitializeScene()	
	{
		// Reports not ready while the root is missing; once it is ready, the check itself starts
		// the fade-out transition.
		if (UtilityLib.CheckIfOneIsNull(m_rootObj))
			return false;
			
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		
		return true;	
	}
	
	protected override void _UpdateScene(float dt)
	{
		// Swipes are polled every frame; apart from this, paging only reacts to the arrow buttons.
		_DetectSwipes(dt);
	}
	
	protected override void _UnpauseScene()
	{
		// Runs when control returns from a child scene. The fade-out starts only when no previous
		// transition is recorded, and the root hidden by the sales and notes handlers is
		// reactivated before redrawing.
		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
			
		Root.SetActive(true);
		
		UIManager.IsActive = true;
		
		_UpdateScreen();
	}
	#endregion

	#region gesture implementation
	private void _DetectSwipes(float dt)
	{
		if (TapHandler.TouchCount < 1)
			return;

		TapHandler.Touch touch = TapHandler.GetTouch(0);
		// A new touch records its starting x. The value 0 doubles as the "no swipe in progress"
		// marker, so later phases are ignored until the next Began.
		if (touch.phase == TouchPhase.Began)
			m_startSwipePos = touch.position.x;
		else if (touch.phase != TouchPhase.Canceled && m_startSwipePos != 0)
		{
			float distance = touch.position.x - m_startSwipePos;
			// The threshold is a tenth of the screen width: on a screen 1080 pixels wide, a drag
			// must travel more than 108 pixels.
			if (Mathf.Abs(distance) > Screen.width * 0.1f)
			{
				// Dragging right (positive distance) goes back one page; dragging left goes
				// forward.
				if (distance > 0)
				{
					// previous page
					_OnPrevButtonPress();
				}
				else
				{
					// next page
					_OnNextButtonPress();
				}

				// Clearing the start position stops one long drag from flipping several pages.
				m_startSwipePos = 0;
			}
		}
	}
	#endregion
	
	#region lock implementation
	private void _OnUnlockThemeButtonPress()
	{
		if (m_themeButtons != null)
		{
			foreach (PRIRORA.UI.UIButton tButton in m_themeButtons)
			{
				if (tButton != null)
					tButton.IsEnabled = true;
			}
		}
		
		if (DataManager.Instance != null)
		{
			SecureInt gems = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);
			// Unlocking costs 200 gems; with fewer, an error child scene is shown and nothing is
			// spent or saved.
			if (gems < 200)
			{
				if (SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
						GenericScene.SetupType.GENERIC_ONE,
						"Error",
						"You do not have enough gems to unlock more themes.");
				}
				return;
			}
			
			DataManager.Instance.DecreaseGems(200);
			
			// The flag is stored before SaveToDevice so the unlock persists; clearing m_isLocked
			// lets slot taps and paging work at once.
			DataManager.Instance.Save(DataManager.DataID.HasUpgradedCafe, true);
			m_isLocked = false;
			
			DataManager.Instance.SaveToDevice();
			
			if (m_lockPopupObj != null)
				m_lockPopupObj.SetActive(false);
			
			// Sets two GameParam flags before leaving; the scene exit itself waits in the
			// completion callback of the fade-in.
			GameParam.WillCenterToExpansion = true;
			GameParam.WillCloseMenu = true;
			// transition 
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
				() =>
				{
					if (SceneManager.Instance != null)
						SceneManager.Instance.ExitCurrentScene();
				});
		}
		
		
	}
	#endregion
	
	#region button delegate implementation
	private void _OnBuyItem()
	{
		// Converts the global selected index back to a slot on the current page: index 6 gives
		// slot 6 % 4 = 2.
		int thisIndex = m_currentSelectedIndex % MAX_ITEMS_PER_PAGE;
		
		// animation
		m_starRoot.transform.parent = m_imageObjs[thisIndex].m_root;
		m_starRoot.transform.localPosition = Vector3.zero;
		m_starRoot.transform.localScale = Vector3.zero;
		// destroying the last animation
		if (m_starAnim != null)
			m_starAnim.Delete();
			
		m_starAnim = AnimationLib.LerpLocalScaleGameObject(m_starRoot, Vector3.one, 1f);
		// When the grow finishes, the star collapses back to zero scale and stays hidden until the
		// next purchase.
		m_starAnim.onEnd = ()=>
		{
			m_starRoot.transform.localScale = Vector3.zero;
		};
		
		// Redraws so the bought slot drops its cost tag and the gem counter animates down to the
		// reduced total.
		_UpdateScreen();
	}
	
	private void _OnSalesButtonPress()
	{
		// Input is switched off during the fade. Only once the screen is black is the scene root
		// hidden and the sales scene opened as a child; _UnpauseScene restores both the input and
		// the root.
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			()=>
			{
				Root.SetActive(false);
				
				if (SceneManager.Instance != null)
					SceneManager.Instance.SetCurrentSceneChild<SalesScene>();
			});	
	}
	
	private void _OnNotesButtonPress()
	{
		// Same flow as the sales button, but opens the notes scene.
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			()=>
			{
				Root.SetActive(false);
				
				if (SceneManager.Instance != null)
					SceneManager.Instance.SetCurrentSceneChild<NotesScene>();
			});
	}
	
	private void _OnEquipButtonPress(int index)
	{
		if (m_isLocked)
			return;
		
		// set visual queues
		int selectedIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + index;
		
		// The first tap on a theme only highlights it; a second tap on the same theme acts on it.
		if (selectedIndex != m_currentSelectedIndex)
		{
			m_currentSelectedIndex = selectedIndex;
		}
		else
		{
			// do something if already selected
			if (DataManager.Instance != null)
			{
				if (GameScene.Instance != null)
				{
					// If the theme is owned, it is equipped (unless it already is), the live game
					// scene switches to it and the data is saved. If not, the confirm popup opens
					// with _OnBuyItem as its purchase callback.
					if (DataManager.Instance.IsThemeBought (selectedIndex))
					{
						// Already equipped: returns without redrawing, since nothing changed.
						if (DataManager.Instance.GetEquippedTheme() == selectedIndex)
							return;
							
						DataManager.Instance.SetEquippedTheme(selectedIndex);
						
						// theme switching
						GameScene.Instance.ResetTheme(selectedIndex);
						
						DataManager.Instance.SaveToDevice();
					}
					else if (SceneManager.Instance != null)
					{
						// The popup receives the shared popup transform, this callback and the
						// global theme index, in the order its _InitializeScene reads them.
						ThemeShopConfirmPopupScene.OnDeleteDeleg delegRef = this._OnBuyItem;
						SceneManager.Instance.SetCurrentSceneChild<ThemeShopConfirmPopupScene>(
							m_popupObj.transform,
							delegRef,
							selectedIndex);
					}
				}
			}
		}
		
		// Redraws only the slots, which moves the highlighted frame and the equipped marker; the
		// page label and the counters stay as they are.
		_PopulateImages();
	}
	
	public override void OnDeviceBackButtonPress ()
	{
		_OnBackButtonPress ();
	}
	
	private void _OnBackButtonPress()
	{
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, 
			()=>{
			if (SceneManager.Instance != null)
				SceneManager.Instance.ExitCurrentScene();
		});
	}
	
	private void _OnNextButtonPress ()
	{
		if (m_isLocked)
			return;
		
		// Wraps forward: on the last page the index is set to -1 so the increment lands on 0. With
		// 3 pages, page index 2 goes to 0.
		if (m_currentPageIndex >= MAX_PAGES - 1)
			m_currentPageIndex = -1;
		
		++m_currentPageIndex;
		
		_UpdateScreen();
	}
	
	private void _OnPrevButtonPress ()
	{
		if (m_isLocked)
			return;
		
		// Wraps backward: on the first page the index is set to MAX_PAGES so the decrement lands
		// on the last page, 3 - 1 = 2.
		if (m_currentPageIndex <= 0)
			m_currentPageIndex = MAX_PAGES;
		
		--m_currentPageIndex;
		
		_UpdateScreen();
	}
	#endregion
	
	#region UI Implementation
	private void _UpdateScreen()
	{
		// The label is one-based, so page index 0 shows as "1/3".
		_UpdatePageNumber(m_currentPageIndex + 1);
		_PopulateImages();
		_UpdateCounts();
	}

	private void _UpdatePageNumber (int newNumber)
	{
		if (m_pageTextMesh == null)
			return;
		m_pageTextMesh.text = newNumber.ToString () + "/" + MAX_PAGES.ToString ();
	}

	private void _UpdateCounts(bool isFirst = false)
	{
		if (m_coinTextMesh != null)
		{
			int currentCoins = -1;
			// If the mesh already shows a number and this is not the first update, the counter
			// animates from that number to the new value. Otherwise, including when the text does
			// not parse, the value is written directly.
			if (int.TryParse(m_coinTextMesh.text, out currentCoins) && isFirst == false)
			{
				// Stored coins are clamped to 0..GameParam.MAX_COINS for display only; the stored
				// value is left unchanged.
				AnimationLib.CountAnimation(m_coinTextMesh, currentCoins, Mathf.Clamp((int)((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins)), 0, GameParam.MAX_COINS));
			}
			else
			{
				m_coinTextMesh.text = Mathf.Clamp((int)((SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins)), 0, GameParam.MAX_COINS).ToString();
			}
		}
		if (m_gemTextMesh != null)
		{
			int currentGems = -1;
			if (int.TryParse(m_gemTextMesh.text, out currentGems) && isFirst == false)
			{
				AnimationLib.CountAnimation(m_gemTextMesh, currentGems, Mathf.Clamp((int)((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems)), 0, GameParam.MAX_GEMS));
			}
			else
			{
				m_gemTextMesh.text = Mathf.Clamp((int)((SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems)), 0, GameParam.MAX_GEMS).ToString();
			}
		}
		
		if (GameManager.Instance != null)
		{
			// checking if sales notifier should be shown
			if (GameManager.Instance.GetCafe.SalesListArea != null && GameManager.Instance.GetCafe.SalesListArea.Count > 0)
			{
				m_salesNotifObj.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				m_salesNotifObj.transform.parent.gameObject.SetActive(false);
			}
		}
	}
	
	private void _PopulateImages()
	{
		if (m_imageObjs == null || DataManager.Instance == null)
			return;
		
		// Read once per redraw so each slot can compare its own theme index against it.
		int equippedThemeIndex = DataManager.Instance.GetEquippedTheme();
		for (int cCntr = 0, imageObjCount = m_imageObjs.Length;
			cCntr < imageObjCount;
			++cCntr)
		{
			// Global theme index for this slot; on page index 2 the slots map to 8, 9, 10 and 11.
			int currentItemIndex = m_currentPageIndex * MAX_ITEMS_PER_PAGE + cCntr;
			bool isOwned = DataManager.Instance.IsThemeBought(currentItemIndex);
			
			// Hides slots past the last preview; on page index 2 this hides the fourth slot, index
			// 11.
			m_imageObjs[cCntr].SetActive(currentItemIndex < 11);
			
			// changing the frame
			if (currentItemIndex == m_currentSelectedIndex)
			{
				m_imageObjs[cCntr].SetFrameSprite(
					ResourceLoader.GetResource(SVGAssetID.InventoryFramePressed));
			}
			else
			{
				m_imageObjs[cCntr].SetFrameSprite(
					ResourceLoader.GetResource(SVGAssetID.InventoryFrame));
			}
			
			 // GetCafePreview returns null for indices outside 0 to 10, which clears the slot's
			 // sprite.
			 m_imageObjs[cCntr].SetSprite(GetCafePreview(currentItemIndex));
			 // Uses the inventory branch of SetIsOwned, so owned themes hide their cost tag.
			 m_imageObjs[cCntr].SetIsOwned(isOwned);
			
			m_imageObjs[cCntr].SetIsEquipped(currentItemIndex == equippedThemeIndex);
			
			// The cost is written only when the price table has an entry; otherwise the tag keeps
			// its previous text.
			if (currentItemIndex < GameDatabase.CAFE_THEME_PRICES.Length)
				m_imageObjs[cCntr].SetCost(GameDatabase.CAFE_THEME_PRICES[currentItemIndex]);
		}
	}
	
	/// <summary>
	/// Maps a global theme index to its preview sprite: 0 to 10 map to Cafe1 to Cafe11, and any
	/// other index returns null. The confirm popup also uses this.
	/// </summary>
	public static Sprite GetCafePreview(int index)
	{
		switch(index)
		{
			case 0:
				return ResourceLoader.GetResource(SpriteID.Cafe1);
			case 1:
				return ResourceLoader.GetResource(SpriteID.Cafe2);
			case 2:
				return ResourceLoader.GetResource(SpriteID.Cafe3);
			case 3:
				return ResourceLoader.GetResource(SpriteID.Cafe4);
			case 4:
				return ResourceLoader.GetResource(SpriteID.Cafe5);
			case 5:
				return ResourceLoader.GetResource(SpriteID.Cafe6);
			case 6:
				return ResourceLoader.GetResource(SpriteID.Cafe7);
			case 7:
				return ResourceLoader.GetResource(SpriteID.Cafe8);
			case 8:
				return ResourceLoader.GetResource(SpriteID.Cafe9);
			case 9:
				return ResourceLoader.GetResource(SpriteID.Cafe10);
			case 10:
				return ResourceLoader.GetResource(SpriteID.Cafe11);
			default:
				break;
		}
		return null;
	}

	/// <summary>
	/// Wraps one slot's child objects: the preview sprite, the frame renderer on the slot root, the
	/// equipped marker and the cost tag. Each setter skips its work when its child is missing.
	/// </summary>
	public class ThemeUIObj
	{
		public Transform m_root = null;
		private int m_index = -1;
		
		private SpriteRenderer m_sRend = null;
		private SVGImporter.SVGRenderer m_frameRend = null;
		private GameObject m_isInUseObj = null;
		
		public TextMesh m_costText = null;
		private GameObject m_costObjRoot = null;
		
		/// <summary>
		/// A null root leaves every field null, so all the setters do nothing.
		/// </summary>
		public ThemeUIObj(Transform root, int index)
		{
			if (root == null)
				return;
			
			m_root = root;
			m_index = index;
			
			Transform spriteTrans = root.FindChild ("sample");
			if (spriteTrans != null)
				m_sRend = spriteTrans.GetComponent<SpriteRenderer>();
			
			// getting is in use obj
			Transform inUseTrans = root.FindChild("owned");
			if (inUseTrans != null)
				m_isInUseObj = inUseTrans.gameObject;
			
			// The cost tag's container is looked up by the child name "GameObject", and its "cost"
			// child holds the price text.
			Transform costObjTrans = root.FindChild("GameObject");
			if (costObjTrans != null)
			{
				m_costObjRoot = costObjTrans.gameObject;
				if (m_costObjRoot != null)
				{
					Transform costMeshTrans = m_costObjRoot.transform.FindChild("cost");
					if (costMeshTrans != null)
						m_costText = costMeshTrans.GetComponent<TextMesh>();
				}
			}
				
			m_frameRend = root.GetComponent<SVGImporter.SVGRenderer>();
			
			// Clears the preview and hides the equipped marker, so the slot starts blank until
			// _PopulateImages fills it.
			ResetAll();
		}
		
		public void ResetAll(bool isSpriteIncluded = true)
		{
			// When the equipped marker is missing nothing is reset, not even the sprite.
			if (UtilityLib.CheckIfOneIsNull (m_isInUseObj))
				return;
			if (isSpriteIncluded == true && m_sRend != null)
				m_sRend.sprite = null;

			m_isInUseObj.SetActive(false);
		}

	    public int GetIndex()
	    {
	        return m_index;
	    }
		
		public void SetIsEquipped(bool isEquipped)
		{
			if (m_isInUseObj != null)
				m_isInUseObj.SetActive(isEquipped);
		}
		
		/// <summary>
		/// isInventory chooses which object the flag drives. By default, owned themes hide the cost
		/// tag; with false, the flag shows or hides the equipped marker instead, the same object
		/// SetIsEquipped uses.
		/// </summary>
		public void SetIsOwned(bool isOwned, bool isInventory = true)
		{
			if (!isInventory)
			{
				if (m_isInUseObj != null)
					m_isInUseObj.SetActive(isOwned);
			}
			else
			{
				if (m_costObjRoot != null)
					m_costObjRoot.SetActive(!isOwned);
			}
		}
		
		/// <summary>
		/// The frame renderer sits on the slot root, which also carries the slot's button, so this
		/// shows or hides the whole slot.
		/// </summary>
		public void SetActive(bool isActive)
		{
			if (m_frameRend != null)
				m_frameRend.gameObject.SetActive(isActive);
		}
		
		public void SetCost(int cost)
		{
			if (m_costText != null)
				m_costText.text = cost.ToString();
		}
		
		public void SetFrameSprite(SVGImporter.SVGAsset t)
		{
			if (m_frameRend != null)
				m_frameRend.vectorGraphics = t;
		}
		
		public void SetSprite(Sprite t)
		{
			if (m_sRend != null)
				m_sRend.sprite = t;
		}
	}

	/// <summary>
	/// Child scene for buying one theme. _InitializeScene expects three parameters: the popup
	/// transform, a callback to run after payment, and the global theme index. The first press on
	/// the buy button records the purchase, spends the gems, runs the callback and relabels the
	/// button "Use now!"; a second press equips the theme and exits.
	/// </summary>
	public class ThemeShopConfirmPopupScene : Scene
	{
		Transform m_root = null;
		OnDeleteDeleg m_deleg = null;
		int m_itemIndex = -1;
		
		TextMesh m_labelMesh;
		PRIRORA.UI.UIButton m_buyButton;
		
		TextMesh m_costTextMesh;
		
		TextMesh m_buyTextMesh;
		TextMesh m_buyTextMesh2;
		GameObject m_gemObj;
		/// <summary>
		/// Records that the purchase has completed, so the next press on the buy button equips
		/// instead of buying.
		/// </summary>
		bool m_hasPressed = false;
		
		protected override void _InitializeScene (params object[] param)
		{
			// Any other parameter count leaves m_root and m_deleg null, so _HasInitializeScene
			// reports not ready.
			if (param.Length != 3)
				return;
			
			m_hasPressed = false;
			
			m_root = (Transform)param [0];
			m_deleg = (OnDeleteDeleg)param [1];
			m_itemIndex = (int)param [2];

			if (m_root == null)
				return;

			Transform spriteTrans = m_root.FindChild ("spriteObj");
			SpriteRenderer sRend = spriteTrans.GetComponent<SpriteRenderer> ();
			
			sRend.sprite = ThemeScene.GetCafePreview(m_itemIndex);
			
			bool hasEnough = false;
			OnDeleteDeleg tmpRef = m_deleg;
			// The price comes from the price table when it has an entry for the index; otherwise a
			// fixed 80 gems is checked and charged.
			if (m_itemIndex < GameDatabase.CAFE_THEME_PRICES.Length)
			{
				hasEnough = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= (SecureInt)GameDatabase.CAFE_THEME_PRICES[m_itemIndex];
				if (hasEnough == true)
				{
					m_deleg = ()=>{
						if (DataManager.Instance != null)
							DataManager.Instance.DecreaseGems(GameDatabase.CAFE_THEME_PRICES[m_itemIndex]);
					};
				}
			}
			else
			{
				hasEnough = (SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= (SecureInt)80;
				if (hasEnough == true)
				{
					m_deleg = ()=>{
						if (DataManager.Instance != null)
							DataManager.Instance.DecreaseGems(80);
					};
				}
			}
			// Appends the caller's callback. When enough gems were found, it runs after the
			// deduction, so the caller's redraw already shows the lowered total.
			m_deleg += tmpRef;
			
			m_root.gameObject.SetActive(true);

			Transform bgTrans = m_root.FindChild("bg");
			UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));
			
			Transform labelTrans = m_root.FindChild("popup/label");
			if (labelTrans != null)
			{
				m_labelMesh = labelTrans.GetComponent<TextMesh>();
				// The label text and position switch between the offer and the shortfall message;
				// the price label and the gem icon show only when there are enough gems.
				if (hasEnough == true)
				{
					m_labelMesh.text = "Buy this\ntheme for";
					labelTrans.localPosition = new Vector3(58.3f, 7.1f, 0);
				}
				else
				{
					m_labelMesh.text = "You don't have\nenough to buy\nthis theme.";
					labelTrans.localPosition = new Vector3(18.1f, 7.1f, 0);
				}
				
				UtilityLib.SafeSetActive(m_root.FindChild("popup/label2"), hasEnough);
				UtilityLib.SafeSetActive(m_root.FindChild("popup/icon"), hasEnough);
			}
			
			Transform costTextTrans = m_root.FindChild("popup/label2");
			if (costTextTrans != null)
			{
				m_costTextMesh = costTextTrans.GetComponent<TextMesh>();
				if (m_costTextMesh != null)
				{
					m_costTextMesh.text = GameDatabase.CAFE_THEME_PRICES[m_itemIndex].ToString() + "?";
				}
			}
			
			Transform cancelButtonTrans = m_root.FindChild("cancel button");
			if (cancelButtonTrans != null)
			{
				// Cancel reuses the device back-button handler, which hides the popup and exits
				// the child scene.
				PRIRORA.UI.UIButton cancelButton = UILib.AddDefaultButton(cancelButtonTrans, OnDeviceBackButtonPress);
				cancelButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, 
					svgImage: ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
				
				Transform cancelTextTrans = cancelButtonTrans.FindChild("text");
				MeshRenderer cancelTextMesh = cancelTextTrans.GetComponent<MeshRenderer>();
				cancelButton.HoverOffDeleg = ()=>
				{
					cancelTextTrans.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
					cancelTextMesh.enabled = true;
				};
				cancelButton.HoverOverDeleg = ()=>
				{
					cancelTextTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
					cancelTextMesh.enabled = false;
				};
			}

			Transform buyButtonTrans = m_root.FindChild("buy button");
			if (buyButtonTrans != null)
			{
				m_buyButton = UILib.AddDefaultButton(buyButtonTrans, this._OnConfirmButtonPress);
				m_buyButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP,
					svgImage: ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
					
				Transform textTrans = buyButtonTrans.FindChild("text");
				textTrans.localPosition = new Vector3(35.2f, 5.0f, 0.0f);
				
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
				// Hovering over the button drops and hides the price text; hovering off restores
				// it at the same x offset.
				m_buyButton.HoverOffDeleg = ()=>{
					textTrans.localPosition = new Vector3(35.2f, 5.0f, 0);
					textMesh.enabled = true;
				};
				m_buyButton.HoverOverDeleg = ()=>{
					textTrans.localPosition = new Vector3(35.2f, -3.48f, 0.0f);
					textMesh.enabled = false;
				};
				
				Transform gemTrans = textTrans.FindChild("icon");
				m_gemObj = gemTrans.gameObject;
				m_gemObj.SetActive(true);
				
				m_buyTextMesh = textTrans.GetComponent<TextMesh>();
				if (m_buyTextMesh != null)
				{
					m_buyTextMesh.text = GameDatabase.CAFE_THEME_PRICES[m_itemIndex].ToString();
				}
				
				Transform text2Trans = textTrans.FindChild("text");
				if (text2Trans != null)
				{
					m_buyTextMesh2 = text2Trans.GetComponent<TextMesh>();
					if (m_buyTextMesh2 != null)
					{
						m_buyTextMesh2.text = GameDatabase.CAFE_THEME_PRICES[m_itemIndex].ToString(); 
					}
				}
				
				// Without enough gems, the button is drawn pressed and disabled with its text
				// hidden, so the purchase cannot start.
				if (hasEnough == false)
				{
					m_buyButton.SetPressedSprite();
					m_buyButton.IsEnabled = false;
					
					textTrans.localPosition = new Vector3(35.2f, -3.48f, 0);
					textMesh.enabled = false;
				}
			}
		}
		
		public override void OnDeviceBackButtonPress ()
		{
			m_root.gameObject.SetActive(false);
			if (SceneManager.Instance != null)
				SceneManager.Instance.ExitCurrentScene();
		}
		
		protected override bool _HasInitializeScene ()
		{
			// Not ready until both the popup root and the callback are set.
			if (UtilityLib.CheckIfOneIsNull(m_root, m_deleg))
				return false;
			
			return true;
		}

		/// <summary>
		/// Second stage: hides the popup, equips the bought theme, switches the live game scene to
		/// it and exits the child scene.
		/// </summary>
		private void _OnUseNowButtonPress()
		{
		    m_root.gameObject.SetActive(false);
            DataManager.Instance.SetEquippedTheme(m_itemIndex);
            GameScene.Instance.ResetTheme(m_itemIndex);
            if (SceneManager.Instance != null)
                SceneManager.Instance.ExitCurrentScene();
        }
		
		private void _OnConfirmButtonPress()
		{
			// The first press completes the purchase and turns the button into a use-now button;
			// later presses go to _OnUseNowButtonPress.
			if (m_hasPressed == false)
			{
				// Centres the text and hides the gem icon, since the button no longer shows a
				// price; the hover handlers are replaced to match the new text position.
				m_buyButton.SetUnpressedSprite(null);
				if (m_buyTextMesh != null)
				{
					m_buyTextMesh.text = "Use now!";
					m_buyTextMesh.transform.localPosition = new Vector3(0, 5, 0);
				}
				if (m_gemObj != null)
				{
					m_gemObj.SetActive(false);
				}
				MeshRenderer textMesh = m_buyTextMesh.transform.GetComponent<MeshRenderer>();
				m_buyButton.HoverOffDeleg = ()=>
				{
					m_buyTextMesh.transform.localPosition = new Vector3(0, 5, 0);
					textMesh.enabled = true;
				};
				m_buyButton.HoverOverDeleg = ()=>
				{
					m_buyTextMesh.transform.localPosition = new Vector3(0, -3.48f, 0);
					textMesh.enabled = false;
				};

				if (m_buyTextMesh2 != null)
				{
					m_buyTextMesh2.text = "Use now!";
				}
				
				m_labelMesh.text = "You bought\nthis theme!";
				// Ownership is recorded before the callback, so the redraw in _OnBuyItem already
				// sees the theme as owned; the save afterwards persists both the purchase and the
				// gem deduction.
				DataManager.Instance.BuyTheme(m_itemIndex); 
				if (m_deleg != null)
					m_deleg();

				DataManager.Instance.SaveToDevice();
				
				// Set last, so the press after this one equips the theme.
				m_hasPressed = true;
			}
			else
			{
				 _OnUseNowButtonPress();			
			}
		}
		
		#region delegate declarations
		/// <summary>
		/// Parameterless callback type that the popup invokes after a purchase; ThemeScene passes
		/// _OnBuyItem.
		/// </summary>
		public delegate void OnDeleteDeleg();
		#endregion
	}
	#endregion

}
