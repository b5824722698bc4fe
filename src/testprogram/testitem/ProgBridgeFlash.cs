/*
 * Programs, compares and queries the bridge firmware held in the controller's flash, as a test
 * item, and declares an abstract interface for flash update strategies. Execute opens the debug
 * interface, raises the start event and dispatches on m_SubType to UpdateBridgeFW,
 * CompareBridgeFW, GetBridgeFWVersion or GetBridgeFWCRC. It judges a score of 100 as passed, then
 * stops the debug interface if it was closed before and raises the stop event. The programming and
 * compare paths load the file named by m_StrValue through ReadBridgeImage, which also installs it
 * as the flash object's only section; the other two paths read bridge information from the device.
 * CheckIfFlashIs2M classifies the flash layout from controller type and firmware identifiers.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using testprogram;

namespace testprogram.testitem {
    /// <summary>
    /// Abstract steps that a flash update strategy supplies, plus two static helpers that need no
    /// instance.
    /// </summary>
    public abstract class UpdateFlashBehaviorBase
    {
        public abstract Int32 setProgramFlashSection();
        /// <summary>
        /// Does the Flash programming
        /// </summary>
        public abstract Int32 DoProgram();
        /// <summary>
        /// Returns whether file to be programmed is same as what's already on the flash
        /// </summary>
        /// <returns>whether flash is match</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool CheckFileAndFlashAreMatch();
        public abstract Int32 EraseConfig();
        public abstract Int32 EraseFlash();

        /// <summary>
        /// The return value is 1 for the 2M layout and 2 for the 4M layout when the controller is
        /// recognised, and 3 for any other controller. For U controllers, firmwareId &gt;&gt; 16 is
        /// the build number and firmwareId &amp; 0xFFF is the revision.
        /// </summary>
        public static int CheckIfFlashIs2M(pelrevan.CooltouchDevice SelsatiaDevice)
        {
            int retVal;

            // A U controller is classified only from AlgoVersion 35 upward. A U below that falls
            // through to 3, because the next branch needs type R.
            if (SelsatiaDevice.AlgoVersion >= 35 && SelsatiaDevice.ControllerType == "U")
            {
                {
                    if (SelsatiaDevice.FWVersion.StartsWith("2.6"))
                    {
                        // Example for FWVersion 2.6: build 9748 or more gives 2. Builds 9746 and
                        // 9747 give 2 only from revision 2400, so (9746 << 16) | 2399 gives 1.
                        // Lower builds give 1.
                        if (SelsatiaDevice.firmwareId >> 16 >= 9748)
                        {
                            retVal = 2;
                        }
                        else if (SelsatiaDevice.firmwareId >> 16 >= 9746)
                        {
                            if ((SelsatiaDevice.firmwareId & 0xFFF) >= 2400)
                            {
                                retVal = 2;
                            }
                            else
                            {
                                retVal = 1;
                            }
                        }
                        else
                        {
                            retVal = 1;
                        }
                    }
                    else if (SelsatiaDevice.FWVersion.StartsWith("2.7"))
                    {
                        if (SelsatiaDevice.firmwareId >> 16 >= 9987)
                        {
                            retVal = 2;
                        }
                        else if (SelsatiaDevice.firmwareId >> 16 >= 9986)
                        {
                            if ((SelsatiaDevice.firmwareId & 0xFFF) >= 2400)
                            {
                                retVal = 2;
                            }
                            else
                            {
                                retVal = 1;
                            }
                        }
                        else
                        {
                            retVal = 1;
                        }
                    }
                    else if (SelsatiaDevice.FWVersion.StartsWith("3.7"))
                    {
                        retVal = 2;
                    }
                    else
                    {
                        retVal = 1;
                    }
                }
            }
            else if (SelsatiaDevice.ControllerType == "R" && SelsatiaDevice.ProtocolVersion == 2)
            {

                // R controllers on protocol version 2 split at revision 1100: 1100 or less gives
                // 1, and 1101 and up give 2. An R on another protocol gives 3.
                if ((SelsatiaDevice.firmwareId & 0xFFF) <= 1100)
                {
                    retVal = 1;
                }
                else
                {
                    retVal = 2;
                }
            }
            else
            {
                retVal = 3;
            }
            return retVal;
        }
        /// <summary>
        /// A fixed 0x40000, which is 262144.
        /// </summary>
        public static int get2M4MBinFileBoundarySize()
        {
            return 0x40000;
        }
    }

    public partial class ProgBridgeFlash : TestItem
    {
        public UpdateFlashBehaviorBase m_UpdateFlashBehavior;
        /// <summary>
        /// Each constructor fills the texts through SetupDesc. If that throws, it disposes the base
        /// before rethrowing, since the caller never receives the object.
        /// </summary>
        public ProgBridgeFlash(TestItem p_TestItem) : base(p_TestItem)
        {
            try
            {
                SetupDesc(p_TestItem.SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public ProgBridgeFlash(UInt32 p_SubType, TestItem p_TestItem) : base(p_SubType, p_TestItem)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public ProgBridgeFlash(UInt32 p_SubType, Int32 p_Position, String p_TestName, pelrevan.CooltouchDevice p_SelsatiaDevice)
            : base(p_SubType, p_Position, p_TestName, p_SelsatiaDevice)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public ProgBridgeFlash(UInt32 p_SubType, Int32 p_Position, String p_TestName) : base(p_SubType, p_Position, p_TestName)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public ProgBridgeFlash(UInt32 p_SubType, Int32 p_Position) : base(p_SubType, p_Position)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public ProgBridgeFlash(UInt32 p_SubType) : base(p_SubType)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// Nothing of its own to release; both paths hand over to the base Dispose with the same
        /// flag.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        /// <summary>
        /// Subtypes 0 to 3 pick the names, and other values keep whatever texts were there. Any
        /// m_StrValue or m_LowLimit already set is replaced by "0" and 0, so a file name or
        /// expected CRC must be set after construction.
        /// </summary>
        public void SetupDesc(UInt32 p_SubType)
        {
            Module1.ConsoleShow("ProgBridgeFlash::SetupDesc()");

            m_XML_TestType  = "ProgBridgeFlash";

            if (p_SubType == 0)
            {
                m_XML_TestName  = "Program Bridge Firmware";
                m_Type          = "ProgBridgeFlash\t: Program Bridge Firmware";            
                m_Description   = "Program bridge firmware is intended to program firmware in flash";
            }
            else if (p_SubType == 1)
            {
                m_XML_TestName  = "Compare Bridge Firmware";
                m_Type          = "ProgBridgeFlash\t: Compare Bridge Firmware";
                m_Description   = "Compare bridge firmware is intended to compare firmware in flash";
            }
            else if(p_SubType ==2)
            {
                m_XML_TestName  = "Get Bridge Firmware Version";
                m_Type          = "ProgBridgeFlash\t: Get Bridge Firmware Version";
                m_Description   = "Get Bridge Firmeare Verion in flash";
            }
            else if (p_SubType == 3)
            {
                m_XML_TestName  = "Get Bridge Firmware CRC";
                m_Type          = "ProgBridgeFlash\t: Get Bridge Firmware CRC";
                m_Description   = "Get Bridge firmware CRC in flash";
            }

            m_SubType       = p_SubType;
            m_enConsole     = true;
            m_enLog         = true;

            m_LowLimit      = 0;
            m_StrValue      = "0";
        }
        public override void Execute()
        {
            Module1.ConsoleShow("ProgBridgeFlash::Execute()");

            // Error fields and progress are reset at the start of every run.
            ResetProgress(1, 18);
            m_ErrorCode = 0;
            m_ErrorMsg  = "";
            SetProgress(1, 100);

            switch (CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    // The flag is copied before it is forced false, so a debug interface that was
                    // open before the run stays open after it.
                    Boolean debugInterfaceWasOpen = m_CooltouchDevice.DebugInterfaceOpen;
                    m_CooltouchDevice.DebugInterfaceOpen = false;
                    m_CooltouchDevice.ControllerStartDebugInterface();
                    // The start event is raised only on this path; the open-failure path raises
                    // neither event.
                    raise_EventStartRun(this, EventArgs.Empty);
                    Module1.Sleep(200);

                    if (m_SubType == 0)
                    {                        
                        SetRichText("Bridge Firmware Update to Flash ...", true);
                        m_Result = UpdateBridgeFW();
                    }
                    else if (m_SubType == 1)
                    {
                        SetRichText("Bridge Firmware Compare from Flash ...", true);
                        m_Result = CompareBridgeFW();                     
                    }
                    else if (m_SubType == 2)
                    {
                        SetRichText("Getting Bridge Firmware from Flash ...", true);
                        m_Result = GetBridgeFWVersion();
                    }
                    else if (m_SubType == 3)
                    {
                        SetRichText("Get Bridge Firmware CRC from Flash ...", true);
                        m_Result = GetBridgeFWCRC();
                    }


                    
                    // Only exactly 100 passes. m_Result is zeroed afterwards, so Result reads 0
                    // once the run ends.
                    if (m_Result == 100)
                        m_TestState = t_TState.e_Passed;
                    else
                        m_TestState = t_TState.e_Failed;
                    m_Result    = 0;
                    
                    // Stopped only when it was closed before the run, after judging and before
                    // FullProgress and the stop event.
                    if (!debugInterfaceWasOpen)
                        m_CooltouchDevice.ControllerStopDebugInterface();

                    FullProgress();
                    raise_EventStopRun(this, EventArgs.Empty);
                    break;
                // Only the error fields are set; the debug interface is left alone, and
                // FullProgress is still called so the progress completes.
                case 1:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED; m_ErrorMsg  = "Open Device Error";
                    FullProgress();
                    break;
                default: 
                    m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT; m_ErrorMsg  = "Not support this model";
                    FullProgress();
                    break;
            }            
        }
        /// <summary>
        /// Only bytes 3 and 9 of image are passed to the flash writer, so image must hold at least
        /// 10 bytes. The return value is whatever WriteFlashBridge reports.
        /// </summary>
        public Int32 BridgeFlashWrite(Byte[] image, UInt32 fileLen)
        {
            return m_CooltouchDevice.m_Flash.WriteFlashBridge(m_CooltouchDevice.m_HidTouch, image[3], image[9], fileLen);
        }
        /// <summary>
        /// Console, LogContent and Result give outside code read and write access to the base's
        /// text and score fields.
        /// </summary>
        public String Console
        {
            get { return m_Console; }
            set { m_Console = value; }
        }
        public String LogContent
        {
            get { return m_LogContent; }
            set { m_LogContent = value; }
        }
        public Double Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        } 
  

        /// <summary>
        /// The bridge image of the file in the string value, which becomes the one section of the
        /// flash object, at address 0; null, with the error set, when the file is missing or too
        /// short to hold its version (bytes 3 and 9).
        /// </summary>
        private Byte[] ReadBridgeImage()
        {
            // FilePath turns m_StrValue into the path. A missing file reads as an empty array and
            // fails the length check below with 1901.
            String file = flash.Flash.FilePath(m_StrValue);
            Byte[] image = System.IO.File.Exists(file) ? System.IO.File.ReadAllBytes(file) : new Byte[0];

            if (image.Length < 10)
            {
                m_ErrorCode = 1901; m_ErrorMsg = "Cannot Read File " + file;
                return null;
            }
            // The new section replaces any sections m_Flash held, on the compare path as well as
            // when programming.
            m_CooltouchDevice.m_Flash.m_Sections = new flash.FlashSection[] { new flash.FlashSection { Data = image, Checked = true } };
            return image;
        }

        /// <summary>
        /// Shows p_Text in the window, the console and the log.
        /// </summary>
        private void ShowValue(String p_Text)
        {
            SetRichText(p_Text, true);
            m_Console += p_Text + Environment.NewLine;
            m_LogContent += p_Text + Environment.NewLine;
        }

        public Int32 UpdateBridgeFW()
        {
            Module1.ConsoleShow("ProgBridgeFlash::UpdateBridgeFW()");

            Byte[] image = ReadBridgeImage();
            // ReadBridgeImage has already set the error when it returns null.
            if (image == null)
                return 999;

            SetRichText("Programming ...", true);
            // The whole file length is passed, and any nonzero status from the writer fails with
            // 1921.
            if (BridgeFlashWrite(image, (UInt32)image.Length) != 0)
            {
                m_ErrorCode = 1921; m_ErrorMsg = "Bridge Flash Write Error";
                return 999;
            }
            return 100;
        }

        public Int32 CompareBridgeFW()
        {
            Module1.ConsoleShow("ProgBridgeFlash::CompareBridgeFW()");

            String version;
            UInt32 length, crc;
            Byte[] image = ReadBridgeImage();
            if (image == null)
                return 999;

            Byte[] bridge = null;
            // The read length comes from the bridge information, so the flash copy is read only
            // when that info succeeds. Either failure gives 1922.
            if (m_CooltouchDevice.m_Flash.ReadBridgeInfo(m_CooltouchDevice.m_HidTouch, out version, out length, out crc))
                bridge = m_CooltouchDevice.m_Flash.ReadFlashBridge(m_CooltouchDevice.m_HidTouch, length);
            if (bridge == null)
            {
                m_ErrorCode = 1922; m_ErrorMsg = "Read Bridge Flash Error";
                return 999;
            }
            // SequenceEqual needs equal lengths as well as equal bytes: a 4096-byte file against a
            // reported length of 4000 fails with 1923.
            if (!System.Linq.Enumerable.SequenceEqual(bridge, image))
            {
                m_ErrorCode = 1923; m_ErrorMsg = "Bridge Firmware Mismatch";
                return 999;
            }
            return 100;
        }

        public Int32 GetBridgeFWVersion()
        {
            Module1.ConsoleShow("ProgBridgeFlash::GetBridgeFWVersion()");

            String version;
            UInt32 length, crc;
            // Any readable version passes; it is shown, not compared.
            if (!m_CooltouchDevice.m_Flash.ReadBridgeInfo(m_CooltouchDevice.m_HidTouch, out version, out length, out crc))
            {
                m_ErrorCode = 1922; m_ErrorMsg = "Read Bridge Flash Error";
                return 999;
            }
            ShowValue("Bridge Firmware Version : " + version);
            return 100;
        }

        /// <summary>
        /// Passes when the bridge's CRC equals the hex value of the string value ("0x" optional).
        /// </summary>
        public Int32 GetBridgeFWCRC()
        {
            Module1.ConsoleShow("ProgBridgeFlash::GetBridgeFWCRC()");

            String version;
            UInt32 length, crc;
            if (!m_CooltouchDevice.m_Flash.ReadBridgeInfo(m_CooltouchDevice.m_HidTouch, out version, out length, out crc))
            {
                m_ErrorCode = 1922; m_ErrorMsg = "Read Bridge Flash Error";
                return 999;
            }
            // The read CRC and the expected text are both shown and logged before comparing, so a
            // mismatch shows both sides.
            ShowValue("Bridge Firmware CRC : 0x" + crc.ToString("X8") + " (" + m_StrValue + ")");
            // With the default m_StrValue "0" from SetupDesc, only a CRC of 0 passes. "0x1A2B3C4D"
            // passes when the bridge reports 0x1A2B3C4D.
            if (crc != Module1.HexStr0x2Int(m_StrValue))
            {
                m_ErrorCode = 1924; m_ErrorMsg = "Bridge Firmware CRC Mismatch";
                return 999;
            }
            return 100;
        }
    }//class
}
