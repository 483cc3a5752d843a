/*
 * Shows a news image taken from a web feed page as a sprite, and can also check in the background
 * whether a newer image has been posted. The static CheckForNewURL path compares the first image
 * link found in the feed with the URL stored in DatabaseManager, and raises a flag and a callback
 * when they differ. Opening the scene either reuses the bytes and size cached in GameParam, or
 * fetches the page, parses the link and size, downloads the image and builds the sprite. A
 * 20-second timer shows an error if m_currentRequest is still set, and only showing the sprite
 * stores the URL as seen.
 */
using UnityEngine;
using System.Collections;
using PRIRORA.UI;
using PRIRORA.Resource;

public class AnnouncementsScene : Scene
{
	/// <summary>
	/// Callback with no arguments; it is invoked once for a registration when a differing link is
	/// found, then cleared.
	/// </summary>
	public delegate void OnNewURLDetected();

	// CONSTANTS
	private const string BASE_TUMBLR_LINK = "http://game-news-feed.example/";
	private const string JPG_FILE_FORMAT = "jpg";
	private const string PNG_FILE_FORMAT = "png";
	private const float SCROLLER_BOUND = 1900f;

	// MEMBER VARIABLES
	private static OnNewURLDetected s_newURLdeleg;	// Delegate that's called when we find a new URL.

	/// <summary>
	/// Holds the loaded prefab and then the instantiated copy; a non-null value is what
	/// _HasInitializeScene reports as ready.
	/// </summary>
	private GameObject m_rootObj;
	/// <summary>
	/// Target width in pixels: starts at 1000 and is replaced by the image width, while
	/// m_scaleFactor keeps 1000 / width so the sprite still spans 1000 units.
	/// </summary>
	private int BASE_X = 1000;
	private int BASE_Y = 1600;
	private float m_scaleFactor = 1f;
	private SpriteRenderer m_spriteRend;
	private static string s_savedUrl = string.Empty;
	private static string s_tumblrUrl = string.Empty;
	/// <summary>
	/// Set while a page or image download is pending; the fetch coroutines and _TimeOut each null
	/// it, and whichever finds it already null skips its work.
	/// </summary>
	private WWW m_currentRequest;

	/// <summary>
	/// Returns without registering the callback when no DatabaseManager exists, and runs the
	/// coroutine on Main.Instance because a static method has no MonoBehaviour of its own.
	/// </summary>
	public static void CheckForNewURL(OnNewURLDetected deleg)
	{
		if(DatabaseManager.Instance == null)
			return;

		s_newURLdeleg = deleg;
		s_savedUrl = DatabaseManager.Instance.GetStringValue(DatabaseManager.StringID.LATEST_URL);

		Main.Instance.StartCoroutine(_GetLatestURLFromTumblr(BASE_TUMBLR_LINK));
	}

	private static IEnumerator _GetLatestURLFromTumblr(string tumblrURL)
	{
		WWW request = new WWW(tumblrURL);
		yield return new WaitForSeconds(1f);
		yield return request;
		
		if(request != null)
		{
			try
			{
				string linkContain;

				// Get the latest URL.
				string toSearch = "<a href=\"" + tumblrURL + "image/";
				linkContain = request.text.Substring(request.text.IndexOf(toSearch) + tumblrURL.Length, 650);

				toSearch = "http://";
				linkContain = linkContain.Substring(linkContain.IndexOf(toSearch));

				// Figure out if the file is a jpg or png.
				string format = PNG_FILE_FORMAT;
				// Any "jpg" in the 650-character window picks jpg; otherwise png is assumed.
				if(linkContain.Contains(JPG_FILE_FORMAT))
					format = JPG_FILE_FORMAT;

				s_tumblrUrl = linkContain.Substring(0, linkContain.IndexOf("." + format + "\"")) + "." + format;
			}
			catch(System.Exception error)
			{
				Debug.Log(error);
				yield break;
			}

			// If the saved URL and the one we got from Tumblr don't match, it means there's a new image!
			if(s_savedUrl != s_tumblrUrl)
			{
				GameParam.HasNewTumblrURL = true;
				PlayerPrefs.SetInt("hasViewedNews", 0);
				PlayerPrefs.Save();
				
				if(s_newURLdeleg != null)
				{
					s_newURLdeleg();
					s_newURLdeleg = null;
				}
			}
		}
	}

	protected override void _InitializeScene(params object[] param)
	{
		m_rootObj = Resources.Load<GameObject>("Prefabs/Announcements Root");
		if(m_rootObj != null)
		{
			m_rootObj = Instantiate(m_rootObj) as GameObject;
			if(m_rootObj == null)
				return;

			m_rootObj.transform.localScale = Main.Instance.AspectScale;
			m_rootObj.transform.parent = Root.transform;

			UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1));
			UILib.AutoPositionOnScreen(m_rootObj);

			Transform rootScroll = m_rootObj.transform.FindChild("MIDDLE_CENTER/scroll root");
			Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
			Transform spriteTransform = rootScroll.FindChild("sprite");

			if(spriteTransform != null)
				m_spriteRend = spriteTransform.GetComponent<SpriteRenderer>();

			if(backButton != null)
			{
				UIButton backBtn = UILib.AddDefaultButton(backButton, OnDeviceBackButtonPress);
				backBtn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
				                     ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
			}
			
			// Refetches when nothing is cached in GameParam or a newer link was flagged; the fetch
			// and the 20-second _TimeOut run side by side.
			if(GameParam.AnnouncementSprite == null || GameParam.HasNewTumblrURL)
			{
				TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
				Main.Instance.StartCoroutine(_GetLatestFromTumblr(BASE_TUMBLR_LINK));
				Main.Instance.StartCoroutine(_TimeOut());
			}
			else
			{
				Vector3 currentScale = GameParam.AnnouncementScale;
				float width = currentScale.x;
				float height = currentScale.y;

				if(width > 0)
				{
					// Worked case: a cached width of 500 gives m_scaleFactor 1000 / 500 = 2 and
					// BASE_X 500, so a 500-pixel sprite drawn at one unit per pixel is scaled to
					// 1000 units; non-positive sizes keep the 1000 x 1600 defaults.
					m_scaleFactor = BASE_X / width;
					BASE_X = (int)width;
				}
				
				if(height > 0)
					BASE_Y = (int)height;

				_SetSprite(GameParam.AnnouncementSprite);
			}
		}
	}
	
	protected override bool _HasInitializeScene()
	{
		if(m_rootObj == null)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Any unpause leaves the scene through the same path as the back button.
	/// </summary>
	protected override void _UnpauseScene()
	{
		OnDeviceBackButtonPress();
	}
	
	protected override void _UpdateScene(float dt)
	{
	}

	public override void OnDeviceBackButtonPress()
	{
		if(SceneManager.Instance != null)
			SceneManager.Instance.ExitCurrentScene();
		
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
	}

	private IEnumerator _GetLatestFromTumblr(string tumblrURL)
	{
		m_currentRequest = new WWW(tumblrURL);
		yield return new WaitForSeconds(1f);
		yield return m_currentRequest;

		// Null here means _TimeOut already fired and showed its error, so the late page is
		// ignored.
		if(m_currentRequest != null)
		{
			string imgURL = string.Empty;
			try
			{
				// Get the latest URL.
				string toSearch = "<a href=\"" + tumblrURL + "image/";
				string linkContain = m_currentRequest.text.Substring(m_currentRequest.text.IndexOf(toSearch) + tumblrURL.Length, 650);

				toSearch = "http://";
				linkContain = linkContain.Substring(linkContain.IndexOf(toSearch));
				
				// save the image's width and height.
				string widthStr = linkContain.Substring(linkContain.IndexOf("width="));
				string heightStr = linkContain.Substring(linkContain.IndexOf("height="));
				int width = _GetNextInt(widthStr);
				int height = _GetNextInt(heightStr);
				// Stored even when a size came back as 0 or -1; the width and height checks, here
				// and on the cached path, keep the defaults in that case.
				GameParam.AnnouncementScale = new Vector3(width, height, 1f);

				if(width > 0)
				{
					m_scaleFactor = BASE_X / (float)width;
					BASE_X = width;
				}
				
				if(height > 0)
					BASE_Y = height;
				
				// Figure out if the file is a jpg or png.
				string format = PNG_FILE_FORMAT;
				if(linkContain.Contains(JPG_FILE_FORMAT))
					format = JPG_FILE_FORMAT;

				s_tumblrUrl = imgURL = linkContain.Substring(0, linkContain.IndexOf("." + format + "\"")) + "." + format;
			}
			catch(System.Exception error)
			{
				TransitionAnimationManager.CloseLoadingScreen();
				Debug.Log(error);
				// Nulling m_currentRequest below stops _TimeOut from showing a second error.
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
				                                                         "Connection Error", "Could not download image.\nTry again later.");
				m_currentRequest = null;
				yield break;
			}

			Main.Instance.StartCoroutine(_RunUrl(imgURL));
		}
	}

	private int _GetNextInt(string str)
	{
		// Returns the digits between the first pair of quotes, e.g. width="500" height="750" gives
		// 500; it returns -1 only for empty input, and an unparsable value yields 0 because
		// TryParse writes 0 on failure.
		int num = -1;
		if(!string.IsNullOrEmpty(str))
		{
			str = str.Substring(str.IndexOf("\"") + 1);
			str = str.Substring(0, str.IndexOf("\""));
			int.TryParse(str, out num);
		}

		return num;
	}

	private IEnumerator _RunUrl(string imgURL)
	{
		m_currentRequest = new WWW(imgURL);
		yield return new WaitForSeconds(1f);
		yield return m_currentRequest;
		TransitionAnimationManager.CloseLoadingScreen();

		// As in the page fetch, a null field means the timeout has already reported this request.
		if(m_currentRequest != null)
		{
			if(string.IsNullOrEmpty(m_currentRequest.error))
			{
				// Caching the raw bytes lets the next visit skip both downloads unless a new link
				// is flagged.
				GameParam.AnnouncementSprite = m_currentRequest.bytes;
				_SetSprite(m_currentRequest.bytes);
				m_currentRequest = null;
				yield break;
			}
			else
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					                                                     "Connection Error", "Could not download image.\nTry again later.");

			m_currentRequest = null;
		}
	}

	private IEnumerator _TimeOut()
	{
		// After 20 seconds a still-set request means neither download has finished; its error
		// text, which may be empty, goes into the dialog.
		yield return new WaitForSeconds(20f);
		if(m_currentRequest != null)
		{
			TransitionAnimationManager.CloseLoadingScreen();

			if(SoundManager.Instance != null)
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Error);
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
				                                                     "Connection Error", m_currentRequest.error + "\nTry again later.");
			m_currentRequest = null;
		}
	}
	
	private void _SetSprite(byte[] byteData)
	{
		if(m_spriteRend != null)
		{
			int maxSize = SystemInfo.maxTextureSize;
			// The clamped size is only a starting size; LoadImage resizes the texture to the
			// decoded image's own dimensions.
			Texture2D tex = new Texture2D(Mathf.Clamp(BASE_X, 1, maxSize), Mathf.Clamp(BASE_Y, 1, maxSize), TextureFormat.RGBA32, false);
			byte[] bytes = byteData;
			if(bytes != null)
			{
				tex.LoadImage(bytes);
				tex.Apply();
			}
			
			m_spriteRend.transform.localScale = m_scaleFactor * Vector3.one;
			// A pixels-per-unit value of 1 makes one pixel one world unit, which is what
			// m_scaleFactor assumes.
			m_spriteRend.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f), 1f);

			// These steps run only when a sprite renderer exists to show the image; they mark the
			// link as seen and clear the news flag.
			if(DatabaseManager.Instance != null)
				DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.LATEST_URL, s_tumblrUrl);

			GameParam.HasNewTumblrURL = false;
			PlayerPrefs.SetInt("hasViewedNews", 1);
			PlayerPrefs.Save();
		}
	}
}
