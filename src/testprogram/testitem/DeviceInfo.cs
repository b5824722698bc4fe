/*
 * Runs one of several checks on the identity and configuration of the connected touch controller
 * as a test item. A constructor fills the item's names and description through SetupDesc. Execute
 * then dispatches on m_SubType to Check_FWID, Get_HWSN, Check_RefImg, Check_Disable_HID or
 * Check_VendorCode. Each check returns 100 for a pass and 999 for a failure, and most failing
 * paths leave a reason in m_ErrorMsg. Execute turns the score into m_TestState, and checks that
 * report values append the same text to m_LogContent and m_Console.
 */
using System;
using System.Runtime.InteropServices;
using testprogram;
namespace testprogram.testitem
{
    public partial class DeviceInfo : TestItem
    {
        /// <summary>
        /// Each constructor fills the texts through SetupDesc. If that throws, the base part is
        /// disposed before the exception is rethrown, because the caller never receives the object
        /// and could not dispose it.
        /// </summary>
        public DeviceInfo(TestItem p_TestItem) : base(p_TestItem)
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
        public DeviceInfo(UInt32 p_SubType, TestItem p_TestItem) : base(p_SubType, p_TestItem)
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
        public DeviceInfo(UInt32 p_SubType, Int32 p_Position, String p_TestName, pelrevan.CooltouchDevice p_SelsatiaDevice)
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
        public DeviceInfo(UInt32 p_SubType, Int32 p_Position, String p_TestName) : base(p_SubType, p_Position, p_TestName)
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
        public DeviceInfo(UInt32 p_SubType, Int32 p_Position) : base(p_SubType, p_Position)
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
        public DeviceInfo(UInt32 p_SubType) : base(p_SubType)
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
        /// Holds nothing of its own to release. With disposing true, the empty try still reaches
        /// base.Dispose(true) through finally, and false goes straight to base.Dispose(false).
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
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
        /// Chooses the texts by m_SubType as it is on entry: below 100, or exactly 107, 200, 300 or
        /// 400; any other value leaves them unchanged. p_SubType is stored only after the choice,
        /// and console and log output are switched on for every subtype.
        /// </summary>
        public void SetupDesc(UInt32 p_SubType)
        {
            Module1.ConsoleShow("DeviceInfo::SetupDesc()");
            if (m_SubType < 100)
            {
                m_XML_TestType  = "DeviceInfo";
                m_XML_TestName  = "Check FWID";
                m_Type          = "DeviceInfo\t: Check FWID";
                m_Description   = "Device Info is intended to get identifiers of the SelsaTia device, or Panel Dimension";
            }
            else if (m_SubType == 107)
            {
                m_XML_TestType  = "DeviceInfo";
                m_XML_TestName  = "Get HW/SN/FW";
                m_Type          = "DeviceInfo\t: Get HW/SN/FW";
                m_Description   = "Get HW/SN/FW is intended to get HW_ID, SN and FW_ID values";
            }
            else if (m_SubType == 200)
            {
                m_XML_TestType  = "DeviceInfo";
                m_XML_TestName  = "Check RefImg Status";
                m_Type          = "DeviceInfo\t: Check RefImg Status";
                m_Description   = "Device Info is intended to compare AUTOCAL_GEN_CONF value in flash";
            }
            else if (m_SubType == 300)
            {
                m_XML_TestType = "DeviceInfo";
                m_XML_TestName = "Check Disable HID";
                m_Type = "DeviceInfo\t: Check Disable HID";
                m_Description = "Check Disable HID is intended to check disable HID operation can work.";
            }
            else if (m_SubType == 400)
            {
                m_XML_TestType = "DeviceInfo";
                m_XML_TestName = "Check Vendor Code";
                m_Type = "DeviceInfo\t: Check Vendor Code";
                m_Description = "Check Vendor Code is intended to check vendor code in flash.";
            }

            m_SubType       = p_SubType;
            m_enConsole     = true;
            m_enLog         = true;
        }
        public override void Execute()
        {
            Module1.ConsoleShow("DeviceInfo::Execute()");
            
            // Progress and error fields are reset at the start of every run, so a message from an
            // earlier run does not survive a pass.
            ResetProgress(1, 5);
            m_ErrorCode = 0;
            m_ErrorMsg  = "";
            
            SetProgress(1, 100);

            // CheckModel above zero is reported as an open failure and runs no check. Zero or
            // below runs the check chosen by m_SubType, using the same ranges as SetupDesc.
            switch(CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    if (m_SubType < 100)
                    {
                        SetRichText("Check FWID ...", true);
                        m_Result = Check_FWID(m_SubType);
                    }
                    else if (m_SubType == 107)
                    {
                        SetRichText("Get HW/SN/FW ...", true);
                        m_Result = Get_HWSN(m_SubType);
                    }
                    else if (m_SubType == 200)
                    {
                        SetRichText("Check RefImg Status ...", true);
                        m_Result = Check_RefImg();
                    }
                    else if (m_SubType == 300)
                    {
                        SetRichText("Check Disable HID ...", true);
                        m_Result = Check_Disable_HID();
                    }
                    else if (m_SubType == 400)
                    {
                        SetRichText("Check Vendor Code ...", true);
                        m_Result = Check_VendorCode();
                    }

                    // Only a score of exactly 100 counts as passed. m_Result is zeroed afterwards,
                    // so the score itself is not kept once the state is set.
                    if (m_Result == 100.0)
                        m_TestState = t_TState.e_Passed;
                    else
                        m_TestState = t_TState.e_Failed;
                    m_Result    = 0;
                    break;
                case 1: 
                    // The open failure sets only the error fields and leaves m_TestState as it
                    // was.
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED; m_ErrorMsg  = "Open Device Error";                
                    break;
                default: 
                    m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT; m_ErrorMsg  = "Not support this model"; 
                    break;
            }            
            FullProgress();
        }
        /// <summary>
        /// This method clears bit 0x0020 of configuration word 5, reads it back to confirm the
        /// change took, then writes the value read from the device back. Each step runs only while
        /// m_Result is still 100, so the first failure skips the rest, except the restore, which
        /// runs whenever the masked value was written.
        /// </summary>
        public Int32 Check_Disable_HID()
        {
            ushort u16Config;
            ushort u16Config_New;
            bool bMasked = false;

            Module1.ConsoleShow("DeviceInfo::Check_Disable_HID");
            // Starts at 999; only the successful parameter read below raises it to 100.
            m_Result = 999;
            // u16Config_Save takes the value read from the device below, not this cached one.
            u16Config = MOD_GetUInt16((int)XMLS.GEN_CONF);
            ushort u16Config_Save = u16Config;


            // Only protocol version 2 runs the sequence; any other version fails at once with 1610
            // and sends nothing to the device.
            if ((m_CooltouchDevice.ProtocolVersion == 2))
            {
                try
                {
                    SetRichText("Reading Configuration ...", true);
                    if (m_CooltouchDevice.ControllerGetParams() == true)
                    {
                        // GEN_CONF is read again after ControllerGetParams succeeds, and this
                        // value is the one written back at the end.
                        u16Config = MOD_GetUInt16((int)XMLS.GEN_CONF);
                        u16Config_Save = u16Config;
                        m_Result = 100;
                    }
                    else
                    {
                        m_ErrorCode = 1607;
                        m_ErrorMsg  = "Reading Configuration Error";
                        m_Result = 999;
                    }
                    // Module1.Sleep(50) follows each step whether the step ran or not.
                    Module1.Sleep(50);


                    if (m_Result == 100)
                    {
                        SetRichText("Writing Configuration ...", true);
                        // Clears bit 0x0020 and keeps the rest: 0x0123 & 0xFFDF gives 0x0103,
                        // while 0x0103 stays 0x0103.
                        u16Config &= 0xFFDF;
                        MOD_SetUInt16((int)XMLS.GEN_CONF, u16Config);
                        
                        // bMasked is set only when the masked value was sent, which is what later
                        // allows the restore.
                        if (!m_CooltouchDevice.ControllerSendParams())
                        {
                            m_ErrorCode = 1608;
                            m_ErrorMsg = "Writing Configuration Error";
                            m_Result = 999;
                        }
                        else
                            bMasked = true;
                        
                    }
                    Module1.Sleep(50);


                    if (m_Result == 100)
                    {
                        u16Config_New = 0;
                        SetRichText("Reading Configuration ...", true);
                        if (m_CooltouchDevice.ControllerGetParams() == false)
                        {
                            m_ErrorCode = 1607;
                            m_ErrorMsg  = "Reading Configuration Error";
                            m_Result = 999;
                        }
                        else
                        {

                            u16Config_New = MOD_GetUInt16((int)XMLS.GEN_CONF);

                            // The read-back must equal the masked value in every bit. Any
                            // difference fails with 1609, and the restore below still runs.
                            if (u16Config_New != u16Config)
                            {
                                m_ErrorCode = 1609;
                                m_ErrorMsg = "Disable HID Fail";
                                m_Result = 999;
                            }
                        }
                    }
                    Module1.Sleep(50);

                    // The restore writes u16Config_Save, meaning the device is left with the
                    // configuration it had before the test, not the masked value, also when the
                    // read-back failed.
                    if (bMasked)
                    {
                        SetRichText("Writing Configuration ...", true);
                        MOD_SetUInt16((int)XMLS.GEN_CONF, u16Config_Save);
                        
                        // A failed restore sets 999 and 1608 even when every earlier step passed.
                        if (!m_CooltouchDevice.ControllerSendParams())
                        {
                            m_ErrorCode = 1608;
                            m_ErrorMsg = "Writing Configuration Error";
                            m_Result = 999;
                        }
                    }
                    Module1.Sleep(50);
                }
                catch (Exception ex)
                {
                    m_ErrorCode = 1611;
                    m_ErrorMsg = ex.Message;
                    m_Result = 999;
                }
            }
            else
            {
                m_ErrorCode = 1610;
                m_ErrorMsg = "Protocol Version Incorrect";
                m_Result = 999;
            }   

            return ((int)m_Result);
        }
        /// <summary>
        /// Passes only when IsVendorCodeValid returns exactly 1; zero, negative or larger values
        /// all fail.
        /// </summary>
        public Int32 Check_VendorCode()
        {
            Module1.ConsoleShow("DeviceInfo::Check_Vendor_Code");

            if (m_CooltouchDevice.IsVendorCodeValid() == 1)
            {
                m_Result = 100;
            }
            else
            {
                m_ErrorMsg = "Vendor Code Incorrect";
                m_Result = 999;
            }

            return (Int32)m_Result;
        }
        /// <summary>
        /// Builds a text from the eight upper-case hex digits of firmwareId. Digit 4 gives the
        /// letter (1 is T, 2 is S, anything else X), digits 0 to 3 give the dotted version, and the
        /// low 12 bits give the revision in decimal. For 0x26081A2B the result is T2.6.08 (r2603),
        /// and a firmwareId of 0 gives an empty string.
        /// </summary>
        public String getFWID()
        {
            String FWID = null;
            String hexId = null;
            Module1.ConsoleShow("DeviceInfo::getFWID()");
                       
            FWID = "";
            if(m_CooltouchDevice.firmwareId == 0)
                return FWID;
            hexId = m_CooltouchDevice.firmwareId.ToString("X8");
            if (hexId[4].CompareTo('1') == 0)
                FWID = "T";
            else if (hexId[4].CompareTo('2') == 0)
                FWID = "S";
            else FWID = "X";
            
            FWID = FWID + hexId[0];
            FWID = FWID + "." + hexId[1];
            FWID = FWID + "." + hexId[2];
            FWID = FWID + hexId[3];
            uint FW_ver;
            FW_ver = (m_CooltouchDevice.firmwareId) & (0xFFF);//keep the revision number only
            FWID = FWID + " (r" + FW_ver + ")";

            return FWID;
        }


        /// <summary>
        /// m_StrValue is the FWID text followed by two numbers of eight hex digits each, as
        /// UpdateItemDetail builds it. This passes when getFWID starts with the text and the
        /// revision (firmwareId & 0xFFF) lies between the two numbers.
        /// </summary>
        public Int32 Check_FWID(UInt32 p_SubType)
        {
            String fwidPrefix = m_StrValue;
            int minRevision = 0;
            int maxRevision = 0;
            Module1.ConsoleShow("DeviceInfo::Check_FWID()");
            // Values shorter than 16 characters are used whole as the prefix and leave both limits
            // at 0, so only revision 0 can pass.
            if (m_StrValue.Length >= 16)
            {
                // Example: m_StrValue T2.6.08 followed by 00000A00 and 00000B00 gives prefix
                // T2.6.08 and revisions 2560 to 2816. firmwareId 0x26081A2B, shown as T2.6.08
                // (r2603), therefore passes.
                fwidPrefix = m_StrValue.Substring(0, m_StrValue.Length - 16);
                minRevision = (int)Module1.HexStr0x2Int(m_StrValue.Substring(m_StrValue.Length - 16, 8));
                maxRevision = (int)Module1.HexStr0x2Int(m_StrValue.Substring(m_StrValue.Length - 8));
            }
            String FWID = getFWID();
            uint FW_ver = m_CooltouchDevice.firmwareId & 0xFFF;
            // The found FWID and the expected prefix and revision range go to both log and console
            // before judging, so a failure shows both sides.
            String info = "FW_ID=" + FWID + " (" + fwidPrefix + " r" + minRevision + "-" + maxRevision + ")" + Environment.NewLine;
            m_LogContent += info;
            m_Console += info;
            // The prefix match is ordinal and case-sensitive, and both revision limits are
            // inclusive.
            if (FWID.StartsWith(fwidPrefix, StringComparison.Ordinal) && FW_ver >= minRevision && FW_ver <= maxRevision)
                return 100;
            m_ErrorCode = 1601;
            m_ErrorMsg = "FWID Incorrect";
            return 999;
        }

        /// <summary>
        /// Reads the identity of the device and logs its hardware id, serial number and firmware
        /// id.
        /// </summary>
        public Int32 Get_HWSN(UInt32 p_SubType)
        {
            Module1.ConsoleShow("DeviceInfo::Get_HWSN()");
            // The identifiers are taken from the device object after readFeatureReport, and the
            // result is 100 whatever values come back.
            m_CooltouchDevice.readFeatureReport();
            // hardwareId and serialNo are printed as eight upper-case hex digits;
            // TouchSerialNumberForVendorDefined is printed as its own text.
            String info = "HW_ID=" + m_CooltouchDevice.hardwareId.ToString("X8") + Environment.NewLine
                + "SN=" + m_CooltouchDevice.serialNo.ToString("X8") + Environment.NewLine
                + "TouchSN=" + m_CooltouchDevice.TouchSerialNumberForVendorDefined + Environment.NewLine
                + "FW_ID=" + getFWID() + Environment.NewLine;
            m_LogContent += info;
            m_Console += info;
            return 100;
        }

        /// <summary>
        /// Passes when AUTOCAL_GEN_CONF in flash equals the low limit; both are logged.
        /// </summary>
        public Int32 Check_RefImg()
        {
            Module1.ConsoleShow("DeviceInfo::Check_RefImg()");
            // The limit is converted to uint and then cut to its low 16 bits, so a limit of
            // 0x12345 compares as 0x2345.
            ushort LowLimit = (ushort)(uint)m_LowLimit;
            // The parameters must be accessed with a score of 100 before AUTOCAL_GEN_CONF is read;
            // otherwise the check returns 999 at once.
            if (MOD_AccessParameters(true, null) != 100)
                return 999;
            ushort u16AutoCal = MOD_GetUInt16((int)XMLS.AUTOCAL_GEN_CONF);
            // Both values are logged as four hex digits, the flash value first and the expected
            // one in brackets.
            String info = "AUTOCAL_GEN_CONF(H)=" + u16AutoCal.ToString("X4") + " (" + LowLimit.ToString("X4") + ")" + Environment.NewLine;
            m_LogContent += info;
            m_Console += info;
            if (u16AutoCal == LowLimit)
                return 100;
            m_ErrorCode = 1602;
            m_ErrorMsg = "RefImg Status Incorrect";
            return 999;
        }
    }
}
