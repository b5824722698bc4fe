// Layout of a firmware file (.bin) and of a WIF file (.wif), the same for both; every number is
// 4 bytes, little-endian:
//   the flash size in bytes,
//   then sections up to the end of the file, each: its type, its start address in flash, its
//   length n, then its n bytes.
// A file holds at least one section; a file that is missing, or that ends inside a section or its
// header, is refused. The file of a bridge is its raw image instead, which carries its version in
// bytes 3 (major) and 9 (minor).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using pelrevan;
using UsbHid;

namespace flash
{
    public enum SetupConfigOpCode
    {
        EraseConfig = 0
    }

    /// <summary>
    /// One section of a firmware image: its type, its start address in flash, its bytes, and
    /// whether it is selected for programming.
    /// </summary>
    public class FlashSection
    {
        public int Type;
        public uint Address;
        public bool Checked;
        public byte[] Data;
    }

    /// <summary>
    /// Flash programming of the controller over its HID interfaces. The commands and data sets
    /// are those of the framing comment of stubs/TouchController.cs; each method returns 0 on
    /// success and -1 when the device refuses a step.
    /// </summary>
    public class Flash : IDisposable
    {
        private const byte CMD_ERASE = 0xC0;
        private const byte CMD_WRITE = 0xC1;
        private const byte CMD_PROTECT = 0xC2;
        private const byte CMD_ERASE_CONFIG = 0xC3;
        private const byte CMD_BRIDGE_START = 0xD0;
        private const byte CMD_BRIDGE_WRITE = 0xD1;
        private const byte DATASET_FLASH = 0x10;
        private const byte DATASET_SECTION_START = 0x11;
        private const byte DATASET_BRIDGE = 0x12;
        private const byte DATASET_BRIDGE_INFO = 0x13;
        private const int BytesPerReport = 56;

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

        /// <summary>
        /// The file p_Name; a name that is no existing file is taken under the program's folder.
        /// </summary>
        public static string FilePath(string p_Name)
        {
            return File.Exists(p_Name) ? p_Name : Module1.AppendCurrentPath(p_Name.TrimStart('\\', '/'));
        }

        /// <summary>
        /// Reads a firmware or WIF file (layout at the top of this file) into FlashSize and
        /// m_Sections, none of them checked. False, and nothing changed, when it can't.
        /// </summary>
        public bool Load(string p_File)
        {
            Module1.ConsoleShow("Flash::Load()");
            if (!File.Exists(p_File))
                return false;
            byte[] file = File.ReadAllBytes(p_File);
            List<FlashSection> sections = new List<FlashSection>();
            int at = 4;
            while (at + 12 <= file.Length)
            {
                FlashSection section = new FlashSection();
                section.Type = BitConverter.ToInt32(file, at);
                section.Address = BitConverter.ToUInt32(file, at + 4);
                uint length = BitConverter.ToUInt32(file, at + 8);
                at += 12;
                if (length > file.Length - at)
                    return false;
                section.Data = new byte[length];
                Array.Copy(file, at, section.Data, 0, length);
                at += (int)length;
                sections.Add(section);
            }
            if (at != file.Length || sections.Count == 0)
                return false;
            FlashSize = BitConverter.ToUInt32(file, 0);
            m_Sections = sections.ToArray();
            return true;
        }

        /// <summary>
        /// Sends [0xC2, p_Cmd, p_Value lo, p_Value hi, p_Number (4 bytes), p_Data]; false when the
        /// device refuses it.
        /// </summary>
        private static bool Command(usbHidCommunication p_Link, byte p_Cmd, int p_Value, uint p_Number, byte[] p_Data)
        {
            byte[] command = new byte[7 + p_Data.Length];
            command[0] = p_Cmd;
            command[1] = (byte)p_Value;
            command[2] = (byte)(p_Value >> 8);
            BitConverter.GetBytes(p_Number).CopyTo(command, 3);
            p_Data.CopyTo(command, 7);
            return CooltouchDevice.SendFeature(p_Link, command);
        }

        /// <summary>
        /// Reads the data set p_Set with p_Count in byte 5 and p_Address in bytes 6-9 of the read
        /// command; the reply starts [0xC2, set]. Null when the device refuses it.
        /// </summary>
        private static byte[] Read(usbHidCommunication p_Link, byte p_Set, int p_Count, uint p_Address)
        {
            bool status = CooltouchDevice.SendFeature(p_Link, 0x01, 0x9F, 0x00, p_Set, (byte)p_Count,
                (byte)p_Address, (byte)(p_Address >> 8), (byte)(p_Address >> 16), (byte)(p_Address >> 24));
            byte[] reply = status ? CooltouchDevice.GetFeature(p_Link, ref status) : null;
            return (status && reply[1] == p_Set) ? reply : null;
        }

        /// <summary>
        /// p_Length bytes from p_Address of the data set p_Set, read in replies [0xC2, set, n, n
        /// bytes]; null when one can't be read.
        /// </summary>
        private static byte[] ReadBytes(usbHidCommunication p_Link, byte p_Set, uint p_Address, int p_Length)
        {
            byte[] bytes = new byte[p_Length];
            for (int done = 0; done < p_Length; done += BytesPerReport)
            {
                int count = Math.Min(BytesPerReport, p_Length - done);
                byte[] reply = Read(p_Link, p_Set, count, p_Address + (uint)done);
                if (reply == null || reply[2] != count)
                    return null;
                Array.Copy(reply, 3, bytes, done, count);
            }
            return bytes;
        }

        /// <summary>
        /// Writes p_Data from p_Address with the command p_Cmd, BytesPerReport bytes a report.
        /// </summary>
        private static bool WriteBytes(usbHidCommunication p_Link, byte p_Cmd, uint p_Address, byte[] p_Data)
        {
            for (int done = 0; done < p_Data.Length; done += BytesPerReport)
            {
                byte[] chunk = p_Data.Skip(done).Take(BytesPerReport).ToArray();
                if (!Command(p_Link, p_Cmd, chunk.Length, p_Address + (uint)done, chunk))
                    return false;
            }
            return true;
        }

        private IEnumerable<FlashSection> CheckedSections
        {
            get { return m_Sections == null ? new FlashSection[0] : m_Sections.Where(section => section.Checked); }
        }

        public int PFlashOperation(SetupConfigOpCode p_Operation, usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType)
        {
            Module1.ConsoleShow("Flash::PFlashOperation()");
            return (p_Operation == SetupConfigOpCode.EraseConfig && Command(p_HidTouch, CMD_ERASE_CONFIG, 0, 0, new byte[0])) ? 0 : -1;
        }

        /// <summary>
        /// The device's start address of the section type p_SectionType; 0xFFFFFFFF when it
        /// gives none.
        /// </summary>
        public uint getSectionStartAdress(usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion, int p_SectionType)
        {
            Module1.ConsoleShow("Flash::getSectionStartAdress()");
            byte[] reply = Read(p_HidTouch, DATASET_SECTION_START, p_SectionType, 0);
            return reply == null ? 0xFFFFFFFF : BitConverter.ToUInt32(reply, 3);
        }

        /// <summary>
        /// Erases the bytes of each checked section.
        /// </summary>
        public int EraseFlash(usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion)
        {
            Module1.ConsoleShow("Flash::EraseFlash()");
            foreach (FlashSection section in CheckedSections)
            {
                if (!Command(p_HidTouch, CMD_ERASE, 0, section.Address, BitConverter.GetBytes((uint)section.Data.Length)))
                    return -1;
            }
            return 0;
        }

        /// <summary>
        /// Writes each checked section at its address; with p_Verify, then reads them back and
        /// compares.
        /// </summary>
        public int WriteFlash(usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion, bool p_Verify)
        {
            Module1.ConsoleShow("Flash::WriteFlash()");
            foreach (FlashSection section in CheckedSections)
            {
                if (!WriteBytes(p_HidTouch, CMD_WRITE, section.Address, section.Data))
                    return -1;
            }
            return p_Verify ? VerifyFlash(p_HidTouch) : 0;
        }

        /// <summary>
        /// Reads each checked section back from flash: 0 when all equal the file's bytes.
        /// </summary>
        public int VerifyFlash(usbHidCommunication p_HidTouch)
        {
            Module1.ConsoleShow("Flash::VerifyFlash()");
            foreach (FlashSection section in CheckedSections)
            {
                byte[] bytes = ReadBytes(p_HidTouch, DATASET_FLASH, section.Address, section.Data.Length);
                if (bytes == null || !bytes.SequenceEqual(section.Data))
                    return -1;
            }
            return 0;
        }

        public int ProtectFlash(usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion)
        {
            Module1.ConsoleShow("Flash::ProtectFlash()");
            return Command(p_HidTouch, CMD_PROTECT, 1, 0, new byte[0]) ? 0 : -1;
        }

        public int UnprotectFlash(usbHidCommunication p_HidCustom, usbHidCommunication p_HidTouch, string p_ControllerType, byte p_ProtocolVersion)
        {
            Module1.ConsoleShow("Flash::UnprotectFlash()");
            return Command(p_HidTouch, CMD_PROTECT, 0, 0, new byte[0]) ? 0 : -1;
        }

        /// <summary>
        /// Replaces the bridge's image by one of p_FileLen bytes of version p_Major.p_Minor, made
        /// of the checked sections at their addresses.
        /// </summary>
        public int WriteFlashBridge(usbHidCommunication p_HidTouch, byte p_Major, byte p_Minor, uint p_FileLen)
        {
            Module1.ConsoleShow("Flash::WriteFlashBridge()");
            if (!Command(p_HidTouch, CMD_BRIDGE_START, p_Major | p_Minor << 8, p_FileLen, new byte[0]))
                return -1;
            foreach (FlashSection section in CheckedSections)
            {
                if (!WriteBytes(p_HidTouch, CMD_BRIDGE_WRITE, section.Address, section.Data))
                    return -1;
            }
            return 0;
        }

        /// <summary>
        /// The bridge's version ("major.minor"), the length of its image and the image's CRC-32,
        /// as the bridge reports them; false when it reports none.
        /// </summary>
        public bool ReadBridgeInfo(usbHidCommunication p_HidTouch, out string p_Version, out uint p_Length, out uint p_CRC)
        {
            Module1.ConsoleShow("Flash::ReadBridgeInfo()");
            byte[] reply = Read(p_HidTouch, DATASET_BRIDGE_INFO, 0, 0);
            p_Version = reply == null ? "" : reply[2] + "." + reply[3];
            p_Length = reply == null ? 0 : BitConverter.ToUInt32(reply, 4);
            p_CRC = reply == null ? 0 : BitConverter.ToUInt32(reply, 8);
            return reply != null;
        }

        /// <summary>
        /// The first p_Length bytes of the bridge's image; null when they can't be read.
        /// </summary>
        public byte[] ReadFlashBridge(usbHidCommunication p_HidTouch, uint p_Length)
        {
            Module1.ConsoleShow("Flash::ReadFlashBridge()");
            return ReadBytes(p_HidTouch, DATASET_BRIDGE, 0, (int)p_Length);
        }
    }
}
