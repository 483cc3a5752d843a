using UnityEngine;


namespace PRIRORA.Animation
{
    /// <summary>
    /// This class ANIMATES NUMBERS!!!
    /// </summary>
    public class AnimationBehavior
    {
        // Types of animation behavior that will played.
        public enum Type
        {
            Once = 0,   // Only one-time animation that starts then ends.
            Loop,       // Constant animation that just keeps on going.

            Size,       //Make sure to not user this as an argument. That's only here for the codes.
        };

        // State of the animation. Important to determine if data is safe to call.
        private enum State
        {
            Initialize = 0, // Before it started(setting up data).
            Animating,      // This the animation phase.
            Paused,
            Ending,         // Data preperation for finish state.
            Finished,       // When animation is finished.

            Size,           //Make sure to not user this as an argument. That's only here for the codes.
        };

        public delegate void Action();      // Used for Begining. Thinking some event trigger can happen here.
        public delegate void Frame(float dt);        // Used for Updating. Thinking an axis of an object maybe?

        // member variables
        public float duration;              // Duration of an Animation

        public Action onBegin;         // Variable of a function(called delegates).
        public Action onEnd;           // Function for when the animation reaches it's end. 
        public Frame onUpdate;         // Function to call when the update is still in progress
        public Action onTerminate;     // Function to call when the Animation is terminated(Happened with removing Animation)
                                              // Update will always keep on called if it's looping type.
        

        //private member variables
        private float m_timer;              // Common variable to be used in an animation.
        private Type m_type = Type.Size;        //Size to check if it's been set properly.
        private State m_state = State.Size;     // Using as flag to determine the state of the AnimationBehavior.

        // default constructor.
        public AnimationBehavior(Type type = Type.Once)
        {
            m_timer = 0;
            m_type = type;

            m_state = State.Initialize;
        }


        // accessors
        public bool IsFinished
        {
            get
            {
                return m_state == State.Finished;
            }
        }

        public bool IsAnimating
        {
            get
            {
                return m_state == State.Animating;
            }
        }

        public bool IsLooping
        {
            get
            {
                return m_type == Type.Loop;
            }
        }


        // Animation based functions
        // called once in the AnimationManager's Update
        public void Update(float dt)
        {
            switch(m_state)
            {
                case State.Initialize:

                    if(onBegin != null)
                        onBegin();

                    m_state = State.Animating;
                    break;
                case State.Animating:

                    if(onUpdate != null)
                        onUpdate(dt);

                    switch (m_type)
                    {
                        case Type.Once:
                            m_timer += dt;
                            if(m_timer >= duration)
                            {
                                m_state = State.Ending;
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case State.Ending:

                    if(onEnd != null)
                        onEnd();

                    m_state = State.Finished;
                    break;
                default:
                    break;
            }
        }

        // Pause the animation
        public void Pause()
        {
            m_state = State.Paused;
        }


        // Unpause the animation by putting it back into the animating state.
        public void Resume()
        {
            m_state = State.Animating;
        }

        // States that will finish the animation, wherever it's state might be.
        public void Finish(bool willCallUpdate = true)
        {
            if (onUpdate != null && willCallUpdate)
                onUpdate(duration - m_timer);

            if (onEnd != null)
                onEnd();

            m_state = State.Finished;
        }

        public void Delete()
        {
            m_state = State.Finished;
        }
    }
}
