using UnityEngine;

/// <summary>
/// Represents unity tap handling states for cross-platform taps.
/// </summary>
public class TapHandler : MonoBehaviour
{
	///<summary>
	/// Represents the previous tap/slide position
	/// </summary>
	private static Vector2 s_oldPosition = Vector2.zero;
	
	///<summary>
	/// Checks if it has been tapped
	/// </summary>
	private static bool s_isTapped = false;

	public struct Touch
	{
		///<summary>
		/// Touch finger id
		/// </summary>
		public int fingerId;
		///<summary>
		/// Touch position
		/// </summary>
		public Vector2 position;
		///<summary>
		/// Touch delta-position
		/// </summary>
		public Vector2 deltaPosition;
		///<summary>
		/// Touch delta-time
		/// </summary>
		public float deltaTime;
		///<summary>
		/// Touch tap-count
		/// </summary>
		public int tapCount;
		///<summary>
		/// Touch phase
		/// </summary>
		public TouchPhase phase;

		///<summary>
		/// Resets the touch
		/// </summary>
		public void Reset()
		{
			fingerId      = 0;
			position      = Vector2.zero;
			deltaPosition = Vector2.zero;
			deltaTime     = Time.deltaTime;
			tapCount      = 0;
			phase         = TouchPhase.Ended;
		}

		///<summary>
		/// Copys the touch
		/// </summary>
		public void Copy(UnityEngine.Touch touch)
		{
			fingerId      = touch.fingerId;
			position      = touch.position;
			deltaPosition = touch.deltaPosition;
			deltaTime     = touch.deltaTime;
			tapCount      = touch.tapCount;
			phase         = touch.phase;
		}
	}

	///<summary>
	/// Store touch on the struct
	/// </summary>
	private static Touch s_touch = new Touch();

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsPlayer:

			// Reset touch-state
			s_touch.Reset();
			s_oldPosition = Input.mousePosition;
			s_touch.position = Input.mousePosition;
			break;
		}
	}

	/// <summary>
	/// Updates the touch state for the current platform.
	/// </summary>
	void Update()
	{
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsPlayer:

			s_isTapped = false;

			// Check to see if mouse is within screen
			if(Input.mousePosition.x < 0 ||
			   Input.mousePosition.x > Screen.width ||
			   Input.mousePosition.y < 0 ||
			   Input.mousePosition.y > Screen.height)
			{
				s_touch.phase = TouchPhase.Ended;
				break;
			}
			s_touch.position = Input.mousePosition;
			s_touch.deltaTime = Time.deltaTime;
			
			// Mouse pressed
			if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			{
				s_isTapped = true;
				
				// If previous frame was BEGAN then don't reset time
				if(s_touch.phase != TouchPhase.Began)
				{
					s_touch.deltaTime = 0;
				}
				else
				{
					s_touch.deltaTime = Time.deltaTime;
				}
				
				s_touch.phase = TouchPhase.Began;
				s_touch.deltaPosition = Vector2.zero;
				s_oldPosition = s_touch.position;
			}
			// Mouse is down
			else if(Input.GetMouseButton(0) || Input.GetMouseButton(1))
			{
				s_isTapped = true;
				if(s_touch.position != s_oldPosition)
				{
					s_touch.phase = TouchPhase.Moved;
					s_touch.deltaPosition = s_touch.position - s_oldPosition;
					s_oldPosition = s_touch.position;
				}
				else
				{
					s_touch.phase = TouchPhase.Stationary;
					s_touch.deltaPosition = Vector2.zero;
				}
			}
			// Mouse released
			else if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
			{
				s_isTapped = true;
				s_touch.Reset();
				s_touch.position = Input.mousePosition;
				s_oldPosition = Input.mousePosition;
			}
			break;
		case RuntimePlatform.Android:
		case RuntimePlatform.IPhonePlayer:
			
			if(Input.touchCount == 0)
			{
				break;
			}
			s_touch.Copy( Input.GetTouch(0) );
			switch(s_touch.phase)
			{
			case TouchPhase.Began:
				break;
			case TouchPhase.Moved:
				if(s_touch.deltaTime != 0)
				{
					s_touch.deltaPosition = s_touch.deltaPosition * (Time.deltaTime / s_touch.deltaTime);
				}
				break;
			case TouchPhase.Stationary:
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				break;
			}
			break;
		}
	}
	
	/// <summary>
	/// Normalizes a mouse position by the screen size.
	/// </summary>
	/// <returns>The screen dim.</returns>
	/// <param name="mousePos">Mouse position.</param>
	private Vector2 _NormalizeScreenDim(Vector3 mousePos)
	{
		// Normalize Screen Width Dividing
		float retX = mousePos.x / Screen.width;
		
		// Normalize Screen Height Diving
		float retY = mousePos.y / Screen.height;
		
		// Return
		return new Vector2(retX, retY);
	}
	
	/// <summary>
	/// Gets the touch with the given id.
	/// </summary>
	public static Touch GetTouch(int touchId)
	{
		Touch touch = new Touch();
		
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsPlayer:

			return s_touch;

		case RuntimePlatform.Android:
		case RuntimePlatform.IPhonePlayer:

			touch.Copy( Input.GetTouch(touchId) );
			
			if(touch.deltaTime != 0)
			{
				touch.deltaPosition = touch.deltaPosition * (Time.deltaTime / touch.deltaTime);
			}
			return touch;
		}
		return touch;
	}
	
	/// <summary>
	/// Counts the touch; used for checking android finger movements, etc.
	/// </summary>
	/// <value>
	/// The touch count.
	/// </value>
	public static int TouchCount
	{
		get
		{
			switch(Application.platform)
			{
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsPlayer:

				if(s_isTapped)
				{
					return 1;
				}
				return 0;

			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:

				return Input.touchCount;
			}
			return 0;
		}
	}
}
