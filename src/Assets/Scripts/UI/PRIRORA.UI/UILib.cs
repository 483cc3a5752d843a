using UnityEngine;
using PRIRORA.UI;

//	UI helpers: buttons added to the current scene's UIManager, screen anchors and the UI camera's space
public static class UILib
{
	private static readonly string[] ROWS = { "LOWER", "MIDDLE", "UPPER" };
	private static readonly string[] COLUMNS = { "LEFT", "CENTER", "RIGHT" };

	public static UIButton AddDefaultButton(Transform trans, UIButton.ButtonDelegate deleg)
	{
		return _AddButton(trans, UIButton.ButtonTypes.NONE, deleg);
	}

	public static UIButton AddExternalLinkButton(Transform trans, UIButton.ButtonDelegate deleg)
	{
		return _AddButton(trans, UIButton.ButtonTypes.TRANSITION_OUT_APP, deleg);
	}

	//	Places the UPPER_/MIDDLE_/LOWER_ + LEFT/CENTER/RIGHT children of root on the screen's edges
	public static void AutoPositionOnScreen(GameObject root)
	{
		if(root != null)
		{
			AutoPositionOnScreen(root.transform);
		}
	}

	public static void AutoPositionOnScreen(Transform root)
	{
		if(root == null)
			return;

		for(int row = 0; row < ROWS.Length; ++row)
		{
			for(int col = 0; col < COLUMNS.Length; ++col)
			{
				Transform anchor = root.FindChild(ROWS[row] + "_" + COLUMNS[col]);
				if(anchor != null)
				{
					Vector3 pos = ScreenToWorldPos(new Vector3(col * 0.5f * Screen.width, row * 0.5f * Screen.height, 0.0f));
					pos.z = anchor.position.z;
					anchor.position = pos;
				}
			}
		}
	}

	//	Places trans on the screen's top edge, where the top banner ad shows
	public static void PositionForAdTop(Transform trans)
	{
		Vector3 pos = ScreenToWorldPos(new Vector3(Screen.width * 0.5f, Screen.height, 0.0f));
		pos.z = trans.position.z;
		trans.position = pos;
	}

	public static Vector3 ScreenToWorldPos(Vector3 screenPos)
	{
		return UICamera.Instance.camera.ScreenToWorldPoint(screenPos);
	}

	public static Vector3 ScreenToWorldPos(float x, float y)
	{
		return ScreenToWorldPos(new Vector3(x, y, 0.0f));
	}

	public static Vector3 WorldToScreenPos(Vector3 worldPos)
	{
		return UICamera.Instance.camera.WorldToScreenPoint(worldPos);
	}

	public static void CreateScreenshot(UICamera.OnScreenShotDone deleg)
	{
		UICamera.Instance.StartScreenShot(new Rect(0.0f, 0.0f, Screen.width, Screen.height), deleg);
	}

	//	Captures the element's area; UICamera takes the rect's position as the world center
	public static void CreateScreenshot(UIElement element, UICamera.OnScreenShotDone deleg)
	{
		UICamera.Instance.StartScreenShot(new Rect(element.Center.x, element.Center.y, element.Width, element.Height), deleg);
	}

	private static UIButton _AddButton(Transform trans, UIButton.ButtonTypes type, UIButton.ButtonDelegate deleg)
	{
		if(trans == null)
			return null;

		UIButton button = new UIButton(trans, type, deleg);
		if(SceneManager.Instance != null && SceneManager.Instance.CurrentScene != null)
		{
			SceneManager.Instance.CurrentScene.UIManager.AddButton(button);
		}
		return button;
	}
}
