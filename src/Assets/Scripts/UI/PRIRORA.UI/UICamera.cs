/*
 * Captures a screen region into a texture and hands it to a callback. StartScreenShot stores the
 * rect and callback, OnPostRender reads the pixels once after rendering, and the next Update
 * passes the texture to the callback and drops it.
 */
using UnityEngine;

namespace PRIRORA.UI
{
	[DisallowMultipleComponent]
	public class UICamera : MonoBehaviour
	{
		public delegate void OnScreenShotDone(Texture2D texture);

		Texture2D m_screenShot;
		Rect m_screenShotPos = new Rect();
		OnScreenShotDone m_onFinish;

		static UICamera s_instance = null;
		public static UICamera Instance
		{
			get
			{
				return s_instance;
			}
		}

		public Texture2D Screenshot
		{
			get
			{
				return m_screenShot;
			}
		}

		public void StartScreenShot(Rect worldPos, OnScreenShotDone ssDeleg)
		{
			m_screenShot = null;
			m_screenShotPos = worldPos;
			m_onFinish = ssDeleg;
		}

		void Awake()
		{
			s_instance = this;
		}

		void Update()
		{
			if(m_onFinish != null && m_screenShot != null)
			{
				m_onFinish(m_screenShot);
				m_onFinish = null;
			}
		}

		void OnPostRender()
		{
			if(m_screenShotPos.height == 0 && m_screenShotPos.width == 0)
				return;

			// On an 800x600 screen, a 100x50 rect centred at (0,0) moves its centre to (350,275).
			m_screenShotPos.center += new Vector2(Screen.width*0.5f - m_screenShotPos.width * 0.5f, Screen.height*0.5f - m_screenShotPos.height * 0.5f);

			m_screenShot = new Texture2D(Mathf.FloorToInt(m_screenShotPos.width), Mathf.FloorToInt(m_screenShotPos.height), TextureFormat.ARGB32, false);
			m_screenShot.ReadPixels(m_screenShotPos, 0, 0);
			m_screenShot.Apply();

			m_screenShotPos = new Rect();
		}
	};
}
