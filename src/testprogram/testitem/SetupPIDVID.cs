/*
 * Programs or checks the USB VID and PID words stored in the device's flash as a test item.
 * Sub-type 0 writes the high limit as the VID and the low limit as the PID and then reboots the
 * device, and any other sub-type reads both words back and compares them with the limits.
 * Constructors pass their arguments to the base and call SetupDesc, which sets the names, the
 * description and zero limits. Execute checks the device with CheckModel, opens the debug
 * interface, runs UpdatePidVid or ComparePidVid, turns their return value into pass or fail, and
 * closes the interface again if it was closed on entry.
 */
using System;
using System.Windows.Forms;

using pelrevan;
using BriteFen;

namespace testprogram.testitem
{
    public class SetupPIDVID : TestItem
    {
        /// <summary>
        /// As in every constructor here, a throw from SetupDesc disposes the base part before the
        /// exception is rethrown.
        /// </summary>
        public SetupPIDVID(TestItem p_TestItem)
            : base(p_TestItem)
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

        public SetupPIDVID(uint p_SubType, TestItem p_TestItem)
            : base(p_SubType, p_TestItem)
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

        public SetupPIDVID(uint p_SubType, int p_Position, string p_TestName, pelrevan.CooltouchDevice p_SelsatiaDevice)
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

        public SetupPIDVID(uint p_SubType, int p_Position, string p_TestName)
            : base(p_SubType, p_Position, p_TestName)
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

        public SetupPIDVID(uint p_SubType, int p_Position)
            : base(p_SubType, p_Position)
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

        public SetupPIDVID(uint p_SubType)
            : base(p_SubType)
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
        //---------------------------------------------------------------------------------------------------
        private void ReleaseResources()
        {
        }
        //---------------------------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // ReleaseResources is empty. The finally block still ensures the base is disposed on
            // the disposing path, and a finalizer call goes straight to the base.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        //---------------------------------------------------------------------------------------------------
        public void SetupDesc(uint p_SubType)
        {
            Module1.ConsoleShow("SetupPIDVID::SetupDesc()");
            m_XML_TestType = "SetupPIDVID";

            // Unlike ConnepelreVan, this test uses the argument, so the description always matches
            // the requested sub-type.
            if (p_SubType == 0)
            {
                m_XML_TestName = "Program PID/VID";
                m_Type = "SetupPIDVID" + "\t" + ": Program PID/VID";
                m_Description = "Program PID/VID is intended to program PID/VID in flash";
                // Both sub-types start with zero limits. Unless the limits are set before Execute,
                // Program writes 0x0000 for both IDs and Compare expects 0x0000.
                m_HighLimit = 0;
                m_LowLimit = 0;
                // Only the Program sub-type sets m_StrValue, to "0"; Compare leaves it as it was.
                m_StrValue = "0";
            }
            else
            {
                m_XML_TestName = "Compare PID/VID";
                m_Type = "SetupPIDVID" + "\t" + ": Compare PID/VID";
                m_Description = "Compare PID/VID is intended to compare PID/VID in flash";
                m_HighLimit = 0;
                m_LowLimit = 0;
            }

            m_SubType = p_SubType;

            m_enConsole = true;
            m_enLog = true;
        }
        //---------------------------------------------------------------------------------------------------
        public override void Execute()
        {
            Module1.ConsoleShow("SetupPIDVID::Execute()");

            ResetProgress(1, 14);		// 進度條設定為14個區段  

            m_ErrorCode = 0;
            m_ErrorMsg = "";

            SetProgress(1, 100);		// 進度條走一格

            // CheckModel's result picks the case: 1 "Open Device Error", 2 "Not support this model".
            int devCode = CheckModel();

            switch (devCode)
            {
                case 1:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                    m_ErrorMsg = "Open Device Error";
                    break;
                case 2:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT;
                    m_ErrorMsg = "Not support this model";
                    break;
                default:
                    break;
            }

            // On a CheckModel failure the method returns before the debug interface or the start
            // event is touched, and without setting the test state.
            if (devCode != 0)
            {
                FullProgress();
                return;	// 結束執行緒
            }

            // The flag is read before it is cleared, so the debug interface opened here is
            // stopped again at the end only if it was closed before.
            bool debugInterfaceWasOpen = m_CooltouchDevice.DebugInterfaceOpen;
            m_CooltouchDevice.DebugInterfaceOpen = false;
            m_CooltouchDevice.ControllerStartDebugInterface();

            raise_EventStartRun(this, EventArgs.Empty);		// 呼叫主視窗的函式
            // A 200 ms pause follows the start of the debug interface and the start event before
            // flash is accessed.
            Module1.Sleep(200);
            if (m_SubType == 0)
            {
                SetRichText("PID/VID Update to Flash ...", true);
                m_Result = UpdatePidVid();
            }
            else
            {
                SetRichText("PID/VID Compare from Flash ...", true);
                m_Result = ComparePidVid();
            }
            // Any value other than exactly 100.0 fails, including a non-100 code passed through
            // unchanged from MOD_AccessParameters.
            if (m_Result == 100.0)
            {
                m_TestState = t_TState.Pass;
            }
            else
            {
                m_TestState = t_TState.Fail;
            }

            // Once the state is decided the result is cleared to 0, so only m_TestState carries
            // pass or fail out of this step.
            m_Result = 0;

            if (!debugInterfaceWasOpen)
            {
                m_CooltouchDevice.ControllerStopDebugInterface();
            }

            FullProgress();

            raise_EventStopRun(this, EventArgs.Empty);		// 呼叫主視窗的函式
        }
        //---------------------------------------------------------------------------------------------------

        /// <summary>
        /// Writes the high limit (VID) and the low limit (PID) into their words in flash and
        /// reboots the device, which comes back under them. Returns 100, or 999 with the error.
        /// </summary>
        public Int32 UpdatePidVid()
        {
            Module1.ConsoleShow("SetupPIDVID::UpdatePidVid()");
            // The two writes are handed to MOD_AccessParameters as a delegate. Each limit is
            // truncated to a whole number and narrowed to a 16-bit word, so 1155.0 is written as
            // 0x0483.
            Int32 retval = MOD_AccessParameters(true, delegate
            {
                MOD_SetUInt16((int)XMLS.USB_VID, (ushort)(uint)m_HighLimit);
                MOD_SetUInt16((int)XMLS.USB_PID, (ushort)(uint)m_LowLimit);
            });
            // The reboot is tried only after the access returned 100. Any other value from
            // MOD_AccessParameters is returned unchanged, with no error code set here.
            if (retval == 100 && !MOD_RebootDevice())
            {
                m_ErrorCode = 1909;
                m_ErrorMsg = "Timeout to Reboot Device";
                retval = 999;
            }
            return retval;
        }

        /// <summary>
        /// Reads the VID and PID words in flash and logs each, with the limit it must equal in
        /// brackets, as Connect does. Returns 100 when both equal their limits, else 999.
        /// </summary>
        public Int32 ComparePidVid()
        {
            Module1.ConsoleShow("SetupPIDVID::ComparePidVid()");
            ushort HighLimit = (ushort)(uint)m_HighLimit;
            ushort LowLimit = (ushort)(uint)m_LowLimit;
            // Here MOD_AccessParameters is given null as its action. A result other than 100
            // returns 999 before the words are read, without setting an error code here.
            if (MOD_AccessParameters(true, null) != 100)
                return 999;
            ushort MyUsbVID = MOD_GetUInt16((int)XMLS.USB_VID);
            ushort MyUsbPID = MOD_GetUInt16((int)XMLS.USB_PID);
            // The PID is logged before the VID, each beside its limit, for example PID(H)=0483
            // (0483).
            string text_Merge = "PID(H)=" + MyUsbPID.ToString("X4") + " (" + LowLimit.ToString("X4") + ")" + Environment.NewLine
                + "VID(H)=" + MyUsbVID.ToString("X4") + " (" + HighLimit.ToString("X4") + ")";
            m_LogContent += text_Merge + Environment.NewLine;
            m_Console += text_Merge + Environment.NewLine;
            // Both words must match their limits, and a mismatch in either sets error 1803.
            if (HighLimit == MyUsbVID && LowLimit == MyUsbPID)
                return 100;
            m_ErrorCode = 1803;
            m_ErrorMsg = "PID/VID Mismatch";
            return 999;
        }
    }
}
