/*
 * Runs a photo mode over the cafe view with two ways to take a picture. The cafe button captures
 * the whole screen. The profile button shows one button per area; picking an area frames that area
 * with a capture rectangle, which the ScreenshotManager drives frame by frame. Both paths end in
 * _OnCaptureDone, which opens the nested PicturePopupScene as a child scene and passes it whether
 * the shot was the framed one. The popup then saves the picture, either to the photo database or
 * as a PNG file, or shares it to Twitter or Facebook. m_currState decides which path _UpdateScene
 * feeds and which kind of photo the popup receives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PRIRORA.UI;
using PRIRORA.Animation;

public class PictureSaveScene : Scene {
	/// <summary>
	/// Area buttons are looked up as children named "0" up to "13" under "area root", one for each
	/// index below this count.
	/// </summary>
	private const int MAX_SENPAI_AREAS = 14;

	#region variables
	/// <summary>
	/// CHOOSING_SIZE_LOCATION is the only state in which the ScreenshotManager gets updates, and
	/// the only one that makes the popup treat the picture as a small, per-character photo.
	/// </summary>
	private enum PhotoState { CHOOSING_AREA, CHOOSING_SIZE_LOCATION, NONE }

	private GameObject m_rootObj;
	private PhotoState m_currState = PhotoState.NONE;

	/// <summary>
	/// Character index of the last area button pressed; it is handed to the popup as the owner of a
	/// small photo.
	/// </summary>
	private int m_saveIndex;

	private GameObject m_capRectObj;
	private GameObject m_areaRootObj;
	/// <summary>
	/// Indexed by area number; a slot stays null when the matching child is missing.
	/// </summary>
	private Transform[] m_areaPosList;
	private GameObject m_popupObj;

	/// <summary>
	/// The LOWER_CENTER, UPPER_CENTER and UPPER_LEFT groups, in that order, hidden while a capture
	/// runs and shown again in _OnCaptureDone.
	/// </summary>
	private GameObject[] m_disableObjs;

	/// <summary>
	/// Only created when "capRect" exists, so it is null whenever m_capRectObj is null.
	/// </summary>
	private ScreenshotManager m_sManager;
	#endregion


	protected override void _InitializeScene(params object[] param) {
		if(GameScene.Instance != null)
			GameScene.Instance.SetSenpaiAnimations(true);

		// Get root
		m_rootObj = ResourceLoader.GetResource(PrefabID.PhotoRoot, true);
		// On failure every field stays null, and _HasInitializeScene keeps returning false.
		if(m_rootObj == null)
			return;

		m_disableObjs = new GameObject[3];
		m_disableObjs[0] = m_rootObj.transform.FindChild("LOWER_CENTER").gameObject;
		m_disableObjs[1] = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
		m_disableObjs[2] = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;

		// UI auto position
		UILib.AutoPositionOnScreen(m_rootObj.transform);
		Transform fadeSfx = m_rootObj.transform.FindChild("whiteSFX");
		// resize the SFX bg to cover the whole screen
		UtilityLib.SetLossyScale(fadeSfx, new Vector3(Screen.width, Screen.height, 1f));


		// get capture rect
		Transform capRectTrans = m_rootObj.transform.FindChild("capRect");
		if(capRectTrans != null) {
			m_capRectObj = capRectTrans.gameObject;

			m_sManager = new ScreenshotManager();
			m_sManager.Initialize(new object[] { (UICamera.OnScreenShotDone)_OnCaptureDone, capRectTrans });
			// Hides the UI groups when the framed capture starts, so they stay out of the picture.
			m_sManager.StartDelegate = delegate() {
				if(m_disableObjs != null) {
					foreach(GameObject go in m_disableObjs)
						go.SetActive(false);
				}
			};

			// The rectangle stays hidden until an area is picked.
			m_capRectObj.SetActive(false);
		}

		// Get areas not to be deleted
		Transform senpaiAreaRootTrans = m_rootObj.transform.FindChild("area root");
		if(senpaiAreaRootTrans != null) {
			m_areaPosList = new Transform[MAX_SENPAI_AREAS];
			for(int i = 0; i < MAX_SENPAI_AREAS; i++) {
				// Each button delegate captures its own copy of the index; capturing the loop
				// variable would give every delegate its final value, 14.
				int index = i;
				Transform areaBtnTrans = senpaiAreaRootTrans.FindChild(i.ToString());
				if(areaBtnTrans == null)
					continue;

				// Places the button on the area's character spot, then lifts it by a fixed amount
				// in local space.
				if(GameScene.Instance.AreaCharacterSpots[i] != null)
					areaBtnTrans.transform.position = GameScene.Instance.AreaCharacterSpots[i].position;
				Vector3 pos = areaBtnTrans.transform.localPosition;
				pos.y += 111.23f;
				areaBtnTrans.transform.localPosition = pos;

				// An area whose character index is -1 keeps a button but starts hidden.
				if(GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea == -1)
					areaBtnTrans.gameObject.SetActive(false);
				
				if(areaBtnTrans != null) {
					m_areaPosList[i] = areaBtnTrans;
					UIButton btn = UILib.AddDefaultButton(areaBtnTrans, delegate() {
							_OnAreaButtonPress(index);
							// Runs after _OnAreaButtonPress, so the index is already stored by the
							// time the framed capture finishes.
							m_saveIndex = GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea;
						}
					);
					// Area buttons get no hover animation.
					btn.SetAnimation(UIButton.HoverAnimTypes.NONE, null, null);
				}
			}

			m_areaRootObj = senpaiAreaRootTrans.gameObject;
			m_areaRootObj.SetActive(false);
		}


		// get buttons...
		Transform profileButtonTrans = m_rootObj.transform.FindChild("LOWER_CENTER/profile button");
		if(profileButtonTrans != null) {
			UIButton profileBtn = UILib.AddDefaultButton(profileButtonTrans, _OnProfileButtonPress);
			profileBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
			Transform profileTextTransform = profileBtn.transform.FindChild("text");
			GameObject profileDisTextObj = profileTextTransform.GetChild(0).gameObject;
			TextMesh profileTextMesh = profileTextTransform.GetComponent<TextMesh>();
			// Hover off restores the resting text position, the text colour and the child text
			// object; hover over lowers the text, turns it white and hides the child.
			profileBtn.HoverOffDeleg = delegate() {
				profileTextTransform.localPosition = new Vector3(20.1f, 8.9f, 0f);
				profileTextMesh.color = GameParam.TEXT_COLOR;
				profileDisTextObj.SetActive(true);
			};
			profileBtn.HoverOverDeleg = delegate() {
				profileTextTransform.localPosition = new Vector3(20.1f, 2.42f, 0);
				profileTextMesh.color = Color.white;
				profileDisTextObj.SetActive(false);
			};
		}
		Transform cafeButtonTrans = m_rootObj.transform.FindChild("LOWER_CENTER/cafe button");
		if(cafeButtonTrans != null) {
			UIButton cafeBtn = UILib.AddDefaultButton(cafeButtonTrans, _OnCafeButtonPress);
			cafeBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.OblongButtonPress));
			Transform cafeTextTransform = cafeBtn.transform.FindChild("text");
			GameObject cafeDisTextObj = cafeTextTransform.GetChild(0).gameObject;
			TextMesh cafeTextMesh = cafeTextTransform.GetComponent<TextMesh>();
			cafeBtn.HoverOffDeleg = delegate() {
				cafeTextTransform.localPosition = new Vector3(20.1f, 8.9f, 0f);
				cafeTextMesh.color = GameParam.TEXT_COLOR;
				cafeDisTextObj.SetActive(true);
			};
			cafeBtn.HoverOverDeleg = delegate() {
				cafeTextTransform.localPosition = new Vector3(20.1f, 2.42f, 0);
				cafeTextMesh.color = Color.white;
				cafeDisTextObj.SetActive(false);
			};
		}
		Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if(backButtonTrans != null) {
			// Pressing back fades the screen and leaves the scene.
			UIButton backBtn = UILib.AddDefaultButton(backButtonTrans, _OnExitScene);
			backBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}

		// Get popup
		Transform popupTrans = m_rootObj.transform.FindChild("Popup");
		if(popupTrans != null) {
			UtilityLib.SetLossyScale(popupTrans.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

			// The popup object is kept hidden here; the child scene shows it under the white
			// flash.
			m_popupObj = popupTrans.gameObject;
			m_popupObj.SetActive(false);
		}
	}


	/// <summary>
	/// The null check runs first, so m_sManager is only dereferenced once m_capRectObj exists, and
	/// with it the manager.
	/// </summary>
	protected override bool _HasInitializeScene() {
		// If can't get required object, do not continue initialization...
		if(UtilityLib.CheckIfOneIsNull(new object[] { m_rootObj, m_capRectObj, m_areaRootObj, m_areaPosList, m_popupObj, m_disableObjs }))
			return(false);

		// have scene manager have transition effect
		if(!m_sManager.HasInitialized()) {
			// Returns false until the ScreenshotManager reports that it is ready; once it is, the
			// fade-out starts and true is returned.
			return(false);
		}else
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);

		return(true);
	}


	protected override void _UpdateScene(float dt) {
		// While an area is being framed, the ScreenshotManager gets the frame time; otherwise the
		// area buttons follow the map.
		if(m_currState == PhotoState.CHOOSING_SIZE_LOCATION) {
			m_sManager.Update(dt);
		}else {
			if(GameScene.Instance != null && m_areaRootObj != null) {
				Vector3 posi = m_areaRootObj.transform.localPosition;
				// Shifts the buttons left by the scroll amount, so they stay over their areas: a
				// scroll of 5 moves the root's local x from 100 to 95.
				posi.x -= GameScene.Instance.UpdateMapScroll();
				m_areaRootObj.transform.localPosition = posi;
			}
		}
	}

	protected override void _UnpauseScene() {
		// Runs when the scene resumes, for example after the popup closes, so the framed capture
		// no longer gets updates.
		m_currState = PhotoState.NONE;
	}


	public override void OnDeviceBackButtonPress() {
		_OnExitScene();		
	}

	#region button callbacks
	private void _OnExitScene() {
		// Input is switched off first, so nothing can be pressed during the fade. The cancel sound
		// plays at once, while the scene exits only in the fade's callback.
		UIManager.IsActive = false;
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			delegate() {
				// Exit Scene after fade animation done...
				if(SceneManager.Instance != null)
					SceneManager.Instance.ExitCurrentScene();
			}
		);
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
	}

	private void _OnAreaButtonPress(int index) {
		m_currState = PhotoState.CHOOSING_SIZE_LOCATION;
		// Moves the capture rectangle onto the chosen area button, then shows it at a fixed
		// starting size and hides the area buttons.
		m_capRectObj.transform.position = UILib.ScreenToWorldPos(UILib.WorldToScreenPos(m_areaPosList[index].position));
		m_capRectObj.transform.localScale = Vector3.one * 260f;
		m_capRectObj.SetActive(true);
		m_areaRootObj.SetActive(false);
	}

	private void _OnProfileButtonPress() {
		// Finds at least one area whose character index lies from 0 up to MAX_NUM_SENPAI; without
		// one, the press does nothing. A null area array skips this check.
		if(GameManager.Instance.GetCafe.CurrentAreaArray != null) {
			bool senpaiFound = false;
			foreach(Area area in GameManager.Instance.GetCafe.CurrentAreaArray) {
				if(area != null && area.CharacterIndexInArea > -1 && area.CharacterIndexInArea < CharacterManager.MAX_NUM_SENPAI) {
					senpaiFound = true;
					break;
				}
			}
			if(!senpaiFound)
				return;
		}

		m_currState = PhotoState.CHOOSING_AREA;
		m_capRectObj.SetActive(false);
		m_areaRootObj.SetActive(true);
		// UPPER_LEFT, which holds the back button, is shown again while the player picks an area.
		if(m_disableObjs != null && m_disableObjs[2] != null) {
			m_disableObjs[2].SetActive(true);
		}
	}

	/// <summary>
	/// Whole-screen path: the state is set to NONE before the capture, so the popup receives false
	/// and treats the picture as a big photo.
	/// </summary>
	private void _OnCafeButtonPress() {
		m_currState = PhotoState.NONE;
		m_capRectObj.SetActive(false);
		m_areaRootObj.SetActive(false);
		UIManager.IsActive = false;
		if(m_disableObjs != null) {
			foreach(GameObject go in m_disableObjs)
				go.SetActive(false);
		}
		// Uses the same completion handler as the framed capture.
		UILib.CreateScreenshot(new UICamera.OnScreenShotDone(_OnCaptureDone));
	}
	#endregion

	#region screenshot callback
	private void _OnCaptureDone(Texture2D t) {
		// Shows the hidden UI groups again, whichever path took the picture.
		if(m_disableObjs != null) {
			foreach(GameObject go in m_disableObjs)
				go.SetActive(true);
		}

		if(SceneManager.Instance == null)
			return;
		UIManager.IsActive = true;
		m_capRectObj.SetActive(false);
		// The four values must keep this order (popup object, small flag, texture, character
		// index), because PicturePopupScene casts them by position.
		SceneManager.Instance.SetCurrentSceneChild<PicturePopupScene>(new object[] { m_popupObj, m_currState == PhotoState.CHOOSING_SIZE_LOCATION, t, m_saveIndex });
	}
	#endregion


	/// <summary>
	/// Shows the captured picture under a white flash and offers to save, discard or share it. It
	/// works on the popup object owned by the outer scene.
	/// </summary>
	private class PicturePopupScene : Scene {
		private const string DEVICE_PATH = "/sdcard/screen shot/Notice Me Senpai";

		/// <summary>
		/// Only used when a small photo is saved.
		/// </summary>
		private int m_charIndex = -1;
		private GameObject m_rootObj;
		private bool m_isSmall = true;
		private Texture2D m_photoTexture;

		protected override void _InitializeScene(params object[] param) {
			// With any other count, m_rootObj stays null and _HasInitializeScene reports failure.
			if(param == null || param.Length != 4) {
				return;
			}

			// parse...
			m_rootObj = (GameObject)param[0];

			m_isSmall = (bool)param[1];
			m_photoTexture = (Texture2D)param[2];
			m_charIndex = (int)param[3];


			/// Setup Sprite(single time)
			
			// position
			UILib.AutoPositionOnScreen(m_rootObj);
			Transform bgTrans = m_rootObj.transform.FindChild("bg");
			// resize the BG to cover the whole screen
			UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1f));
			

			// Define sprite behavior for small/big photos...
			Transform smallImageTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/small photo");
			Transform bigImageTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/big photo");
			Transform SRootTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/social buttons");
			if(m_isSmall) {
				smallImageTrans.gameObject.SetActive(true);
				bigImageTrans.gameObject.SetActive(false);
				SpriteRenderer renderer = smallImageTrans.FindChild("spriteObj").GetComponent<SpriteRenderer>();
				// At one pixel per unit, this scale shows the sprite at
				// ScreenshotManager.TextureSize: a target width of 512 and a texture width of 256
				// give an x scale of 2.
				renderer.transform.localScale = new Vector3(ScreenshotManager.TextureSize.x / m_photoTexture.width,
					ScreenshotManager.TextureSize.y / m_photoTexture.height, 1f);
				// The pivot is the centre and pixelsPerUnit is 1, so one world unit spans one
				// texture pixel.
				renderer.sprite =  Sprite.Create(m_photoTexture, new Rect(0, 0, m_photoTexture.width, m_photoTexture.height), Vector2.one * 0.5f, 1f);
				SRootTrans.localPosition = Vector3.zero;
			}else {
				smallImageTrans.gameObject.SetActive(false);
				bigImageTrans.gameObject.SetActive(true);
				SpriteRenderer renderer = bigImageTrans.FindChild("spriteObj").GetComponent<SpriteRenderer>();
				// resize the photo to cover the whole screen
				UtilityLib.SetLossyScale(renderer.transform, new Vector3((float)Screen.width / m_photoTexture.width, (float)Screen.height / m_photoTexture.height, 1f) * 0.5f);
				renderer.sprite =  Sprite.Create(m_photoTexture, new Rect(0, 0, m_photoTexture.width, m_photoTexture.height), Vector2.one * 0.5f, 1f);
				// The social buttons sit 80 units lower under the big photo and centred under the
				// small one.
				SRootTrans.localPosition = Vector3.down * 80f;
			}

			Transform twitterButtonTrans = SRootTrans.FindChild("twitter button");
			if(twitterButtonTrans != null) {
				UIButton twitterBtn = UILib.AddDefaultButton(twitterButtonTrans, _OnTwitterButtonPress);
				twitterBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.TwitterButtonPress));
			}
			Transform fbButtonTrans = SRootTrans.FindChild("fb button");
			if(fbButtonTrans != null) {
				UIButton fbBtn = UILib.AddDefaultButton(fbButtonTrans, _OnFBButtonPress);
				fbBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.FBButtonPress));
			}

			Transform deleteButtonTrans = m_rootObj.transform.FindChild("LOWER_LEFT/delete button");
			if(deleteButtonTrans != null) {
				// The delete button discards the picture by leaving the popup without saving.
				UIButton deleteBtn = UILib.AddDefaultButton(deleteButtonTrans, _OnExitScene);
				deleteBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

				Transform textTrans = deleteButtonTrans.FindChild("text");
				Transform iconTrans = deleteButtonTrans.FindChild("icon");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				// Hover over lowers the text and icon and hides the text; hover off restores both.
				deleteBtn.HoverOffDeleg = delegate() {
					textTrans.localPosition = new Vector3(23.66f, 5f, 0f);
					iconTrans.localPosition = new Vector3(-67.5f, 9.5f, 0f);
					textMesh.enabled = true;
				};
				deleteBtn.HoverOverDeleg = delegate() {
					textTrans.localPosition = new Vector3(23.66f, -3.48f, 0f);
					iconTrans.localPosition = new Vector3(-67.5f, -2.5f, 0f);
					textMesh.enabled = false;
				};
			}

			Transform cancelButtonTrans = m_rootObj.transform.FindChild("LOWER_RIGHT/cancel button");
			if(cancelButtonTrans != null) {
				// The button found at "LOWER_RIGHT/cancel button" runs the save handler.
				UIButton cancelBtn = UILib.AddDefaultButton(cancelButtonTrans, _OnSaveButtonPress);
				cancelBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

				Transform textTrans = cancelButtonTrans.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				cancelBtn.HoverOffDeleg = delegate() {
					textTrans.localPosition = new Vector3(0, 5f, 0f);
					textMesh.enabled = true;
				};
				cancelBtn.HoverOverDeleg = delegate() {
					textTrans.localPosition = new Vector3(0, -3.48f, 0f);
					textMesh.enabled = false;
				};
			}

			// hide under flashing white bg
			Transform fadeSfx = m_rootObj.transform.parent.FindChild("whiteSFX");
			if(fadeSfx != null) {
				SpriteRenderer sRend = fadeSfx.GetComponent<SpriteRenderer>();
				// Fades the overlay in over 0.2 s, holds it for 0.2 s with a near-unchanged alpha,
				// then shows the popup and fades the overlay out, so the popup appears while the
				// screen is white.
				AnimationBehavior fadeIn = AnimationLib.LerpAlphaColorChange(sRend, 0f, 1f, 0.2f);
				fadeIn.onEnd = delegate() {
					AnimationBehavior risk = AnimationLib.LerpAlphaColorChange(sRend, 1f, 0.99f, 0.2f);	// Small alpha difference, used as a short hold
					risk.onEnd = delegate() {
						m_rootObj.SetActive(true);
						AnimationLib.LerpAlphaColorChange(sRend, 1f, 0f, 0.2f);
					};
				};
			}

			// Regiseter social backend callback
			if(FacebookManager.Instance != null)
				FacebookManager.Instance.SetFBDelegate(_FBCallback);
			// Callbacks are registered on every initialisation, so the social managers report back
			// to this popup.
			if(TwitterManager.Instance != null)
				TwitterManager.Instance.SetTwitterCallback(_TwitterCallback);
		}


		protected override bool _HasInitializeScene() {
			if(UtilityLib.CheckIfOneIsNull(new object[] {m_rootObj}))
				return(false);

			return(true);
		}


		public override void OnDeviceBackButtonPress() {
			_OnExitScene();		
		}


		#region button callbacks
		private void _OnExitScene() {
			// Hides the shared popup object again, so the next capture starts with it hidden until
			// the flash shows it.
			m_rootObj.SetActive(false);

			if(SceneManager.Instance != null) 
				SceneManager.Instance.ExitCurrentScene();

			if(SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}

		private void _OnSaveButtonPress() {
			if(SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
			
			if(DataManager.Instance != null) {
				// Small photos go through DataManager into the character's next free slot, wrapped
				// in a batch commit; big photos are written as PNG bytes to a file on the device.
				if(m_isSmall) {
					//Uses Transaction to make it faster
					if(DatabaseManager.Instance != null)
						DatabaseManager.Instance.IsBatchCommit = true;
					
					DataManager.Instance.SavePhoto(m_charIndex, DataManager.Instance.GetNextAvailableSlotIndex(m_charIndex), m_photoTexture);
					
					if(DatabaseManager.Instance != null)
						DatabaseManager.Instance.ExecuteBatchCommands();
				}else {
					if(!System.IO.Directory.Exists(DEVICE_PATH))
						System.IO.Directory.CreateDirectory(DEVICE_PATH);
					
					// The file name comes from the current UTC time as text: slashes and colons
					// become hyphens, and the letters A, M and P are removed.
					DataManager.Instance.SaveDataToSDcard(DEVICE_PATH + "/" + System.DateTime.UtcNow.ToString().Replace("/", "-").Replace(":", "-").Replace("A", String.Empty).Replace("M", String.Empty).Replace("P", String.Empty) + ".png", m_photoTexture.EncodeToPNG());
				}
			}

			// The popup closes after either save path.
			_OnExitScene();
		}

		private void _OnTwitterButtonPress() {
			if(TwitterManager.Instance == null)
				return;

			if(DataManager.Instance != null) {
				// Loads the stored Twitter credentials into the manager, so HasTwitterUserInfo can
				// tell whether a login is needed.
				TwitterManager.Instance.LoadTwitterUserInfo(
						DataManager.Instance.Get(DataManager.DataID.TwitUserID).ToString(),
						DataManager.Instance.Get(DataManager.DataID.TwitScreenName).ToString(),
						DataManager.Instance.Get(DataManager.DataID.TwitToken).ToString(),
						DataManager.Instance.Get(DataManager.DataID.TwitTokenSecret).ToString());
			}

			if(TwitterManager.Instance.HasTwitterUserInfo()) {
				// Uploads a PNG of UICamera's screenshot; otherwise starts authentication, which
				// later leads to SHOW_AUTH_POPUP. The loading screen is shown in both cases.
				TwitterManager.Instance.CallUploadMedia(UICamera.Instance.Screenshot.EncodeToPNG());
			}else {
				TwitterManager.Instance.CallTwitterAuthentication();
			}
			TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
		}

		/// <summary>
		/// Receives the PIN typed into the Twitter login popup and sends it on to the login call.
		/// </summary>
		private void _PopupResult(string result) {
			if(TwitterManager.Instance != null) {
				TwitterManager.Instance.CallTwitterLogin(result);
				TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
			}
		}
		#endregion

		#region social callbacks
		private void _TwitterCallback(Twitter.TwitterCallbackType type, Twitter.TwitterCallbackState state, string message) {
			// Any FAILED state replaces the message with a generic connection hint, shows it in an
			// error popup and logs it.
			if(state == Twitter.TwitterCallbackState.FAILED) {
				message = "Please check your internet connection and try again.";
				if(SceneManager.Instance != null)
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] {GenericScene.SetupType.GENERIC_ONE, "Error", message});
				Debug.LogError(message);
			}else {
				switch(type) {
					// After a PIN login, the new credentials are saved so a later press can skip
					// authentication, and then the upload starts.
					case Twitter.TwitterCallbackType.LOGIN_USING_PIN:
						// SUCCESS
						if(DataManager.Instance != null) {
							DataManager.Instance.Save(DataManager.DataID.TwitUserID, TwitterManager.Instance.UserID);
							DataManager.Instance.Save(DataManager.DataID.TwitScreenName, TwitterManager.Instance.ScreenName);
							DataManager.Instance.Save(DataManager.DataID.TwitToken, TwitterManager.Instance.Token);
							DataManager.Instance.Save(DataManager.DataID.TwitTokenSecret, TwitterManager.Instance.TokenSecret);
						}
						TwitterManager.Instance.CallUploadMedia(UICamera.Instance.Screenshot.EncodeToPNG());

						TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
						break;
					case Twitter.TwitterCallbackType.SHOW_AUTH_POPUP:
						if(SceneManager.Instance != null) {
							// Opens the PIN entry popup, whose result goes to _PopupResult.
							SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] {GenericScene.SetupType.TWITTER_LOGIN, "Login to Twitter", "Enter the PIN provided\nby Twitter below:", (GenericScene.ResultDeleg)_PopupResult});
						}
						break;
					case Twitter.TwitterCallbackType.TWEET:
						if(SceneManager.Instance != null) {
							SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] {GenericScene.SetupType.GENERIC_ONE, "Success", "Tweet success!"});
						}
						break;
					case Twitter.TwitterCallbackType.UPLOAD_MEDIA:
						// The upload reply is read as JSON; its "media_id_string" value is
						// attached to the tweet, and without that key nothing is posted.
						Dictionary<string, object> results = Facebook.MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
						if(results != null) {
							foreach(string k in results.Keys) {
								if(k != null && k == "media_id_string") {
									TwitterManager.Instance.CallPostTweet("#NoticeMeSenpai! https://play.google.com/store/apps/details?id=com.solrario.NoticeMeSenpai", (string)results[k]);
									break;
								}
							}
						}
						break;
				}
			}
		}

		private void _FBCallback(FBCallbackType type, FBCallbackState state, string message) {
			// Any state other than SUCCESS shows the generic error popup.
			if(state != FBCallbackState.SUCCESS) {
				message = "Please check your internet connection and try again.";
				if(SceneManager.Instance != null)
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] {GenericScene.SetupType.GENERIC_ONE, "Error", message});
				Debug.Log(message);
			}else {
				switch(type) {
				case FBCallbackType.LOGIN:
					// A successful login continues with the publish that the button press could
					// not do before.
					FacebookManager.Instance.CallFBPublishWithScreenshot(UICamera.Instance.Screenshot);
					break;
				case FBCallbackType.PUBLISH_POST:
					if(SceneManager.Instance != null) {
						SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] {GenericScene.SetupType.GENERIC_ONE, "Success", "Photo posted!"});
					}
					break;
				};
			}
		}

		private void _OnFBButtonPress() {
			if(FacebookManager.Instance == null)
				return;
			
			// Publishes straight away when the SDK is initialised and logged in; otherwise it
			// shows a login popup.
			if(FB.IsInitialized && FB.IsLoggedIn) {
				FacebookManager.Instance.CallFBPublishWithScreenshot(UICamera.Instance.Screenshot);
				TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
			}else if(SceneManager.Instance != null){
				// The popup's result delegate ignores its text and requests login with the listed
				// permissions; the LOGIN callback then publishes.
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[] {GenericScene.SetupType.FACEBOOK_LOGIN, "Error", "You are not logged in to Facebook", (GenericScene.ResultDeleg)delegate(string result) {
							FacebookManager.Instance.CallFBLogin("publish_actions, user_friends, email, public_profile", false);
							TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
						}});
			}
		}
		#endregion
	}
}
