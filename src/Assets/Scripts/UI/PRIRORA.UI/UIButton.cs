using UnityEngine;

namespace PRIRORA.UI
{
	//	Lightweight class for button controls
	//	Can except Animated values over timing
	public class UIButton : UIElement
	{
		//		Delegate type for button action message callbacks
		public delegate void ButtonDelegate();


		//		Types of buttons supported by this class
		//		Affects the colour change of the button over time
		public enum ButtonTypes
		{
			TOGGLE,
			TRANSITION_OUT_APP,
			NONE
		};
		//		Hover animation supported by this class
		public enum HoverAnimTypes
		{
			COLOR_CHANGE,
			SPRITE_SWAP,
			POPUP_SCALE,
			NONE
		};
		//		Type of renderer that is supported
		public enum RendererTypes
		{
			SPRITE,
			SVG,
			NONE
		};

		//		Permanents of animation cycle
		protected float DELEG_CALL_TIMEOUT = 0.0f;
		protected float PERC_COLOR_CHANGE = 0.65f;
		protected float PERC_SCALE_CHANGE = 1.1f;
		protected float ANIMATION_DURATION = 0.1f;
		protected HoverAnimTypes m_hoverAnimType = HoverAnimTypes.NONE;
		protected RendererTypes m_rendType = RendererTypes.NONE;

		protected SVGImporter.SVGAsset m_defaultVG = null;				//	Unpressed SVG image
		protected SVGImporter.SVGAsset m_pressedVG = null;				//	Pressed SVG image
		protected SVGImporter.SVGRenderer m_svgRenderer;				//	Handle to SVG renderer

		protected Sprite m_defaultSprite = null;						//	Unpressed sprite
		protected Sprite m_pressedSprite = null;						//	Pressed Sprite
		protected SpriteRenderer m_renderer = null;						//	Handle to sprite renderer

		protected Vector3 m_defaultScale = Vector3.one;					//	Default scale
		protected Vector3 m_currentScale = Vector3.one;					//	Scale used while animating
		protected float m_defaultAlpha;									//	Default alpha
		protected float m_animTimer;									//	Internal timer
		protected float m_delegTimer;									//	Deleg Timer
		protected enum AnimState										//	Animation cycle type
		{
			SCALE_UP,
			SCALE_DOWN,
			NONE
		};
		protected AnimState m_animScale = AnimState.NONE;

		protected ButtonTypes m_currentType = ButtonTypes.NONE;

		protected bool m_isTouchOnButton = false;						//	Flag to tell if a touch is down currnetly
		protected bool m_isEnabled = true;								//	Can the button be pressed?
		protected ButtonDelegate m_successDelegate = null;				//	Users deleg
		protected ButtonDelegate m_hoverOnDelegate = null;				//	Optional deleg
		protected ButtonDelegate m_hoverOffDelegate = null;				//	Optional deleg
		protected bool m_hasCalledHoverOff = false;

		public UIButton (Transform trans, ButtonDelegate successDeleg) : base (trans)
		{
			_Initialize(ButtonTypes.NONE, successDeleg);
		}

		public UIButton (Transform trans, ButtonTypes buttonType, ButtonDelegate successDeleg) : base (trans)
		{
			_Initialize(buttonType, successDeleg);
		}

		//		Initialize different type of buttons
		private void _Initialize(ButtonTypes buttonType, ButtonDelegate successDeleg)
		{
			m_currentType = buttonType;
			m_successDelegate = successDeleg;
			m_isEnabled = true;
		}

		//		CurrentType
		public ButtonTypes CurrentType
		{
			set
			{
				m_currentType = value;
			}

			get
			{
				return m_currentType;
			}
		}
		//		HoverOverDelegate
		public ButtonDelegate HoverOverDeleg
		{
			set
			{
				m_hoverOnDelegate = value;
			}
		}
		//		HoverOffDelegate
		public ButtonDelegate HoverOffDeleg
		{
			set
			{
				m_hoverOffDelegate = value;
			}
		}
		//		touch enabled flag
		public bool IsEnabled
		{
			set
			{
				m_isEnabled = value;
			}

			get
			{
				return m_isEnabled;
			}
		}
		//		flag to check if the button is currently pressed
		public bool IsTouchOnButton
		{
			get
			{
				return m_isTouchOnButton;
			}
		}
		//		timer for calling hover animation delegates
		public float DelegTimeout
		{
			set
			{
				DELEG_CALL_TIMEOUT = value;
			}

			get
			{
				return DELEG_CALL_TIMEOUT;
			}
		}

		//		set sprite to pressed sprite
		public void SetPressedSprite()
		{
			if(m_renderer != null)
			{
				m_renderer.sprite = m_pressedSprite;
			}
			if(m_svgRenderer != null)
			{
				m_svgRenderer.vectorGraphics = m_pressedVG;
			}

			if(m_hoverOnDelegate != null)
			{
				m_hoverOnDelegate();
			}
		}

		//		set sprite to default sprite
		public void SetUnpressedSprite(SVGImporter.SVGAsset def = null)
		{
			if(m_renderer != null)
			{
				m_renderer.sprite = m_defaultSprite;
			}
			if(def != null)
			{
				m_defaultVG = def;
			}
			if(m_svgRenderer != null)
			{
				m_svgRenderer.vectorGraphics = m_defaultVG;
			}

			if(m_hoverOffDelegate != null)
			{
				m_hoverOffDelegate();
			}
		}

		//		change the current svg for target element
		public void ChangeSVG(SVGImporter.SVGAsset s)
		{
			if(m_svgRenderer != null)
			{
				m_svgRenderer.vectorGraphics = s;
			}
		}

		//		Set the animation type for the button, called once at init. The argument are setting the animation asset
		//		based on type like, colour, pressed sprites, scale factor
		public void SetAnimation(HoverAnimTypes animType, Sprite pressedSprite = null, SVGImporter.SVGAsset svgImage = null)
		{
			//		trans can be null if all you  need is a collider
			if(m_transform == null)
				return;

			m_renderer = m_transform.GetComponent<SpriteRenderer>();
			if(m_renderer != null)
			{
				m_rendType = RendererTypes.SPRITE;
			}
			else
			{
				m_svgRenderer = m_transform.GetComponent<SVGImporter.SVGRenderer>();
				if(m_svgRenderer != null)
				{
					m_rendType = RendererTypes.SVG;
				}
			}

			//		Call the initialization of animation values type
			switch(animType)
			{
			case HoverAnimTypes.COLOR_CHANGE:
				if(m_rendType == RendererTypes.SPRITE && m_renderer != null)
				{
					m_defaultAlpha = m_renderer.color.a;
				}
				else if(m_rendType == RendererTypes.SVG && m_svgRenderer != null)
				{
					m_defaultAlpha = m_svgRenderer.color.a;
				}

				break;

			case HoverAnimTypes.SPRITE_SWAP:
				if(m_rendType == RendererTypes.SPRITE)
				{
					m_pressedSprite = pressedSprite;
					if(m_renderer != null)
					{
						m_defaultSprite = m_renderer.sprite;
					}
				}
				else if(m_rendType == RendererTypes.SVG)
				{
					m_pressedVG = svgImage;
					if(m_svgRenderer != null)
					{
						m_defaultVG = m_svgRenderer.vectorGraphics;
					}
				}
				break;

			case HoverAnimTypes.POPUP_SCALE:
				m_defaultScale = m_transform.localScale;
				m_currentScale = m_defaultScale;
				m_animTimer = 0.0f;
				m_animScale = AnimState.NONE;
				break;
			}

			m_hoverAnimType = animType;
		}

		//		Called from the view controller when a touch down happened on this button
		public void NotifyButtonDown()
		{
			//		call a virtual function for derived classes to initialize their shit
			m_isTouchOnButton = false;
			NotifyButtonDownIsHovering(true);

			_OnButtonDown();

			m_hasCalledHoverOff = false;
		}

		public void NotifyButtonDownIsHovering(bool isPressed)
		{
			if(m_isTouchOnButton == isPressed)
				return;

			//		set flags for flow control
			m_isTouchOnButton = isPressed;

			if(isPressed)
			{
				m_hasCalledHoverOff = false;
				_OnButtonHoverOver();

				if(DELEG_CALL_TIMEOUT == 0.0f)
				{
					if(m_hoverOnDelegate != null)
					{
						m_hoverOnDelegate();
					}
				}
				else
				{
					m_delegTimer = 0.0f;
				}
			}
			else if (!m_hasCalledHoverOff)
			{
				_OnButtonHoverOff();

				if(m_hoverOffDelegate != null)
				{
					m_hoverOffDelegate();
					m_hasCalledHoverOff = true;
				}
			}

			//		Call the target function to init animation
			switch(m_hoverAnimType)
			{
			case HoverAnimTypes.COLOR_CHANGE:
				if(m_rendType == RendererTypes.SPRITE && m_renderer != null)
				{
					Color c = m_renderer.color;
					if(isPressed)
					{
						c.a = m_defaultAlpha * PERC_COLOR_CHANGE;
					}
					else
					{
						c.a = m_defaultAlpha;
					}
					m_renderer.color = c;
				}
				else if(m_rendType == RendererTypes.SVG && m_svgRenderer != null)
				{
					Color c = m_svgRenderer.color;
					if(isPressed)
					{
						c.a = m_defaultAlpha * PERC_COLOR_CHANGE;
					}
					else
					{
						c.a = m_defaultAlpha;
					}
					m_svgRenderer.color = c;
					m_svgRenderer.color = c;
				}
				break;

			case HoverAnimTypes.SPRITE_SWAP:
				if(m_rendType == RendererTypes.SPRITE && m_renderer != null)
				{
					if(isPressed)
					{
						m_renderer.sprite = m_pressedSprite;
					}
					else
					{
						m_renderer.sprite = m_defaultSprite;
					}
				}
				else if(m_rendType == RendererTypes.SVG && m_svgRenderer != null)
				{
					if(isPressed)
					{
						m_svgRenderer.vectorGraphics = m_pressedVG;
					}
					else
					{
						m_svgRenderer.vectorGraphics = m_defaultVG;
					}
				}
				break;

			case HoverAnimTypes.POPUP_SCALE:
				m_animTimer = 0.0f;
				m_currentScale = m_transform.localScale;
				if(isPressed)
				{
					m_animScale = AnimState.SCALE_UP;
				}
				else
				{
					m_animScale = AnimState.SCALE_DOWN;
				}
				break;
			}
		}

		//		Called from the view controller when the user has press and none would assume that a button down event has happened
		//		the view controller will gurantee that the button is in the proper context
		public void NotifyButtonPressCanceled()
		{
			m_isTouchOnButton = true;
			NotifyButtonDownIsHovering(false);
		}

		//		Called from the view controller when user presses and realeses on the same button
		//		will cause a call to the OnButtonUp for derived classes
		public void NotifyButtonPressSuccess()
		{
			m_isTouchOnButton = true;
			NotifyButtonDownIsHovering(false);

			if(m_successDelegate != null)
			{
				m_successDelegate();
			}

			_OnButtonUp();
		}

		public override void Update(float dt)
		{
			if(m_isTouchOnButton)
			{
				if(m_delegTimer < DELEG_CALL_TIMEOUT)
				{
					m_delegTimer += dt;
					if(m_delegTimer >= DELEG_CALL_TIMEOUT)
					{
						if(m_hoverOnDelegate != null)
						{
							m_hoverOnDelegate();
						}
					}
				}
			}

			//		Scale Up/ Down Animation
			switch(m_animScale)
			{
			case AnimState.SCALE_DOWN:
				m_animTimer += dt;
				m_transform.localScale = Vector3.Lerp(m_currentScale, m_defaultScale, m_animTimer / ANIMATION_DURATION);

				if(m_transform.localScale == m_defaultScale)
				{
					//			If animation completed then state to NONE
					m_animScale = AnimState.NONE;
				}

				break;

			case AnimState.SCALE_UP:
				m_animTimer += dt;
				m_transform.localScale = Vector3.Lerp(m_currentScale, m_defaultScale * PERC_SCALE_CHANGE, m_animTimer / ANIMATION_DURATION);

				if(m_transform.localScale == m_defaultScale * PERC_SCALE_CHANGE)
				{
					//			If animation completed then state to NONE
					m_animScale = AnimState.NONE;
				}

				break;
			}
		}

		//		Called on touchdown event
		protected virtual void _OnButtonDown()
		{

		}
		//		Called when hovering over the element
		protected virtual void _OnButtonHoverOver()
		{

		}
		//		Called when finger is no longer hovering
		protected virtual void _OnButtonHoverOff()
		{

		}
		//		Called on touchup event and on succesful ly pressed
		protected virtual void _OnButtonUp()
		{

		}
	};
}
