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

    /// <summary>
    /// Commands and reports of the controller. Commands go out in the feature report 0xC2 as
    /// [0xC2, cmd, val lo, val hi, args]; a reply comes back in the same feature report. The read
    /// command 0x01 (val 0x009F) names a data set in byte 4 and a chunk in byte 5, and the reply
    /// starts [0xC2, set]. Touches come in input reports [0x01, records, time lo, time hi, count],
    /// each record a status byte (bit 0 tip switch, the contact id above reportBitID) and X, Y.
    /// </summary>
    public partial class CooltouchDevice
    {
        private const byte TOUCH_REPORT_ID = 0x01;
        private const byte DATASET_IDENTITY = 0x01;
        private const byte DATASET_STATUS = 0x02;
        private const byte DATASET_IMAGE = 0x03;
        private const byte DATASET_PARAMS = 0x04;
        private const byte DATASET_SECURITY_KEY = 0x05;
        public const byte CMD_SOFT_RESET = 0xA0;
        public const byte CMD_CALIBRATION = 0xA2;
        public const byte CMD_IMAGE_SOURCE = 0xA3;
        public const byte CMD_WRITE_PARAM = 0xA4;
        public const byte CMD_FLASH_MODE = 0xA6;
        public const byte CMD_TOUCH = 0xA7;
        public const byte CMD_RESTART = 0xA9;
        public const byte CMD_POPMASK = 0xAA;
        public const byte CMD_UART_LINK_TEST = 0xB0;
        public const byte CMD_BRIDGE_LINK_TEST = 0xB1;
        public const byte CMD_SERIAL_NUMBER = 0xB4;
        public const ushort SN_TOUCH = 0;
        public const ushort SN_SYSTEM = 1;
        public const ushort SN_KEY = 2;

        /// <summary>
        /// Sends cmd with the 16-bit val. Returns false when the device refuses it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerSendCommand(usbHidCommunication hHidComm, byte cmd, ushort val)
        {
            return SendFeature(hHidComm, cmd, (byte)val, (byte)(val >> 8));
        }

        internal static bool SendFeature(usbHidCommunication hHidComm, params byte[] p_Bytes)
        {
            byte[] feature = new byte[hHidComm.getFeatureByteLength()];
            if (feature.Length <= p_Bytes.Length)
                return false;
            feature[0] = 0xC2;
            Array.Copy(p_Bytes, 0, feature, 1, p_Bytes.Length);
            return hHidComm.hid_set_feature(feature);
        }

        internal static byte[] GetFeature(usbHidCommunication hHidComm, ref bool p_Status)
        {
            byte[] feature = new byte[hHidComm.getFeatureByteLength()];
            p_Status = feature.Length > 1;
            if (p_Status)
            {
                feature[0] = 0xC2;
                p_Status = hHidComm.hid_get_feature(feature);
            }
            return p_Status ? feature : new byte[0];
        }

        /// <summary>
        /// The reply of the last command, report id first; empty when it can't be read.
        /// </summary>
        public byte[] ControllerGetBuffer(ref bool p_Status)
        {
            return GetFeature(m_HidTouch, ref p_Status);
        }

        /// <summary>
        /// Reads one chunk of a data set; empty when the device refuses it.
        /// </summary>
        private static byte[] ReadDataSet(usbHidCommunication hHidComm, byte p_Set, byte p_Chunk)
        {
            bool status = SendFeature(hHidComm, 0x01, 0x9F, 0x00, p_Set, p_Chunk);
            byte[] reply = status ? GetFeature(hHidComm, ref status) : new byte[0];
            return (status && reply[1] == p_Set) ? reply : new byte[0];
        }

        /// <summary>
        /// Reads a data set of 16-bit words sent in chunks [0xC2, set, chunk, n, total lo, total
        /// hi, n words]; null when a chunk can't be read.
        /// </summary>
        private static int[] ReadWords(usbHidCommunication hHidComm, byte p_Set, bool p_Signed)
        {
            int[] words = null;
            int count = 0;
            for (byte chunk = 0; words == null || count < words.Length; chunk++)
            {
                byte[] reply = ReadDataSet(hHidComm, p_Set, chunk);
                if (reply.Length == 0 || reply[2] != chunk)
                    return null;
                if (words == null)
                    words = new int[reply[4] | reply[5] << 8];
                for (int i = 0; i < reply[3] && count < words.Length; i++, count++)
                {
                    ushort word = (ushort)(reply[6 + 2 * i] | reply[7 + 2 * i] << 8);
                    words[count] = p_Signed ? (short)word : word;
                }
            }
            return words;
        }

        /// <summary>
        /// Programs the serial number p_Which (SN_TOUCH, SN_SYSTEM or SN_KEY) with the text
        /// p_SerialNumber. Returns false when the device refuses it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerSendSerialNumber(ushort p_Which, string p_SerialNumber)
        {
            byte[] text = System.Text.Encoding.ASCII.GetBytes(p_SerialNumber);
            byte[] command = new byte[4 + text.Length];
            command[0] = CMD_SERIAL_NUMBER;
            command[1] = (byte)p_Which;
            command[3] = (byte)text.Length;
            text.CopyTo(command, 4);
            return SendFeature(m_HidTouch, command);
        }

        /// <summary>
        /// Reads the identity: firmware id, hardware id, serial number, the password of the
        /// editor, the panel size (CS x CD) of the image and the touch serial number.
        /// </summary>
        public void readFeatureReport()
        {
            byte[] reply = ReadDataSet(m_HidTouch, DATASET_IDENTITY, 0);
            if (reply.Length < 26)
                return;
            firmwareId = BitConverter.ToUInt32(reply, 2);
            hardwareId = BitConverter.ToUInt32(reply, 6);
            serialNo = BitConverter.ToUInt32(reply, 10);
            m_DefinedPSW = new byte[8];
            Array.Copy(reply, 14, m_DefinedPSW, 0, 8);
            FrameWidth = reply[22];
            FrameHeight = reply[23];
            m_SignedImg = reply[24];
            TouchSerialNumberForVendorDefined = System.Text.Encoding.ASCII.GetString(reply, 26, Math.Min(reply[25], reply.Length - 26));
            FirstCS = 0;
            LastCS = (ushort)(FrameWidth - 1);
            FirstCD = 0;
            LastCD = (ushort)(FrameHeight - 1);
        }

        /// <summary>
        /// Stops the touch reports and closes the links to the device.
        /// </summary>
        public void ControllerDetach()
        {
            m_HidTouch.AbordThread();
            m_HidTouch.detachUsbDevice();
            m_HidCustom.detachUsbDevice();
            closeRandomAccessParameters();
        }

        /// <summary>
        /// Reads the status flags, in the order of the Status_ fields from bit 0, the reset counter
        /// and the image source.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerUpdateStatus()
        {
            byte[] reply = ReadDataSet(m_HidTouch, DATASET_STATUS, 0);
            if (reply.Length < 7)
                return false;
            int flags = reply[2] | reply[3] << 8;
            Status_SoftReset = (flags & 0x0001) != 0;
            Status_ParameterMode = (flags & 0x0002) != 0;
            Status_FlashMode = (flags & 0x0004) != 0;
            Status_UpdateFW = (flags & 0x0008) != 0;
            Status_UpdatePFlash = (flags & 0x0010) != 0;
            Status_UpdateRefImg = (flags & 0x0020) != 0;
            Status_RetrievePFlash = (flags & 0x0040) != 0;
            Status_RetrieveRefImg = (flags & 0x0080) != 0;
            Status_RetrieveVCFlash = (flags & 0x0100) != 0;
            Status_AlgoEnable = (flags & 0x0200) != 0;
            Status_CalibrationFull = (flags & 0x0400) != 0;
            Status_CalibrationAuto = (flags & 0x0800) != 0;
            Status_TouchesDetected = (flags & 0x1000) != 0;
            Status_ResetCounter = reply[4];
            Status_ImgSource = (ushort)(reply[5] | reply[6] << 8);
            return true;
        }

        /// <summary>
        /// 1 while a calibration runs, 0 when none does, -1 when the status can't be read.
        /// </summary>
        public int CalibrationOnGoing()
        {
            if (!ControllerUpdateStatus())
                return -1;
            return (Status_CalibrationFull || Status_CalibrationAuto) ? 1 : 0;
        }

        /// <summary>
        /// Reads the frame of the selected image source into m_Image.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool updateImageData()
        {
            int[] image = ReadWords(m_HidTouch, DATASET_IMAGE, m_SignedImg != 0);
            if (image == null)
                return false;
            m_Image = image;
            if (EventNewImage != null)
                EventNewImage(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Takes the last touch report, if one came in since the last read, into p_Touches: record
        /// r goes to slot r, with its contact id in ID (0 for an empty record).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool ControllerGetTouches(TouchesContainer p_Touches)
        {
            int length = m_HidTouch.getInBufLen();
            byte[] report = new byte[length];
            fixed (byte* inBuf = report)
            {
                ushort index = 1;
                int end = 1 + 5 * NTouchPerReport;
                if (length < end + 3 || !m_HidTouch.read_bytes(inBuf, (ushort)length) || inBuf[0] != TOUCH_REPORT_ID)
                    return false;
                p_Touches.TimeStamp = (ushort)(inBuf[end] | inBuf[end + 1] << 8);
                p_Touches.nTotal = inBuf[end + 2];
                for (byte slot = 0; index < end && slot < p_Touches.nMax; slot++)
                {
                    byte status = inBuf[index];
                    index = (ushort)(index + 1);
                    StoreTouchReportInfo_WithoutWidthHeightInfo(ref p_Touches, inBuf, slot, &index);
                    p_Touches.touches[slot].ID = (byte)((status >> (int)TouchDescriptor.reportBitID) & (int)TouchDescriptor.maskTouchID);
                    p_Touches.touches[slot].tipsw = (status & 1) != 0;
                }
            }
            m_TouchesContainer.Assign(p_Touches);
            if (EventNewTouch != null)
                EventNewTouch(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Takes the last report into p_Touches or p_Pens: 1 for touches, 2 for a pen, 0 when no
        /// report came in since the last read, -1 when none can be read.
        /// </summary>
        public int ControllerGetTouchesAndPens(TouchesContainer p_Touches, PensContainer p_Pens)
        {
            if (!m_HidTouch.isDeviceAttached())
                return -1;
            if (!m_HidTouch.isActive())
                return 0;
            if (m_HidTouch.read_reportID() == TOUCH_REPORT_ID)
                return ControllerGetTouches(p_Touches) ? 1 : -1;
            return ControllerGetPens(p_Pens) ? 2 : -1;
        }

        /// <summary>
        /// Reads the parameter block over the random access link into m_RandomAccessParameters,
        /// one 16-bit word a parameter at its byte address, all up to date, and into m_Parameters.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerGetParams()
        {
            openRandomAccessParameters();
            if (!m_HidParams.attachUsbDevice((ushort)m_HidTouch.Real_VID, (ushort)m_HidTouch.Real_PID))
                return false;
            int[] words = ReadWords(m_HidParams, DATASET_PARAMS, false);
            if (words == null)
                return false;
            m_RandomAccessParameters = new RandomAccessParameter[words.Length];
            for (int i = 0; i < words.Length; i++)
            {
                m_RandomAccessParameters[i] = new RandomAccessParameter("P" + i, "", "", "", (uint)(2 * i), 1, 2, words[i].ToString());
                m_RandomAccessParameters[i].UpToDate = true;
            }
            m_Parameters.setWords(words);
            return true;
        }

        /// <summary>
        /// Writes every parameter that is not up to date. Returns false at the first one the
        /// device refuses.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ControllerSendParams()
        {
            if (m_RandomAccessParameters == null || m_HidParams == null)
                return false;
            foreach (RandomAccessParameter parameter in m_RandomAccessParameters)
            {
                if (parameter.UpToDate)
                    continue;
                ushort value = Convert.ToUInt16(parameter.Value);
                if (!SendFeature(m_HidParams, CMD_WRITE_PARAM, (byte)parameter.Address, (byte)(parameter.Address >> 8), (byte)value, (byte)(value >> 8)))
                    return false;
                parameter.UpToDate = true;
            }
            return true;
        }

        /// <summary>
        /// The device's feedback on its security key: 1 when the key is right, -1 when it gives
        /// none.
        /// </summary>
        public int Vnd_Check_HashCode()
        {
            byte[] reply = ReadDataSet(m_HidTouch, DATASET_SECURITY_KEY, 0);
            return reply.Length < 3 ? -1 : reply[2];
        }
    }
}
