/*
 * A button that flips between an on and an off sprite each time it is released, and exposes that
 * state through IsTurnedOn. The constructor picks the starting sprite. SetPressedSprites supplies
 * press-state variants and reapplies the pair for the current state. _Toggle swaps both the
 * resting and the pressed sprite whenever the state changes. Until SetPressedSprites is called,
 * the pressed sprites stay null.
 */
using UnityEngine;

namespace PRIRORA.UI
{
    public class UIToggleButton : UIButton
    {
        protected bool m_isToggled;
        private Sprite m_onSprite;
        private Sprite m_offSprite;

        private Sprite m_pressedOnSprite;
        private Sprite m_pressedOffSprite;

        public UIToggleButton(Transform trans, Sprite onSprite, Sprite offSprite, bool isTurnedOn,
            ButtonDelegate onValueChange) : base(trans, onValueChange)
        {
            _Initialize(trans, onSprite, offSprite, isTurnedOn);
        }

        public bool IsTurnedOn { get { return m_isToggled; } }

        public void SetPressedSprites(Sprite onPress, Sprite offPress)
        {
            m_pressedOnSprite = onPress;
            m_pressedOffSprite = offPress;
            
            // Reapplied right away so the new pressed sprite takes effect for the current state,
            // not only after the next toggle.
            if (m_isToggled)
            {
                m_renderer.sprite = m_onSprite;
                m_defaultSprite = m_onSprite;
                m_pressedSprite = m_pressedOnSprite;
            }
            else
            {
                m_renderer.sprite = m_offSprite;
                m_defaultSprite = m_offSprite;
                m_pressedSprite = m_pressedOffSprite;
            }
        }

        void _Initialize(Transform trans, Sprite onSprite, Sprite offSprite, bool isTurnedOn)
        {
            if (trans == null)
            {
                return;
            }

            m_onSprite = onSprite;
            m_offSprite = offSprite;

            m_isToggled = isTurnedOn;

            // Fetched here because the sprites below are written straight onto it.
            m_renderer = trans.GetComponent<SpriteRenderer>();
            if (m_isToggled)
            {
                m_renderer.sprite = m_onSprite;
                m_defaultSprite = m_onSprite;
            }
            else
            {
                m_renderer.sprite = m_offSprite;
                m_defaultSprite = m_offSprite;
            }
        }

        void _Toggle()
        {
            if (m_renderer == null)
            {
                return;
            }

            m_isToggled = !m_isToggled;

            if (m_isToggled)
            {
                m_renderer.sprite = m_onSprite;
                m_defaultSprite = m_onSprite;
                m_pressedSprite = m_pressedOnSprite;
            }
            else
            {
                m_renderer.sprite = m_offSprite;
                m_defaultSprite = m_offSprite;
                m_pressedSprite = m_pressedOffSprite;
            }
        }

        /// <summary>
        /// Flips the state before the base handling runs, so IsTurnedOn already reports the new
        /// value by then.
        /// </summary>
        protected override void _OnButtonUp()
        {
            _Toggle();
            base._OnButtonUp();
        }
    }
}
