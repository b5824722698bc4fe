/*
 * Runs one flash step of a production test on a touch device. Subtype 0 programs firmware, 1
 * compares firmware, 2 programs WIF, and any other value compares WIF. SetupDesc fixes the names,
 * zeroes the limits and sets the string value. Execute opens the debug interface and hands the
 * step to UpdateFlash or CompareFlash. PrepareFlash picks a 2M or 4M behaviour object, which
 * chooses the sections and does the erase and write for that device. Errors travel through the
 * shared m_Result, m_ErrorCode and m_ErrorMsg, which the behaviours write through the public
 * properties, and only a result of exactly 100 passes.
 */
using System;
using pelrevan;

using System.IO.Ports;

namespace testprogram.testitem
{
	public partial class ProgFlash : TestItem
	{
		/// <summary>
		/// Set by PrepareFlash on each flash step and null until a step reaches device detection.
		/// </summary>
		public UpdateFlashBehaviorBase m_UpdateFlashBehavior;
		/// <summary>
		/// Every constructor calls SetupDesc after the base constructor has run, so its names,
		/// limits and string value override any the base set for these fields; this one takes the
		/// subtype from p_TestItem.SubType.
		/// </summary>
		public ProgFlash(TestItem p_TestItem)
		: base(p_TestItem)
		{
			{
				SetupDesc(p_TestItem.SubType);
			}

		}

		public ProgFlash(uint p_SubType, TestItem p_TestItem)
            : base(p_SubType, p_TestItem)
		{
			{
				SetupDesc(p_SubType);
			}

		}

		public ProgFlash(uint p_SubType, int p_Position, string p_TestName, pelrevan.CooltouchDevice p_CooltouchDevice)
            : base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
		{
			{
				SetupDesc(p_SubType);
			}

		}

		public ProgFlash(uint p_SubType, int p_Position, string p_TestName)
            : base(p_SubType, p_Position, p_TestName)
		{
			{
				SetupDesc(p_SubType);
			}

		}

		public ProgFlash(uint p_SubType, int p_Position)
            : base(p_SubType, p_Position)
		{
			{
				SetupDesc(p_SubType);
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

        /// <summary>
        /// Subtypes 0, 1 and 2 have their own names, and any other value, such as 3 or 7, falls to
        /// Compare WIF, as it also does in Execute.
        /// </summary>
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
			
			// UpdateFlash reads the low limit as the erase-config switch, so 0 here means no
			// config erase unless it is changed later.
			m_LowLimit = 0;
			
			m_HighLimit = 0;
			
			// The string value holds the file name in its first ';' field and, for firmware
			// programming, a force flag in the second, as in "name.bin;1".
			m_StrValue = "0";
			
		}

		public override void Execute()
		{
			Module1.ConsoleShow("ProgFlash::Execute()");
			
			ResetProgress(1, 18);
			
			m_ErrorCode = 0;
			
			m_ErrorMsg = "";
			
			SetProgress(1, 100);

			int _ModelState;

			// A positive CheckModel result ends the step with the open-device error before the
			// debug interface is touched.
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
					m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;

                    m_ErrorMsg = "Open Device Error";
					
					FullProgress();

                    return;

                default:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT;

                    m_ErrorMsg = "Not support this model";

                    FullProgress();

                    return;
			}

			// The flag is read before it is cleared, so the debug interface started below is
			// stopped again after the run only if it was closed before.
			bool _InterFaceOpen = m_CooltouchDevice.DebugInterfaceOpen;

			m_CooltouchDevice.DebugInterfaceOpen = false;

			m_CooltouchDevice.ControllerStartDebugInterface();
			
			raise_EventStartRun(this, EventArgs.Empty);
			
			Module1.Sleep(200);

			// Each operation returns 100 on success and 999 on failure.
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

			// Only exactly 100 passes; 999 or any other value fails.
			if (m_Result == 100)
			{
				m_TestState = t_TState.pass;
				
			}

			else
			{
				m_TestState = t_TState.fail;
				
			}

			// Cleared after the pass or fail state is taken, so Result reads 0 once Execute ends.
			m_Result = 0;

			if (_InterFaceOpen == false)
			{
				m_CooltouchDevice.ControllerStopDebugInterface();
				
			}

			FullProgress();
			
			raise_EventStopRun(this, EventArgs.Empty);
		}

		/// <summary>
		/// Resets the device and, only when m_Result is 100, polls RebootDevice every 2 s until it
		/// reads 22, putting 23 back to 2. Outside batch mode the wait stops after 31 polls, about
		/// 63 s with the first 1 s sleep; in batch mode it has no limit. A timeout gives 999 and
		/// 1909, and a result still at 100 is then checked with Vnd_Check_HashCode, where anything
		/// but 1 gives 999 and 1929.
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
			
			if (m_Result == 100)
			{
				m_CooltouchDevice.IsParametersCleaned = false;
				
				// Using Bootloader Mode to detect reset
				m_CooltouchDevice.RebootDevice = 2;

				SetRichText("Please wait while device reset ...", true);
                Module1.Sleep(1000);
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
					
					if (false == Module1.g_RunBatchFile)
					{
						if (_Count > 30)
						{
							
							break;
						}

					}

				}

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

			// _Count stays 0 when no wait ran, so the message also shows then; it is left out
			// whenever more than 30 polls ran.
			if (_Count <= 30)
			{
				Module1.ConsoleShow("Reset done !!");
				
			}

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
			}

		}


		/// <summary>
		/// Behaviour objects set codes such as 1912 through this int property, and the value is
		/// cast to the uint field.
		/// </summary>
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


		/// <summary>
		/// A double, which Execute and UpdateFlash compare with exactly 100.
		/// </summary>
		public double Result
		{
			get
			{
				return m_Result;
				
			}

			set
			{
				m_Result = value;
			}

		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Base disposal sits in finally, so it still runs if ReleaseManagedResources throws.
			if (disposing)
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


		/// <summary>
		/// Firmware operations pass false, so only the sections the behaviour selects are used; the
		/// WIF ones below pass true and take every section.
		/// </summary>
		public Int32 UpdateFirmware()
		{
			Module1.ConsoleShow("ProgFlash::UpdateFirmware()");
			return UpdateFlash(false);
		}

		public Int32 CompareFirmware()
		{
			Module1.ConsoleShow("ProgFlash::CompareFirmware()");
			return CompareFlash(false);
		}

		public Int32 UpdateWIF()
		{
			Module1.ConsoleShow("ProgFlash::UpdateWIF()");
			return UpdateFlash(true);
		}

		public Int32 CompareWIF()
		{
			Module1.ConsoleShow("ProgFlash::CompareWIF()");
			return CompareFlash(true);
		}

		/// <summary>
		/// Leaves flash mode and fails the step with p_ErrorCode and p_ErrorMsg; returns 999.
		/// </summary>
		private Int32 FailFlash(int p_ErrorCode, string p_ErrorMsg)
		{
			MOD_DisableFlash();
			SetRichText(p_ErrorMsg + " ...", true);
			m_Result = 999;
			m_ErrorCode = (uint)p_ErrorCode;
			m_ErrorMsg = p_ErrorMsg;
			return 999;
		}

		/// <summary>
		/// Reads the file of field 0, enters flash mode, takes the flash behaviour of the device
		/// and checks the file against it, then selects the sections: every one, or those that
		/// setProgramFlashSection picks. False, out of flash mode and with the error set, when a
		/// step fails.
		/// </summary>
		private bool PrepareFlash(bool p_AllSections, bool p_ForceWrite)
		{
			// Split always yields at least one element, so field 0 exists even without a ';';
			// "a.bin;1" gives "a.bin".
			string _File = flash.Flash.FilePath(m_StrValue.Split(';')[0]);

			if (m_CooltouchDevice.m_Flash.Load(_File) == false)
			{
				FailFlash(1901, "Cannot Read File " + _File);
				return false;
			}

			if (MOD_EnableFlash() != 0)
			{
				FailFlash(1902, "Enter Flash Mode Error");
				return false;
			}

			// 1 selects the 2M behaviour and 2 the 4M one; only the 4M one receives the force
			// flag.
			switch (UpdateFlashBehaviorBase.CheckIfFlashIs2M(m_CooltouchDevice))
			{
				case 1:
					m_UpdateFlashBehavior = new UpdateFlashBehavior2MFlash(this);
					break;

				case 2:
					m_UpdateFlashBehavior = new UpdateFlashBehavior4MFlash(this, p_ForceWrite);
					break;

				default:
					FailFlash(1913, "Unknown Device");
					return false;
			}

			// The 2M and 4M checks accept opposite sides of the boundary size, so a file that does
			// not fit the chosen size fails here with 1916.
			if (m_UpdateFlashBehavior.CheckFileAndFlashAreMatch() == false)
			{
				FailFlash(1916, "File And Flash Size Mismatch");
				return false;
			}

			// WIF steps mark every section and skip setProgramFlashSection and its partition
			// checks.
			if (p_AllSections)
			{
				foreach (flash.FlashSection _Section in m_CooltouchDevice.m_Flash.m_Sections)
				{
					_Section.Checked = true;
				}

				return true;
			}

			// On failure the behaviour has already left flash mode and set the error, so only
			// false is returned.
			return m_UpdateFlashBehavior.setProgramFlashSection() == 100;
		}

		/// <summary>
		/// Programs the selected sections: the low limit asks for the configuration to be erased
		/// first, and field 1 of a firmware's string value (1) for every section to be written
		/// whatever the device's start addresses. The 4M behaviour unprotects flash before and
		/// protects it after. The device is reset at the end.
		/// </summary>
		private Int32 UpdateFlash(bool p_AllSections)
		{
			string[] _Fields = m_StrValue.Split(';');
			UpdateFlashBehavior4MFlash _Behavior4M;

			// Force write is asked for only for firmware when field 1 is exactly "1": "a.bin;1"
			// forces, while "a.bin" and "a.bin;0" do not.
			if (PrepareFlash(p_AllSections, !p_AllSections && _Fields.Length > 1 && _Fields[1] == "1") == false)
			{
				return 999;
			}

			// Null for the 2M behaviour, so both protect steps are skipped there.
			_Behavior4M = m_UpdateFlashBehavior as UpdateFlashBehavior4MFlash;

			if (_Behavior4M != null && _Behavior4M.ProtectFlash(false) != 0)
			{
				return FailFlash(1906, "Unprotect Flash Error");
			}

			// && skips EraseConfig when the low limit is 0; any other value erases the config
			// before the program area.
			if (m_LowLimit != 0 && m_UpdateFlashBehavior.EraseConfig() != 0)
			{
				return FailFlash(1903, "Erase Config Error");
			}

			if (m_UpdateFlashBehavior.EraseFlash() != 0)
			{
				return FailFlash(1904, "Erase Flash Error");
			}

			if (m_UpdateFlashBehavior.DoProgram() != 0)
			{
				return FailFlash(1905, "Program Flash Error");
			}

			if (_Behavior4M != null && _Behavior4M.ProtectFlash(true) != 0)
			{
				return FailFlash(1907, "Protect Flash Error");
			}

			MOD_DisableFlash();

			// Must be 100 before RebootDevice, which waits for the reset and checks the hash only
			// on a passing result.
			m_Result = 100;

			RebootDevice();

			// RebootDevice may have turned the result into 999, and that value is what is
			// returned.
			return (Int32)m_Result;
		}

		/// <summary>
		/// Reads back the sections that programming selects and compares them with the file.
		/// </summary>
		private Int32 CompareFlash(bool p_AllSections)
		{
			if (PrepareFlash(p_AllSections, false) == false)
			{
				return 999;
			}

			SetRichText("Comparing ...", true);

			// Any nonzero return from VerifyFlash counts as a mismatch.
			if (m_CooltouchDevice.m_Flash.VerifyFlash(m_CooltouchDevice.m_HidTouch) != 0)
			{
				return FailFlash(1908, "Flash Data Mismatch");
			}

			MOD_DisableFlash();

			// Compare does not reboot the device; Execute stores the returned 100 as m_Result.
			return 100;
		}
	}
}
