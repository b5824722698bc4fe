using System;
using testprogram.testitem;

namespace parameters
{
    /// <summary>
    /// The controller's parameter set, as read from and written to the device: the words of
    /// the parameter block that ControllerGetParams read last.
    /// </summary>
    public class Parameters : IDisposable
    {
        private int[] m_Words;

        public Parameters()
        {
            m_Words = new int[0];
        }

        public void Dispose()
        {
        }

        public bool isEmpty()
        {
            return m_Words.Length == 0;
        }

        public void clear()
        {
            m_Words = new int[0];
        }

        public void setWords(int[] p_Words)
        {
            m_Words = p_Words;
        }

        /// <summary>
        /// The device's USB VID in the parameter block; 0 when no block has been read.
        /// </summary>
        public uint getMyUsbVid()
        {
            return getWord((int)XMLS.USB_VID);
        }

        public uint getMyUsbPid()
        {
            return getWord((int)XMLS.USB_PID);
        }

        private uint getWord(int p_Index)
        {
            return p_Index < m_Words.Length ? (uint)m_Words[p_Index] : 0;
        }
    }

    public class HeadedParameters
    {
    }
}
