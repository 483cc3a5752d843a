/*
 * Drives a draggable handle that works either as a scroll bar bound to a UIScroller or as a
 * standalone slider split into numbered segments. The handle's range [minPos, maxPos] is held as
 * an offset m_modPos and a length m_maxPos, so a 0..1 fraction maps to perc * m_maxPos - m_modPos.
 * Update first runs _DetectTouch, which turns a drag on the handle into a new scroller
 * PositionPercentage or a new handle position and segment. It then places the handle from the
 * scroller and finally handles a press on the optional jump area. Segment changes are reported
 * through the delegate as a zero-based index.
 */
using UnityEngine;

namespace PRIRORA.UI
{
    public class UIScrollerButton : UIElement
    {
        public delegate void OnChangeSegment(int newPageIndex);

        private UIScroller m_toFollow;
        private float m_modPos;
        private float m_maxPos;
        private bool m_isScrolling;
        private int m_currSegment = 1;
        private float m_segmentLength;
        private int m_segments;
        private OnChangeSegment m_changeSegDeleg;
        private UIElement m_jumpClick;

        /// <summary>
        /// m_maxPos holds the range length. For example, min -50 and max 150 give m_modPos 50 and
        /// length 200, so fraction 0.25 maps to 0.25 * 200 - 50 = 0.
        /// </summary>
        public UIScrollerButton(Transform trans, float minPos, float maxPos, UIScroller s) : base(trans, null)
        {
            m_toFollow = s;
            m_modPos = -minPos;
            m_maxPos = maxPos + m_modPos;
        }

        public int Segments
        {
            set
            {
                // Forces at least two segments, whose points sit at multiples of 1 / (segments -
                // 1). For example, 5 segments give 0, 0.25, 0.5, 0.75 and 1. The upper clamp uses
                // the range length.
                m_segments = Mathf.Clamp(value, 2, (int)m_maxPos);
                m_segmentLength = 100f / (m_segments - 1) / 100f;
            }
        }

        public int CurrentSegment
        {
            get { return m_currSegment; }
            set
            {
                // One-based, like the values from _GetSegmentNum. The delegate receives this value
                // minus one.
                m_currSegment = Mathf.Clamp(value, 1, m_segments);
            }
        }

        public OnChangeSegment ChangeSegmentDelegate { set { m_changeSegDeleg = value; } }
        public Transform JumpClickTrans { set { m_jumpClick = new UIElement(value, null); } }

        /// <summary>
        /// Placing the handle from the scroller runs after _DetectTouch, so a drag that just wrote
        /// PositionPercentage is read back, already clamped, in the same frame.
        /// </summary>
        public override void Update(float dt)
        {
            _DetectTouch(dt);
            if (m_toFollow != null)
            {
                float perc = m_toFollow.PositionPercentage;
                Vector3 pos = transform.position;
                if (m_toFollow.sType == UIScroller.ScrollTypes.LEFT_TO_RIGHT || m_toFollow.sType == UIScroller.ScrollTypes.RIGHT_TO_LEFT)
                {
                    pos.x = perc * m_maxPos - m_modPos;
                }
                else if (m_toFollow.sType == UIScroller.ScrollTypes.BOTTOM_TO_TOP || m_toFollow.sType == UIScroller.ScrollTypes.TOP_TO_BOTTOM)
                {
                    pos.y = perc * m_maxPos - m_modPos;
                }
                transform.position = pos;
            }

            //pairing of texts with slider position
            if (!m_isScrolling)
            {
                if (m_jumpClick != null && TapHandler.TouchCount == 1)
                {
                    TapHandler.Touch t = TapHandler.GetTouch(0);
                    Vector3 p = UILib.ScreenToWorldPos(t.position);
                    if (t.phase == TouchPhase.Began)
                    {
                        if (!m_jumpClick.IsHit(p))
                        {
                            return; 
                        }


                        if (m_segments > 0)
                        {
                            // The fraction uses only the touch's x, even for a vertical scroller.
                            // It is the touch's offset from Center added to the handle position,
                            // shifted by m_modPos and divided by the range length.
                            float newPerc = (p.x - Center.x + transform.position.x + m_modPos) / (m_maxPos);
                            int newSeg = _GetSegmentNum(newPerc);
                            if (newSeg != m_currSegment)
                            {
                                m_currSegment = newSeg;
                                if (m_changeSegDeleg != null)
                                {
                                    m_changeSegDeleg((m_currSegment - 1));
                                    // Setting m_isScrolling makes later frames of this touch drag
                                    // the handle in _DetectTouch. It is set only when a delegate
                                    // exists.
                                    m_isScrolling = true;
                                }
                            }
                        }


                    }
                    
                }
            }
        }

        /// <summary>
        /// Decides whether the handle is being dragged and applies the drag. m_isScrolling stays
        /// set until the touch count is no longer one.
        /// </summary>
        void _DetectTouch(float dt)
        {
            Vector3 touchPos = Vector3.zero;
            if (TapHandler.TouchCount != 1)
            {
                m_isScrolling = false;
            }
            else
            {
                TapHandler.Touch touch = TapHandler.GetTouch(0);
                touchPos = UILib.ScreenToWorldPos(touch.position);

                // A drag starts only from a press on the handle, and a miss returns before any
                // placement.
                if ((touch.phase == TouchPhase.Began) && !m_isScrolling)
                {
                    if (!IsHit(touchPos))
                    {
                        return;
                    }
                    m_isScrolling = true;
                }
            }

            // A drag on the followed scroller takes priority and cancels the handle drag.
            if (m_toFollow != null && m_toFollow.IsActive)
            {
                m_isScrolling = false;
            }

            if (!m_isScrolling)
            {
                // A standalone slider at rest snaps to its current segment's point. For example,
                // segment 3 of 5 gives fraction 0.5.
                if (m_toFollow == null && (m_segments > 0))
                {
                    float perc = (m_currSegment - 1) * m_segmentLength;
                    Vector3 pos = transform.position;
                    pos.x = (perc * m_maxPos) - m_modPos;
                    transform.position = pos;
                }
                return;
            }

            if (m_toFollow != null)
            {
                float perc = m_toFollow.PositionPercentage;
                if (m_toFollow.sType == UIScroller.ScrollTypes.LEFT_TO_RIGHT || m_toFollow.sType == UIScroller.ScrollTypes.RIGHT_TO_LEFT)
                {
                    perc = (touchPos.x - Center.x + transform.position.x + m_modPos) / (m_maxPos);
                }
                else if (m_toFollow.sType == UIScroller.ScrollTypes.BOTTOM_TO_TOP || m_toFollow.sType == UIScroller.ScrollTypes.TOP_TO_BOTTOM)
                {
                    perc = (touchPos.y - Center.y + transform.position.y + m_modPos) / (m_maxPos);
                }

                // The scroller's setter clamps to 0..1 and stops its velocity, and Update then
                // repositions the handle from it.
                m_toFollow.PositionPercentage = perc;
            }
            else
            {
                float perc = (touchPos.x - Center.x + transform.position.x + m_modPos) / (m_maxPos);
                Vector3 pos = transform.position;
                pos.x = (perc * m_maxPos) - m_modPos;
                // Keeps the handle within the minPos and maxPos given to the constructor.
                if (pos.x < -m_modPos)
                {
                    pos.x = -m_modPos;
                }
                else if (pos.x > (m_maxPos - m_modPos))
                {
                    pos.x = m_maxPos - m_modPos;
                }

                //pairing of texts with slider position
                if (m_segments > 0)
                {
                    // The segment comes from the unclamped touch fraction, so dragging past an end
                    // still selects the end segment.
                    perc = (touchPos.x - Center.x + transform.position.x + m_modPos) / (m_maxPos);
                    int newSeg = _GetSegmentNum(perc);
                    if (newSeg != m_currSegment)
                    {
                        m_currSegment = newSeg;
                        if (m_changeSegDeleg != null)
                        {
                            m_changeSegDeleg((m_currSegment - 1));
                        }
                    }
                }
                

                transform.position = pos;
            }
        }

        /// <summary>
        /// Returns the one-based index of the segment point nearest currPerc, with ties going to
        /// the lower one. For example, 5 segments and 0.6 give diffs 0.6, 0.35, 0.1, 0.15 and 0.4,
        /// so the result is 3. With no segments it returns 1.
        /// </summary>
        int _GetSegmentNum(float currPerc)
        {
            int retVal = 1;
            float minVal = m_maxPos;
            for (int i = 0; i < m_segments; ++i)
            {
                float item = i * m_segmentLength;
                float diff = Mathf.Abs(currPerc - item);
                if (diff < minVal)
                {
                    retVal = i + 1;
                    minVal = diff;
                }
            }
            return retVal;
        }
    }
}
