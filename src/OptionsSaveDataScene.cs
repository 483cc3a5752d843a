/*
 * Runs a cloud save screen. Initialization loads a prefab and finds its named child panels: start
 * "0", fail "1", success "2", confirm "3", plus "recover" and "backup". It wires their buttons and
 * hides every panel except the start panel. Pressing recover or back up fills the shared confirm
 * panel's texts and attaches the matching confirm handler to its ok button. Confirming records the
 * direction in m_isDownloadData, shows a loading screen and asks GoogleDriveManager to download or
 * upload. One shared callback then shows the success or fail panel, and the success button either
 * reloads level 0 after a download or leaves the scene after an upload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIRORA.UI;

public class SaveDataScene : Scene
{
	/// <summary>
	/// Prefab instance loaded during initialization; _HasInitializeScene reports success only when
	/// it is non-null.
	/// </summary>
	private GameObject m_rootObj;
	private Transform m_startTrans;
	private Transform m_recoverTrans;
	private Transform m_backupTrans;
	private Transform m_successTrans;
	private Transform m_failTrans;
	private Transform m_backTrans;
	private TextMesh m_successText;
	private UIText m_failText;
	private Transform m_confirmTrans;
	private TextMesh m_confirmTitle;
	private TextMesh m_confirmInfo;
	/// <summary>
	/// Direction of the last confirmed transfer, true for download and false for upload; the
	/// callback and the success button read it to pick panels, texts and the exit path.
	/// </summary>
	private bool m_isDownloadData;
	/// <summary>
	/// Set only after a successful download, so the device back button is ignored while the restart
	/// message is shown.
	/// </summary>
	private bool m_willRestart;

	public SaveDataScene()
	{
	}

	protected override void _InitializeScene(params object[] param)
	{
		// Cleared on entry; _OnExitScene and the success button after a download set it back to
		// true before leaving.
		GameParam.WillReset = false;

		//    Object loading and allocating memory.
		// --------------------------------------------
		m_rootObj = ResourceLoader.GetResource(PrefabID.OptionsSaveData, true);

		// Without the prefab no child can be found, so setup stops here and _HasInitializeScene
		// reports false.
		if (m_rootObj == null)
		{
			return;
		}

		//    Object arrangement
		// --------------------------------------------
		UILib.AutoPositionOnScreen(m_rootObj.transform);

		Transform cloudBg = m_rootObj.transform.FindChild("bg");

		// Scales the background so its world size matches the screen size in pixels, whatever the
		// parent scale is.
		UtilityLib.SetLossyScale(cloudBg, new Vector3(Screen.width, Screen.height, 1));

		m_backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if (m_backTrans != null)
		{
			UIButton backButton = UILib.AddDefaultButton(m_backTrans, _OnExitScene);
			backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}

		// The remove button sits under the start panel "0", so it is hidden whenever that panel is
		// hidden.
		Transform removeButton = m_rootObj.transform.FindChild("0/UPPER_RIGHT/remove button");
		if (removeButton != null)
		{
			UIButton backButton = UILib.AddDefaultButton(removeButton, _OnRemoveAccountPress);
			backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress));
		}

		m_startTrans = m_rootObj.transform.FindChild("0");

		if (m_startTrans != null)
		{
			UILib.AutoPositionOnScreen(m_startTrans);

			Transform recoverButtonTrans = m_startTrans.FindChild("recover/buy button");
			if (recoverButtonTrans != null)
			{
				UIButton downloadButton = UILib.AddDefaultButton(recoverButtonTrans, _OnDownloadButtonPress);
				downloadButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

				Transform textTrans = recoverButtonTrans.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				// Press feedback: on hover over, the label moves from y 5 down to y -3.48 and is
				// hidden, and on hover off it returns and reappears. The same pair of delegates is
				// attached to every button below.
				downloadButton.HoverOffDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0, 5, 0);
					textMesh.enabled = true;
				};

				downloadButton.HoverOverDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0, -3.48f, 0);
					textMesh.enabled = false;
				};
			}

			Transform backupButtonTrans = m_startTrans.FindChild("back up/buy button");
			if (backupButtonTrans != null)
			{
				UIButton backupButton = UILib.AddDefaultButton(backupButtonTrans, _OnUploadButtonPress);
				backupButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

				Transform textTrans = backupButtonTrans.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				backupButton.HoverOffDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0, 5, 0);
					textMesh.enabled = true;
				};

				backupButton.HoverOverDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0, -3.48f, 0);
					textMesh.enabled = false;
				};
			}
		}

		// The recover and backup panels start hidden; the callback shows whichever one matches the
		// transfer direction.
		m_recoverTrans = m_rootObj.transform.FindChild("recover");
		m_backupTrans = m_rootObj.transform.FindChild("backup");

		UtilityLib.SafeSetActive(m_recoverTrans, false);
		UtilityLib.SafeSetActive(m_backupTrans, false);

		m_failTrans = m_rootObj.transform.FindChild("1");

		if (m_failTrans != null)
		{
			// The fail text is wrapped in a UIText so the callback can replace it with the message
			// passed back by the drive manager.
			m_failText = new UIText(m_failTrans.FindChild("text"), UIText.AnimType.NONE);
			
			m_failTrans.gameObject.SetActive(false);

			Transform okButton = m_failTrans.FindChild("ok button");

			if (okButton != null)
			{
				UIButton button = UILib.AddDefaultButton(okButton, _OnFailButtonPress);
				button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

				Transform textTrans = okButton.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				button.HoverOffDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0, 5, 0);
					textMesh.enabled = true;
				};

				button.HoverOverDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0, -3.48f, 0);
					textMesh.enabled = false;
				};
			}
		}

		m_successTrans = m_rootObj.transform.FindChild("2");

		if (m_successTrans != null)
		{
			m_successText = m_successTrans.FindChild("text").GetComponent<TextMesh>();

			m_successTrans.gameObject.SetActive(false);

			Transform okButton = m_successTrans.FindChild("ok button");

			if (okButton != null)
			{
				UIButton button = UILib.AddDefaultButton(okButton, _OnSuccessButtonPress);
				button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

				Transform textTrans = okButton.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

				button.HoverOffDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0, 5, 0);
					textMesh.enabled = true;
				};

				button.HoverOverDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0, -3.48f, 0);
					textMesh.enabled = false;
				};
			}
		}

		m_confirmTrans = m_rootObj.transform.FindChild("3");
		// SafeSetActive is used, so the confirm panel is hidden here even if the lookup found
		// nothing; its title and info texts are filled in per action later.
		UtilityLib.SafeSetActive(m_confirmTrans, false);

		if (m_confirmTrans != null)
		{
			m_confirmTitle = m_confirmTrans.FindChild("text").GetComponent<TextMesh>();
			m_confirmInfo = m_confirmTrans.FindChild("info").GetComponent<TextMesh>();

			// Full-screen backdrop behind the dialog, scaled the same way as the main background.
			UtilityLib.SetLossyScale(m_confirmTrans.FindChild("bg2"), new Vector3(Screen.width, Screen.height, 1));
		}

		// With no drive manager the screen cannot do anything, so it leaves at once; otherwise a
		// fade out starts only when no transition animation led into this scene.
		if (GoogleDriveManager.Instance == null)
		{
			_OnExitScene();
		}
		else if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
		}
	}

	protected override bool _HasInitializeScene()
	{
		if (m_rootObj == null)
		{
			return false;
		}
		
		return true;
	}

	public override void OnDeviceBackButtonPress()
	{
		// After a successful download the app is about to reload, so the back button must not
		// leave the scene.
		if (m_willRestart)
		{
			return;
		}

		_OnExitScene();

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}
	}

	private void _OnExitScene()
	{
		// Flags the reset and turns UI input off so no button fires during the fade; the scene is
		// exited only in the fade-in completion delegate.
		GameParam.WillReset = true;

		UIManager.IsActive = false;

		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate ()
		{
			if (SceneManager.Instance != null)
			{
				SceneManager.Instance.ExitCurrentScene();
			}
		});

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}
	}

	private void _OnRemoveAccountPress()
	{
		// The loading screen is shown without a progress bar; UnauthorizeDrive closes it when it
		// finishes.
		TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
		TransitionAnimationManager.IsBarActive = false;

		Main.Instance.StartCoroutine(UnauthorizeDrive());
	}

	/// <summary>
	/// Revokes drive authorization through a new GoogleDrive object and waits for that to finish.
	/// It then resets the shared manager, if one exists, and closes the loading screen opened by
	/// _OnRemoveAccountPress.
	/// </summary>
	private IEnumerator UnauthorizeDrive()
	{
		GoogleDrive m_googleDrive = new GoogleDrive();

		m_googleDrive.ClientID = "YOUR_CLIENT_ID.apps.googleusercontent.com";
		m_googleDrive.ClientSecret = string.Empty;

		// Yielding on the nested coroutine suspends this one until Unauthorize has completed.
		yield return Main.Instance.StartCoroutine(m_googleDrive.Unauthorize());

		if (GoogleDriveManager.Instance != null)
		{
			GoogleDriveManager.Instance.ResetGoogleDrive();
		}

		TransitionAnimationManager.CloseLoadingScreen();
	}

	/// <summary>
	/// Shows the shared confirm panel with download texts and attaches _OnDownloadConfirmPress to
	/// its ok button and _OnConfirmCancel to its cancel button. _OnUploadButtonPress uses the same
	/// panel with upload texts and handler.
	/// </summary>
	private void _OnDownloadButtonPress()
	{
		UtilityLib.SafeSetActive(m_confirmTrans, true);

		m_confirmTitle.text = "Download Data";
		m_confirmInfo.text = "Do you want to load\n" +
			"previously saved data?\n\n" +
			"Warning:\n" +
			"Current game progress\n" +
			"will be lost.";

		Transform okButton = m_confirmTrans.FindChild("ok button");

		if (okButton != null)
		{
			UIButton button = UILib.AddDefaultButton(okButton, _OnDownloadConfirmPress);
			button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

			Transform textTrans = okButton.FindChild("text");
			MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

			button.HoverOffDeleg = delegate
			{
				textTrans.localPosition = new Vector3(0, 5, 0);
				textMesh.enabled = true;
			};

			button.HoverOverDeleg = delegate
			{
				textTrans.localPosition = new Vector3(0, -3.48f, 0);
				textMesh.enabled = false;
			};
		}

		Transform cancelButton = m_confirmTrans.FindChild("cancel button");

		if (cancelButton != null)
		{
			UIButton button = UILib.AddDefaultButton(cancelButton, _OnConfirmCancel);
			button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

			Transform textTrans = cancelButton.FindChild("text");
			MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

			button.HoverOffDeleg = delegate
			{
				textTrans.localPosition = new Vector3(0, 5, 0);
				textMesh.enabled = true;
			};

			button.HoverOverDeleg = delegate
			{
				textTrans.localPosition = new Vector3(0, -3.48f, 0);
				textMesh.enabled = false;
			};
		}
	}

	private void _OnDownloadConfirmPress()
	{
		// Hides the dialog, the start panel and the back button, so nothing else can be pressed
		// until the callback shows a result panel.
		UtilityLib.SafeSetActive(m_confirmTrans, false);
		UtilityLib.SafeSetActive(m_startTrans, false);
		UtilityLib.SafeSetActive(m_backTrans, false);

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}

		if (GoogleDriveManager.Instance != null)
		{
			// Must be set before DownloadData, because the callback reads it to choose panels and
			// texts.
			m_isDownloadData = true;

			TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
			TransitionAnimationManager.IsBarActive = false;
			GoogleDriveManager.Instance.DownloadData(_GoogleDriveCallback);
		}
	}

	/// <summary>
	/// Mirrors _OnDownloadButtonPress, with upload texts and _OnUploadConfirmPress as the ok
	/// action.
	/// </summary>
	private void _OnUploadButtonPress()
	{
		UtilityLib.SafeSetActive(m_confirmTrans, true);
		
		m_confirmTitle.text = "Upload Data";
		m_confirmInfo.text = "Do you want to save your\n" +
			"current game to the Cloud?\n\n" +
			"Warning:\n" +
			"Previously saved data\n" +
			"will be replaced.";
		
		Transform okButton = m_confirmTrans.FindChild("ok button");

		if (okButton != null)
		{
			UIButton button = UILib.AddDefaultButton(okButton, _OnUploadConfirmPress);
			button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

			Transform textTrans = okButton.FindChild("text");
			MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

			button.HoverOffDeleg = delegate
			{
				textTrans.localPosition = new Vector3(0, 5, 0);
				textMesh.enabled = true;
			};

			button.HoverOverDeleg = delegate
			{
				textTrans.localPosition = new Vector3(0, -3.48f, 0);
				textMesh.enabled = false;
			};
		}

		Transform cancelButton = m_confirmTrans.FindChild("cancel button");
		
		if (cancelButton != null)
		{
			UIButton button = UILib.AddDefaultButton(cancelButton, _OnConfirmCancel);
			button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

			Transform textTrans = cancelButton.FindChild("text");
			MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
			
			button.HoverOffDeleg = delegate
			{
				textTrans.localPosition = new Vector3(0, 5, 0);
				textMesh.enabled = true;
			};
			
			button.HoverOverDeleg = delegate
			{
				textTrans.localPosition = new Vector3(0, -3.48f, 0);
				textMesh.enabled = false;
			};
		}
	}

	private void _OnUploadConfirmPress()
	{
		UtilityLib.SafeSetActive(m_confirmTrans, false);
		UtilityLib.SafeSetActive(m_startTrans, false);
		UtilityLib.SafeSetActive(m_backTrans, false);

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}

		if (GoogleDriveManager.Instance != null)
		{
			// Set to false before the upload, so the callback shows the backup panel and the
			// success button exits the scene normally.
			m_isDownloadData = false;

			TransitionAnimationManager.CreateLoadingScreen(null, false, " Saving");
			TransitionAnimationManager.IsBarActive = false;
			GoogleDriveManager.Instance.UploadData(_GoogleDriveCallback);
		}
	}

	/// <summary>
	/// Only the dialog is hidden; the start panel below it stays visible.
	/// </summary>
	private void _OnConfirmCancel()
	{
		UtilityLib.SafeSetActive(m_confirmTrans, false);
	}

	/// <summary>
	/// Returns to the start state after a failure: start panel and back button are shown, and the
	/// fail, backup and recover panels are hidden.
	/// </summary>
	private void _OnFailButtonPress()
	{
		UtilityLib.SafeSetActive(m_startTrans, true);
		UtilityLib.SafeSetActive(m_failTrans, false);
		UtilityLib.SafeSetActive(m_backTrans, true);
		UtilityLib.SafeSetActive(m_backupTrans, false);
		UtilityLib.SafeSetActive(m_recoverTrans, false);

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}
	}

	private void _OnSuccessButtonPress()
	{
		// After a download the whole application reloads from level 0 with the reset flag set;
		// after an upload the scene exits through the usual fade.
		if (m_isDownloadData)
		{
			GameParam.WillReset = true;
			Application.LoadLevel(0);
		}
		else
		{
			_OnExitScene();
		}
	}

	/// <summary>
	/// Called by GoogleDriveManager for both directions. For a download, recover is shown and
	/// backup hidden, and for an upload the reverse. The loading screen is then closed, and a
	/// result panel appears only if a SceneManager instance exists.
	/// </summary>
	private void _GoogleDriveCallback(bool isSuccess, string message)
	{
		UtilityLib.SafeSetActive(m_backupTrans, !m_isDownloadData);
		UtilityLib.SafeSetActive(m_recoverTrans, m_isDownloadData);
		TransitionAnimationManager.CloseLoadingScreen();

		if (SceneManager.Instance != null)
		{
			if (isSuccess)
			{
				UtilityLib.SafeSetActive(m_successTrans, true);
				
				if (m_isDownloadData)
				{
					UtilityLib.ChangeText(m_successText, "Save Data was successfully recovered!\n" +
					                      "The app will now restart.");
					// From here on the device back button is ignored until the restart.
					m_willRestart = true;
				}
				else
				{
					UtilityLib.ChangeText(m_successText, "Save Data was successfully backed up!");
				}
			}
			else
			{
				if (SoundManager.Instance != null)
				{
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
				}
				
				UtilityLib.SafeSetActive(m_failTrans, true);
				if (m_failText != null)
				{
					// The fail panel shows the manager's message exactly as passed in.
					m_failText.text = message;
				}
			}
		}
	}
}
