/*
 * Routes touch or mouse input to a scene's buttons. Update ticks every button, then, while active,
 * reads the first touch or the mouse, converts it to UI world space and runs a press cycle. On
 * Began, the topmost enabled, active button that is hit gets a button-down. Moved and Stationary
 * report whether the pointer still hovers it. Ended over it succeeds, and any other end cancels.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.UI
{
	//	The view controller of a scene: turns the first touch (or the mouse) into button messages
	//	for the active, enabled button under it, and updates its buttons every frame
	public class UIManager
	{
		/// <summary>
		/// Order matters: later-added buttons are tested first on touch down.
		/// </summary>
		private List<UIButton> m_buttons = new List<UIButton>();
		private UIButton m_touchedButton = null;						//	Button the current touch went down on
		/// <summary>
		/// When false, buttons still update, but input is ignored, and a button already pressed
		/// stays recorded until the next down or up.
		/// </summary>
		private bool m_isActive = true;

		public bool IsActive
		{
			set
			{
				m_isActive = value;
			}

			get
			{
				return m_isActive;
			}
		}

		public void AddButton(UIButton button)
		{
			// Null and duplicate buttons are ignored.
			if(button != null && !m_buttons.Contains(button))
			{
				m_buttons.Add(button);
			}
		}

		public void RemoveButton(UIButton button)
		{
			m_buttons.Remove(button);
		}

		public void Update(float dt)
		{
			// Runs before the active check, so buttons update even while input is off.
			for(int i = 0; i < m_buttons.Count; ++i)
			{
				m_buttons[i].Update(dt);
			}

			if(!m_isActive)
			{
				return;
			}

			// Defaults to Moved at the mouse position. A held mouse with no down or up edge
			// therefore counts as hovering, and no touch with no mouse button returns early.
			Vector3 screenPos = Input.mousePosition;
			TouchPhase phase = TouchPhase.Moved;
			if(Input.touchCount > 0)
			{
				screenPos = Input.GetTouch(0).position;
				phase = Input.GetTouch(0).phase;
			}
			else if(Input.GetMouseButtonDown(0))
			{
				phase = TouchPhase.Began;
			}
			else if(Input.GetMouseButtonUp(0))
			{
				phase = TouchPhase.Ended;
			}
			else if(!Input.GetMouseButton(0))
			{
				return;
			}

			Vector2 worldPos = UILib.ScreenToWorldPos(screenPos);
			// Copied before the switch so that Ended can notify the button after the field is
			// cleared.
			UIButton touched = m_touchedButton;
			switch(phase)
			{
			case TouchPhase.Began:
				m_touchedButton = null;
				// Reverse order picks the last-added button hit. A down on no button leaves none,
				// so the later phases do nothing.
				for(int i = m_buttons.Count - 1; i >= 0; --i)
				{
					if(m_buttons[i].IsEnabled && m_buttons[i].IsGameObjectActiveInHeirarchy && m_buttons[i].IsHit(worldPos))
					{
						m_touchedButton = m_buttons[i];
						m_touchedButton.NotifyButtonDown();
						break;
					}
				}
				break;

			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if(touched != null)
				{
					// Leaving the button does not drop the press; it only reports hover false.
					touched.NotifyButtonDownIsHovering(touched.IsHit(worldPos));
				}
				break;

			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				m_touchedButton = null;
				if(touched == null)
				{
					break;
				}
				// Success needs a real Ended still over the button; Canceled, or release off it,
				// cancels.
				if(phase == TouchPhase.Ended && touched.IsHit(worldPos))
				{
					touched.NotifyButtonPressSuccess();
				}
				else
				{
					touched.NotifyButtonPressCanceled();
				}
				break;
			}
		}
	};
}
