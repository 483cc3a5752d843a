using System.Collections;
using System.Collections.Generic;

namespace PRIRORA.Collections
{
    /// <summary>
    /// A regular queue but allows elements to be 
    /// assigned priorities to prioritize retrievel.
    /// </summary>
    public class IntPriorityQueue<T>
    {
        #region Declarations

        /// <summary>
        /// Queue/List of PriorityNodes.
        /// </summary>
        protected List<PriorityNode> m_contents;

        /// <summary>
        /// Datatype used to store the priority value and the content as
        /// a pair.
        /// </summary>
        protected struct PriorityNode
        {
            public int priority;
            public T content;

            public PriorityNode(T content, int priority)
            {
                this.priority = priority;
                this.content = content;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Default Constructor. Initializes the content.
        /// </summary>
        public IntPriorityQueue()
        {
            m_contents = new List<PriorityNode>();
        }

        /// <summary>
        /// Returns the number of elements in the queue.
        /// If invalid queue, returns zero.
        /// </summary>
        public int Count
        {
            get { return m_contents == null ? 0 : m_contents.Count; }
        }


        /// <summary>
        /// Queue access using index.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (m_contents == null)
                {
                    return default(T);
                }
                else
                {
                    return m_contents[index].content;
                }
            }
        }

        /// <summary>
        /// Enqueue the value to the queue following
        /// the priority. Negative priority values are not allowed.
        /// </summary>
        public void Enqueue(T value, int priority = int.MaxValue)
        {
            if (priority < 0 || m_contents == null)
            {
                return;
            }

            PriorityNode Node = new PriorityNode(value, priority);

            for (int i = 0; i < m_contents.Count; ++i)
            {
                if (Node.priority < m_contents[i].priority)
                {
                    m_contents.Insert(i, Node);
                    return;
                }
            }

            m_contents.Add(Node);
        }

        /// <summary>
        /// Retrieve the element with the highest priority,
        /// ties are broken by FIFO.
        /// </summary>
        public T Dequeue()
        {
            if (m_contents == null || m_contents.Count == 0)
            {
                return default(T);
            }

            PriorityNode Node = m_contents[0];
            m_contents.RemoveAt(0);
            return Node.content;
        }

        /// <summary>
        /// Remove all elements in queue.
        /// </summary>
        public void Clear()
        {
            if (m_contents == null || m_contents.Count == 0)
            {
                return;
            }

            m_contents.Clear();
        }

        #endregion
    }
}
