/*
 * Pairs a performance-counter reading with a fixed-size array of touch samples, sized at
 * construction to the given count or to 60 by default. Only the first element is explicitly
 * cleared. Disposing drops the array reference, after which touches returns null.
 */
using System;

namespace pelrevan
{
    public class TimeAndTouches : IDisposable
    {

        private long m_PerfCounter;
        private OneTouch[] m_Touches;

        /// <summary>
        /// p_nMax must be at least 1. With 0 the array is empty, and the write to element 0 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public TimeAndTouches(ushort p_nMax)
        {
            m_Touches = new OneTouch[p_nMax];

            m_Touches[0].ID = 0;
            m_Touches[0].t = 0;
            m_Touches[0].x = 0.0f;
            m_Touches[0].xu = 0;
            m_Touches[0].y = 0.0f;
            m_Touches[0].yu = 0;
            m_Touches[0].z = 0;
            m_Touches[0].tipsw = false;
            m_Touches[0].drawn = false;

            m_PerfCounter = 0;
            
        }

        public TimeAndTouches()
        {
            m_Touches = new OneTouch[60];

            m_Touches[0].ID = 0;
            m_Touches[0].t = 0;
            m_Touches[0].x = 0.0f;
            m_Touches[0].xu = 0;
            m_Touches[0].y = 0.0f;
            m_Touches[0].yu = 0;
            m_Touches[0].z = 0;
            m_Touches[0].tipsw = false;
            m_Touches[0].drawn = false;

            m_PerfCounter = 0;

        }

        public long PerfCounter
        {
            get
            {
                return (m_PerfCounter);
            }

            set
            {
                m_PerfCounter = value;
            }
        }


        /// <summary>
        /// Returns the live array, not a copy, so writes through it change this object's samples.
        /// </summary>
        public OneTouch[] touches
        {
            get
            {
                return (m_Touches);
            }

            set
            {
                m_Touches = value;
            }
        }

        private void ReleaseTouches()
        {
            if (m_Touches != null)
            { 
                m_Touches = null;
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                ReleaseTouches();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
