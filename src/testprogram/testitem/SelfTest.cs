/*
 * Checks the UART or bridge link on the control board by sending a link-test command and checking
 * the reply, as a test item. Execute runs Test_UART_Connection for m_SubType 0 or
 * Test_Bridge_Connection for 1. Both go through TestLink and return 100 on success, or 999 with
 * error 1701 or 1702. Execute turns that score into m_TestState.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using testprogram;

namespace testprogram.testitem
{
    public partial class SelfTest : TestItem
    {
        /// <summary>
        /// Each constructor fills the texts through SetupDesc. If that throws, it disposes the base
        /// before rethrowing, since the caller never receives the object.
        /// </summary>
        public SelfTest(TestItem p_TestItem) : base(p_TestItem)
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
        public SelfTest(UInt32 p_SubType, TestItem p_TestItem) : base(p_SubType, p_TestItem)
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
        public SelfTest(UInt32 p_SubType, Int32 p_Position, String p_TestName, pelrevan.CooltouchDevice p_SelsatiaDevice)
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
        public SelfTest(UInt32 p_SubType, Int32 p_Position, String p_TestName) : base(p_SubType, p_Position, p_TestName)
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
        public SelfTest(UInt32 p_SubType, Int32 p_Position) : base(p_SubType, p_Position)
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
        public SelfTest(UInt32 p_SubType) : base(p_SubType)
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
        /// Chooses the texts by m_SubType as it stands on entry, 0 or 1, and p_SubType is stored
        /// afterwards. The two ifs are independent, and any other value leaves the texts as they
        /// were.
        /// </summary>
        public void  SetupDesc(UInt32 p_SubType)
        {
            Module1.ConsoleShow("SelfTest::SetupDesc()");
            
            m_XML_TestType = "SelfTest";

            if (m_SubType == 0)
            {
                m_XML_TestName = "Test UART connection";
                m_Description = "UART connection test is intended to check Tx and Rx connection on control board.";
                m_Type = "SelfTest\t\t: Test UART connection";
            }

            if (m_SubType == 1)
            {
                m_XML_TestName = "Test Bridge connection";
                m_Description = "Bridge connection test is intended to check Tx and Rx connection on control board.";
                m_Type = "SelfTest\t\t: Test Bridge connection";
            }

            m_SubType   = p_SubType;
            m_enConsole = true;
            m_enLog     = true;
        }
        public override void Execute()
        {
            Module1.ConsoleShow("SelfTest::Execute()");

            // Error fields and progress are reset before each run.
            ResetProgress(1, 5);
            m_ErrorCode = 0;
            m_ErrorMsg = "";

            SetProgress(1, 100);

            // CheckModel above zero is an open failure and no check runs; otherwise the subtype's
            // check runs.
            switch (CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    if (m_SubType == 0)
                    {
                        SetRichText("Test UART connection ...", true);
                        m_Result = Test_UART_Connection();
                    }
                    if (m_SubType == 1)
                    {
                        SetRichText("Test Bridge connection ...", true);
                        m_Result = Test_Bridge_Connection();
                    }
                    // Only exactly 100 passes; m_Result is zeroed afterwards.
                    if (m_Result == 100)
                        m_TestState = t_TState.e_Passed;
                    else
                        m_TestState = t_TState.e_Failed;
                    m_Result = 0;
                    break;
                case 1:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                    m_ErrorMsg = "Open Device Error";
                    break;
                default:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT;
                    m_ErrorMsg = "Not support this model";
                    break;
            }            
            FullProgress();
        }


        public Int32 Test_UART_Connection()
        {
            Module1.ConsoleShow("SelfTest::Test_UART_Connection()");
            // The UART and bridge checks differ only in the command sent and the error code.
            if (TestLink(pelrevan.CooltouchDevice.CMD_UART_LINK_TEST))
                return 100;
            m_ErrorCode = 1701;
            m_ErrorMsg = "UART Connection Fail";
            return 999;
        }

        public Int32 Test_Bridge_Connection()
        {
            Module1.ConsoleShow("SelfTest::Test_Bridge_Connection()");
            if (TestLink(pelrevan.CooltouchDevice.CMD_BRIDGE_LINK_TEST))
                return 100;
            m_ErrorCode = 1702;
            m_ErrorMsg = "Bridge Connection Fail";
            return 999;
        }

        /// <summary>
        /// Sends the link test p_Command; its reply [report id, command, state] tells whether the
        /// link works (state 1).
        /// </summary>
        private bool TestLink(byte p_Command)
        {
            // The buffer is fetched only after a successful send. status is passed by ref, so its
            // value after the fetch also decides the result. A failed send leaves an empty reply.
            bool status = m_CooltouchDevice.ControllerSendCommand(m_CooltouchDevice.m_HidTouch, p_Command, 0);
            byte[] reply = status ? m_CooltouchDevice.ControllerGetBuffer(ref status) : new byte[0];
            // Example: a reply of report id, the sent command and 1 passes. A state of 0, an echo
            // of another command, or a reply under three bytes fails.
            return status && reply.Length > 2 && reply[1] == p_Command && reply[2] == 1;
        }
    }//class
}
