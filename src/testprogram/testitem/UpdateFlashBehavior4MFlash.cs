/*
 * Holds the 4M-flash rules for a ProgFlash step: section choice, the size check, flash protection,
 * and the erase and write calls. Every call goes to the device reached through the owning
 * ProgFlash. Unlike the 2M behaviour it can write every section: when the constructor's force flag
 * is set, all sections are marked and no partition check is made. UpdateFlash calls ProtectFlash
 * to unprotect before erasing and to protect after writing, and it reaches the device only when
 * the low 12 bits of firmwareId are 2600 or more. Errors reach ProgFlash through Console, Result,
 * Errorcode and ErrorMsg, as in the 2M behaviour.
 */
using System;
using pelrevan;


using System.Windows.Forms;



namespace testprogram.testitem
{
	public class UpdateFlashBehavior4MFlash : UpdateFlashBehaviorBase
	{
		private ProgFlash m_ProgFlash;
		/// <summary>
		/// True when the step's string value asks for force write; setProgramFlashSection then
		/// marks every section and returns 100.
		/// </summary>
		private bool m_AllowForceWriteAllPartition;
		public UpdateFlashBehavior4MFlash(ProgFlash progFlash, bool allowForceWriteAllPartition)
		{
			m_ProgFlash = progFlash;
			m_AllowForceWriteAllPartition = allowForceWriteAllPartition;
			
		}

		/// <summary>
		/// Without force, only a U controller with AlgoVersion 35 or more or an R controller with
		/// protocol 2 goes on. A start-address mismatch marks all sections but still ends in error
		/// 1912 with Result 999. With no mismatch, a file of exactly 3 sections gets only its Type
		/// 3 sections marked, and any other count gets all of them marked and passes. Other devices
		/// fail with 1913.
		/// </summary>
		public override int setProgramFlashSection()
		{
			int _Index;
			uint _StartAddress;
			ushort _SectionIndex;
			bool _PartitionMismatch;
			m_ProgFlash.Result = 100;
			ushort _CheckedCount = 0;
			_PartitionMismatch = false;
			if (m_AllowForceWriteAllPartition == true)
			{
				// Forced writes never reach the mismatch error below, which sits in the else
				// branch, so Result stays 100.
				_PartitionMismatch = true;
				m_ProgFlash.SetRichText("Program all sections ...", true);
				Module1.ConsoleShow("Program all sections ...");
				// An assignment, not an append, so it replaces any earlier LogContent.
				m_ProgFlash.LogContent = "Program All Sections." + System.Environment.NewLine;
				for (_SectionIndex = 0; _SectionIndex < CooltouchDevice.m_Flash.m_Sections.Length; _SectionIndex++)
				{
					CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Checked = true;
					_CheckedCount++;
				}
			}
			else
			{
				if (CooltouchDevice.AlgoVersion >= 35 & CooltouchDevice.ControllerType == "U")
				{
					if (CooltouchDevice.m_Flash.m_Sections != null)
					{
						for (_Index = 0; _Index < CooltouchDevice.m_Flash.m_Sections.Length; _Index++)
						{
							// Compares each section's device start address with its file address,
							// and the first difference stops the loop.
							_StartAddress = CooltouchDevice.m_Flash.getSectionStartAdress(CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion, CooltouchDevice.m_Flash.m_Sections[_Index].Type);
							if (_StartAddress != CooltouchDevice.m_Flash.m_Sections[_Index].Address)
							{
								_PartitionMismatch = true;
								break;
							}
						}
					}

					// Marking every section here does not make the step pass, because the mismatch
					// check further down still fails it.
					if (_PartitionMismatch == true)
					{
						for (_SectionIndex = 0; _SectionIndex < CooltouchDevice.m_Flash.m_Sections.Length; _SectionIndex++)
						{
							CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Checked = true;
							_CheckedCount++;
						}
					}
					else if (CooltouchDevice.m_Flash.m_Sections.Length == 3)
					{
						for (_SectionIndex = 0; _SectionIndex < CooltouchDevice.m_Flash.m_Sections.Length; _SectionIndex++)
						{
							if (CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Type == 3)
							{
								CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Checked = true;
								_CheckedCount++;
							}
						}
					}
					else
					{
						// Any section count other than 3 marks every section and passes.
						for (_SectionIndex = 0; _SectionIndex < CooltouchDevice.m_Flash.m_Sections.Length; _SectionIndex++)
						{
							CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Checked = true;
							_CheckedCount++;
						}
					}

				}
				else if (CooltouchDevice.ControllerType == "R" & CooltouchDevice.ProtocolVersion == 2)
				{
					if (CooltouchDevice.m_Flash.m_Sections != null)
					{
						for (_Index = 0; _Index < CooltouchDevice.m_Flash.m_Sections.Length; _Index++)
						{
							_StartAddress = CooltouchDevice.m_Flash.getSectionStartAdress(CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion, CooltouchDevice.m_Flash.m_Sections[_Index].Type);
							if (_StartAddress != CooltouchDevice.m_Flash.m_Sections[_Index].Address)
							{
								_PartitionMismatch = true;
								break;
							}
						}
					}

					if (_PartitionMismatch == true)
					{
						for (_SectionIndex = 0; _SectionIndex < CooltouchDevice.m_Flash.m_Sections.Length; _SectionIndex++)
						{
							CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Checked = true;
							_CheckedCount++;
						}
					}
					else if (CooltouchDevice.m_Flash.m_Sections.Length == 3)
					{
						for (_SectionIndex = 0; _SectionIndex < CooltouchDevice.m_Flash.m_Sections.Length; _SectionIndex++)
						{
							if (CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Type == 3)
							{
								CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Checked = true;
								_CheckedCount++;
							}
						}
					}
					else
					{
						for (_SectionIndex = 0; _SectionIndex < CooltouchDevice.m_Flash.m_Sections.Length; _SectionIndex++)
						{
							CooltouchDevice.m_Flash.m_Sections[_SectionIndex].Checked = true;
							_CheckedCount++;
						}
					}

				}
				else
				{
					m_ProgFlash.MOD_DisableFlash();
					m_ProgFlash.SetRichText("Unknown device ...", true);
	                Module1.ConsoleShow("Unknown device ...");
					m_ProgFlash.Console = m_ProgFlash.Console + "Warning: Unknown device !!" + System.Environment.NewLine;
					m_ProgFlash.Result = 999;
					m_ProgFlash.Errorcode = 1913;

	                m_ProgFlash.ErrorMsg = "Unknown device";
				}

				// Reached only without force write; after the unknown-device branch the flag is
				// still false, so that error is not overwritten.
				if (_PartitionMismatch == true)
				{
					m_ProgFlash.MOD_DisableFlash();
					m_ProgFlash.SetRichText("Flash partition mismatch ...", true);
	                Module1.ConsoleShow("Flash partition mismatch ...");
					m_ProgFlash.Console = m_ProgFlash.Console + "Warning: Flash partition mismatch !!" + System.Environment.NewLine;
					m_ProgFlash.Result = 999;
					m_ProgFlash.Errorcode = 1912;

	                m_ProgFlash.ErrorMsg = "Flash Partition Mismatch";
				}
			}

			return System.Convert.ToInt32(m_ProgFlash.Result);
		}

		/// <summary>
		/// Accepts the file only when the boundary size is below FlashSize, the opposite of the 2M
		/// check.
		/// </summary>
		public override bool CheckFileAndFlashAreMatch()
		{
			uint _BoundarySize;
			_BoundarySize = (uint) UpdateFlashBehaviorBase.get2M4MBinFileBoundarySize();
			if (_BoundarySize < CooltouchDevice.m_Flash.FlashSize)
			{
				return true;
			}
			else
			{
				return false;
			}

		}

		/// <summary>
		/// Returns 0 without touching the device when the low 12 bits of firmwareId are below 2600.
		/// Otherwise it tries up to 3 times and stops on the first 0. Fail, fail, 0 gives 3 tries
		/// and returns 0, while three failures return the third status, which UpdateFlash turns
		/// into 1906 or 1907.
		/// </summary>
		public int ProtectFlash(bool protect)
		{
			int _ReturnValue;
			int _UnprotectRetry;
			int _ProtectRetry;
			int _Status;
			if ((CooltouchDevice.firmwareId & 4095) >= 2600)
			{
				// Always overwritten, since each do-while runs at least once.
				_Status = -1;
				if (!(protect == true))
				{
					_UnprotectRetry = 0;
					do
					{
						m_ProgFlash.SetRichText("Unprotect Flash ...", true);
                        Module1.ConsoleShow("ProgFlash::Unprotect Flash ...");
						_Status = m_ProgFlash.m_CooltouchDevice.m_Flash.UnprotectFlash(CooltouchDevice.m_HidCustom, CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion);
						_UnprotectRetry = _UnprotectRetry + 1;
					}
					while (!(_UnprotectRetry >= 3 || _Status == 0));
				}
				else
				{
					_ProtectRetry = 0;
					do
					{
						m_ProgFlash.SetRichText("Protect Flash ...", true);
                        Module1.ConsoleShow("ProgFlash::Protect Flash ...");
						_Status = CooltouchDevice.m_Flash.ProtectFlash(CooltouchDevice.m_HidCustom, CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion);
						_ProtectRetry = _ProtectRetry + 1;
					}
					while (!(_ProtectRetry >= 3 || _Status == 0));
				}

				_ReturnValue = _Status;
			}
			else
			{
				_ReturnValue = 0;
			}

			return _ReturnValue;
		}

		/// <summary>
		/// UpdateFlash treats a nonzero return as erase-config error 1903.
		/// </summary>
		public override int EraseConfig()
		{
			m_ProgFlash.SetRichText("Erasing Config ...", true);
            Module1.ConsoleShow("ProgFlash::Erasing Config ...");
			return CooltouchDevice.PFlashOperation(flash.SetupConfigOpCode.EraseConfig);
		}

		public override int EraseFlash()
		{
			m_ProgFlash.SetRichText("Erasing ...", true);
            Module1.ConsoleShow("ProgFlash::Erasing Program ...");
			return CooltouchDevice.m_Flash.EraseFlash(CooltouchDevice.m_HidCustom, CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion);
		}

		public override int DoProgram() { return ProgramFlash(); }

		/// <summary>
		/// UpdateFlash turns a nonzero return into 1905 and then skips the protect step.
		/// </summary>
		public int ProgramFlash()
		{
			m_ProgFlash.SetRichText("Programming ...", true);
            Module1.ConsoleShow("ProgFlash::Programming ...");
			return CooltouchDevice.m_Flash.WriteFlash(CooltouchDevice.m_HidCustom, CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion, true);
		}

		/// <summary>
		/// Read through the owner each time, so it follows the device ProgFlash holds when a method
		/// runs.
		/// </summary>
		public CooltouchDevice CooltouchDevice
		{
			get
			{
				return m_ProgFlash.m_CooltouchDevice;
				
			}

		}

	}
}
