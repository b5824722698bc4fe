using System;
using UsbHid;

namespace flash
{
    public enum SetupConfigOpCode
    {
        EraseConfig = 0
    }

    /// <summary>
    /// One section of a firmware image: its type, its start address in flash, and whether it is
    /// selected for programming.
    /// </summary>
    public class FlashSection
    {
        public int Type;
        public uint Address;
        public bool Checked;
    }

    /// <summary>
    /// Flash programming of the controller over its HID interfaces.
    /// </summary>
    public class Flash : IDisposable
    {
        public string ControllerType;
        public byte ProtocolVersion;
        public uint FlashSize;
        public FlashSection[] m_Sections;

        public Flash()
        {
        }

        public void Dispose()
        {
        }

        public int PFlashOperation(SetupConfigOpCode p_Operation, usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType)
        {
            throw new NotImplementedException();
        }

        public uint getSectionStartAdress(usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion, int p_SectionType)
        {
            throw new NotImplementedException();
        }

        public int EraseFlash(usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion)
        {
            throw new NotImplementedException();
        }

        public int WriteFlash(usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion, bool p_Verify)
        {
            throw new NotImplementedException();
        }

        public int ProtectFlash(usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion)
        {
            throw new NotImplementedException();
        }

        public int UnprotectFlash(usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion)
        {
            throw new NotImplementedException();
        }

        public int WriteFlashBridge(usbHidCommunication p_HidTouch, byte p_Cmd3, byte p_Cmd9, uint p_FileLen)
        {
            throw new NotImplementedException();
        }
    }
}
