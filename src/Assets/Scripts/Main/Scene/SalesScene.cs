/*
 * Lists each cafe area that has pending earnings as a scrollable row of panels and lets the player
 * collect them all at once. _InitializeScene turns GameManager's SalesListArea into SaleData
 * entries. It fills the prefab's first panel and clones it for each further entry, then builds a
 * UIScroller and a UIScrollerButton over the panels. _UpdateScene drives those two objects only
 * when six or more entries exist. Collecting calls the cafe's CollectSales, hides the list,
 * animates the coin and gem counters from their shown values and saves. Leaving, by the back
 * button or the device back key, re-enables the animations that initialization turned off.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.UI;

public class SalesScene : Scene
{
	// Struct ==================================================
	private struct SaleData
	{
		/// <summary>
		/// Holds the earned amount for either currency; isCoins tells whether it counts coins or
		/// gems.
		/// </summary>
		public int coins;
		public int itemIndex;
		public int charIndex;
		public bool isCoins;
        
		public SaleData(int charIndex, int itemIndex, int coins, bool isCoins)
		{
			this.charIndex = charIndex;
			this.itemIndex = itemIndex;
			this.coins     = coins;
			this.isCoins   = isCoins;
		}
	}

	// Member Variable =========================================
	private GameObject      m_rootObj        = null;
	/// <summary>
	/// Stays null when no sales exist, so the update and collect paths check it before use.
	/// </summary>
	private UIScroller      m_scroller       = null;
	private UIScrollerButton m_scrollButton  = null;
	private TextMesh        m_coinTextMesh   = null;
	private TextMesh        m_gemTextMesh    = null;
	private List<SaleData>  m_saleList       = null;
	/// <summary>
	/// Set to the number of panels built; it stays 0 when there are no sales, and _UpdateScene
	/// compares it with 6.
	/// </summary>
	private int             m_listCount      = 0;

	// Initialize ==============================================
	protected override void _InitializeScene(params object[] param)
	{
		// Preset code
		m_saleList = new List<SaleData>();
		// Turned back on by _OnBackButtonPress when the scene is left.
		GameScene.Instance.SetSenpaiAnimations(false);

        SoundManager.Instance.PlaySFX(SoundManager.SfxID.SaleCheck);

		if(GameManager.Instance.GetCafe.SalesListArea != null)
		{
			foreach(Area t_targetArea in GameManager.Instance.GetCafe.SalesListArea)
			{
				// An area is listed only if it holds an item and has coins or gems that are not
				// zero.
				if((t_targetArea.CoinsInArea != 0 && t_targetArea.ItemInArea != null)
				   || (t_targetArea.GemsInArea != 0 && t_targetArea.ItemInArea != null))
				{
					// Coins take priority: an area with 30 coins and 2 gems yields a single coin
					// entry of 30, and its gems are not listed.
					if(t_targetArea.CoinsInArea != 0)
					{
						m_saleList.Add(
							new SaleData(t_targetArea.CharacterIndexInArea, t_targetArea.ItemInArea.ItemIndex, t_targetArea.CoinsInArea, true));
					}
					else if(t_targetArea.GemsInArea != 0)
					{
						m_saleList.Add(
							new SaleData(t_targetArea.CharacterIndexInArea, t_targetArea.ItemInArea.ItemIndex, t_targetArea.GemsInArea, false));
					}
				}
			} // End of - foreach(Area t_targetArea in GameManager.Instance.SalesListArea) -
		}

		// Fixes the number of panels to build before any scene objects are created.
		int t_defaultCount = m_saleList.Count;

		// Resource load
		m_rootObj = ResourceLoader.GetResource(PrefabID.SalesRoot);/// Root
		Transform t_bgTrans = m_rootObj.transform.FindChild("bg"); /// BG 
		// Stretches the background to the screen size in pixels.
		UtilityLib.SetLossyScale(t_bgTrans, new Vector3(Screen.width, Screen.height, 1.00f)); /// Resizing

		UILib.AutoPositionOnScreen(m_rootObj); /// Position correction

		Transform t_topMaskTrans	 = m_rootObj.transform.FindChild("MIDDLE_CENTER/top clip");
		if(t_topMaskTrans != null)
		{
			MeshRenderer t_topMask = t_topMaskTrans.GetComponent<MeshRenderer>();
			// Both clip meshes are placed on the Default layer at order 355, which sets their draw
			// order relative to other renderers.
			t_topMask.sortingLayerName   = "Default";
			t_topMask.sortingOrder   = 355;
			t_topMaskTrans.gameObject.SetActive(true);
		}

		Transform t_bottomMaskTrans	 = m_rootObj.transform.FindChild("MIDDLE_CENTER/bottom clip");
		if(t_bottomMaskTrans != null)
		{
			MeshRenderer t_bottomMask = t_bottomMaskTrans.GetComponent<MeshRenderer>();
			t_bottomMask.sortingLayerName   = "Default";
			t_bottomMask.sortingOrder   = 355;
			t_bottomMaskTrans.gameObject.SetActive(true);
		}

		Transform t_scrollTrans		 = m_rootObj.transform.FindChild("MIDDLE_CENTER/Scroll Root");
		Transform t_scrollerTrans	 = m_rootObj.transform.FindChild("MIDDLE_CENTER/scroller");

		if(t_scrollTrans != null)
		{
			if(t_defaultCount > 0)
			{
				// One transform per sale entry, in list order; the scroller receives this array.
				Transform[] 	t_trans = new Transform[t_defaultCount];

				Transform t_scrollPanel = t_scrollTrans.FindChild("panel");
				// The prefab's own panel serves as row 0; later rows are cloned from it.
				t_trans[0] = t_scrollPanel;

				Shader t_maskShader 			   = Shader.Find("Custom/MaskedText");
				List<Character> t_characterList    = CharacterManager.Instance.CharacterList;
				List<Item>      t_itemList		   = GameManager.Instance.GetCafe.ItemList;

				for(int i=0; i < t_defaultCount; ++i)
				{
					if(i == 0)
					{
						Transform t_charNameTrans           = t_trans[i].FindChild("name");
						if(t_charNameTrans != null)
						{
							MeshRenderer t_charNameMesh		= t_charNameTrans.GetComponent<MeshRenderer>();
							t_charNameMesh.material.shader  = t_maskShader;
							// Each '-' in the character name becomes a line break, so a hyphenated
							// name spans several lines on the panel.
							UtilityLib.ChangeText(t_charNameTrans, t_characterList[m_saleList[i].charIndex].CharacterName.Replace("-", "\n"));
						}

						Transform t_costTrans               = t_trans[i].FindChild("cost");
						if(t_costTrans != null)
						{
							MeshRenderer t_costMesh			= t_costTrans.GetComponent<MeshRenderer>();
							t_costMesh.material.shader		= t_maskShader;
							UtilityLib.ChangeText(t_costTrans, m_saleList[i].coins.ToString());
						}

						Transform t_iconTrans               = t_trans[i].FindChild("icon");
						if(t_iconTrans != null)
						{
							SVGImporter.SVGRenderer t_iconRenderer = t_iconTrans.GetComponent<SVGImporter.SVGRenderer>();

							if(m_saleList[i].isCoins)
							{
								t_iconRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
							}
							else
							{
								t_iconRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
							}
						}

						Transform t_headTrans                = t_trans[i].FindChild("head");
						if(t_headTrans != null)
						{
							SVGImporter.SVGRenderer t_headRenderer = t_headTrans.GetComponent<SVGImporter.SVGRenderer>();
							t_headRenderer.vectorGraphics = t_characterList[m_saleList[i].charIndex].GetCharacterFaceSVG();

							if(DataManager.Instance.IsSenpaiSeen(m_saleList[i].charIndex))
							{
								t_headRenderer.color = Color.white;
							}
							else
							{
								t_headRenderer.color = Color.grey;
							}
						}

						Transform t_itemTrans                = t_trans[i].FindChild("item");
						Transform t_item2Trans                = t_trans[i].FindChild("item2");
                        
						if(t_itemTrans != null)
						{
							t_itemTrans.gameObject.SetActive(false);
							t_item2Trans.gameObject.SetActive(true);
							// The item scale comes from ShopScene.m_itemScales at the item index
							// plus 7, halved; for item index 2 it reads entry 9 and multiplies it
							// by 0.5.
							t_item2Trans.localScale  = ShopScene.m_itemScales[m_saleList[i].itemIndex + 7] * 0.5f * Vector3.one;
							SpriteRenderer t_mesh = t_item2Trans.GetComponent<SpriteRenderer>();
							t_mesh.sprite  = t_itemList[m_saleList[i].itemIndex].GetSprite;
						}
					}
					else // else - if(i == 0) -
					{
						// Clones are made from panel 0 after it has been filled, so each clone
						// starts with row 0's content and then has every field overwritten below.
						t_trans[i]             = ((GameObject)GameObject.Instantiate(t_scrollPanel.gameObject)).transform;
						t_trans[i].parent      = t_trans[0].parent;
						t_trans[i].localScale  = t_trans[0].localScale;
						
						Transform t_charNameTrans           = t_trans[i].FindChild("name");
						if(t_charNameTrans != null)
						{
							MeshRenderer t_charNameMesh		= t_charNameTrans.GetComponent<MeshRenderer>();
							t_charNameMesh.material.shader  = t_maskShader;
							UtilityLib.ChangeText(t_charNameTrans, t_characterList[m_saleList[i].charIndex].CharacterName.Replace("-", "\n"));
						}
						
						Transform t_costTrans               = t_trans[i].FindChild("cost");
						if(t_costTrans != null)
						{
							MeshRenderer t_costMesh			= t_costTrans.GetComponent<MeshRenderer>();
							t_costMesh.material.shader		= t_maskShader;
							UtilityLib.ChangeText(t_costTrans, m_saleList[i].coins.ToString());
						}
						
						Transform t_iconTrans               = t_trans[i].FindChild("icon");
						if(t_iconTrans != null)
						{
							SVGImporter.SVGRenderer t_iconRenderer = t_iconTrans.GetComponent<SVGImporter.SVGRenderer>();
							
							if(m_saleList[i].isCoins)
							{
								t_iconRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
							}
							else
							{
								t_iconRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
							}
						}
						
						Transform t_headTrans                = t_trans[i].FindChild("head");
						if(t_headTrans != null)
						{
							SVGImporter.SVGRenderer t_headRenderer = t_headTrans.GetComponent<SVGImporter.SVGRenderer>();
							t_headRenderer.vectorGraphics = t_characterList[m_saleList[i].charIndex].GetCharacterFaceSVG();
							if(DataManager.Instance.IsSenpaiSeen(m_saleList[i].charIndex))
							{
								t_headRenderer.color = Color.white;
							}
							else
							{
								t_headRenderer.color = Color.grey;
							}
						}
						
						Transform t_itemTrans                = t_trans[i].FindChild("item");
						Transform t_item2Trans               = t_trans[i].FindChild("item2");
						if(t_itemTrans != null)
						{
							t_itemTrans.gameObject.SetActive(false);
							t_item2Trans.gameObject.SetActive(true);
							t_item2Trans.localScale  = ShopScene.m_itemScales[m_saleList[i].itemIndex + 7] * 0.5f * Vector3.one;
							SpriteRenderer t_mesh = t_item2Trans.GetComponent<SpriteRenderer>();
							t_mesh.sprite  = t_itemList[m_saleList[i].itemIndex].GetSprite;
						}

						// Odd rows (1, 3, 5, …) get the SalesPanelFrame background, while row 0
						// and even rows keep the prefab's, giving alternating panels.
						if(i % 2 == 1)
						{
							SVGImporter.SVGRenderer t_panelBGRender = t_trans[i].FindChild("bg").GetComponent<SVGImporter.SVGRenderer>();
							t_panelBGRender.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.SalesPanelFrame);
						}
					} // End of - else - if(i == 0) -
				} // End of - for(int i=0; i < t_defaultCount; ++i) -

				// Built only after every panel exists, because it receives the finished array.
				m_scroller = new UIScroller(t_scrollTrans, t_trans, UIScroller.ScrollTypes.TOP_TO_BOTTOM, null);
				// With ads off, the scroller's first child is raised by 68 units.
				if(!GameParam.IsAdsOn)
				{
					Vector3 t_moveVec = t_scrollerTrans.GetChild(0).localPosition;
					t_moveVec.y += 68.0f;
					t_scrollerTrans.GetChild(0).localPosition = t_moveVec;
				}
				// The button's y offset of -412.20 is multiplied by the aspect scale's y value.
				m_scrollButton = new UIScrollerButton(t_scrollerTrans, 0.0f, -412.20f * Main.Instance.AspectScale.y, m_scroller);
				m_listCount    = t_trans.Length;
			}
			else // else - if(t_defaultCount > 0) -
			{
				// With no sales, both the list and its scroll control are hidden, and m_scroller
				// and m_scrollButton stay null.
				t_scrollTrans.gameObject.SetActive(false);
				t_scrollerTrans.gameObject.SetActive(false);
			} // End of - if(t_defaultCount > 0) -

		}

		Transform t_backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button"); /// Back button
		if(t_backButtonTrans != null)
		{
			UIButton t_backButton = UILib.AddDefaultButton(t_backButtonTrans, _OnBackButtonPress);
			t_backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}

		Transform t_buyButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/buy button"); /// Buy button
		if(t_buyButtonTrans != null)
		{
			// Collect takes every listed sale at once through _OnCollectButtonPress.
			UIButton t_buyButton = UILib.AddDefaultButton(t_buyButtonTrans, _OnCollectButtonPress);
			t_buyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

			Transform textTrans = t_buyButtonTrans.FindChild("text");
            MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
			// Hover-over moves the label from y 8 to y -0.48 and hides it; hover-off restores
			// both.
			t_buyButton.HoverOffDeleg =
				delegate()
				{
					textTrans.localPosition = new Vector3(0.0f, 8.0f, 0.0f);
                    textMesh.enabled = true;
				};

			t_buyButton.HoverOverDeleg =
				delegate()
				{
					textTrans.localPosition = new Vector3(0.0f, -0.48f, 0.0f);
                    textMesh.enabled = false;
				};
		}

		Transform t_coinTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/coin/text"); /// Coin text
		if(t_coinTextTrans != null)
		{
			m_coinTextMesh = t_coinTextTrans.GetComponent<TextMesh>();
			// Sparkles attach to the sibling "sparkle root" next to the counter text.
			AnimationLib.AddSparkleAnimations(t_coinTextTrans.parent.FindChild("sparkle root").gameObject, 1.00f, 3.00f);
		}

		Transform t_gemTextTrans = m_rootObj.transform.FindChild("LOWER_LEFT/gem/text"); /// Gem text
		if(t_gemTextTrans != null)
		{
			m_gemTextMesh = t_gemTextTrans.GetComponent<TextMesh>();
			AnimationLib.AddSparkleAnimations(t_gemTextTrans.parent.FindChild("sparkle root").gameObject, 1.00f, 3.00f);
		}
		// The true argument writes the stored totals directly instead of counting up from the
		// prefab's placeholder text.
		_UpdateCounts(true);
	} // End of - _InitializeScene -

	// HasInitialize ===========================================
	protected override bool _HasInitializeScene()
	{
		// Wait until init is done
		if(UtilityLib.CheckIfOneIsNull(m_rootObj))
		{
			return false;
		}

		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		return true;
	} // End of - _HasInitializeScene -

	// Update ==================================================
	protected override void _UpdateScene(float dt)
	{
		// Runs every frame. With fewer than six rows the scroll button is hidden and neither the
		// scroller nor the button is updated; with five sales the list stays fixed.
		if(m_listCount < 6)
		{
			if(m_scrollButton != null)
			{
				m_scrollButton.transform.gameObject.SetActive(false);
			}

			return;
		}

		if(m_scroller != null)
		{
			m_scroller.Update(dt);
		}

		if(m_scrollButton != null)
		{
			m_scrollButton.Update(dt);
		}
	} // End of - _UpdateScene -

    /// <summary>
    /// The device back key behaves the same as the on-screen back button.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        _OnBackButtonPress();
    }
    
    // UI button delegate function =============================     
	private void _OnBackButtonPress()
	{
		// Undoes the SetSenpaiAnimations(false) call made during initialization before the scene
		// fades out and exits.
		GameScene.Instance.SetSenpaiAnimations(true);
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(
			TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			delegate()
			{
				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.ExitCurrentScene();
				}
			});
	} // End of - _OnBackButtonPress -

	private void _UpdateCounts(bool isFirst = false)
	{
		// Count Coin 
		if(m_coinTextMesh != null)
		{
			int t_prevCoin = -1;
			// The counter animates only when its current text parses as an integer and this is not
			// the first call; otherwise the new value is written directly.
			if(int.TryParse(m_coinTextMesh.text, out t_prevCoin) && !isFirst)
			{
				AnimationLib.CountAnimation(
					m_coinTextMesh,
					t_prevCoin, 
					Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS), 
					1.00f);
			}
			else
			{
				// The stored total is clamped to the same range as the animated target before it
				// is written.
				m_coinTextMesh.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString();
			}
		}
		
		// Count Gem
		if(m_gemTextMesh != null)
		{
			int t_prevGem = -1;
			if(int.TryParse(m_gemTextMesh.text, out t_prevGem) && !isFirst)
			{
				AnimationLib.CountAnimation(
					m_gemTextMesh,
					t_prevGem, 
					Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS), 
					1.00f);
			}
			else
			{
				m_gemTextMesh.text  = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();
			}
		}
	} // End of - _UpdateCounts -

	/// <summary>
	/// Collects the sales, then hides the list so it cannot be collected again from this view. Only
	/// after that are the counters animated and the data saved.
	/// </summary>
	private void _OnCollectButtonPress()
	{
		if(GameManager.Instance != null)
		{
			GameManager.Instance.GetCafe.CollectSales();
		}
		
		if(m_scroller != null)
		{
			// Hides only the scroller's object; m_listCount is not changed.
			m_scroller.transform.gameObject.SetActive(false);
		}

		if(m_scrollButton != null)
		{
			m_scrollButton.transform.gameObject.SetActive(false);
		}

        SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
		// Passing false makes both counters count from their displayed values up to the new
		// totals.
		_UpdateCounts(false);

		if(DataManager.Instance != null)
		{
			// Persists the collected totals once the cafe has applied them.
			DataManager.Instance.SaveToDevice();
		}
	} // End of - _OnCollectButtonPress -
}
