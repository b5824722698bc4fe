/*
 * Runs one of three device checks as a test item, chosen by the sub-type. Connect compares the VID
 * and PID stored in the device parameters with the high and low limits. Customer PID/VID searches
 * for a bridge device under the high limit with either the low limit or the CS limit. Reset Device
 * disables flash, soft-resets the controller and waits for the device to come back. Each
 * constructor hands its arguments to the base TestItem and then calls SetupDesc, which sets the
 * names, the description and the default limits. Execute first asks CheckModel whether the device
 * can be used, then runs the chosen check, sets the result and test state, and appends an OK/NG
 * block with the limits to the save file.
 */
using System;
using System.Windows.Forms;

using pelrevan;
using BriteFen;

namespace testprogram.testitem
{
    public class ConnepelreVan : TestItem
    {
        public DeviceParameters m_DeviceParameters_wnd;

        /// <summary>
        /// Each constructor fills in the description after the base is built; if SetupDesc throws,
        /// the half-built item is disposed before the exception leaves the constructor.
        /// </summary>
        public ConnepelreVan(TestItem p_TestItem)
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

        public ConnepelreVan(uint p_SubType, TestItem p_TestItem)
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

        public ConnepelreVan(uint p_SubType, int p_Position, string p_TestName, pelrevan.CooltouchDevice p_SelsatiaDevice)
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

        public ConnepelreVan(uint p_SubType, int p_Position, string p_TestName)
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

        public ConnepelreVan(uint p_SubType, int p_Position)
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

        public ConnepelreVan(uint p_SubType)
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
            // Cleanup runs only when disposing is true. The finally block makes sure the base is
            // disposed even if ReleaseResources throws, while a finalizer call goes straight to
            // the base.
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
            Module1.ConsoleShow("ConnepelreVan::SetupDesc()");
            m_XML_TestType = "ConnepelreVan";
            // Any m_SubType value other than 0 or 1 falls through to the Reset Device description.
            if (m_SubType == 0)
            {
                m_XML_TestName = "Connect";
                m_Description = "Connect is intended to specify the USB PID and VID of the connected device.";
                m_Type = "ConnepelreVan" + "\t" + ": Connect";
            }
            //---------------
            else if (m_SubType == 1)
            {
                m_XML_TestName = "Customer PID/VID";
                m_Description = "Connect is needed to specify the customer PID and VID before test program start.";
                m_Type = "ConnepelreVan" + "\t" + ": Customer PID/VID";
            }
            //---------------
            else //m_SubType = 2
            {
                m_XML_TestName = "Reset Device";
                m_Description = "Reset Device is intended to send reboot command to device";
                m_Type = "ConnepelreVan" + "\t" + ": Reset Device";
            }

            m_SubType = p_SubType;
            //---------------

            m_enConsole = true;
            m_enLog = true;

            // The high limit is compared with the VID and the low limit with the PID, so with
            // these defaults Connect passes only for VID 0x0001 and PID 0x0000.
            m_HighLimit = 1.0;
            m_LowLimit = 0.0;

        }
        //---------------------------------------------------------------------------------------------------
        public override void Execute()
        {
            string infoMsg, lMsg, vMsg, pbMsg;
            string textVID, textPID, textPIDBridge;
            string text_PID = null;
            string text_VID = null;
            string text_Merge = null;
            textVID = textPID = textPIDBridge = null;

            Module1.ConsoleShow("ConnepelreVan::Execute()");

            ResetProgress(1, 14);		// 進度條設定為14個區段  

            // Clearing the error here keeps a code from an earlier run from being reported again.
            m_ErrorCode = 0;
            m_ErrorMsg = "";

            SetProgress(1, 100);		// 進度條走一格

            // CheckModel's result picks the case: 1 "Open Device Error", 2 "Not support this
            // model".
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

            // On a CheckModel failure the method stops here after filling the progress bar. No
            // start or stop event is raised, the test state is not set and nothing is written to
            // the save file. A non-zero code other than 1 or 2 also stops here, with the error
            // code left at 0.
            if (devCode != 0)
            {
                FullProgress();
                return;	// 結束執行緒
            }

            // The start event is raised only once the device is usable, so on the normal path it
            // is paired with the stop event at the end.
            raise_EventStartRun(this, EventArgs.Empty);		// 呼叫主視窗的函式

            // The result starts at 100, the pass value, and each check sets it to 999 on failure.
            // The OK/NG line in the save file depends only on this value.
            m_Result = 100;
            // The double limits are truncated to whole numbers before they are narrowed to 16
            // bits, so a high limit of 1155.9 becomes 1155 and prints as 0483 in hex.
            ushort HighLimit = (ushort)(uint)m_HighLimit;
            ushort LowLimit = (ushort)(uint)m_LowLimit;
            // LowLimitCS stays 0 unless the Customer PID/VID branch sets it, so the other
            // sub-types report PID_BRIDGE as 0x0000.
            ushort LowLimitCS = 0;
            ushort MyUsbVID, MyUsbPID;


            if (m_SubType == 0)//---Vnd_VID_PID_Connect
            {
                // The IDs come from the device's parameters. Each is logged beside the limit it
                // must equal, for example PID(H)=0483 (0483).
                MyUsbVID = (ushort)m_CooltouchDevice.m_Parameters.getMyUsbVid();
                MyUsbPID = (ushort)m_CooltouchDevice.m_Parameters.getMyUsbPid();
                text_PID = "PID(H)=" + MyUsbPID.ToString("X4") + " (" + LowLimit.ToString("X4") + ")";
                text_VID = "VID(H)=" + MyUsbVID.ToString("X4") + " (" + HighLimit.ToString("X4") + ")";
                text_Merge = text_PID + Environment.NewLine + text_VID;
                m_LogContent += text_Merge + Environment.NewLine;
                m_Console += text_Merge + Environment.NewLine;


                // Both IDs must match. A match leaves m_Result at 100, while a mismatch in either
                // gives 999 and error 1004.
                if (HighLimit == MyUsbVID && LowLimit == MyUsbPID)
                {
                    m_TestState = t_TState.Pass;
                }
                else
                {
                    m_Result = 999;
                    m_ErrorCode = 1004;
                    m_ErrorMsg = "Unknown Device";
                    m_TestState = t_TState.Fail;
                }
            }
            else if (m_SubType == 1)//---Vnd_VID_PID_Connect_CS
            {
                // The CS limit is a second PID accepted for the bridge and is narrowed in the same
                // way as the other limits.
                LowLimitCS = (ushort)(uint)m_CSLimit;
                textVID = "VID(H)=" + HighLimit.ToString("X4");
                textPID = "PID(H)=" + LowLimit.ToString("X4");
                textPIDBridge = "PID_BRIDGE(H)=" + LowLimitCS.ToString("X4");
                text_Merge = textVID + Environment.NewLine + textPID + Environment.NewLine + textPIDBridge;
                m_LogContent += text_Merge + Environment.NewLine;
                m_Console += text_Merge + Environment.NewLine;


                // The bridge passes if it is found under the VID with either PID. Because ||
                // short-circuits, the second search runs only when the first one fails.
                if (m_CooltouchDevice.m_HidTouch.findDeviceBridge(HighLimit, LowLimit)
                    || (m_CooltouchDevice.m_HidTouch.findDeviceBridge(HighLimit, LowLimitCS)))
                {
                    m_Result = 100;
                    m_TestState = t_TState.Pass;
                }
                else
                {
                    m_Result = 999;
                    m_ErrorCode = 1004;
                    m_ErrorMsg = "Unknown Device";
                    m_TestState = t_TState.Fail;
                }
            }
            else//---Reset Device
            {
                // The flag is read before it is cleared, so the debug interface is stopped again
                // after the flash is disabled only if it was closed before.
                bool debugInterfaceWasOpen = m_CooltouchDevice.DebugInterfaceOpen;

                m_CooltouchDevice.DebugInterfaceOpen = false;

                // The debug interface is opened and given one second before the flash is disabled.
                m_CooltouchDevice.ControllerStartDebugInterface();

                Module1.Sleep(1000);

                MOD_DisableFlash();


                if (!debugInterfaceWasOpen)
                {
                    m_CooltouchDevice.ControllerStopDebugInterface();
                }


                SetRichText("Please wait while watchdog counter expires ...", true);
                MOD_SoftReset();
                m_CooltouchDevice.DebugInterfaceOpen = false;
                // RebootDevice is a state shared with code outside this method: 1 after the soft
                // reset, 2 while waiting, 22 to end the wait, 23 put back to 2, and 0 once this
                // test is done.
                m_CooltouchDevice.RebootDevice = 1;

                int nCount = 0;

                SetProgress(1, 100);


                // The wait runs only while m_Result is still 100. Otherwise nCount stays 0, and
                // the reset is still reported as done on the console.
                if (m_Result == 100)
                {
                    m_CooltouchDevice.IsParametersCleaned = false;
                    m_CooltouchDevice.RebootDevice = 2;

                    SetRichText("Please wait while device reset ...", true);

                    Module1.Sleep(1000);
                    nCount = 0;
                    // Nothing in this loop sets RebootDevice to 22, so the wait ends only when
                    // that value is set elsewhere. Each round sleeps 2 s and raises the monitor
                    // event, and the loop gives up when nCount reaches 31, after about 62 s plus
                    // the first second.
                    while (m_CooltouchDevice.RebootDevice != 22)
                    {
                        if (m_CooltouchDevice.RebootDevice == 23)
                        {
                            m_CooltouchDevice.RebootDevice = 2;
                        }
                        Module1.Sleep(2000);
                        nCount++;
                        raise_EventMonitorReset(this, EventArgs.Empty);
                        if (nCount > 30)
                        {
                            break;
                        }

                    }
                    m_CooltouchDevice.IsParametersCleaned = false;
                    // The timeout is judged on RebootDevice, not on nCount. If 22 arrives during
                    // the last round the test still passes, although the break has left nCount at
                    // 31 and "Reset done" is not printed.
                    if (m_CooltouchDevice.RebootDevice != 22)
                    {
                        m_Result = 999;
                        m_ErrorCode = 1909;
                        m_ErrorMsg = "Timeout to Reboot Device";
                    }
                    else
                    {
                        Module1.Sleep(2000);
                    }
                    SetProgress(1, 100);
                }

                if (nCount <= 30)
                {
                    Module1.ConsoleShow("Reset done !!");
                }
                // RebootDevice is set back to 0 whether or not the reset worked.
                m_CooltouchDevice.RebootDevice = 0;

                if (m_Result == 100)
                {
                    // Only a device that came back is checked. Vnd_Check_HashCode must return
                    // exactly 1, and any other value fails with error 1007.
                    if (m_CooltouchDevice.Vnd_Check_HashCode() != 1)
                    {
                        m_Result = 999;
                        m_ErrorCode = 1007;
                        m_ErrorMsg = "Security Key Feedback Error";
                    }
                }

                if (m_Result == 100)
                {
                    m_TestState = t_TState.Pass;
                }
                else
                {
                    m_TestState = t_TState.Fail;
                }
            }// m_SubType

            // The report is written for every sub-type under the same heading. It has a blank
            // line, OK for a result of 100 or NG otherwise, then the VID, PID and PID_BRIDGE
            // limits in hex.
            m_SaveFileStream.WriteLine("");
            if (m_Result == 100)
                infoMsg = "[ConnectDeivce]                  ," + "OK";
            else
                infoMsg = "[ConnectDeivce]                  ," + "NG";

            m_SaveFileStream.WriteLine(infoMsg);

            infoMsg = "   (Specifications)            ,";
            m_SaveFileStream.WriteLine(infoMsg);

            vMsg = "    VID            ," + "0x" + HighLimit.ToString("X4");
            m_SaveFileStream.WriteLine(vMsg);

            lMsg = "    PID            ," + "0x" + LowLimit.ToString("X4");
            m_SaveFileStream.WriteLine(lMsg);

            pbMsg = "    PID_BRIDGE     ," + "0x" + LowLimitCS.ToString("X4");
            m_SaveFileStream.WriteLine(pbMsg);

            FullProgress();

            raise_EventStopRun(this, EventArgs.Empty);		// 呼叫主視窗的函式
        }
        //---------------------------------------------------------------------------------------------------
    }

    /// <summary>
    /// Window of the device parameters.
    /// </summary>
    public class DeviceParameters : Form
    {
    }
}
