// Stand-in for the touch controller that the program tests, which can't be had here. It keeps its
// own state and answers from it; its settings (identity, password, panel size, flash and bridge
// sizes, flash section addresses, UART and bridge links) are in stubs/controller.ini, read at
// start; settings that other members read through Setting take a change of the file at once.
// Windows' HID stack, which the program reaches it through, is stood in for by stubs/Win32Hid.cs.
// While the left mouse button is down, the pointer's screen position is reported as a touch: one
// contact, or n contacts while digit key n is held (0 for ten). While the middle button is down,
// it is reported as a pen with its tip down.
//
// Framing, chosen here and followed by src/UsbHid/UsbHidDevice.cs, src/pelrevan/CooltouchDeviceIO.cs
// and src/flash/Flash.cs:
// - Two HID interfaces: MI_00 (touch: a touch screen collection with one finger collection per
//   touch of a report, 65-byte input reports, the 64-byte feature report 0xC2) and MI_01 (custom,
//   vendor page, 65-byte input reports; it sends none while the debug interface runs on protocol 2).
// - A command is a SetFeature [0xC2, cmd, val lo, val hi, args]; a command the device does not know
//   fails. The reply is read with a GetFeature [0xC2, ...].
//   0x01 read data set (val 0x009F, byte 4 the set, byte 5 the chunk); the reply starts [0xC2, set]:
//     0x01 identity: firmware id, hardware id, serial number (4 bytes LE each), password (8), CS, CD,
//          1 if the image is signed, the length of the touch serial number and its characters;
//     0x02 status: flags (2 bytes LE, bits in the order of CooltouchDevice's Status_ fields), reset
//          counter, image source (2 bytes LE);
//     0x03 image (CS x CD, row by row of CD; chunk 0 takes a new frame) and 0x04 parameter block
//          (128 words), in chunks [0xC2, set, chunk, n, total lo, total hi, n words LE], 29 words
//          a chunk.
//     0x10 flash and 0x12 the bridge's image: byte 5 a count n (at most 56), bytes 6-9 an address
//          (LE); the reply [0xC2, set, n, n bytes]. Refused past the end, and 0x10 outside flash mode.
//     0x11 start address of the flash section of the type in byte 5 (settings FlashSection<type>):
//          [0xC2, 0x11, type, address (4 bytes LE)]; refused outside flash mode or for a type with none.
//     0x13 bridge: [0xC2, 0x13, version major, version minor, image length (4 bytes LE), CRC-32 of the
//          image (4 bytes LE, as zlib's crc32)].
//   0xA0 soft reset: the device drops off the bus and comes back after 1.5 s, running the stored
//        parameter block, under the VID and PID in its words.
//   0xA2 start calibration and 0xA9 restart: a calibration runs for 1.5 s; the first takes the
//        reference frame. 0xA2's val is the mode: 0xFF full, 2 calibrate only, 1 calibrate (a
//        restart follows), 0 calibrate and keep the reference in flash (status bit 0x0020 for
//        0.5 s after it); refused while the mouse button is down.
//   0xA3 image source (val 0 raw, 1 reference); 0xA4 write parameter word (val its byte address,
//        bytes 4-5 the value); 0xA5 debug interface (val 1 open, 0 close); 0xA6 flash and parameter
//        mode (val 1 enter, 0 leave); 0xA7 touch reports (val 1 on, 0 off).
//   0x12 disable pins (val 0 all on, 1 / 2 odd / even CS lines off, 3 / 4 odd / even CD lines
//        off; refused past 4): a disabled line reads 0, an enabled line shorted to a disabled
//        one half its level. A soft reset keeps them.
//   0xAA mask request (val the group: 0 set, 1 remove), refused outside flash mode; the reply is
//        [0xC2, 0xAA, group, 1 if masked]. The mask is kept over a soft reset.
//   0xB0 UART link test and 0xB1 bridge link test: the reply is [0xC2, cmd, 1 when the link works,
//        else 0], from the settings UartLink and BridgeLink.
//   0xB4 program a serial number (val 0 touch, 1 system, 2 key; byte 4 its length n, at most 38,
//        bytes 5.. its n characters); the identity then reports the touch serial number.
//   Flash (FlashSize bytes, erased to 0xFF) and the bridge; bytes 4-7 hold an address or a length
//   (LE), the bytes to write start at byte 8. Flash commands are refused outside flash mode, and
//   all but 0xC2 while flash is protected:
//   0xC0 erase (bytes 8-11 the length): the bytes become 0xFF; refused past the end.
//   0xC1 write (val the count, at most 56); refused past the end or onto a byte that is not 0xFF.
//   0xC2 protect (val 1 on, 0 off).
//   0xC3 erase configuration: the words of the stored parameter block become 0xFFFF.
//   0xD0 bridge image start (val the version: byte 2 major, byte 3 minor; bytes 4-7 the length, at
//        most BridgeSize): the bridge's image becomes that many 0xFF bytes.
//   0xD1 bridge image write (val the count, at most 56, bytes 4-7 the offset); refused past its end.
//   A soft reset keeps flash, its protection and the bridge.
// - The parameter block is kept twice: stored (flash) and running, both from controller.ini at
//   start (VID and PID in their words). In flash mode the set 0x04 and the command 0xA4 address the
//   stored block, else the running one.
// - Parameter words X0..Yn (XMLS in TestItem.cs) start as a panel over the full range, and
//   CALIBRATION_A / CALIBRATION_B at 0 (no coefficients stored); every word keeps what is
//   written. PanelShift writes and reads back CALIBRATION_A (A00, A01, A10, A11, floats of two
//   words, low word first) and CALIBRATION_B (B0, B1, signed words).
// - Settings read when asked (Setting): Noise, the frames' noise in ± counts; OpenCS, OpenCD,
//   ShortCS, ShortCD, a channel each (decimal, empty: none). An open CS column reads a tenth of its
//   level; an open CD row, fed from one end only, falls to half at the last CS; a short joins
//   channels n and n+1, which both read 1.5 times their mean. ShortCSCD=cs,cd: CS line cs shorted
//   to CD line cd, whose crossing reads full scale (0xFFFF). Totem: the cells a totem presses,
//   CD:CS separated by spaces, 1000 above the reference in live frames. The reference holds the
//   faults of its time, not the noise nor the totem.
// - Touch report on MI_00: [0x01, 10 records (status, X lo, X hi, Y lo, Y hi), time lo, time hi,
//   contact count]; status bit 0 is the tip switch, the contact id sits above the firmware's
//   reportBitID; X and Y span 0..32767 over the screen. With n contacts, records 0..n-1 hold ids
//   1..n, the first at the pointer and each next one 20 px right of the one before; the report
//   once more after the button comes up has them with the tip up and a count of 0.
// - Pen report on MI_00: [0x02, buttons (bit 0 tip), X, Y, Z (2 bytes LE each)], Z 0 (a mouse
//   has no pressure); sent while the middle button is down, and once more with the tip up.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using testprogram.testitem;

namespace stubs
{
    internal class TouchController
    {
        public const int TouchesPerReport = 10;
        public const int InputReportLength = 65;
        public const int FeatureReportLength = 64;
        private const int ParameterWords = 128;
        private const int WordsPerChunk = 29;
        private const int ResetTime = 1500;
        private const int CalibrationTime = 1500;
        private const int StoreTime = 500;
        private const int SerialNumberLength = 38;

        public static readonly TouchController Device = new TouchController(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.ini"));

        private readonly string m_SettingsFile;

        public ushort VID { get; private set; }
        public ushort PID { get; private set; }
        public readonly uint FirmwareId;
        private readonly uint m_HardwareId;
        private readonly uint m_SerialNo;
        private readonly byte[] m_Password;
        private readonly int m_CS;
        private readonly int m_CD;
        private readonly int m_IdShift;

        private int m_Generation;
        private int m_BackAt = Environment.TickCount;
        private bool m_SoftReset;
        private byte m_ResetCounter;
        private bool m_FlashMode;
        private bool m_DebugOpen;
        private bool m_TouchOn = true;
        private ushort m_ImageSource;
        private int m_CalibrationEnd = Environment.TickCount;
        private bool m_AutoCalibration;
        private int m_StoreEnd = Environment.TickCount;
        private bool m_Masked;
        private int m_DisabledPins;
        private readonly ushort[] m_Parameters = new ushort[ParameterWords];
        private readonly ushort[] m_StoredParameters = new ushort[ParameterWords];
        private readonly byte[] m_Flash;
        private bool m_Protected;
        private readonly int m_BridgeSize;
        private byte[] m_Bridge = new byte[0];
        private ushort m_BridgeVersion;
        private readonly string[] m_SerialNumbers = { "", "", "" };
        private ushort[] m_Reference;
        private ushort[] m_Image;
        private readonly Random m_Noise = new Random();
        private byte[] m_Reply = new byte[0];
        private bool m_Down;
        private int m_Contacts;
        private bool m_PenDown;
        private ushort m_X;
        private ushort m_Y;

        private TouchController(string p_Settings)
        {
            m_SettingsFile = p_Settings;
            Dictionary<string, string> settings = Settings();
            FirmwareId = uint.Parse(settings["FirmwareId"], NumberStyles.HexNumber);
            m_HardwareId = uint.Parse(settings["HardwareId"], NumberStyles.HexNumber);
            m_SerialNo = uint.Parse(settings["SerialNo"], NumberStyles.HexNumber);
            m_StoredParameters[(int)XMLS.USB_VID] = ushort.Parse(settings["VID"], NumberStyles.HexNumber);
            m_StoredParameters[(int)XMLS.USB_PID] = ushort.Parse(settings["PID"], NumberStyles.HexNumber);
            m_Password = System.Text.Encoding.ASCII.GetBytes(settings["Password"].PadRight(8).Substring(0, 8));
            m_CS = int.Parse(settings["CS"], NumberStyles.HexNumber);
            m_CD = int.Parse(settings["CD"], NumberStyles.HexNumber);
            m_Flash = Enumerable.Repeat((byte)0xFF, int.Parse(settings["FlashSize"], NumberStyles.HexNumber)).ToArray();
            m_BridgeSize = int.Parse(settings["BridgeSize"], NumberStyles.HexNumber);
            // The firmware version decides where the contact id sits in a touch record.
            string version = FirmwareId.ToString("X8");
            m_IdShift = (int)new pelrevan.TouchUSBDescriptor(version[0] + "." + version[1] + "." + version[2] + version[3]).reportBitID;
            m_Reference = Frame(false);
            // X0 0, Xn 32767, Y0 0, Yn 32767.
            m_StoredParameters[9] = m_StoredParameters[11] = 32767;
            RunStoredParameters();
        }

        /// <summary>
        /// The device runs the stored parameter block, under the VID and PID in its words.
        /// </summary>
        private void RunStoredParameters()
        {
            Array.Copy(m_StoredParameters, m_Parameters, ParameterWords);
            VID = m_Parameters[(int)XMLS.USB_VID];
            PID = m_Parameters[(int)XMLS.USB_PID];
        }

        private Dictionary<string, string> Settings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(m_SettingsFile))
            {
                string[] pair = line.Split('=');
                if (pair.Length == 2 && !line.StartsWith(";"))
                    settings[pair[0].Trim()] = pair[1].Trim();
            }
            return settings;
        }

        /// <summary>
        /// The setting p_Name as controller.ini holds it now; empty when it is not there.
        /// </summary>
        public string Setting(string p_Name)
        {
            string value;
            return Settings().TryGetValue(p_Name, out value) ? value : "";
        }

        /// <summary>
        /// Whether the device is on the bus: not during the 1.5 s after a soft reset.
        /// </summary>
        public bool Present
        {
            get { return Environment.TickCount - m_BackAt >= 0; }
        }

        public int Generation
        {
            get { return m_Generation; }
        }

        private bool Calibrating
        {
            get { return Environment.TickCount - m_CalibrationEnd < 0; }
        }

        /// <summary>
        /// A frame of the panel: a fixed pattern around 1000, with noise of Noise counts unless it
        /// is the reference, and the faults of the settings.
        /// The pattern rises from 1000 at the middle cell, its one local minimum (2 counts deep).
        /// </summary>
        private ushort[] Frame(bool p_Noise)
        {
            int noise = p_Noise ? Math.Max(0, Number("Noise")) : 0;
            ushort[] frame = new ushort[m_CS * m_CD];
            for (int i = 0; i < frame.Length; i++)
                frame[i] = (ushort)(1000 + Math.Abs(i % m_CS - m_CS / 2) * 3 + Math.Abs(i / m_CS - m_CD / 2) * 2 + m_Noise.Next(-noise, noise + 1));
            foreach (string cell in p_Noise ? Setting("Totem").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0])
                frame[int.Parse(cell.Split(':')[0]) * m_CS + int.Parse(cell.Split(':')[1])] += 1000;
            return Faults(frame);
        }

        /// <summary>
        /// The number that the setting p_Name holds; -1 when it holds none.
        /// </summary>
        private int Number(string p_Name)
        {
            int number;
            return int.TryParse(Setting(p_Name), out number) ? number : -1;
        }

        /// <summary>
        /// The open channels first, then the shorts, then the disabled lines, as the framing
        /// comment says.
        /// </summary>
        private ushort[] Faults(ushort[] p_Frame)
        {
            int openCS = Number("OpenCS"), openCD = Number("OpenCD"), shortCS = Number("ShortCS"), shortCD = Number("ShortCD");
            int[] crossing = Array.ConvertAll(Setting("ShortCSCD").Split(','), s => { int n; return int.TryParse(s, out n) ? n : -1; });
            for (int i = 0; i < p_Frame.Length; i++)
            {
                if (i % m_CS == openCS)
                    p_Frame[i] /= 10;
                if (i / m_CS == openCD)
                    p_Frame[i] = (ushort)(p_Frame[i] * (1 - 0.5 * (i % m_CS) / (m_CS - 1)));
            }
            for (int i = 0; i < p_Frame.Length; i++)
            {
                if (i % m_CS == shortCS && shortCS + 1 < m_CS)
                    Join(p_Frame, i, i + 1, Disabled(true, shortCS) || Disabled(true, shortCS + 1));
                if (i / m_CS == shortCD && i + m_CS < p_Frame.Length)
                    Join(p_Frame, i, i + m_CS, Disabled(false, shortCD) || Disabled(false, shortCD + 1));
                if (crossing.Length == 2 && i % m_CS == crossing[0] && i / m_CS == crossing[1])
                    p_Frame[i] = ushort.MaxValue;
            }
            for (int i = 0; i < p_Frame.Length; i++)
            {
                if (Disabled(true, i % m_CS) || Disabled(false, i / m_CS))
                    p_Frame[i] = 0;
            }
            return p_Frame;
        }

        /// <summary>
        /// Whether command 0x12 has the CS (p_CS) or CD line p_Line off: odd codes take the odd
        /// lines, even codes the even ones.
        /// </summary>
        private bool Disabled(bool p_CS, int p_Line)
        {
            return m_DisabledPins != 0 && (m_DisabledPins <= 2) == p_CS && p_Line % 2 == m_DisabledPins % 2;
        }

        /// <summary>
        /// Cells p_A and p_B of shorted lines both read 1.5 times their mean; with one line off,
        /// each reads half its level (the one off reads 0 after).
        /// </summary>
        private static void Join(ushort[] p_Frame, int p_A, int p_B, bool p_OneOff)
        {
            if (p_OneOff)
            {
                p_Frame[p_A] /= 2;
                p_Frame[p_B] /= 2;
            }
            else
                p_Frame[p_A] = p_Frame[p_B] = (ushort)(0.75 * (p_Frame[p_A] + p_Frame[p_B]));
        }

        /// <summary>
        /// A command in the feature report; false when the device does not know it.
        /// </summary>
        public bool SetFeature(byte[] p_Report)
        {
            lock (this)
            {
                int value = p_Report[2] | p_Report[3] << 8;
                uint number = BitConverter.ToUInt32(p_Report, 4);
                switch (p_Report[1])
                {
                    case 0x01:
                        return value == 0x009F && ReadDataSet(p_Report[4], p_Report[5], BitConverter.ToUInt32(p_Report, 6));
                    case 0x12:
                        if (value > 4)
                            return false;
                        m_DisabledPins = value;
                        return true;
                    case 0xA0:
                        m_Generation++;
                        m_BackAt = Environment.TickCount + ResetTime;
                        m_SoftReset = true;
                        m_ResetCounter++;
                        m_FlashMode = m_DebugOpen = false;
                        RunStoredParameters();
                        return true;
                    case 0xA2:
                    case 0xA9:
                        int x, y;
                        if (p_Report[1] == 0xA2 && ((value > 2 && value != 0xFF) || ButtonDown(out x, out y)))
                            return false;
                        m_CalibrationEnd = Environment.TickCount + CalibrationTime;
                        m_AutoCalibration = p_Report[1] == 0xA9;
                        if (!m_AutoCalibration)
                            m_Reference = Frame(false);
                        if (!m_AutoCalibration && value == 0)
                            m_StoreEnd = m_CalibrationEnd + StoreTime;
                        return true;
                    case 0xA3:
                        if (value > 1)
                            return false;
                        m_ImageSource = (ushort)value;
                        return true;
                    case 0xA4:
                        if (value / 2 >= ParameterWords)
                            return false;
                        (m_FlashMode ? m_StoredParameters : m_Parameters)[value / 2] = (ushort)(p_Report[4] | p_Report[5] << 8);
                        return true;
                    case 0xA5:
                        m_DebugOpen = value != 0;
                        return true;
                    case 0xA6:
                        m_FlashMode = value != 0;
                        return true;
                    case 0xA7:
                        m_TouchOn = value != 0;
                        return true;
                    case 0xB0:
                    case 0xB1:
                        m_Reply = new byte[] { 0xC2, p_Report[1], (byte)(Setting(p_Report[1] == 0xB0 ? "UartLink" : "BridgeLink") == "1" ? 1 : 0) };
                        return true;
                    case 0xAA:
                        if (!m_FlashMode || value > 1)
                            return false;
                        m_Masked = value == 0;
                        m_Reply = new byte[] { 0xC2, 0xAA, (byte)value, (byte)(m_Masked ? 1 : 0) };
                        return true;
                    case 0xC0:
                        return m_FlashMode && !m_Protected && Erase(m_Flash, number, BitConverter.ToUInt32(p_Report, 8));
                    case 0xC1:
                        return m_FlashMode && !m_Protected && Write(m_Flash, number, value, p_Report, true);
                    case 0xC2:
                        m_Protected = m_FlashMode ? value != 0 : m_Protected;
                        return m_FlashMode;
                    case 0xC3:
                        if (!m_FlashMode || m_Protected)
                            return false;
                        for (int i = 0; i < ParameterWords; i++)
                            m_StoredParameters[i] = 0xFFFF;
                        return true;
                    case 0xD0:
                        if (number > m_BridgeSize)
                            return false;
                        m_Bridge = new byte[number];
                        m_BridgeVersion = (ushort)value;
                        return Erase(m_Bridge, 0, number);
                    case 0xD1:
                        return Write(m_Bridge, number, value, p_Report, false);
                    case 0xB4:
                        if (value >= m_SerialNumbers.Length || p_Report[4] > SerialNumberLength)
                            return false;
                        m_SerialNumbers[value] = System.Text.Encoding.ASCII.GetString(p_Report, 5, p_Report[4]);
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Sets p_Length bytes of p_Memory from p_Address to 0xFF; false past its end.
        /// </summary>
        private static bool Erase(byte[] p_Memory, uint p_Address, uint p_Length)
        {
            if (p_Address + (long)p_Length > p_Memory.Length)
                return false;
            for (long i = p_Address; i < p_Address + (long)p_Length; i++)
                p_Memory[i] = 0xFF;
            return true;
        }

        /// <summary>
        /// Copies p_Count bytes from byte 8 of p_Report to p_Memory at p_Address; false past the
        /// end of either, or, with p_OntoErased, onto a byte that is not 0xFF.
        /// </summary>
        private static bool Write(byte[] p_Memory, uint p_Address, int p_Count, byte[] p_Report, bool p_OntoErased)
        {
            if (p_Count > FeatureReportLength - 8 || p_Address + (long)p_Count > p_Memory.Length)
                return false;
            for (int i = 0; p_OntoErased && i < p_Count; i++)
            {
                if (p_Memory[p_Address + i] != 0xFF)
                    return false;
            }
            Array.Copy(p_Report, 8, p_Memory, p_Address, p_Count);
            return true;
        }

        /// <summary>
        /// The CRC-32 of p_Bytes, as zlib's crc32 gives it.
        /// </summary>
        private static uint Crc32(byte[] p_Bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in p_Bytes)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        private bool ReadDataSet(byte p_Set, byte p_Chunk, uint p_Address)
        {
            byte[] reply = new byte[FeatureReportLength];
            reply[0] = 0xC2;
            reply[1] = p_Set;
            switch (p_Set)
            {
                case 0x01:
                    BitConverter.GetBytes(FirmwareId).CopyTo(reply, 2);
                    BitConverter.GetBytes(m_HardwareId).CopyTo(reply, 6);
                    BitConverter.GetBytes(m_SerialNo).CopyTo(reply, 10);
                    m_Password.CopyTo(reply, 14);
                    reply[22] = (byte)m_CS;
                    reply[23] = (byte)m_CD;
                    reply[25] = (byte)m_SerialNumbers[0].Length;
                    System.Text.Encoding.ASCII.GetBytes(m_SerialNumbers[0]).CopyTo(reply, 26);
                    break;
                case 0x02:
                    int flags = (m_SoftReset ? 0x0001 : 0) | (m_FlashMode ? 0x0006 : 0) | (m_TouchOn ? 0x0200 : 0)
                        | (Calibrating ? (m_AutoCalibration ? 0x0800 : 0x0400) : 0) | (m_Down ? 0x1000 : 0)
                        | (Environment.TickCount - m_StoreEnd < 0 ? 0x0020 : 0);
                    reply[2] = (byte)flags;
                    reply[3] = (byte)(flags >> 8);
                    reply[4] = m_ResetCounter;
                    reply[5] = (byte)m_ImageSource;
                    break;
                case 0x03:
                case 0x04:
                    if (p_Set == 0x03 && (p_Chunk == 0 || m_Image == null))
                        m_Image = m_ImageSource == 1 ? m_Reference : Frame(true);
                    ushort[] words = p_Set == 0x04 ? (m_FlashMode ? m_StoredParameters : m_Parameters) : m_Image;
                    int first = p_Chunk * WordsPerChunk;
                    int count = Math.Max(0, Math.Min(WordsPerChunk, words.Length - first));
                    reply[2] = p_Chunk;
                    reply[3] = (byte)count;
                    reply[4] = (byte)words.Length;
                    reply[5] = (byte)(words.Length >> 8);
                    for (int i = 0; i < count; i++)
                        BitConverter.GetBytes(words[first + i]).CopyTo(reply, 6 + 2 * i);
                    break;
                case 0x10:
                case 0x12:
                    byte[] memory = p_Set == 0x10 ? m_Flash : m_Bridge;
                    if ((p_Set == 0x10 && !m_FlashMode) || p_Chunk > FeatureReportLength - 8 || p_Address + (long)p_Chunk > memory.Length)
                        return false;
                    reply[2] = p_Chunk;
                    Array.Copy(memory, p_Address, reply, 3, p_Chunk);
                    break;
                case 0x11:
                    string start = Setting("FlashSection" + p_Chunk);
                    if (!m_FlashMode || start == "")
                        return false;
                    reply[2] = p_Chunk;
                    BitConverter.GetBytes(uint.Parse(start, NumberStyles.HexNumber)).CopyTo(reply, 3);
                    break;
                case 0x13:
                    reply[2] = (byte)m_BridgeVersion;
                    reply[3] = (byte)(m_BridgeVersion >> 8);
                    BitConverter.GetBytes(m_Bridge.Length).CopyTo(reply, 4);
                    BitConverter.GetBytes(Crc32(m_Bridge)).CopyTo(reply, 8);
                    break;
                default:
                    return false;
            }
            m_Reply = reply;
            return true;
        }

        /// <summary>
        /// The reply to the last command.
        /// </summary>
        public bool GetFeature(byte[] p_Report)
        {
            lock (this)
            {
                Array.Copy(m_Reply, p_Report, Math.Min(m_Reply.Length, p_Report.Length));
                return true;
            }
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr p_Name);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr p_Display);

        [DllImport("libX11.so.6")]
        private static extern int XQueryPointer(IntPtr p_Display, IntPtr p_Window, out IntPtr p_Root, out IntPtr p_Child, out int p_RootX, out int p_RootY, out int p_X, out int p_Y, out uint p_Mask);

        [DllImport("libX11.so.6")]
        private static extern int XQueryKeymap(IntPtr p_Display, byte[] p_Keys);

        [DllImport("libX11.so.6")]
        private static extern byte XKeysymToKeycode(IntPtr p_Display, IntPtr p_Keysym);

        private IntPtr m_Display;

        /// <summary>
        /// Whether the left mouse button is down, and where the pointer is on the screen.
        /// </summary>
        private bool ButtonDown(out int p_X, out int p_Y)
        {
            return (Buttons(out p_X, out p_Y) & 0x100) != 0;
        }

        /// <summary>
        /// The mouse buttons held, as X's mask (0x100 left, 0x200 middle), and where the pointer is
        /// on the screen.
        /// </summary>
        private uint Buttons(out int p_X, out int p_Y)
        {
            IntPtr root, child;
            int winX, winY;
            uint mask;
            p_X = p_Y = 0;
            lock (this)
            {
                if (m_Display == IntPtr.Zero)
                    m_Display = XOpenDisplay(IntPtr.Zero);
                return m_Display != IntPtr.Zero && XQueryPointer(m_Display, XDefaultRootWindow(m_Display), out root, out child, out p_X, out p_Y, out winX, out winY, out mask) != 0 ? mask : 0;
            }
        }

        /// <summary>
        /// Fills p_Report with an input report when there is one to send: a pen report while the
        /// middle button is down and once more when it comes up, else a touch report while the
        /// left button is down and once more when it comes up.
        /// </summary>
        public bool ReadTouchReport(byte[] p_Report)
        {
            int x = 0, y = 0;
            uint mask = m_TouchOn ? Buttons(out x, out y) : 0;
            bool down = (mask & 0x100) != 0;
            bool pen = (mask & 0x200) != 0;
            if (!down && !m_Down && !pen && !m_PenDown)
                return false;
            System.Drawing.Rectangle screen = Screen.PrimaryScreen.Bounds;
            if (down || pen)
            {
                m_X = (ushort)Math.Min(32767, x * 32767 / screen.Width);
                m_Y = (ushort)Math.Min(32767, y * 32767 / screen.Height);
            }
            Array.Clear(p_Report, 0, p_Report.Length);
            if (pen || m_PenDown)
            {
                m_PenDown = pen;
                p_Report[0] = 0x02;
                p_Report[1] = (byte)(pen ? 1 : 0);
                BitConverter.GetBytes(m_X).CopyTo(p_Report, 2);
                BitConverter.GetBytes(m_Y).CopyTo(p_Report, 4);
                return true;
            }
            if (down)
                m_Contacts = Contacts();
            m_Down = down;
            p_Report[0] = 0x01;
            for (int i = 0; i < m_Contacts; i++)
            {
                p_Report[1 + 5 * i] = (byte)((down ? 1 : 0) | (i + 1) << m_IdShift);
                BitConverter.GetBytes((ushort)Math.Min(32767, m_X + i * 20 * 32767 / screen.Width)).CopyTo(p_Report, 2 + 5 * i);
                BitConverter.GetBytes(m_Y).CopyTo(p_Report, 4 + 5 * i);
            }
            BitConverter.GetBytes((ushort)Environment.TickCount).CopyTo(p_Report, 1 + 5 * TouchesPerReport);
            p_Report[3 + 5 * TouchesPerReport] = (byte)(down ? m_Contacts : 0);
            return true;
        }

        /// <summary>
        /// The number of contacts of a touch: n while digit key n is held (0 for ten), else one.
        /// </summary>
        private int Contacts()
        {
            byte[] keys = new byte[32];
            lock (this)
            {
                XQueryKeymap(m_Display, keys);
                for (int n = 2; n <= TouchesPerReport; n++)
                {
                    int code = XKeysymToKeycode(m_Display, (IntPtr)('0' + n % 10));
                    if ((keys[code / 8] >> (code % 8) & 1) != 0)
                        return n;
                }
            }
            return 1;
        }
    }
}
