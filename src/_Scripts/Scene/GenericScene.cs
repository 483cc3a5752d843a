/*
 * Builds and runs one popup dialog whose layout and button actions depend on a SetupType given at
 * initialization: plain notices, a quit prompt, redeem-code entry, a three-page name entry, PIN
 * entry and a login prompt. _InitializeScene loads the root prefab and finds its children by path.
 * It then wires the OK and cancel buttons to _OnOkButtonPress, _OnPrevButtonPress,
 * _OnNextButtonPress or _OnExitScene. Modes with more than one page keep their progress in
 * m_nameStateIndex, which the OK handler advances and the back handler rewinds. While a touch
 * keyboard is open, _UpdateScene copies its text into the input field every frame. Closing the
 * popup, other than quitting the application, goes through _OnExitScene, which saves data before
 * leaving the scene.
 */
using System;
using UnityEngine;
using PRIRORA.UI;
using PRIRORA.Ads;


public class GenericScene : Scene
{
	
	// enum
	
	public enum SetupType
	{
		TWITTER_LOGIN = 0,
		FACEBOOK_LOGIN,
		NAME_CHANGE,
		GENERIC_ONE,
		QUIT_APPLICATION,
		REDEEM_CODE,
		/// <summary>
		/// CLOSET_POPUP and the three REFERRAL_POPUP values use the same layout as GENERIC_ONE.
		/// They differ only in which extra popup child is shown and in the OK label.
		/// </summary>
		CLOSET_POPUP,
		REFERRAL_POPUP,
		REFERRAL_POPUP_ONE,
		REFERRAL_POPUP_TWO,
		/// <summary>
		/// GENERIC_TWO has the generic layout, but its OK button opens a follow-up GENERIC_ONE
		/// popup instead of just closing.
		/// </summary>
		GENERIC_TWO
	};
	
	
	// delegate
	
	public delegate void ResultDeleg(string result);
	
	
	// fields
	
	private GameObject 						m_rootObj 			= null;
	
	/// <summary>
	/// Optional callback taken from the fourth initialization argument. It is invoked only by the
	/// TWITTER_LOGIN OK press, with the field text, and by the FACEBOOK_LOGIN button, with an empty
	/// string. In both cases _OnExitScene has already been requested.
	/// </summary>
	private	ResultDeleg 					m_rDeleg 			= null;
	
	/// <summary>
	/// Text of the input field. It is assigned only in NAME_CHANGE, REDEEM_CODE and TWITTER_LOGIN.
	/// It is also where the typed value lives: the OK handler reads the entry back from here.
	/// </summary>
	private TextMesh 						m_inputMesh 		= null;
	
	/// <summary>
	/// Decides the branch taken in initialization, in the back and OK handlers and when opening the
	/// keyboard. It is overwritten from the first argument unless initialization returns early.
	/// </summary>
	private SetupType						m_currType 			= SetupType.GENERIC_ONE;
	/// <summary>
	/// Page counter for modes with several pages. NAME_CHANGE uses 0 for the player name, 1 for the
	/// cafe name and 2 for the summary. REDEEM_CODE uses 0 before redeeming and 1 once the result
	/// is shown.
	/// </summary>
	private int								m_nameStateIndex 	= 0;
	
	/// <summary>
	/// Each value is captured as its name page is left. Going back can then refill the field, and
	/// the summary page can show both names and save them.
	/// </summary>
	private string 							m_playerName 		= string.Empty;
	private string 							m_cafeName 			= string.Empty;
	
	/// <summary>
	/// Wraps the popup body text. Its content is replaced on each NAME_CHANGE page and after a
	/// redeem attempt.
	/// </summary>
	private UIText 							m_labelText 		= null;
	/// <summary>
	/// Both icons are hidden at init. NAME_CHANGE shows icon one on the cafe page and icon two on
	/// the summary page.
	/// </summary>
	private GameObject						m_nameIconOneObj 	= null;
	private GameObject						m_nameIconTwoObj 	= null;
	/// <summary>
	/// m_okButton is set in every mode except FACEBOOK_LOGIN, whose action button stays a local.
	/// m_cancelButton is set only in NAME_CHANGE and REDEEM_CODE, and only NAME_CHANGE reads it
	/// later, to show or hide it between pages.
	/// </summary>
	private	UIButton						m_okButton 			= null;
	private UIButton						m_cancelButton 		= null;
	
	
	/// <summary>
	/// Coin and gem counter panel. It is hidden during init and switched on only by REDEEM_CODE.
	/// </summary>
	private GameObject						m_lowerLeftObj 		= null;
	
	/// <summary>
	/// Counter labels. _UpdateCounts reads their current text as the start value of its count
	/// animation.
	/// </summary>
	private TextMesh						m_coinTextMesh 		= null;
	private TextMesh						m_gemTextMesh 		= null;
	
	private GameObject						m_starRoot 			= null;
	
	/// <summary>
	/// Keyboard opened by _ShowKeyboard, or null when none is open. _UpdateScene polls it and drops
	/// it once it is no longer active.
	/// </summary>
	private	TouchScreenKeyboard				m_keyBoard			= null;
	
	
	private static TransitionAnimationManager.OnFinishTransitionAnim s_finishTransitionDeleg;

	
	// inherited funcs
	
	protected override void _InitializeScene(params object[] param)
	{
		// A null or empty argument list, or a missing root prefab, returns here with m_rootObj
		// still null. _HasInitializeScene then reports the scene as not ready.
		if(param == null || param.Length < 1) {
			return ;
		}
		
		m_rootObj = ResourceLoader.GetResource(PrefabID.GenericRoot);
		if(m_rootObj == null) {
			return ;
		}
		
		
		// grab stuff
		
		Transform bgTransform = m_rootObj.transform.FindChild("bg");
		// Sets the background's world scale to Screen.width by Screen.height before the root is
		// positioned on screen.
		UtilityLib.SetLossyScale (bgTransform, new Vector3 (Screen.width, Screen.height, 1.0f));		
		UILib.AutoPositionOnScreen(m_rootObj);
		
		// The switch below uses these transforms without null checks in several branches, so the
		// prefab must contain every one of these paths.
		Transform cancelButtonTransform = m_rootObj.transform.FindChild("MIDDLE_CENTER/cancel button");
		Transform okButtonTransform		= m_rootObj.transform.FindChild("MIDDLE_CENTER/ok button");
		
		Transform inputRootTransform	= m_rootObj.transform.FindChild("MIDDLE_CENTER/input root");
		
		Transform fbButtonTransform		= m_rootObj.transform.FindChild("MIDDLE_CENTER/fb button");
		
		
		// LOWER_LEFT may be missing. In that case both counter meshes stay null and _UpdateCounts
		// writes nothing.
		Transform lowerLeftTransform	= m_rootObj.transform.FindChild("LOWER_LEFT");
		if(lowerLeftTransform != null) {
			m_lowerLeftObj = lowerLeftTransform.gameObject;
			
			Transform coinTransform = lowerLeftTransform.FindChild("coin/text");
			if(coinTransform != null) {
				m_coinTextMesh = coinTransform.GetComponent<TextMesh>();
				
				// The sparkle root is a sibling of the text under the coin object, reached through
				// the text's parent.
				AnimationLib.AddSparkleAnimations(coinTransform.parent.FindChild("sparkle root").gameObject);
			}
			
			Transform gemTransform = lowerLeftTransform.FindChild("gem/text");
			if(gemTransform != null) {
				m_gemTextMesh = gemTransform.GetComponent<TextMesh>();
				
				AnimationLib.AddSparkleAnimations(gemTransform.parent.FindChild("sparkle root").gameObject);
			}
			
			// Starts hidden. The REDEEM_CODE branch turns it on again.
			m_lowerLeftObj.SetActive(false);
		}
		
		Transform icon1 				= m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/icon1");
		Transform icon2 				= m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/icon2");
		// Unlike LOWER_LEFT, both icons are required. The back and OK handlers toggle them during
		// NAME_CHANGE.
		m_nameIconOneObj	= icon1.gameObject;
		m_nameIconTwoObj	= icon2.gameObject;
		
		m_nameIconOneObj.SetActive(false);
		m_nameIconTwoObj.SetActive(false);
		
		// instantiate generic scene
		
		// 0 - setuptype
		// 1 - title
		// 2 - text
		// 3 - deleg
		
		m_currType 	= (SetupType)param[0];
		
		// The title and body must be strings. A list of one or two arguments does not reach the
		// optional callback check.
		string titleText	= (string)param[1];
		string infoText 	= (string)param[2];
		
		if(param.Length > 3) {
			// The callback is optional; with only three arguments m_rDeleg stays null and the
			// login modes skip it.
			m_rDeleg = (ResultDeleg)param[3];
		}
		
		// Body text with no animation. The input modes later raise this transform to y 13 to make
		// room for the field.
		Transform scroll = m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/text");
		m_labelText = new UIText(scroll, UIText.AnimType.NONE);
		m_labelText.SetText(infoText);
		
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title"), titleText);
		
		// Name & nis thingy instantiate --------------------
		
		switch(m_currType) {
		case SetupType.NAME_CHANGE: // show name input, text is player name
			{	
				{
					// These shared GameParam flags are read outside this class. WillReset is
					// cleared here and set back to true by _OnExitScene when the popup closes.
					GameParam.WillShowName = false;
					GameParam.WillCloseMenu = true;
					
					// deactivate fb button
					fbButtonTransform.gameObject.SetActive(false);
					
					// reset game scene
					GameParam.WillReset = false;
					
					// cancel button
					if(cancelButtonTransform != null) {
						
						// Plays the cancel sound first, then steps back one name page.
						m_cancelButton = UILib.AddDefaultButton (cancelButtonTransform, () => 
	                                  {
		                                  if (SoundManager.Instance != null) 
		                                  {
			                                  SoundManager.Instance.PlaySFX (SoundManager.SfxID.Cancel);
		                                  }
		
		                                  this._OnPrevButtonPress ();
	                                  });
	                    // A pressed state swaps the sprite to the red pressed asset. Every button
	                    // in this class gets a swap asset that matches its colour.
	                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

	                    Transform textTrans = cancelButtonTransform.FindChild("text");
	                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

	                    // Hover over lowers the label from local y 5.0 to -3.48 and hides its
	                    // renderer; hover off restores both. Each button below repeats this pair.
	                    m_cancelButton.HoverOffDeleg =
	                        delegate { 
		                        textTrans.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
		                        textMesh.enabled = true;
	                        };

	                    m_cancelButton.HoverOverDeleg =
	                        delegate
	                        {
		                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
		                        textMesh.enabled = false;
	                        };

	                    // Each label change in this class writes the same text to the first child
	                    // and to that child's first child.
	                    UtilityLib.ChangeText(cancelButtonTransform.GetChild(0), "Back");
	                    UtilityLib.ChangeText(cancelButtonTransform.GetChild(0).GetChild(0), "Back");
	                    
	                    // Cancel is hidden on the first page. _OnOkButtonPress shows it on the
	                    // cafe page, and _OnPrevButtonPress hides it again when going back to page
	                    // 0.
	                    cancelButtonTransform.gameObject.SetActive(false);
					}
					
					// input field
					m_inputMesh = inputRootTransform.FindChild("text").GetComponent<TextMesh>();
					// "Barista" is the value shown when there is no DataManager. A stored name has
					// its newlines turned into spaces so it fits on one line of the field.
					m_inputMesh.text = "Barista";
					if(DataManager.Instance != null) {
						m_inputMesh.text = DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString().Replace('\n', ' ');
					}
					
					// ok button
					UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Next");
					UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Next");
					
					{
						// With cancel hidden, OK is centred at x 0. Page 1 moves it to x 187.7
						// beside cancel.
						Vector3 s = okButtonTransform.localPosition;
						s.x = 0.0f;
						okButtonTransform.localPosition = s;
					}
					
					// This mode plays its own confirm sound. _OnOkButtonPress has no sound in the
					// NAME_CHANGE case.
					m_okButton = UILib.AddDefaultButton (okButtonTransform, () => 
                                  {
	                                  if (SoundManager.Instance != null) 
	                                  {
		                                  SoundManager.Instance.PlaySFX (SoundManager.SfxID.Confirm);
	                                  }

	                                  this._OnOkButtonPress ();
                                  });
                    m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                    Transform textTrans2 = okButtonTransform.FindChild("text");
                    MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();

                    m_okButton.HoverOffDeleg =
                        delegate { 
	                        textTrans2.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        textMesh2.enabled = true;
                        };

                    m_okButton.HoverOverDeleg =
                        delegate
                        {
	                        textTrans2.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        textMesh2.enabled = false;
                        };

					
					// label
					scroll.localPosition = Vector3.up * 13.0f;
					
					// Tapping the field opens a keyboard with empty text. _UpdateScene copies that
					// text into the field every frame, so the prefilled name is cleared as soon as
					// the keyboard opens.
					Transform inputTransform = inputRootTransform.FindChild("input");
					if(inputTransform != null) {
						UILib.AddDefaultButton (inputTransform, () => {
							this._ShowKeyboard(string.Empty);
						});
					}
				}
				
				break;
			}
		// REDEEM_CODE shows the coin and gem counters next to the code field so a successful
		// redeem can be seen to count up.
		case SetupType.REDEEM_CODE: // show code input
			{	
				{
					// reset game scene
					GameParam.WillReset = false;
					
					// deactivate fb button
					fbButtonTransform.gameObject.SetActive(false);
					
					// activate low left
					m_lowerLeftObj.SetActive(true);
					// Passing true skips the count animation and writes the current totals
					// straight into the counters.
					_UpdateCounts(true);
					
					// cancel button
					if(cancelButtonTransform != null) {
						
						m_cancelButton = UILib.AddDefaultButton (cancelButtonTransform, this._OnPrevButtonPress);
	                    m_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

	                    Transform textTrans = cancelButtonTransform.FindChild("text");
	                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

	                    m_cancelButton.HoverOffDeleg =
	                        delegate { 
	                        textTrans.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        textMesh.enabled = true;
                        };

	                    m_cancelButton.HoverOverDeleg =
	                        delegate
	                        {
	                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        textMesh.enabled = false;
                        };
	                    
	                    UtilityLib.ChangeText(cancelButtonTransform.GetChild(0), "Back");
	                    UtilityLib.ChangeText(cancelButtonTransform.GetChild(0).GetChild(0), "Back");
	                    
	                    cancelButtonTransform.gameObject.SetActive(false);
					}
					
					{ // adjust input
						inputRootTransform.localPosition += Vector3.down * 18.0f;
					}
					
					// input field
					m_inputMesh = inputRootTransform.FindChild("text").GetComponent<TextMesh>();
					// Placeholder only. Opening the keyboard replaces it with the typed text, and
					// this text is what gets passed to ReedemCode.
					m_inputMesh.text = "Input Code Here";
					
					// ok button
					UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Next");
					UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Next");
					
					{
						Vector3 s = okButtonTransform.localPosition;
						s.x = 0.0f;
						okButtonTransform.localPosition = s;
					}
					
					// Unlike NAME_CHANGE, this OK plays no sound of its own, and the REDEEM_CODE
					// handler plays none either.
					m_okButton = UILib.AddDefaultButton (okButtonTransform, this._OnOkButtonPress);
                    m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                    Transform textTrans2R = okButtonTransform.FindChild("text");
                    MeshRenderer textMesh2R = textTrans2R.GetComponent<MeshRenderer>();

                    m_okButton.HoverOffDeleg =
                        delegate { 
	                        textTrans2R.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        textMesh2R.enabled = true;
                        };

                    m_okButton.HoverOverDeleg =
                        delegate
                        {
	                        textTrans2R.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        textMesh2R.enabled = false;
                        };

					
					// label
					scroll.localPosition = Vector3.up * 13.0f;
					
					Transform inputTransform = inputRootTransform.FindChild("input");
					if(inputTransform != null) {
						UILib.AddDefaultButton (inputTransform, () => {
							this._ShowKeyboard(string.Empty);
						});
					}
				}
				
				break;
			}
		// TWITTER_LOGIN is a single page: cancel and OK both close the popup, and OK also reports
		// the entered text.
		case SetupType.TWITTER_LOGIN: // show PIN input
			{
				// deactivate fb
				fbButtonTransform.gameObject.SetActive(false);
				
				GameParam.WillReset = false;
				
				// cancel button
				if(cancelButtonTransform != null) {
					// Routed through _OnPrevButtonPress, whose TWITTER_LOGIN case only calls
					// _OnExitScene. The callback is not invoked on cancel.
					UIButton cancelButton = UILib.AddDefaultButton (cancelButtonTransform, this._OnPrevButtonPress);
                    cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButtonTransform.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                    cancelButton.HoverOffDeleg =
                        delegate { 
	                        textTrans.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        textMesh.enabled = true;
                        };

                    cancelButton.HoverOverDeleg =
                        delegate
                        {
	                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        textMesh.enabled = false;
                        };
				}
				
				// input field
				m_inputMesh = inputRootTransform.FindChild("text").GetComponent<TextMesh>();
				// If the keyboard is never opened, this placeholder is the text the OK handler
				// passes to the callback.
				m_inputMesh.text = "Enter PIN";
				
				// ok button
				UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Ok");
				UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Ok");
				
				m_okButton = UILib.AddDefaultButton (okButtonTransform, this._OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                Transform textTrans4 = okButtonTransform.FindChild("text");
                MeshRenderer textMesh4 = textTrans4.GetComponent<MeshRenderer>();

                m_okButton.HoverOffDeleg =
                    delegate { 
	                    textTrans4.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                    textMesh4.enabled = true;
                    };

                m_okButton.HoverOverDeleg =
                    delegate
                    {
	                    textTrans4.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                    textMesh4.enabled = false;
                    };
				
				// label
				scroll.localPosition = Vector3.up * 13.0f;
				
				Transform inputTransform = inputRootTransform.FindChild("input");
				if(inputTransform != null) {
					UILib.AddDefaultButton (inputTransform, () => {
						this._ShowKeyboard(string.Empty);
					});
				}
				
				break;
			}
		// QUIT_APPLICATION shows no input: OK saves and quits the application, and cancel closes
		// the popup.
		case SetupType.QUIT_APPLICATION:
			{
				GameParam.WillCloseMenu = true;
					
				// cancel button
				if(cancelButtonTransform != null) {
					// _OnExitScene checks for this mode and skips the black fade, so cancelling
					// the quit prompt leaves the scene at once.
					UIButton cancelButton = UILib.AddDefaultButton (cancelButtonTransform, () => {
							
							if(SoundManager.Instance != null) {
								SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
							}

						this._OnExitScene();
	                    });
                    cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButtonTransform.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                    cancelButton.HoverOffDeleg =
                        delegate { 
	                        textTrans.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        textMesh.enabled = true;
                        };

                    cancelButton.HoverOverDeleg =
                        delegate
                        {
	                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        textMesh.enabled = false;
                        };
				}
				
				// The input and fb buttons have no use in the quit prompt, so only OK and cancel
				// stay visible.
				inputRootTransform.gameObject.SetActive(false);
				fbButtonTransform.gameObject.SetActive(false);
				
				// ok button
				UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Ok");
				UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Ok");
				
				m_okButton = UILib.AddDefaultButton (okButtonTransform, this._OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                // While the tutorial state is SUSPEND_GAME_TEXT, the OK button is hidden and
                // cancel is the only button left.
                if(GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT) {
					okButtonTransform.gameObject.SetActive(false);
				}
				
				break;
			}
		// These five modes share one layout: no input, no fb button and a single OK button lowered
		// to y -337.8.
		case SetupType.GENERIC_ONE:
		case SetupType.CLOSET_POPUP:
		case SetupType.REFERRAL_POPUP:
		case SetupType.REFERRAL_POPUP_ONE:
		case SetupType.REFERRAL_POPUP_TWO:
			{
				// cancel button
				if(cancelButtonTransform != null) {
					// Wired to close the popup, but the transform is deactivated right after, so
					// these modes show only OK.
					UIButton cancelButton = UILib.AddDefaultButton (cancelButtonTransform, () => {
	                                   this._OnExitScene();
                                   });
                    cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButtonTransform.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                    cancelButton.HoverOffDeleg =
                        delegate { 
	                        textTrans.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        textMesh.enabled = true;
                        };

                    cancelButton.HoverOverDeleg =
                        delegate
                        {
	                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        textMesh.enabled = false;
                        };
				}
				
				// deactivate cancel button and input, fb field
				cancelButtonTransform.gameObject.SetActive(false);
				// Cancel, input and fb are hidden together, leaving OK as the only control in
				// these modes.
				inputRootTransform.gameObject.SetActive(false);
				fbButtonTransform.gameObject.SetActive(false);
				
				// ok button adjust
				okButtonTransform.localPosition = Vector3.down * 337.8f;
				
				// closet special
				if(m_currType == SetupType.CLOSET_POPUP) {
					(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/closet tutorial") as Transform).gameObject.SetActive(true);
					
					// The closet tutorial child is switched on and OK is relabelled before the
					// star animation starts.
					UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Try Now");
					UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Try Now");
					
					// Lerps the star root's local scale toward 2.5 on every axis, with 0.5 as the
					// duration argument.
					m_starRoot = (m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/closet tutorial/star root") as Transform).gameObject;
					AnimationLib.LerpLocalScaleGameObject(m_starRoot, Vector3.one * 2.5f, 0.5f);
				}
				else if(m_currType == SetupType.REFERRAL_POPUP) {
					(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/referral info") as Transform).gameObject.SetActive(true);
					
					UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Ok");
					UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Ok");
				}
				else if(m_currType == SetupType.REFERRAL_POPUP_ONE) {
					(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/referral info") as Transform).gameObject.SetActive(true);
					
					// REFERRAL_POPUP_ONE reuses the "referral info" child from REFERRAL_POPUP and
					// overwrites the text of its children "0" and "1".
					UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/referral info/0"), 
						"After sending us your Friend's\nID, we will be sending you back\na confirmation email with the\nFriend Reward Code.");
					UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/referral info/1"), 
						"Both you and your friend will\nget friend rewards to get gems!");
					
					UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Next");
					UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Next");
				}
				else if(m_currType == SetupType.REFERRAL_POPUP_TWO) {
					(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/referral info 2") as Transform).gameObject.SetActive(true);
					
					UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Ok");
					UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Ok");
				}
				else {
					UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Ok");
					UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Ok");
				}
				
				// In every mode handled here the OK press goes to the default case of
				// _OnOkButtonPress, which plays the confirm sound and closes.
				m_okButton = UILib.AddDefaultButton (okButtonTransform, this._OnOkButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
				
				// Same tutorial rule as in QUIT_APPLICATION. Because cancel is already hidden
				// here, no button stays visible.
				if(GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT) {
					okButtonTransform.gameObject.SetActive(false);
				}
				
				// With the starter pack flag set, a frame prefab is loaded from Resources and
				// placed under the root at world y 32. OK moves from y -337.8 down to -478 below
				// it.
				if(GameParam.WillGiveStarterPack) {
					GameObject p = Resources.Load<GameObject>("Prefabs/coffee frame");
					
					if(p != null) {
						// Without this Instantiate, the code would edit the loaded prefab asset
						// itself rather than a copy in the scene.
						p = UnityEngine.Object.Instantiate(p) as GameObject;
						
						p.transform.parent = this.m_rootObj.transform;
						p.transform.localScale = Vector3.one;
						p.transform.position = Vector3.up * 32.0f;
					}
					
					// This overrides the -337.8 placement made above. The order of the two
					// assignments decides the final position.
					okButtonTransform.localPosition = Vector3.down * 478.0f;
				}
				
				break;
			}
		// FACEBOOK_LOGIN hides the input and OK. The fb button becomes the confirm action, and
		// cancel stays as the way out.
		case SetupType.FACEBOOK_LOGIN:
			{
				// deactivate stuff
				inputRootTransform.gameObject.SetActive(false);
				// Because OK is hidden and m_okButton is never set in this mode, the hover wiring
				// after the switch is skipped.
				okButtonTransform.gameObject.SetActive(false);
				
				GameParam.WillReset = false;
				
				// cancel button
				if(cancelButtonTransform != null) {
					
					// Cancel gets the long red graphic so it matches the long fb button. Its
					// pressed sprite is the long variant too.
					var renderer = cancelButtonTransform.GetComponent<SVGImporter.SVGRenderer>();
					renderer.vectorGraphics = (SVGImporter.SVGAsset)ResourceLoader.GetResource(SVGAssetID.RedLongButton);
					
					UIButton cancelButton = UILib.AddDefaultButton (cancelButtonTransform, this._OnExitScene);
                    cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));

                    Transform textTrans = cancelButtonTransform.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                    cancelButton.HoverOffDeleg =
                        delegate { 
	                        textTrans.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        textMesh.enabled = true;
                        };

                    cancelButton.HoverOverDeleg =
                        delegate
                        {
	                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        textMesh.enabled = false;
                        };
				}
				
				// ok button
				if(fbButtonTransform != null) {
					// The fb button calls _OnOkButtonPress, whose FACEBOOK_LOGIN case exits and
					// hands the callback an empty string.
					UIButton okButton = UILib.AddDefaultButton (fbButtonTransform, this._OnOkButtonPress);
                    okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.FBLongButtonPress));

                    Transform textTrans = fbButtonTransform.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                    okButton.HoverOffDeleg =
                        delegate { 
	                        // The fb label sits at x 27.3, so its hover positions keep that
	                        // offset, with y going from 7.6 to -0.88.
	                        textTrans.localPosition = new Vector3(27.3f, 7.6f ,0.0f);
	                        textMesh.enabled = true;
                        };

                    okButton.HoverOverDeleg =
                        delegate
                        {
	                        textTrans.localPosition = new Vector3(27.3f, -0.88f, 0.0f);
	                        textMesh.enabled = false;
                        };
				}
				
				break;
			}
		// GENERIC_TWO uses the generic layout, but its OK opens the next popup through
		// _OnNextButtonPress.
		case SetupType.GENERIC_TWO:
			{
				// cancel button
				if(cancelButtonTransform != null) {
					UIButton cancelButton = UILib.AddDefaultButton (cancelButtonTransform, this._OnExitScene);
                    cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                    Transform textTrans = cancelButtonTransform.FindChild("text");
                    MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                    cancelButton.HoverOffDeleg =
                        delegate { 
	                        textTrans.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        textMesh.enabled = true;
                        };

                    cancelButton.HoverOverDeleg =
                        delegate
                        {
	                        textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        textMesh.enabled = false;
                        };
				}
				
				// deactivate cancel button and input, fb field
				cancelButtonTransform.gameObject.SetActive(false);
				inputRootTransform.gameObject.SetActive(false);
				fbButtonTransform.gameObject.SetActive(false);
				
				// ok button adjust
				okButtonTransform.localPosition = Vector3.down * 337.8f;
				
				UtilityLib.ChangeText(okButtonTransform.GetChild(0), "Next");
				UtilityLib.ChangeText(okButtonTransform.GetChild(0).GetChild(0), "Next");
				
				// _OnNextButtonPress plays the confirm sound itself, so this button needs no sound
				// of its own.
				m_okButton = UILib.AddDefaultButton (okButtonTransform, this._OnNextButtonPress);
                m_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
				
				if(GameParam.CurrentTutorialState == GameParam.TutorialState.SUSPEND_GAME_TEXT) {
					okButtonTransform.gameObject.SetActive(false);
				}
				
				// Same starter pack placement as the generic modes. It moves OK to y -478.
				if(GameParam.WillGiveStarterPack) {
					GameObject p = Resources.Load<GameObject>("Prefabs/coffee frame");
					
					if(p != null) {
						p = UnityEngine.Object.Instantiate(p) as GameObject;
						
						p.transform.parent = this.m_rootObj.transform;
						p.transform.localScale = Vector3.one;
						p.transform.position = Vector3.up * 32.0f;
					}
					
					okButtonTransform.localPosition = Vector3.down * 478.0f;
				}
				
				break;
			}
		}
		
		// Runs after every branch and sets the OK hover handlers again with the standard label
		// offsets, replacing any set inside a branch. Only FACEBOOK_LOGIN, which leaves m_okButton
		// null, keeps its branch handlers.
		Transform okText = okButtonTransform.FindChild("text");
                    MeshRenderer okMesh = okText.GetComponent<MeshRenderer>();

                    if(m_okButton != null) {
                    m_okButton.HoverOffDeleg =
                        delegate { 
	                        okText.localPosition = new Vector3(0.0f, 5.0f ,0.0f);
	                        okMesh.enabled = true;
                        };

                    m_okButton.HoverOverDeleg =
                        delegate
                        {
	                        okText.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
	                        okMesh.enabled = false;
                        };
                    }

	}
	
	/// <summary>
	/// Reports ready once the root prefab exists.
	/// </summary>
	protected override bool _HasInitializeScene()
	{
		if(UtilityLib.CheckIfOneIsNull(m_rootObj)) {
			return false;
		}

		// If the previous transition faded to black, this fades back out so the popup becomes
		// visible. _OnExitScene starts that black fade-in when it closes over a GameScene.
		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
		{
			TransitionAnimationManager.StartTransition (TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Runs every frame. It closes the loading screen each time, then mirrors the open keyboard
	/// into the input field.
	/// </summary>
	protected override void _UpdateScene (float dt)
	{
		TransitionAnimationManager.CloseLoadingScreen ();

		// monitor keyboard
		if(m_keyBoard != null) {
			
			if(m_inputMesh != null) {
				if(m_currType == SetupType.NAME_CHANGE) {
					// Player names are capped at 12 characters, for example a 15-character entry
					// keeps only its first 12. The cut text is written back to the keyboard, and
					// newlines become spaces only when a cut happens.
					if(m_keyBoard.text.Length > 12) {
						m_keyBoard.text = m_keyBoard.text.Substring(0, 12).Replace('\n', ' ');
					}
				}
				else if(m_currType == SetupType.REDEEM_CODE) {
					// Redeem codes are capped at 8 characters in the same way. TWITTER_LOGIN text
					// has no cap.
					if(m_keyBoard.text.Length > 8) {
						m_keyBoard.text = m_keyBoard.text.Substring(0, 8).Replace('\n', ' ');
					}
				}
				
				// Mirrors the keyboard text every frame, including an empty string, which is why
				// placeholders disappear once the keyboard opens.
				m_inputMesh.text = m_keyBoard.text;
			}
			
			// When the keyboard is dismissed, the field keeps its last text. The reference is then
			// dropped so polling stops until the field is tapped again.
			if(m_keyBoard.active == false) {	
				this._OnKeyboardClose();
				m_keyBoard = null;
			}
		}
	}
	
	/// <summary>
	/// Only NAME_CHANGE, TWITTER_LOGIN and QUIT_APPLICATION react to the device back button. In all
	/// other modes the press is ignored.
	/// </summary>
	public override void OnDeviceBackButtonPress ()
	{
		if(m_currType == SetupType.NAME_CHANGE || m_currType == SetupType.TWITTER_LOGIN) {
			_OnPrevButtonPress();
		}
		else if(m_currType == SetupType.QUIT_APPLICATION) {
			_OnExitScene();
		}
	}
	
	/*
	 * ON Button Press
	 * 
	 */
	
	private void _OnPrevButtonPress()
	{
		// Undoes one page of NAME_CHANGE, mirroring the steps _OnOkButtonPress takes forward.
		// TWITTER_LOGIN closes the popup, and other modes do nothing.
		switch(m_currType) {
			
		case SetupType.NAME_CHANGE:
		{
			switch(m_nameStateIndex) {
				
				// On the first page there is nothing to go back to, and the popup stays open.
				case 0:
				{
					break;
				}
				
				case 1:
				{	
					// Returns to the player-name page. The field shows the name captured in
					// m_playerName rather than the cafe text, cancel is hidden again, and OK goes
					// back to (0, -337.8).
					m_nameIconOneObj.SetActive(false);
					
					m_inputMesh.text = m_playerName;

					UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title"), "Character Name");
					m_labelText.SetText("Please enter your name:");
					
					m_nameStateIndex = 0;
					
					m_cancelButton.transform.gameObject.SetActive (false);

					m_okButton.transform.localPosition = new Vector3(0.0f, -337.8f, 0.0f);

					break;
				}
				
				case 2:
				{
					// From the summary back to the cafe page. The field (hidden on the summary) is
					// shown again with m_cafeName, icon one replaces icon two, and OK reads "Next"
					// again.
					m_nameIconOneObj.SetActive(true);
					m_nameIconTwoObj.SetActive(false);

					m_inputMesh.text = m_cafeName;

					UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title"), "Cafe Name");
					m_labelText.SetText("Please enter your\nCafe Name.");
					
					m_nameStateIndex = 1;

					m_inputMesh.transform.parent.gameObject.SetActive(true);

					UtilityLib.ChangeText(m_okButton.transform.GetChild(0), "Next");
					UtilityLib.ChangeText(m_okButton.transform.GetChild(0).GetChild(0), "Next");

					break;
				}
				
				default:{
					break;
				}
			}
			
			break;
		}
		
		case SetupType.TWITTER_LOGIN:
		{
			_OnExitScene();
			
			break;
		}
		
		default:
		{
			break;
		}
			
		}
	}
	
	/// <summary>
	/// OK handler for GENERIC_TWO.
	/// </summary>
	private void _OnNextButtonPress()
	{
		// The exit is requested before the follow-up GENERIC_ONE popup is set as a child. When the
		// parent is GameScene, the exit itself waits for the fade callback.
		this._OnExitScene();

		if(SoundManager.Instance != null) {
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}
		
		// go to next dialog
		SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, "Senpai Interactions", "Reach super love mode when you reach Level 8! To maintain super love mode state, talk to Senpai at least once each day!");
	}
	
	private void _OnOkButtonPress()
	{
		// Each mode has its own OK behaviour. Multi-page modes check m_nameStateIndex to decide
		// whether to advance or to close.
		switch(m_currType) {
			
		// Saves to the device before Application.Quit, so progress is stored even though
		// _OnExitScene never runs in this mode.
		case SetupType.QUIT_APPLICATION:
		{
			if(SoundManager.Instance != null) {
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
			}

			if(DataManager.Instance != null) {
				DataManager.Instance.SaveToDevice();
			}
			
			Application.Quit();
			
			break;
		}
		
		case SetupType.REDEEM_CODE:
		{
			// The first press redeems and shows the result. A second press closes the popup.
			switch(this.m_nameStateIndex) {
				case 0: // non-confirmation state
				{
					if(DataManager.Instance != null) {
						bool successFlag = false;
						
						string infoText = "\nRedeem code success! ";
						// ReedemCode returns a result code. Codes 0 to 7 pick a gem amount in the
						// switch below, and a negative code means failure. For example, -3 shows
						// "Error code - 3".
						int addGems = DataManager.Instance.ReedemCode(m_inputMesh.text);
						int gemFig = 0;
						
						// Success depends only on the sign, so codes of 8 or more count as success
						// but leave gemFig at 0.
						successFlag = addGems >= 0;
						
						// Worked values: codes 1, 3 and 5 give 50 gems, codes 2 and 4 give 250,
						// code 6 gives 300 and code 7 gives 500.
						switch(addGems) {
							case 0:
							{
								gemFig = 35;
								break;
							}
							case 1:
							{
								gemFig = 50;
								break;
							}
							case 2:
							{
								gemFig = 250;
								break;
							}
							case 3:
							{
								gemFig = 50;
								break;
							}
							case 4:
							{
								gemFig = 250;
								break;
							}
							case 5:
							{
								gemFig = 50;
								break;
							}
							case 6:
							{
								gemFig = 300;
								break;
							}
							case 7:
							{
								gemFig = 500;
								break;
							}
							
						}
						
						// Codes 4 to 7 also turn ads off. The banner is hidden, GameParam.IsAdsOn
						// is cleared and the flag is stored through DatabaseManager.
						if(addGems > 3) {
							if (AdManager.Instance != null) {
								AdManager.Instance.HideBanner ();
							}

							GameParam.IsAdsOn = false;
							
							if(DatabaseManager.Instance != null){
								DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.IS_ADS_ON, false);
							}
						}
						
						infoText += "You received "+gemFig.ToString()+" gems.";
						
						
						// This runs on failure as well. A negative code leaves gemFig at 0, so
						// nothing is added.
						DataManager.Instance.IncreaseGems(gemFig);
						
						if(successFlag) {
							
							// Counts the local counters up from the numbers shown toward the new
							// totals, then refreshes the GameScene counters.
							_UpdateCounts(false);
							
							GameScene.Instance._UpdateCounts(true);
							
							m_labelText.SetText(infoText);
						}
						else {
							
							m_labelText.SetText("\nRedeem code failed. Error code - "+(int)Mathf.Abs(addGems));
						}
						
						// Hides the input root so only the result text is left. Relabelling OK to
						// "Ok" signals that the next press closes the popup.
						m_inputMesh.transform.parent.gameObject.SetActive(false);
						
						UtilityLib.ChangeText(m_okButton.transform.GetChild(0), "Ok");
						UtilityLib.ChangeText(m_okButton.transform.GetChild(0).GetChild(0), "Ok");
					}
					
					// This advances even without a DataManager, so the next press always reaches
					// the default case and exits.
					m_nameStateIndex = 1;
					
					break;
				}
				default: // state after input
				{
					this._OnExitScene();
					
					break;
				}
			}
			
			break;
		}
		
		// Exits first, then passes the field text to the callback. The text is the keyboard entry
		// or, if the keyboard was never opened, the placeholder.
		case SetupType.TWITTER_LOGIN:
		{
			_OnExitScene();
			
			if(m_rDeleg != null) {
				if(m_inputMesh != null) {
					m_rDeleg(m_inputMesh.text);
				}
			}
			
			break;
		}
		
		case SetupType.FACEBOOK_LOGIN:
		{
			_OnExitScene();
			
			if(m_rDeleg != null) {
				// This mode has no input, so the callback always gets an empty string.
				m_rDeleg(string.Empty);
			}
			
			break;
		}
		
		case SetupType.NAME_CHANGE:
		{
			// The existing case comments describe each page. Backing out is handled in
			// _OnPrevButtonPress, which restores the same values.
			switch(m_nameStateIndex) {
				
				case 0: // current: Player name, Next Button -> set to Cafe name, inc state
				{
					m_nameIconOneObj.SetActive(true);
					
					// Captures the player name before the field is reused. The field then shows
					// the stored cafe name, or "Coffee" when there is no DataManager.
					m_playerName = m_inputMesh.text;

					m_inputMesh.text = "Coffee";
					if(DataManager.Instance != null) {
						m_inputMesh.text = DataManager.Instance.Get(DataManager.DataID.CafeName).ToString();
					}
					
					UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title"), "Cafe Name");
					m_labelText.SetText("Please enter your\nCafe Name.");					
					
					m_nameStateIndex = 1;				
				
					// Cancel becomes visible from this page on, and OK shifts to x 187.7 so it
					// sits beside cancel.
					m_cancelButton.transform.gameObject.SetActive (true);

					m_okButton.transform.localPosition = new Vector3(187.7f, -337.8f, 0.0f);

					break;
				}
				
				case 1: // current cafe name, Next Button -> show profile, inc state
				{
					m_nameIconOneObj.SetActive(false);
					m_nameIconTwoObj.SetActive(true);
					
					// Captures the cafe name. For example, a player name "Latte" and cafe name
					// "Moon" give a body that ends with "Moon Cafe".
					m_cafeName = m_inputMesh.text;
					
					UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/popup/title"), "Profile Summary");
					m_labelText.SetText("\n\nCharacter Name:\n"+m_playerName+"\n\nCafe Name:\n"+m_cafeName+" Cafe");
					
					m_nameStateIndex = 2;					
					
					// Hides the input root on the summary page. _OnPrevButtonPress shows it again
					// when going back.
					m_inputMesh.transform.parent.gameObject.SetActive(false);
					
					UtilityLib.ChangeText(m_okButton.transform.GetChild(0), "Done");
					UtilityLib.ChangeText(m_okButton.transform.GetChild(0).GetChild(0), "Done");

					break;
				}
				
				case 2: // current profile, Next/Done Button -> confirm change, exit
				{
					// The names are saved to DataManager only here, on the summary page. Going
					// back through the pages saves nothing.
					if(DataManager.Instance != null) {
						DataManager.Instance.Save(DataManager.DataID.PlayerName, m_playerName);
						DataManager.Instance.Save(DataManager.DataID.CafeName, m_cafeName);
					}
					
					this._OnExitScene();
					
					break;
				}
				
				default:{
					break;
				}
				
			}
				
			break;
		}
		
		default:
		{		
			// Covers GENERIC_ONE, CLOSET_POPUP and the REFERRAL_POPUP modes: it plays the confirm
			// sound and closes.
			if(SoundManager.Instance != null) {
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
			}
			
			_OnExitScene();
			
			break;
		}
		}
		
		
	}
	
	
	/*
	 * 
	 * Handle keyboard
	 */
	
	private void _OnKeyboardClose()
	{
		
	}
	
	/// <summary>
	/// Opens the device keyboard only for the three input modes. TWITTER_LOGIN gets a number pad,
	/// while NAME_CHANGE and REDEEM_CODE get NamePhonePad. Each keyboard opens with autocorrection,
	/// multiline and secure input off and alert on.
	/// </summary>
	private void _ShowKeyboard(string text)
	{
		switch(m_currType) {
			
		case SetupType.TWITTER_LOGIN:
			// open keyboard
			m_keyBoard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.NumberPad, false, false, false, true);
			
			break;
			
		case SetupType.NAME_CHANGE:
		case SetupType.REDEEM_CODE:
			// open keyboard
			m_keyBoard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.NamePhonePad, false, false, false, true);
			
			break;
			
		// Other modes have no input field, so the tap handler is never wired for them and this
		// case leaves m_keyBoard unchanged.
		default:
			break;
		}			
	}
	
	
	/*
	 * 
	 * 	Exit Scene
	 * 
	 */
	private void _OnExitScene()
	{
		// Saves before leaving and sets GameParam.WillReset back to true, undoing the false set by
		// several modes at init.
		if(DataManager.Instance != null) {
			DataManager.Instance.SaveToDevice();
		}

		GameParam.WillReset = true;

        // Without a SceneManager nothing exits, and the popup stays open after the save.
        if (SceneManager.Instance != null) {
            UIManager.IsActive = false;
            
			// Over a GameScene parent, the exit waits until the black fade-in finishes.
			// QUIT_APPLICATION, or any other parent, exits at once.
			if(SceneManager.Instance.CurrentScene.Parent is GameScene && m_currType != SetupType.QUIT_APPLICATION) {
	        	TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () => {
					
	            	SceneManager.Instance.ExitCurrentScene();
	        	});
			}
			else {
	            SceneManager.Instance.ExitCurrentScene();
			}
        }

    }
	
	/// <summary>
	/// Shows coin and gem totals clamped to 0 through the MAX value of each. When isFirst is false
	/// and the label already holds a number, it counts from that number, for example 120 shown with
	/// 370 stored counts from 120 to 370 over 1.0. Otherwise the total is written directly.
	/// </summary>
	private void _UpdateCounts(bool isFirst = false)
	{
		if(m_coinTextMesh != null) {
			int cFrom = -1;
			// Text that does not parse as an integer, such as an empty label, gets the direct
			// write instead of an animation.
			if(int.TryParse(m_coinTextMesh.text, out cFrom) && !isFirst) {
				AnimationLib.CountAnimation(m_coinTextMesh, cFrom, Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS), 1.0f);
			}
			else {
				m_coinTextMesh.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString();
			}
		}
		
		// Gems follow the same rules as coins, but are clamped to GameParam.MAX_GEMS.
		if(m_gemTextMesh != null) {
			int gFrom = -1;
			if(int.TryParse(m_gemTextMesh.text, out gFrom) && !isFirst) {
				AnimationLib.CountAnimation(m_gemTextMesh, gFrom, Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS), 1.0f);
			}
			else {
				m_gemTextMesh.text = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();
			}
		}
	}
	
}
