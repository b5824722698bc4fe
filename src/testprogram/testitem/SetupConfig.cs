using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using pelrevan;
using System.Windows.Forms;

namespace testprogram.testitem
{
    /// <summary>
    /// This class handles the SetupConfig testitem.
    /// </summary>
    public partial class SetupConfig : TestItem
    {
        private const int ParameterWords = 128;

        /// <summary>
        /// Constructor
        /// </summary>
        public SetupConfig(TestItem p_TestItem)
            : base(p_TestItem)
        {
            SetupDesc(p_TestItem.SubType);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SetupConfig(uint p_SubType, TestItem p_TestItem)
            : base(p_SubType, p_TestItem)
        {
            SetupDesc(p_SubType);
        }

        public SetupConfig(uint p_SubType, int p_Position, string p_TestName, CooltouchDevice p_CooltouchDevice)
            : base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
        {
            SetupDesc(p_SubType);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SetupConfig(uint p_SubType, int p_Position, string p_TestName)
            : base(p_SubType, p_Position, p_TestName)
        {
            SetupDesc(p_SubType);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SetupConfig(uint p_SubType, int p_Position)
            : base(p_SubType, p_Position)
        {
            SetupDesc(p_SubType);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SetupConfig(uint p_SubType)
            : base(p_SubType)
        {
            SetupDesc(p_SubType);
        }

        /// <summary>
        /// Setup SetupConfig Description
        /// </summary>
        public void SetupDesc(uint p_SubType)
        {
            Module1.ConsoleShow("SetupConfig::SetupDesc()");
            m_XML_TestType = "SetupConfig";
            if (p_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Prog_Flash)
            {
                m_XML_TestName = "Program Flash (XMLS)";
                m_Type = "SetupConfig\t: Program Flash (XMLS)";
                m_Description = "Program Flash (All parameters in Flash) is intended to program all parameters in flash";
                m_LowLimit = 0.0;
                m_StrValue = "0";
            }
            else if (p_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Compare_Flash)
            {
                m_XML_TestName = "Compare Flash (XMLS)";
                m_Type = "SetupConfig\t: Compare Flash (XMLS)";
                m_Description = "Compare Flash (All parameters in Flash) is intended to compare all parameters in flash";
                m_LowLimit = 0.0;
                m_HighLimit = 0.0;
                m_StrValue = "0";
            }
            else if (p_SubType == (uint)SetupConfigTestType.SetupConfig_Enable_HID)
            {
                m_XML_TestName = "Enable HID";
                m_Type = "SetupConfig\t: Enable HID";
                m_Description = "Enable or disable HID and to program parameters in RAM";
                m_LowLimit = 0.0;
            }
            else if (p_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Prog_RAM)
            {
                m_XML_TestName = "Program RAM (XMLS)";
                m_Type = "SetupConfig\t: Program RAM (XMLS)";
                m_Description = "Program RAM (All parameters in RAM) is intended to program all parameters in RAM";
                m_StrValue = "0";
            }

            m_SubType = p_SubType;
            m_enConsole = true;
            m_enLog = true;
        }

        /// <summary>
        /// Execute SetupConfig
        /// </summary>
        public override void Execute()
        {
            string logLine = null;

            Module1.ConsoleShow("SetupConfig::Execute()");
            ResetProgress(1, 14);
            m_ErrorCode = 0;
            m_ErrorMsg = "";
            SetProgress(1, 100);

            // CheckModel() is reduced to 0 or 1 before the switch, so any positive result takes
            // the open-device branch and case 2 is never reached from here.
            switch (CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    {
                        break;
                    }
                case 1:
                    {
                        m_ErrorCode = (uint)TestErrorCode.Code_1001;
                        m_ErrorMsg = "Open Device Error";
                        FullProgress();
                        return;
                    }
                case 2:
                    {
                        m_ErrorCode = (uint)TestErrorCode.Code_1008;
                        m_ErrorMsg = "Not support this model";
                        FullProgress();
                        return;
                    }
            }

            // DebugInterfaceOpen is read into debugInterfaceWasOpen before it is cleared, and that
            // decides at the end whether the debug interface is stopped again.
            bool debugInterfaceWasOpen = m_CooltouchDevice.DebugInterfaceOpen;
            m_CooltouchDevice.DebugInterfaceOpen = false;

            m_CooltouchDevice.ControllerStartDebugInterface();

            raise_EventStartRun(this, EventArgs.Empty);
            
            // Wait 200 ms after starting the debug interface and raising the start event before
            // any configuration traffic.
            Module1.Sleep(200);

            if (m_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Prog_Flash)
            {
                SetRichText("XMLS Update to Flash ...", true);
                // A low limit of 2 selects UpdateConfig(false), every other value
                // UpdateConfig(true); SetupDesc sets the low limit to 0 for this sub type, so only
                // a later change of m_LowLimit picks the partial update.
                if (m_LowLimit == 2)
                    m_Result = UpdateConfig(false);
                else
                    m_Result = UpdateConfig(true);
            }
            else if (m_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Compare_Flash)
            {
                SetRichText("XMLS Compare from Flash ...", true);
                m_Result = CompareConfig(true );
            }
            else if (m_SubType == (uint)SetupConfigTestType.SetupConfig_Enable_HID)
            {
               
            }
            else if (m_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Prog_RAM)
            {
                SetRichText("XMLS Update to RAM only ...", true);
                // UpdateConfig(true, false) is the RAM-only variant, while the one-argument
                // UpdateConfig always passes true as the second argument for the flash path.
                m_Result = UpdateConfig(true,false);
            }

            // Only an exact result of 100.0 passes; any other return value, including a partial
            // percentage, fails the item.
            if (m_Result == 100.0)
                m_TestState = t_TState.enPass;
            else
                m_TestState = t_TState.enFail;


            m_SaveFileStream.WriteLine("");

            // The Enable HID sub type gets no header here, so logLine stays null and the log line
            // becomes just OK or NG.
            if (m_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Prog_Flash)
            {
                logLine = "[Program Flash(XMLS)]          ,";
            }
            else if (m_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Compare_Flash)
            {
                logLine = "[Compare Flash(XMLS)]          ,";
            }
            else if (m_SubType == (uint)SetupConfigTestType.SetupConfig_XMLS_Prog_RAM)
            {
                logLine = "[Program RAM  (XMLS)]          ,";
            }

            if (m_Result == 100.0)
                logLine = logLine + "OK";
            else
                logLine = logLine + "NG";
           
            m_SaveFileStream.WriteLine(logLine);


            logLine = "   (Specifications)            ,";
            m_SaveFileStream.WriteLine(logLine);
            // m_StrValue is written as the XMLS file entry; SetupDesc leaves it unset for Enable
            // HID, so that line then carries whatever value was already there.
            logLine = "     XMLS_FILE                 ," + m_StrValue;
            m_SaveFileStream.WriteLine(logLine);

            logLine = "   (Results)                   ,";
            m_SaveFileStream.WriteLine(logLine);

            // The configuration ID is read back after the run whatever the result, and it is
            // logged as eight hex digits, for example 0x0000012A.
            uint romnum = MOD_GetUInt32((int)XMLS.E_ROM_XMLS_NUM);

            logLine = "     XMLS_ID                   ," + "0x" + romnum.ToString("X8");
            m_SaveFileStream.WriteLine(logLine);


            // Stop the debug interface only if it was closed before, so it is left in the state
            // it was found in.
            if (!debugInterfaceWasOpen)
            {
                m_CooltouchDevice.ControllerStopDebugInterface();
            }

            FullProgress();
            raise_EventStopRun(this, EventArgs.Empty);
        }

        /// <summary>
        /// Flash variant: forwards to UpdateConfig(UpdateAll, true).
        /// </summary>
        public int UpdateConfig(bool UpdateAll)
        {
            Module1.ConsoleShow("SetupConfig::UpdateConfig()");
            return UpdateConfig(UpdateAll, true);
        }
        

        /// <summary>
        /// Dispose SetupConfig
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Managed clean-up: the finally block makes sure base.Dispose(true) runs.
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
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// The entries of the XMLS file that m_StrValue names (a full path, or a path under the
        /// program's folder): RandomAccessParameter elements with the attributes Name, Address
        /// (the byte address of the word in the parameter block) and Value, decimal. Null, with
        /// "XMLS File Error", when the file is missing or unreadable, holds no entry or names an
        /// address outside the block.
        /// </summary>
        private RandomAccessParameter[] ReadXmls()
        {
            List<RandomAccessParameter> entries = new List<RandomAccessParameter>();
            string file = m_StrValue;

            Module1.ConsoleShow("SetupConfig::ReadXmls()");
            if (!Path.IsPathRooted(file) || !File.Exists(file))
                file = Module1.GetCurrentPath() + Path.DirectorySeparatorChar + m_StrValue.TrimStart('\\', '/');
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                foreach (XmlElement element in document.DocumentElement.SelectNodes("RandomAccessParameter"))
                {
                    RandomAccessParameter entry = new RandomAccessParameter();
                    entry.Name = element.GetAttribute("Name");
                    entry.Address = Convert.ToUInt32(element.GetAttribute("Address"));
                    entry.Value = Convert.ToUInt16(element.GetAttribute("Value")).ToString();
                    entries.Add(entry);
                }
                if (entries.Count > 0 && entries.TrueForAll(entry => entry.Address < 2 * ParameterWords))
                    return entries.ToArray();
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException || ex is FormatException || ex is OverflowException || ex is UnauthorizedAccessException)
            {
            }
            m_ErrorCode = 1801;
            m_ErrorMsg = "XMLS File Error";
            return null;
        }

        /// <summary>
        /// Sets the words of the XMLS file in the parameter block (UpdateAll: every entry; else
        /// only those that differ), in flash with p_ToFlash, and then reboots the device so that
        /// it runs them. Returns 100, or 999 with the error. The device is left untouched when
        /// the file can't be used.
        /// </summary>
        public int UpdateConfig(bool UpdateAll, bool p_ToFlash)
        {
            Module1.ConsoleShow("SetupConfig::UpdateConfig()");
            RandomAccessParameter[] entries = ReadXmls();
            if (entries == null)
                return 999;
            int retval = MOD_AccessParameters(p_ToFlash, delegate
            {
                foreach (RandomAccessParameter entry in entries)
                {
                    RandomAccessParameter parameter = m_CooltouchDevice.m_RandomAccessParameters[entry.Address / 2];
                    parameter.Value = entry.Value;
                    if (UpdateAll)
                        parameter.UpToDate = false;
                }
            });
            if (retval == 100 && p_ToFlash && !MOD_RebootDevice())
            {
                m_ErrorCode = 1909;
                m_ErrorMsg = "Timeout to Reboot Device";
                retval = 999;
            }
            return retval;
        }

        /// <summary>
        /// Compares the parameter block in flash with the XMLS file and logs each differing
        /// address as "device (file)" (CompareAll: all, else the first). Returns 100 when none
        /// differ, else 999 with the error.
        /// </summary>
        public int CompareConfig(bool p_CompareAll)
        {
            Module1.ConsoleShow("SetupConfig::CompareConfig()");
            RandomAccessParameter[] entries = ReadXmls();
            if (entries == null || MOD_AccessParameters(true, null) != 100)
                return 999;
            int retval = 100;
            foreach (RandomAccessParameter entry in entries)
            {
                string device = m_CooltouchDevice.m_RandomAccessParameters[entry.Address / 2].Value;
                if (device == entry.Value)
                    continue;
                string text = "Address " + entry.Address + " " + entry.Name + "=" + device + " (" + entry.Value + ")";
                m_LogContent += text + Environment.NewLine;
                m_Console += text + Environment.NewLine;
                m_ErrorCode = 1802;
                m_ErrorMsg = "XMLS Compare Error";
                retval = 999;
                if (!p_CompareAll)
                    break;
            }
            return retval;
        }
    }
}
