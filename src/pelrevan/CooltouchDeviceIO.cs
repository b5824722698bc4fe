using System;
using System.Runtime.InteropServices;
using UsbHid;

namespace pelrevan
{
    /// <summary>
    /// Command block of the controller's DSP.
    /// </summary>
    public unsafe struct DspCmdStruct
    {
        public byte START;
        public byte CMD;
        public byte LEN;
        public fixed sbyte PM[2];
    }

    public partial class CooltouchDevice
    {
        public void ControllerSendCommand(usbHidCommunication hHidComm, byte cmd, ushort val)
        {
            throw new NotImplementedException();
        }

        public byte[] ControllerGetBuffer(ref bool p_Status)
        {
            throw new NotImplementedException();
        }

        public void readFeatureReport()
        {
            throw new NotImplementedException();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerUpdateStatus()
        {
            throw new NotImplementedException();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool updateImageData()
        {
            throw new NotImplementedException();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerGetTouches(TouchesContainer p_Touches)
        {
            throw new NotImplementedException();
        }

        public int ControllerGetTouchesAndPens(TouchesContainer p_Touches, PensContainer p_Pens)
        {
            throw new NotImplementedException();
        }

        public int CalibrationOnGoing()
        {
            throw new NotImplementedException();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerGetParams()
        {
            throw new NotImplementedException();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerSendParams()
        {
            throw new NotImplementedException();
        }

        public int Vnd_Check_HashCode()
        {
            throw new NotImplementedException();
        }
    }
}
