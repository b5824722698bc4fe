using System;

namespace parameters
{
    /// <summary>
    /// The controller's parameter set, as read from and written to the device.
    /// </summary>
    public class Parameters : IDisposable
    {
        public Parameters()
        {
        }

        public void Dispose()
        {
        }

        public bool isEmpty()
        {
            throw new NotImplementedException();
        }

        public void clear()
        {
            throw new NotImplementedException();
        }

        public uint getMyUsbVid()
        {
            throw new NotImplementedException();
        }

        public uint getMyUsbPid()
        {
            throw new NotImplementedException();
        }
    }

    public class HeadedParameters
    {
    }
}
