/*
 * Holds the 2M-flash rules for a ProgFlash step: which file sections to write, whether the file
 * fits this flash size, and the erase and write calls. Every call goes to the device reached
 * through the owning ProgFlash. setProgramFlashSection reports a failure the way ProgFlash does:
 * it calls MOD_DisableFlash, appends a warning to Console, sets Result, Errorcode and ErrorMsg,
 * and returns Result as an int. Unlike the 4M behaviour it never writes every section, and a
 * start-address mismatch is always an error.
 */
using System;
using pelrevan;






using System.Windows.Forms;

namespace testprogram.testitem
{
	public class UpdateFlashBehavior2MFlash : UpdateFlashBehaviorBase
	{
		private ProgFlash m_ProgFlash;
		public UpdateFlashBehavior2MFlash(ProgFlash progFlash)
		{
			m_ProgFlash = progFlash;
			
		}

		/// <summary>
		/// Starts from Result 100, and each failing branch sets 999. For a U controller with
		/// AlgoVersion 35 or more, the low 12 bits of firmwareId must lie in 1100..2113 and not be
		/// 1633; 0x1450 masks to 0x450, which is 1104 and passes. An R controller with protocol 2
		/// skips this check, and any other device fails with 1913.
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
			// & evaluates both sides, so ControllerType is read even when AlgoVersion is below 35.
			if (CooltouchDevice.AlgoVersion >= 35 & CooltouchDevice.ControllerType == "U")
			{
				if ((CooltouchDevice.firmwareId & 4095) >= 1100 && (CooltouchDevice.firmwareId & 4095) <= 2113 && (CooltouchDevice.firmwareId & 4095) != 1633)
				{
					if (CooltouchDevice.m_Flash.m_Sections != null)
					{
						for (_Index = 0; _Index < CooltouchDevice.m_Flash.m_Sections.Length; _Index++)
						{
							// Compares the device's start address for each section type with the
							// address in the file, and the first difference stops the loop.
							if (CooltouchDevice.m_Flash.getSectionStartAdress(CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion, CooltouchDevice.m_Flash.m_Sections[_Index].Type) != CooltouchDevice.m_Flash.m_Sections[_Index].Address)
							{
								_PartitionMismatch = true;
								break;
							}
						}
					}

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
					else
					{
						// With no mismatch the file must have exactly 3 sections; only those of
						// Type 3 are marked here, and the others keep their current Checked flag.
						if (CooltouchDevice.m_Flash.m_Sections.Length == 3)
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
							m_ProgFlash.MOD_DisableFlash();
							m_ProgFlash.SetRichText("Number of sections mismatch ...", true);
                            Module1.ConsoleShow("Number of sections mismatch ...");
							m_ProgFlash.Console = m_ProgFlash.Console + "Warning: Number of sections mismatch !!" + System.Environment.NewLine;
							m_ProgFlash.Result = 999;
							m_ProgFlash.Errorcode = 1914;

                            m_ProgFlash.ErrorMsg = "Number Of Sections Mismatch";

						}

					}

				}
				else
				{
					m_ProgFlash.MOD_DisableFlash();
					m_ProgFlash.SetRichText("Not supported firmware version ...", true);
                    Module1.ConsoleShow("Not supported firmware version ...");
					m_ProgFlash.Console = m_ProgFlash.Console + "Warning: Not supported firmware version !!" + System.Environment.NewLine;
					m_ProgFlash.Result = 999;
					m_ProgFlash.Errorcode = 1915;

                    m_ProgFlash.ErrorMsg = "Not Supported Firmware Version";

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
					m_ProgFlash.MOD_DisableFlash();
					m_ProgFlash.SetRichText("Flash partition mismatch ...", true);
                    Module1.ConsoleShow("Flash partition mismatch ...");
					m_ProgFlash.Console = m_ProgFlash.Console + "Warning: Flash partition mismatch !!" + System.Environment.NewLine;
					m_ProgFlash.Result = 999;
					m_ProgFlash.Errorcode = 1912;

                    m_ProgFlash.ErrorMsg = "Flash Partition Mismatch";

				}
				else
				{
					if (CooltouchDevice.m_Flash.m_Sections.Length == 3)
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
						m_ProgFlash.MOD_DisableFlash();
						m_ProgFlash.SetRichText("Number of sections mismatch ...", true);
                        Module1.ConsoleShow("Number of sections mismatch ...");
						m_ProgFlash.Console = m_ProgFlash.Console + "Warning: Number of sections mismatch !!" + System.Environment.NewLine;
						m_ProgFlash.Result = 999;
						m_ProgFlash.Errorcode = 1914;

                        m_ProgFlash.ErrorMsg = "Number Of Sections Mismatch";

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

                m_ProgFlash.ErrorMsg = "Unknown Device";

			}

			return System.Convert.ToInt32(m_ProgFlash.Result);
		}

		/// <summary>
		/// Accepts the file when the boundary size is at least FlashSize, so a FlashSize equal to
		/// the boundary passes here and fails the 4M check.
		/// </summary>
		public override bool CheckFileAndFlashAreMatch()
		{
			uint _BoundarySize;
			_BoundarySize = (uint) UpdateFlashBehaviorBase.get2M4MBinFileBoundarySize();
			if (_BoundarySize >= CooltouchDevice.m_Flash.FlashSize)
			{
				return true;
			}
			else
			{
				return false;
			}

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

		/// <summary>
		/// UpdateFlash treats a nonzero return as erase error 1904.
		/// </summary>
		public override int EraseFlash()
		{
			m_ProgFlash.SetRichText("Erasing ...", true);
            Module1.ConsoleShow("ProgFlash::Erasing Program ...");
			return CooltouchDevice.m_Flash.EraseFlash(CooltouchDevice.m_HidCustom, CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion);
		}

		/// <summary>
		/// DoProgram is the entry point UpdateFlash calls, and it only forwards to ProgramFlash.
		/// </summary>
		public override int DoProgram() { return ProgramFlash(); }

		public int ProgramFlash()
		{
			m_ProgFlash.SetRichText("Programming ...", true);
            Module1.ConsoleShow("ProgFlash::Programming ...");
			return CooltouchDevice.m_Flash.WriteFlash(CooltouchDevice.m_HidCustom, CooltouchDevice.m_HidTouch, CooltouchDevice.ControllerType, CooltouchDevice.ProtocolVersion, true);
		}

		/// <summary>
		/// Read through the owner each time, so it follows whatever device ProgFlash holds when a
		/// method runs.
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
