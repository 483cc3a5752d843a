/*
 * Shows a string on a TextMesh, breaking lines so the rendered text stays left of Right, and can
 * reveal it one character at a time. SetText writes the string and wraps it by measuring renderer
 * bounds. In TYPE_WRITER mode it then moves the wrapped result into m_targetText and empties the
 * mesh. Update grows the visible prefix, and SkipAnimation shows the full text at once.
 */
using UnityEngine;

namespace PRIRORA.UI
{
    public class UIText : UIElement
    {
        public enum AnimType
        {
            TYPE_WRITER,
            NONE
        }

        /// <summary>
        /// Seconds of scaled time between revealed characters, so a larger value makes typing
        /// slower.
        /// </summary>
        private const float ANIM_SPEED = .01f;

        private TextMesh m_tMesh;
        private string m_targetText = string.Empty;
        private int m_currCharIndex;
        private float m_animTimer;
        private AnimType m_currAnim = AnimType.NONE;

        /// <summary>
        /// Multiplies dt in Update, so 2 halves the delay per character and 0 stops the typing.
        /// </summary>
        private float m_speedFactor = 1f;

        public UIText(Transform trans, AnimType aType = AnimType.NONE) : base(trans, null)
        {
            _Initialize(trans);
            m_currAnim = aType;
        }


        public string text
        {
            get
            {
                if (m_tMesh != null)
                {
                    return m_tMesh.text;
                }
                return string.Empty;
            }
            set
            {
                SetText(value);
            }
        }

        public bool IsAnimationDone
        {
            get
            {
                if (m_tMesh != null)
                {
                    // Compares lengths only, which works because while typing the mesh holds a
                    // prefix of the target.
                    return (m_tMesh.text.Length == m_targetText.Length);
                }
                return true;
            }
        }

        public float SpeedFactor { set { m_speedFactor = value; } }


        public void SetText(string newText)
        {
            if (m_tMesh != null)
            {
                m_tMesh.text = newText;
            }
            // Wrapping runs before the typewriter split, so line breaks are fixed up front and
            // words do not jump lines while being typed.
            _WrapText();
            if (m_currAnim == AnimType.TYPE_WRITER)
            {
                m_targetText = m_tMesh.text;
                m_tMesh.text = string.Empty;
                m_animTimer = 0;
                m_currCharIndex = 0;
            }
        }

        public void SkipAnimation()
        {
            switch (m_currAnim)
            {
                case AnimType.TYPE_WRITER:
                    m_tMesh.text = m_targetText;
                    break;
                default:
                    break;
            }
        }

        public override void Update(float dt)
        {
            switch (m_currAnim)
            {
                case AnimType.TYPE_WRITER:
                    if (IsAnimationDone)
                    {
                        break;
                    }
                    // At most one character is revealed per call and any surplus time carries
                    // over: at speed 1 and dt 0.016 the timer reaches 0.016, drops to 0.006 and
                    // shows one character, then the next frame reaches 0.022, drops to 0.012 and
                    // shows another.
                    m_animTimer += dt * m_speedFactor;
                    if (m_animTimer > ANIM_SPEED)
                    {
                        m_animTimer -= ANIM_SPEED;
                        m_currCharIndex++;
                        m_tMesh.text = m_targetText.Substring(0, m_currCharIndex);
                    }
                    break;
            }
        }

        void _Initialize(Transform trans)
        {
            if (trans == null)
            {
                return;
            }
            m_tMesh = trans.GetComponent<TextMesh>();
            if (m_tMesh == null)
            {
                Debug.LogWarning("UIText requires a TextMesh component");
                return;
            }
        }

        void _WrapText()
        {
            if (m_tMesh == null)
            {
                return;
            }
            // Rebuilds the string word by word, and at each space puts the text so far into the
            // mesh so its right edge can be measured against Right.
            string newText = m_tMesh.text;
            string finalString = string.Empty;
            for (int i = 0; i < newText.Length; ++i)
            {
                string res = finalString + newText[i];

                if (newText[i] == ' ')
                {
                    m_tMesh.text = res;

                    if (m_tMesh.renderer.bounds.max.x > Right)
                    {
                        // The word just finished crossed the edge, so the space before it becomes
                        // a newline: "aa bb" turns into "aa\nbb". A first word with no earlier
                        // space is left alone.
                        int spaceInd = finalString.LastIndexOf(" ");
                        if (spaceInd != -1)
                        {
                            finalString = finalString.Substring(0, spaceInd) + "\n" + finalString.Substring(spaceInd + 1);
                        }
                    }
                    finalString += " ";
                }
                else
                {
                    finalString += newText[i];
                }
            }

            // The last word has no trailing space, so it gets one more check here.
            m_tMesh.text = finalString;
            if (m_tMesh.renderer.bounds.max.x > Right)
            {
                int spaceInd = finalString.LastIndexOf(" ");
                if (spaceInd > 0)
                {
                    m_tMesh.text = finalString.Substring(0, spaceInd) + "\n" + finalString.Substring(spaceInd + 1);
                }
                else
                {
                    m_tMesh.text = finalString;
                }
            }
        }

    }


}
