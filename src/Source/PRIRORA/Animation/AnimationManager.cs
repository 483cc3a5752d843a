/*
 * Keeps a list of AnimationBehavior objects and advances each live one on every update tick. When
 * an animation reports it is finished, its slot is set to null, and AddAnimation refills the first
 * null slot before growing the list. Adding and updating do nothing until initialization has
 * created the list, or after disposal has cleared it. Disposal runs each live animation's
 * onTerminate callback before dropping the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.Animation
{
    public class AnimationManager : Manager
    {
        #region Declarations

        /// <summary>
        /// Finished animations leave null holes instead of being removed, so indices never shift
        /// while _Update is iterating.
        /// </summary>
        private List<AnimationBehavior> m_animationList;
        private bool m_hasInitialized;
        #endregion

        #region Public Methods

        public AnimationManager() { }

        #endregion

        #region Protected Methods

        protected override void _Initialize(params object[] param)
        {
            m_animationList = new List<AnimationBehavior>();
            m_hasInitialized = true;
        }

        protected override bool _HasInitialized()
        {
            return m_hasInitialized;
        }

        protected override void _Update(float dt)
        {
            if (m_animationList == null)
            {
                return;
            }

            for (int i = 0; i < m_animationList.Count; ++i)
            {
                if (m_animationList[i] != null)
                {
                    m_animationList[i].Update(dt);

                    if (m_animationList[i].IsFinished)
                    {
                        // Nulling the slot instead of calling RemoveAt keeps the loop index valid,
                        // and the slot becomes reusable by AddAnimation.
                        m_animationList[i] = null;
                    }
                }
            }    
        }

        protected override void _Pause()
        {
            PauseAllAnimations();
        }

        protected override void _Unpause()
        {
            ResumeAllAnimations();
        }

        protected override void _Dispose()
        {
            if (m_animationList == null)
            {
                return;
            }

            for (int i = 0; i < m_animationList.Count; ++i)
            {
                if (m_animationList[i] == null)
                {
                    continue;
                }

                if (m_animationList[i].onTerminate != null)
                {
                    m_animationList[i].onTerminate();
                }

                // RemoveAt shifts later items down one place, so the decrement below makes the
                // next pass recheck the same index.
                m_animationList.RemoveAt(i);
                --i;
            }

            m_animationList = null;
        }

        #endregion

        #region Custom Animation Methods

        public void AddAnimation(AnimationBehavior animation)
        {
            if (m_animationList == null)
            {
                return;
            }

            // For [A, null, B] this returns 1, so the new animation fills index 1. For [A, B] it
            // returns -1, so the animation is appended.
            int slot = _GetAvailableSlot();
            if (slot == -1)
            {
                m_animationList.Add(animation);
                return;
            }

            m_animationList[slot] = animation;
        }

        public void PauseAllAnimations()
        {
            for (int i = 0; i < m_animationList.Count; ++i)
            {
                if (m_animationList[i] != null)
                {
                    m_animationList[i].Pause();
                }
            }
        }

        public void ResumeAllAnimations()
        {
            for (int i = 0; i < m_animationList.Count; ++i)
            {
                if (m_animationList[i] != null)
                {
                    m_animationList[i].Resume();
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Linear scan that returns the first null index, or -1 when every slot is occupied.
        /// </summary>
        private int _GetAvailableSlot()
        {
            for (int i = 0; i < m_animationList.Count; ++i)
            {
                if (m_animationList[i] == null)
                {
                    return i;
                }
            }

            return -1;
        }

        #endregion
    }  
}
