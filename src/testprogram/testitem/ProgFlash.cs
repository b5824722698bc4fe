using System;
using pelrevan;

using System.IO.Ports;

namespace testprogram.testitem
{
	public partial class ProgFlash : TestItem
	{
		public UpdateFlashBehaviorBase m_UpdateFlashBehavior;
		public ProgFlash(TestItem p_TestItem)
		: base(p_TestItem)
		{
			{
				SetupDesc(p_TestItem.SubType);
				return;
				
			}

		}

		public ProgFlash(uint p_SubType, TestItem p_TestItem)
            : base(p_SubType, p_TestItem)
		{
			{
				SetupDesc(p_SubType);
				return;
				
			}

		}

		public ProgFlash(uint p_SubType, int p_Position, string p_TestName, pelrevan.CooltouchDevice p_CooltouchDevice)
            : base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
		{
			{
				SetupDesc(p_SubType);
				return;
				
			}

		}

		public ProgFlash(uint p_SubType, int p_Position, string p_TestName)
            : base(p_SubType, p_Position, p_TestName)
		{
			{
				SetupDesc(p_SubType);
				return;
				
			}

		}

		public ProgFlash(uint p_SubType, int p_Position)
            : base(p_SubType, p_Position)
		{
			{
				SetupDesc(p_SubType);
				return;
				
			}

		}

		public ProgFlash(uint p_SubType)
            : base(p_SubType)
		{
			
				{
					SetupDesc(p_SubType);
					
				}


		}

		private void ReleaseManagedResources()
		{
			
		}

        public void SetupDesc(uint p_SubType)
		{
			Module1.ConsoleShow("ProgFlash::SetupDesc()");
			m_XML_TestType = "ProgFlash";
			if (p_SubType == 0)
			{
				m_XML_TestName = "Program Firmware";
				
				m_Type = "ProgFlash\t: Program Firmware";
				
				m_Description = "Program firmware is intended to program firmware in flash";
				
			}

			else
			{
				if (p_SubType == 1)
				{
					m_XML_TestName = "Compare Firmware";
					
					m_Type = "ProgFlash\t: Compare Firmware";
					
					m_Description = "Compare firmware is intended to compare firmware in flash";
					
				}

				else
				{
					if (p_SubType == 2)
					{
						m_XML_TestName = "Program WIF";
						
						m_Type = "ProgFlash\t: Program WIF";
						
						m_Description = "Program WIF is intended to program WIF in flash";
						
					}

					else
					{
						m_XML_TestName = "Compare WIF";
						
						m_Type = "ProgFlash\t: Compare WIF";
						
						m_Description = "Compare WIF is intended to compare WIF in flash";
						
					}

				}

			}

			m_SubType = p_SubType;

			m_enConsole = true;
			
			m_enLog = true;
			
			m_LowLimit = 0;
			
			m_HighLimit = 0;
			
			m_StrValue = "0";
			
		}

		public override void Execute()
		{
			Module1.ConsoleShow("ProgFlash::Execute()");
			
			// The progress bar is reset at the start of every run, so earlier runs leave no trace
			// in it.
			ResetProgress(1, 18);
			
			m_ErrorCode = 0;
			
			m_ErrorMsg = "";
			
			SetProgress(1, 100);

			int _ModelState;

			// Any positive return from CheckModel is treated as a failure to open the device, and
			// the step stops before the debug interface is touched.
			if (CheckModel() > 0)
			{
				_ModelState = 1;
			}

			else
			{
				_ModelState = 0;
			}

			switch (_ModelState)
			{
				case 0:
					break;
				
				case 1:
					m_ErrorCode = 1001;

                    m_ErrorMsg = "Open Device Error";
					
					FullProgress();

                    return;

                default:
                    m_ErrorCode = 1008;

                    m_ErrorMsg = "Not support this model";

                    FullProgress();

                    return;
			}

			// The flag is cleared here and read straight back, so _InterFaceOpen is always false.
			// The debug interface started below is therefore stopped again after the run.
			m_CooltouchDevice.DebugInterfaceOpen = false;

			bool _InterFaceOpen = m_CooltouchDevice.DebugInterfaceOpen;

			m_CooltouchDevice.ControllerStartDebugInterface();
			
			raise_EventStartRun(this, EventArgs.Empty);
			
			Module1.Sleep(200);

			// Sub types 0 to 2 pick a fixed action. Any other value, not just 3, falls through to
			// Compare WIF, the same way SetupDesc names it.
			if (m_SubType == 0)
			{
				SetRichText("Firmware Update to Flash ...", true);
				
				m_Result = UpdateFirmware();

			}

			else
			{
				if (m_SubType == 1)
				{
					SetRichText("Firmware Compare from Flash ...", true);
					
					m_Result = CompareFirmware();
					
				}

				else
				{
					if (m_SubType == 2)
					{
						SetRichText("WIF Update to Flash ...", true);
						
						m_Result = UpdateWIF();
						
					}

					else
					{
						SetRichText("WIF Compare from Flash ...", true);
						
						m_Result = CompareWIF();
						
					}

				}

			}

			// The action returns 100 for success. Any other value, such as 999, fails the test.
			if (m_Result == 100)
			{
				m_TestState = t_TState.pass;
				
			}

			else
			{
				m_TestState = t_TState.fail;
				
			}

			// Result is cleared after the verdict, so the next run cannot inherit a stale 100.
			m_Result = 0;

			if (_InterFaceOpen == false)
			{
				m_CooltouchDevice.ControllerStopDebugInterface();
				
			}

			FullProgress();
			
			raise_EventStopRun(this, EventArgs.Empty);
		}

		/// <summary>
		/// Soft-resets the controller and waits for it to come back. The wait and the security key
		/// check run only while Result is still 100.
		/// </summary>
		public void RebootDevice()
		{
			SetRichText("Please wait while watchdog counter expires ...", true);
			
			MOD_SoftReset();
			
			m_CooltouchDevice.DebugInterfaceOpen = false;
			
			// Using Application Mode to detect reset
			m_CooltouchDevice.RebootDevice = 1;
			
			int _Count = 0;
			
			SetProgress(1, 100);
			
			// The device reports its reset state through RebootDevice: 22 means the reset is done,
			// and 23 re-arms the wait in bootloader mode.
			if (m_Result == 100)
			{
				m_CooltouchDevice.IsParametersCleaned = false;
				
				// Using Bootloader Mode to detect reset
				m_CooltouchDevice.RebootDevice = 2;

				SetRichText("Please wait while device reset ...", true);
                Module1.Sleep(1000);
				// Each pass sleeps for 2 seconds. Outside batch runs the loop gives up after 31
				// passes, about 62 seconds plus the first 1 second. In batch runs it can wait
				// forever.
				while (m_CooltouchDevice.RebootDevice != 22)
				{
					if (m_CooltouchDevice.RebootDevice == 23)
					{
						m_CooltouchDevice.RebootDevice = 2;
					}

                    Module1.Sleep(2000);
					
					// 2 sec
					
					_Count = _Count + 1;
					
					raise_EventMonitorReset(this, EventArgs.Empty);
					
					if (false == Module1.p_RunBatchFile)
					{
						if (_Count > 30)
						{
							
							break;
						}

					}

				}

				// The flag is cleared again after the wait, in case the device set it while it was
				// resetting.
				m_CooltouchDevice.IsParametersCleaned = false;
				
				// Check reset ready or not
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

			if (_Count <= 30)
			{
				Module1.ConsoleShow("Reset done !!");
				
			}

			// The hash check needs the device to be back up, so it is skipped once the reset has
			// timed out.
			if (m_Result == 100)
			{
				if (m_CooltouchDevice.Vnd_Check_HashCode() != 1)
				{
					
					m_Result = 999;
					
					m_ErrorCode = 1929;

                    m_ErrorMsg = "Security Key Feedback Error";
				}

			}

		}

		public string Console
		{
			get
			{
				return m_Console;
				
			}

			set
			{
				m_Console = value;

				return;
				
			}

		}


		public string LogContent
		{
			get
			{
				return m_LogContent;
				
			}

			set
			{
				m_LogContent = value;

				return;
				
			}

		}


		public int Errorcode
		{
			get
			{
				return (int)m_ErrorCode;
			}

			set
			{
				m_ErrorCode = (uint)value;
			}

		}


		public string ErrorMsg
		{
			get
			{
				return m_ErrorMsg;
			}

			set
			{
				m_ErrorMsg = value;
			}

		}


		public double Result
		{
			get
			{
				return m_Result;
				
			}

			set
			{
				m_Result = value;

				return;
				
			}

		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (! (disposing == false))
			{
				try
				{
					
					{
						ReleaseManagedResources();
						
					}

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


		public Int32 UpdateFirmware()
		{
			throw new NotImplementedException();
		}

		public Int32 CompareFirmware()
		{
			throw new NotImplementedException();
		}

		public Int32 UpdateWIF()
		{
			throw new NotImplementedException();
		}

		public Int32 CompareWIF()
		{
			throw new NotImplementedException();
		}
	}
}
