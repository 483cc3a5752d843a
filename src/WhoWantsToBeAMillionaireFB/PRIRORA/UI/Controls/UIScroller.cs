/*
 * Moves a root transform along one axis like a touch-driven list. A single touch that starts on
 * the element drags the root, and on release the root keeps moving with a velocity that decays.
 * When no finger is down, a root outside [m_minPos, m_maxPos] is pulled back to the nearest bound.
 * The bounds either come straight from the first constructor or are derived by _SetSpacing, which
 * also places the content transforms under the root one spacing apart. Update must run every frame
 * with the frame time, and PositionPercentage converts the root position to and from a 0..1 value
 * that UIScrollerButton reads and writes.
 */
using UnityEngine;

namespace PRIRORA.UI
{
    public class UIScroller : UIElement
    {
        /// <summary>
        /// The first two values scroll on x and the last two on y. LEFT_TO_RIGHT and BOTTOM_TO_TOP
        /// also invert PositionPercentage, and they lay contents at positive offsets with the
        /// bounds below the rest position.
        /// </summary>
        public enum ScrollTypes
        {
            LEFT_TO_RIGHT,
            RIGHT_TO_LEFT,
            BOTTOM_TO_TOP,
            TOP_TO_BOTTOM
        }

        /// <summary>
        /// Raised from Update on every touch-free frame whose velocity is under MINIMUM_SPEED, so
        /// it fires again and again while the list rests, not once per stop.
        /// </summary>
        public delegate void OnVelocityZero();

        /// <summary>
        /// Spacing used by the contents constructor. The field initializer of 150 applies only to
        /// the bounds constructor, which has no contents to lay out.
        /// </summary>
        private const float DEFAULT_SPACING = 116f;
        /// <summary>
        /// Lerp rate toward the latest finger delta while touching. At dt 0.016 each frame moves
        /// velocity about 34% of the way.
        /// </summary>
        private const float SCROLL_SPEED = 21f;
        /// <summary>
        /// Rate for both the pull back toward a bound and the idle velocity decay. At dt 0.016 the
        /// decay keeps about 95% of the velocity each frame.
        /// </summary>
        private const float RESIDUAL_SPEED = 3f;
        /// <summary>
        /// Idle velocity magnitude, in local units per frame, below which the scroller counts as
        /// stopped.
        /// </summary>
        private const float MINIMUM_SPEED = 2f;
        private const float AUTOCENTER_DURATION = 0.1f;
        /// <summary>
        /// Multiplied by 100, this gives the average drag speed in position units per second above
        /// which a drag frame skips its velocity update.
        /// </summary>
        private const float SWIPE_THRESHOLD = 20f;

        private float m_minPos;
        private float m_maxPos;
        /// <summary>
        /// Touch coordinate on the scroll axis, relative to screen centre, from the previous
        /// processed drag frame. The gap between it and the current touch becomes the flick
        /// velocity.
        /// </summary>
        private float m_basisTouchPos;
        /// <summary>
        /// World position of the root on the scroll axis at the moment of the press. Drags are
        /// applied as offsets from it.
        /// </summary>
        private float m_initScrollPos;
        private float m_velocity;
        private float m_spacing = 150f;
        private Transform m_scrollRoot;
        private Transform[] m_contents;
        private Vector2 m_initScreenPos = Vector2.zero;
        /// <summary>
        /// Local position of the root at construction. It is the rest pose for press hit tests and
        /// the anchor for the bounds that _SetSpacing derives.
        /// </summary>
        private Vector3 m_initRootPos = Vector3.zero;
        /// <summary>
        /// Set when a press lands on the element and left set until a later press misses, so the
        /// drag branch also runs on the release frame.
        /// </summary>
        private bool m_isActive;
        /// <summary>
        /// True while an out-of-bounds root is being pulled back. It makes _MoveScroller clamp into
        /// the range and enables the snap to the nearer bound.
        /// </summary>
        private bool m_isFromAutoCenter;
        private ScrollTypes m_scrollType;
        /// <summary>
        /// Time and summed absolute per-frame movement since the press. Together they give the
        /// average drag speed for the accidental swipe check.
        /// </summary>
        private float m_swipeTimer;
        private float m_diffTotal;
        private OnVelocityZero m_deleg;

        #region Constructor
        /// <summary>
        /// Uses the given local bounds directly with no contents, so _SetSpacing and ItemSpacing
        /// never lay anything out or change these bounds.
        /// </summary>
        public UIScroller(Transform root, float localMinPos, float localMaxPos, ScrollTypes sType,
            OnVelocityZero deleg = null) : base(root, null)
        {
            m_scrollRoot = root;
            m_initRootPos = root.localPosition;
            m_minPos = localMinPos;
            m_maxPos = localMaxPos;
            m_scrollType = sType;
            m_deleg = deleg;
        }

        /// <summary>
        /// Each content transform is reparented under root, and the bounds are derived from the
        /// item count and DEFAULT_SPACING.
        /// </summary>
        public UIScroller(Transform root, Transform[] contents, ScrollTypes sType, OnVelocityZero deleg = null) : base(root, null)
        {
            m_deleg = deleg;
            _Initialize(root, contents, sType);
        }
        #endregion

        #region Update
        /// <summary>
        /// With no touch, this applies the pull back, decay and stop detection. With exactly one
        /// touch it handles press, drag and release. With two or more touches it does nothing, so
        /// velocity is held until touches drop.
        /// </summary>
        public override void Update(float dt)
        {
            if (TapHandler.TouchCount == 0)
            {
                if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
                {
                    // Reset position if out of bounds
                    if (m_scrollRoot.transform.localPosition.x  < m_minPos)
                    {
                        // Below the range, velocity is the remaining gap scaled by RESIDUAL_SPEED
                        // * dt. For example, x -420, min -400 and dt 0.02 give 20 * 0.06 = 1.2
                        // toward the bound. The auto-center flag then makes _MoveScroller clamp,
                        // so the root reaches the bound in this same frame.
                        m_velocity = m_minPos - m_scrollRoot.transform.localPosition.x ;
                        m_velocity *= RESIDUAL_SPEED * dt;
                        m_isFromAutoCenter = true;
                    }
                    else if (m_scrollRoot.transform.localPosition.x  > m_maxPos)
                    {
                        m_velocity = m_maxPos - m_scrollRoot.transform.localPosition.x ;
                        m_velocity *= RESIDUAL_SPEED * dt;
                        m_isFromAutoCenter = true;
                    }

                    // If auto-centering, snap to nearest edge if close
                    else if (m_isFromAutoCenter)
                    {
                        // Once back inside the range after a pull, the root jumps to whichever
                        // bound is nearer and the flag clears. A root already exactly on that
                        // bound keeps the flag set.
                        Vector3 newLocalPos = m_scrollRoot.transform.localPosition;
                        if (Mathf.Abs(m_minPos - m_scrollRoot.transform.localPosition.x ) <
                            Mathf.Abs(m_scrollRoot.transform.localPosition.x  - m_maxPos))
                        {
                            if (m_scrollRoot.transform.localPosition.x  > m_minPos)
                            {
                                newLocalPos.x = m_minPos;
                                m_velocity = 0;
                                m_isFromAutoCenter = false;
                            }
                        }
                        else
                        {
                            if (m_scrollRoot.transform.localPosition.x  < m_maxPos)
                            {
                                newLocalPos.x = m_maxPos;
                                m_velocity = 0;
                                m_isFromAutoCenter = false;
                            }
                        }
                        m_scrollRoot.transform.localPosition = newLocalPos;
                    }
                }
                // VERTICAL SCROLLER
                else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
                {
                    // Reset position if out of bounds
                    if (m_scrollRoot.transform.localPosition.y < m_minPos)
                    {
                        m_velocity = m_minPos - m_scrollRoot.transform.localPosition.y;
                        m_velocity *= RESIDUAL_SPEED * dt;
                        m_isFromAutoCenter = true;
                    }
                    else if (m_scrollRoot.transform.localPosition.y > m_maxPos)
                    {
                        m_velocity = m_maxPos - m_scrollRoot.transform.localPosition.y;
                        m_velocity *= RESIDUAL_SPEED * dt;
                        m_isFromAutoCenter = true;
                    }

                    // If auto-centering, snap to nearest edge if close
                    else if (m_isFromAutoCenter)
                    {
                        // Same nearer-bound snap as the horizontal branch, applied on y.
                        Vector3 newLocalPos = m_scrollRoot.transform.localPosition;
                        if (Mathf.Abs(m_minPos - m_scrollRoot.transform.localPosition.y) <
                            Mathf.Abs(m_scrollRoot.transform.localPosition.y - m_maxPos))
                        {
                            if (m_scrollRoot.transform.localPosition.y > m_minPos)
                            {
                                newLocalPos.y = m_minPos;
                                m_velocity = 0;
                                m_isFromAutoCenter = false;
                            }
                        }
                        else
                        {
                            if (m_scrollRoot.transform.localPosition.y < m_maxPos)
                            {
                                newLocalPos.y = m_maxPos;
                                m_velocity = 0;
                                m_isFromAutoCenter = false;
                            }
                        }
                        m_scrollRoot.transform.localPosition = newLocalPos;
                    }
                }

                // The decay runs after the bound checks, so the pull velocity is eased before it
                // is applied as local units per frame.
                m_velocity = Mathf.Lerp(m_velocity, 0, dt * RESIDUAL_SPEED);
                _MoveScroller();

                // Below MINIMUM_SPEED the delegate is invoked before velocity is zeroed, and this
                // happens on every such idle frame.
                if (Mathf.Abs(m_velocity) < MINIMUM_SPEED)
                {
                    _OnVelocityZero();
                    m_velocity = 0;
                }
            }
            //touch stuff
            else if (TapHandler.TouchCount == 1)
            {
                // A touch cancels any pull back, so dragging past a bound is allowed until the
                // finger lifts.
                m_isFromAutoCenter = false;
                TapHandler.Touch touch = TapHandler.GetTouch(0);
                float newTouchPos = 0f;

                if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
                {
                    // Measured from the screen centre. Every use subtracts another such value, so
                    // only the finger's movement matters.
                    newTouchPos = touch.position.x - 0.5f * Screen.width;
                }
                else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
                {
                    newTouchPos = touch.position.y - 0.5f * Screen.height;
                }

                //on press
                if (touch.phase == TouchPhase.Began)
                {
                    // The hit test runs with the element moved to its rest local position, so the
                    // touch area does not travel with the scrolled content. The world position is
                    // restored on both paths.
                    Vector3 oldPos = transform.position;
                    transform.localPosition = m_initRootPos;

                    if (!IsHit(UILib.ScreenToWorldPos(touch.position)))
                    {
                        m_isActive = false;
                        transform.position = oldPos;
                        return;
                    }

                    transform.position = oldPos;
                    // The basis starts at the current touch, so the first drag frame measures
                    // movement from the press point.
                    m_basisTouchPos = newTouchPos;
                    m_initScreenPos = touch.position;
                    if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
                    {
                        m_initScrollPos = m_scrollRoot.position.x;
                    }
                    else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
                    {
                        m_initScrollPos = m_scrollRoot.position.y;
                    }
                    m_isActive = true;
                    // Reset so the swipe check averages only over this drag.
                    m_swipeTimer = 0f;
                    m_diffTotal = 0f;
                }
                else if (m_isActive)
                {
                    //drag/move
                    if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        // The drag sets the world position to the press position plus the finger's
                        // total movement since the press, in screen pixels. For example, a root at
                        // x 2 and a finger that moved 30 pixels give 32.
                        Vector3 newPos = m_scrollRoot.position;
                        float newScrollerPos = m_initScrollPos;
                        //horizontal
                        if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
                        {
                            newScrollerPos += newTouchPos - (m_initScreenPos.x - 0.5f * Screen.width);
                            // Adds this frame's absolute jump of the root to the running total.
                            m_diffTotal += Mathf.Abs(newPos.x - newScrollerPos);
                            newPos.x = newScrollerPos;
                        }
                        //vertical
                        else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
                        {
                            newScrollerPos += newTouchPos - (m_initScreenPos.y - 0.5f * Screen.height);
                            m_diffTotal += Mathf.Abs(newPos.y - newScrollerPos);

                            newPos.y = newScrollerPos;
                        }
                        m_swipeTimer += dt;
                        m_scrollRoot.position = newPos;
                        // Counter accidental swipes
                        if ((m_diffTotal / m_swipeTimer) > SWIPE_THRESHOLD * 100)
                        {
                            // If the average speed exceeds 2000 units per second (for example 50
                            // over 0.02 s is 2500), the root has already followed the finger, but
                            // this frame skips the basis update, the velocity lerp and
                            // _MoveScroller.
                            return;
                        }
                        // The basis moves to the current touch, so during Moved or Stationary the
                        // lerp target below is zero and velocity decays while the finger is held.
                        m_basisTouchPos = newTouchPos;
                    }

                    // On a release frame the basis is still the previous frame's touch, so the
                    // target is the last frame's finger movement. For example, 30 with dt 0.016
                    // raises velocity from 0 to about 10, which then carries on in the idle
                    // branch.
                    m_velocity = Mathf.Lerp(m_velocity, newTouchPos - m_basisTouchPos, dt * SCROLL_SPEED);
                    

                    // Not clamped here, because the touch cleared the pull-back flag.
                    _MoveScroller();
                }
            }
        }
        #endregion

        public ScrollTypes sType { get { return m_scrollType; } }
        /// <summary>
        /// Setting the spacing recomputes the bounds and content positions from m_initRootPos, not
        /// from the current root position.
        /// </summary>
        public float ItemSpacing { get { return m_spacing; } set { m_spacing = value; _SetSpacing(); } }

        #region Getter/Setter
        /// <summary>
        /// These setters replace the bounds directly. A later ItemSpacing set recomputes them again
        /// when contents exist.
        /// </summary>
        public float MinPos { get { return m_minPos; } set { m_minPos = value; } }
        public float MaxPos { get { return m_maxPos; } set { m_maxPos = value; } }
        public bool IsActive { get { return m_isActive; } }

        /// <summary>
        /// A 0..1 position between the bounds, inverted for LEFT_TO_RIGHT and BOTTOM_TO_TOP. For
        /// example, min -400, max 0 and x -100 give 0.75, which is reported as 0.25 for
        /// LEFT_TO_RIGHT.
        /// </summary>
        public float PositionPercentage
        {
            get
            {
                float retVal = 0;
                if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
                {
                    retVal = (m_scrollRoot.transform.localPosition.x - m_minPos) / (m_maxPos - m_minPos);
                }
                else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
                {
                    retVal = (m_scrollRoot.transform.localPosition.y - m_minPos) / (m_maxPos - m_minPos);
                }
                // Clamping hides overscroll, so a root dragged past a bound still reads 0 or 1.
                retVal = Mathf.Clamp(retVal, 0, 1);

                if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
                {
                    retVal = 1 - retVal;
                }

                return retVal;
            }
            set
            {
                // Zeroing velocity stops any flick from moving the root away from the value just
                // set.
                m_velocity = 0f;

                float perc = value;
                perc = Mathf.Clamp(perc, 0, 1);
                if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
                {
                    perc = 1 - perc;
                }
                Vector3 newPos = m_scrollRoot.transform.localPosition;
                if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
                {
                    // This is the inverse of the getter for in-range values. For example, 0.25 for
                    // LEFT_TO_RIGHT becomes 0.75, giving -400 + 0.75 * 400 = -100.
                    newPos.x = perc * (m_maxPos - m_minPos) + m_minPos;
                }
                else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
                {
                    newPos.y = perc * (m_maxPos - m_minPos) + m_minPos;
                }
                m_scrollRoot.transform.localPosition = newPos;
            }
        }
        #endregion

        #region Private Methods

        void _Initialize(Transform scrollRoot, Transform[] contents, ScrollTypes sType)
        {
            // With a null root nothing is stored, which leaves the contents, bounds and
            // m_scrollRoot unset.
            if (scrollRoot == null)
            {
                return;
            }
            m_scrollType = sType;

            m_scrollRoot = scrollRoot;
            m_contents = contents;
            m_spacing = DEFAULT_SPACING;
            m_initRootPos = m_scrollRoot.localPosition;
            _SetSpacing();
        }

        /// <summary>
        /// Content i sits at i * spacing along the axis, negative for RIGHT_TO_LEFT and
        /// TOP_TO_BOTTOM. For the first three types the range spans (n - 1) spacings, so moving the
        /// root within it brings each item in turn to the rest position.
        /// </summary>
        void _SetSpacing()
        {
            if (m_contents == null)
            {
                return;
            }
            
            if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT)
            {
                // For example, 4 items, spacing 116 and rest x 0 give min -348 and max 0. With an
                // empty array, min ends above max.
                m_minPos = (m_contents.Length - 1) * -m_spacing + m_initRootPos.x;
                m_maxPos = m_initRootPos.x;
            }
            else if (m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
            {
                m_minPos = m_initRootPos.x;
                m_maxPos = (m_contents.Length - 1) * m_spacing + m_initRootPos.x;
            }
            else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
            {
                m_minPos = (m_contents.Length - 1) * -m_spacing + m_initRootPos.y;
                m_maxPos = m_initRootPos.y;
            }
            else if (m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
            {
                m_minPos = m_initRootPos.y;
                // For this type only, the upper bound is lowered by a further fixed amount.
                m_maxPos = (m_contents.Length - 1) * m_spacing + m_initRootPos.y - 477.244f;
            }

            for (int i = 0; i < m_contents.Length; ++i)
            {
                // Reparenting makes each item move with the root, and the positions below are
                // local to it.
                m_contents[i].parent = m_scrollRoot;
                if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT)
                {
                    m_contents[i].localPosition = Vector3.right * i * m_spacing;
                }
                else if (m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
                {
                    m_contents[i].localPosition = Vector3.right * i * -m_spacing;
                }
                else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
                {
                    m_contents[i].localPosition = Vector3.up * i * m_spacing;
                }
                else if (m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
                {
                    m_contents[i].localPosition = Vector3.up * i * -m_spacing;
                }
            }
        }

        void _OnVelocityZero()
        {
            if (m_deleg != null)
            {
                m_deleg();
            }
        }

        /// <summary>
        /// Applies one frame of velocity to the local position along the axis. Clamping to the
        /// bounds happens only while auto-centering, so flicks may overshoot and are pulled back on
        /// later idle frames.
        /// </summary>
        void _MoveScroller()
        {
            if (m_scrollRoot == null)
            {
                return;
            }
            Vector3 newPos = Vector3.zero;
            if (m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
            {
                newPos = m_scrollRoot.transform.localPosition + m_velocity * Vector3.right;
                // Retain position if outside of diapozone
                if (m_isFromAutoCenter)
                {
                    if (newPos.x  < m_minPos)
                    {
                        newPos.x  = m_minPos;
                    }
                    else if (newPos.x  > m_maxPos)
                    {
                        newPos.x  = m_maxPos;
                    }
                }
                
            }
            else if (m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
            {
                newPos = m_scrollRoot.transform.localPosition + m_velocity * Vector3.up;
                // Retain position if outside of diapozone
                if (m_isFromAutoCenter)
                {
                    if (newPos.y < m_minPos)
                    {
                        newPos.y = m_minPos;
                    }
                    else if (newPos.y > m_maxPos)
                    {
                        newPos.y = m_maxPos;
                    }
                }
            }
            m_scrollRoot.transform.localPosition = newPos;
            
        }

        #endregion
    }
}
