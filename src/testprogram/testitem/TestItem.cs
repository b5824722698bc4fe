global using unsafe coordinate_head = testprogram.testitem.coordinate*;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using pelrevan;

namespace testprogram.testitem
{
    /// <summary>
    /// Verdict of an item. The items name the same two values in five spellings; Fail is the
    /// zero value, so an item that never reaches a verdict counts as failed.
    /// </summary>
    public enum t_TState
    {
        Fail = 0, e_Failed = 0, enFail = 0, STATE_FAIL = 0, fail = 0,
        Pass = 1, e_Passed = 1, enPass = 1, STATE_PASS = 1, pass = 1
    }

    public enum OpenShortTestType
    {
        OpenShort = 0, OpenShort_Std = 1,
        OpenShort_Adv = 10, OpenShort_Adv_Std = 11,
        OpenShort_Cell = 20, OpenShort_Cell_Std = 21,
        OpenShort_Line2Line = 30, OpenShort_Dot2Dot = 31, OpenShort_DoubleDrive = 32, OpenShort_DoubleDriveMultiple = 33
    }

    public enum SetupConfigTestType
    {
        SetupConfig_XMLS_Prog_Flash = 0, SetupConfig_XMLS_Compare_Flash = 1, SetupConfig_Enable_HID = 2, SetupConfig_XMLS_Prog_RAM = 6
    }

    public enum TestErrorCode
    {
        Code_1001 = 1001, Code_1008 = 1008
    }

    public enum ERROR_CODES
    {
        ERR_NONE = 0, ERR_CODE_DEVICE_OPEN_FAILED = 1001, ERR_DEVICE_NOT_SUPPORT = 1008, ERR_USER_CANCEL_ACTION = 1100,
        ERR_NOISE_OVER_RANGE = 1200, ERR_FLASH_ENTER_PARAMETER_MODE = 1300, ERR_SET_MASK = 1301, ERR_REMOVE_MASK = 1302,
        ERR_CALIBRATION = 1500, ERR_CALIBRATION_TIMEOUT = 1501, ERR_NO_TP = 1502, ERR_READ_IMAGE = 1503,
        ERR_READ_PARAMETERS = 1504, ERR_WRITE_PARAMETERS = 1505, ERR_SAVE_RAW_DATA = 1506, ERR_LOCAL_MIN = 1507,
        ERR_SPECIAL = 1400
    }

    /// <summary>
    /// Word index of each parameter of the parameter block that the items name. A value of more
    /// than one word, or an array, takes the words after its first one, low word first:
    /// E_ROM_XMLS_NUM two words, CALIBRATION_A four floats of two words (A00, A01, A10, A11),
    /// CALIBRATION_B two signed words (B0, B1). GEN_CONF is the configuration word.
    /// SHORTCHECK_BEFORE_2000 and SHORTCHECK_AFTER_2000 start the 51 words each that ShortCheck
    /// keeps during its test, besides AUTOCAL_GEN_CONF and GEN_CONF, for firmware before 2000 and
    /// from 2000 on; its index tables place them.
    /// </summary>
    public enum XMLS
    {
        USB_VID = 0, USB_PID = 1, AUTOCAL_GEN_CONF = 4, GEN_CONF = 5, E_ROM_XMLS_NUM = 6,
        X0 = 8, Xn = 9, Y0 = 10, Yn = 11, CALIBRATION_A = 12, CALIBRATION_B = 20, DX = 22, DY = 23,
        SHORTCHECK_BEFORE_2000 = 24, SHORTCHECK_AFTER_2000 = 75
    }

    public enum FLASH_REQ_POPMASK_GROUP
    {
        SET = 0, REMOVE = 1
    }

    /// <summary>
    /// Bit flags: which statistics of the touch data are shown and logged.
    /// </summary>
    public enum SHOW_TOUCH_DAT_OP
    {
        EN_OP_MAX = 1, EN_OP_MIN = 2, EN_OP_MEAN = 4, EN_OP_STD = 8
    }

    public enum SHOW_GAUSSIAN_DAT_OP
    {
        EN_OP_MAX = 1, EN_OP_MIN = 2, EN_OP_MEAN = 4, EN_OP_STD = 8
    }

    /// <summary>
    /// Image source selected with MOD_SetImageSrc.
    /// </summary>
    public enum SHOW_TOUCH_DATA_TYPE
    {
        PROCESSING_DATA = 0, REFERENCE_DATA = 1
    }

    /// <summary>
    /// One point of a drawn stroke, in a list linked by next.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct coordinate
    {
        [FieldOffset(0)] public int x;
        [FieldOffset(4)] public int y;
        [FieldOffset(8)] public coordinate* next;
    }

    /// <summary>
    /// Base of every test item: its identity in a test program (type, name, sub-type, position),
    /// its limits and string value, the device it tests, its verdict, and the progress bar and
    /// rich text box it reports to.
    /// </summary>
    public class TestItem : IDisposable
    {
        public CooltouchDevice m_CooltouchDevice;

        public string m_XML_TestType;
        public string m_XML_TestName;
        public string m_Type;
        public string m_Description;
        public string m_TestName;
        public uint m_SubType;
        public int m_Position;

        public bool m_enConsole;
        public bool m_enLog;

        public double m_LowLimit;
        public double m_HighLimit;
        public int m_CSLimit;
        public int m_CDLimit;
        public int m_CSEdgeLimit;
        public int m_CDEdgeLimit;
        public int m_ICEdgeChannel0;
        public int m_ICEdgeChannel1;
        public int m_ICEdgeChannel2;
        public int m_ICEdgeLimit;
        public int m_Limit;
        public int m_DotNumLimit;
        public int m_DriveNumLimit;
        public int m_ICNode0;
        public int m_ICNode1;
        public string m_StrValue;

        public double m_Result;
        public t_TState m_TestState;
        public uint m_ErrorCode;
        public string m_ErrorMsg;
        public string m_Console;
        public string m_LogContent;

        /// <summary>
        /// Datalog writer of the running lot; TestProgram hands it in before Execute.
        /// </summary>
        public StreamWriter m_SaveFileStream;

        /// <summary>
        /// The failures of the last check (ResetChecks, Check): the cells of failing channels,
        /// their count and the name of the first.
        /// </summary>
        protected bool[] m_Failed;
        protected int m_FailCount;
        protected string m_FirstFail;

        protected ProgressBar m_progressBar;
        protected RichTextBox m_richTextBox;

        public event EventHandler EventMonitorReset;
        public event EventHandler EventStartRun;
        public event EventHandler EventStopRun;

        public TestItem(uint p_SubType)
        {
            m_SubType = p_SubType;
            m_Position = 0;
            m_TestName = "";
            m_XML_TestType = "";
            m_XML_TestName = "";
            m_Type = "";
            m_Description = "";
            m_StrValue = "";
            m_ErrorMsg = "";
            m_Console = "";
            m_LogContent = "";
            m_TestState = t_TState.Fail;
        }

        public TestItem(uint p_SubType, int p_Position) : this(p_SubType)
        {
            m_Position = p_Position;
        }

        public TestItem(uint p_SubType, int p_Position, string p_TestName) : this(p_SubType, p_Position)
        {
            m_TestName = p_TestName;
        }

        public TestItem(uint p_SubType, int p_Position, string p_TestName, CooltouchDevice p_CooltouchDevice) : this(p_SubType, p_Position, p_TestName)
        {
            m_CooltouchDevice = p_CooltouchDevice;
        }

        /// <summary>
        /// Copies the program settings of p_TestItem: identity, limits, value, flags and device.
        /// The verdict and the texts of a run are not copied.
        /// </summary>
        public TestItem(TestItem p_TestItem) : this(p_TestItem.m_SubType, p_TestItem.m_Position, p_TestItem.m_TestName, p_TestItem.m_CooltouchDevice)
        {
            m_XML_TestType = p_TestItem.m_XML_TestType;
            m_XML_TestName = p_TestItem.m_XML_TestName;
            m_Type = p_TestItem.m_Type;
            m_Description = p_TestItem.m_Description;
            m_enConsole = p_TestItem.m_enConsole;
            m_enLog = p_TestItem.m_enLog;
            m_LowLimit = p_TestItem.m_LowLimit;
            m_HighLimit = p_TestItem.m_HighLimit;
            m_CSLimit = p_TestItem.m_CSLimit;
            m_CDLimit = p_TestItem.m_CDLimit;
            m_CSEdgeLimit = p_TestItem.m_CSEdgeLimit;
            m_CDEdgeLimit = p_TestItem.m_CDEdgeLimit;
            m_ICEdgeChannel0 = p_TestItem.m_ICEdgeChannel0;
            m_ICEdgeChannel1 = p_TestItem.m_ICEdgeChannel1;
            m_ICEdgeChannel2 = p_TestItem.m_ICEdgeChannel2;
            m_ICEdgeLimit = p_TestItem.m_ICEdgeLimit;
            m_Limit = p_TestItem.m_Limit;
            m_DotNumLimit = p_TestItem.m_DotNumLimit;
            m_DriveNumLimit = p_TestItem.m_DriveNumLimit;
            m_ICNode0 = p_TestItem.m_ICNode0;
            m_ICNode1 = p_TestItem.m_ICNode1;
            m_StrValue = p_TestItem.m_StrValue;
        }

        public TestItem(uint p_SubType, TestItem p_TestItem) : this(p_TestItem)
        {
            m_SubType = p_SubType;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the item. Each item overrides it; an item without a test of its own reaches no
        /// verdict.
        /// </summary>
        public virtual void Execute()
        {
            Module1.ConsoleShow("TestItem::Execute()");
        }

        /// <summary>
        /// Drawing items take the panel, the form and the screen size they draw on.
        /// </summary>
        public virtual void PrepareEnv(Panel p_panelBar, Form p_formBar, int p_ScreenW, int p_ScreenH)
        {
        }

        /// <summary>
        /// Clears the verdict and the texts of the last run.
        /// </summary>
        public virtual void Reset()
        {
            m_TestState = t_TState.Fail;
            m_Result = 0;
            m_ErrorCode = 0;
            m_ErrorMsg = "";
            m_Console = "";
            m_LogContent = "";
        }

        #region Progress and messages
        /// <summary>
        /// From the run thread, has the thread of p_Control, which handles the window's messages
        /// while a run goes on, do p_Act, and returns true: under Mono a control touched from
        /// another thread starts and stops its timers there, which breaks that thread's message
        /// loop. False on the control's own thread.
        /// </summary>
        internal static bool OnControlThread(Control p_Control, Action p_Act)
        {
            if (!p_Control.InvokeRequired)
                return false;
            p_Control.Invoke(p_Act);
            return true;
        }

        /// <summary>
        /// Shows p_Dialog on the thread of the window the item reports to, when there is one:
        /// under Mono a window of the run thread races that window's painting for the caret.
        /// </summary>
        protected DialogResult ShowDialog(Form p_Dialog)
        {
            return ShowDialog(p_Dialog.ShowDialog);
        }

        /// <summary>
        /// Has p_Show show its dialog where ShowDialog(Form) shows one: a MessageBox question, say,
        /// owned by the screen it asks about, so that a window manager keeps it above that screen.
        /// </summary>
        protected DialogResult ShowDialog(Func<DialogResult> p_Show)
        {
            DialogResult result = DialogResult.None;
            if ((m_richTextBox == null) || !OnControlThread(m_richTextBox, () => result = p_Show()))
                result = p_Show();
            return result;
        }

        public void DefProgress(ProgressBar p_progressBar, RichTextBox p_richTextBox)
        {
            m_progressBar = p_progressBar;
            m_richTextBox = p_richTextBox;
        }

        /// <summary>
        /// Empties the bar and divides it into p_Count segments of p_Step.
        /// </summary>
        public void ResetProgress(int p_Step, int p_Count)
        {
            if (m_progressBar == null || OnControlThread(m_progressBar, () => ResetProgress(p_Step, p_Count)))
                return;
            m_progressBar.Minimum = 0;
            m_progressBar.Maximum = p_Count;
            m_progressBar.Step = p_Step;
            m_progressBar.Value = 0;
        }

        /// <summary>
        /// Moves the bar p_Step segments on, but not past p_Percent percent of it.
        /// </summary>
        public void SetProgress(int p_Step, int p_Percent)
        {
            if (m_progressBar == null || OnControlThread(m_progressBar, () => SetProgress(p_Step, p_Percent)))
                return;
            m_progressBar.Value = Math.Min(m_progressBar.Value + p_Step, m_progressBar.Maximum * p_Percent / 100);
        }

        public void FullProgress()
        {
            if (m_progressBar == null || OnControlThread(m_progressBar, FullProgress))
                return;
            m_progressBar.Value = m_progressBar.Maximum;
        }

        public void SetRichText(string p_Text, [MarshalAs(UnmanagedType.U1)] bool p_NewLine)
        {
            if (m_richTextBox == null || OnControlThread(m_richTextBox, () => SetRichText(p_Text, p_NewLine)))
                return;
            m_richTextBox.AppendText(p_NewLine ? p_Text + Environment.NewLine : p_Text);
            m_richTextBox.ScrollToCaret();
        }

        public string getConsole()
        {
            return m_Console;
        }
        #endregion

        #region Events
        [SpecialName]
        protected void raise_EventMonitorReset(object p_Sender, EventArgs p_Args)
        {
            EventHandler handler = EventMonitorReset;
            if (handler != null)
                handler(p_Sender, p_Args);
        }

        [SpecialName]
        protected void raise_EventStartRun(object p_Sender, EventArgs p_Args)
        {
            EventHandler handler = EventStartRun;
            if (handler != null)
                handler(p_Sender, p_Args);
        }

        [SpecialName]
        protected void raise_EventStopRun(object p_Sender, EventArgs p_Args)
        {
            EventHandler handler = EventStopRun;
            if (handler != null)
                handler(p_Sender, p_Args);
        }
        #endregion

        #region Device helpers
        /// <summary>
        /// Returns 0 when an identified device is open, and 1 otherwise.
        /// </summary>
        public int CheckModel()
        {
            bool open = m_CooltouchDevice != null && m_CooltouchDevice.m_HidTouch.isDeviceAttached() && m_CooltouchDevice.firmwareId != 0;
            return open ? 0 : 1;
        }

        private bool MOD_SendCommand(byte p_Command, ushort p_Value)
        {
            return m_CooltouchDevice.ControllerSendCommand(m_CooltouchDevice.m_HidTouch, p_Command, p_Value);
        }

        /// <summary>
        /// The device drops off the bus and comes back; see RebootDevice for the wait.
        /// </summary>
        public void MOD_SoftReset()
        {
            MOD_SendCommand(CooltouchDevice.CMD_SOFT_RESET, 0);
        }

        /// <summary>
        /// Enters the flash and parameter mode: 0 when the device did, -1 when it refused.
        /// </summary>
        public int MOD_EnableFlash()
        {
            return MOD_SendCommand(CooltouchDevice.CMD_FLASH_MODE, 1) ? 0 : -1;
        }

        public void MOD_DisableFlash()
        {
            MOD_SendCommand(CooltouchDevice.CMD_FLASH_MODE, 0);
        }

        public void MOD_EnableTouch()
        {
            MOD_SendCommand(CooltouchDevice.CMD_TOUCH, 1);
        }

        public void MOD_DisableTouch()
        {
            MOD_SendCommand(CooltouchDevice.CMD_TOUCH, 0);
        }

        /// <summary>
        /// Restarts the touch algorithm of the device, which calibrates again.
        /// </summary>
        public void MOD_RestartDevice()
        {
            MOD_SendCommand(CooltouchDevice.CMD_RESTART, 0);
        }

        /// <summary>
        /// Soft-resets the device and waits for it with the RebootDevice handshake that the main
        /// window answers (22 back, 23 wait on), polling every 2 s for about a minute. Returns
        /// whether the device is back.
        /// </summary>
        public bool MOD_RebootDevice()
        {
            Module1.ConsoleShow("TestItem::MOD_RebootDevice()");
            MOD_SoftReset();
            m_CooltouchDevice.DebugInterfaceOpen = false;
            m_CooltouchDevice.IsParametersCleaned = false;
            m_CooltouchDevice.RebootDevice = 2;
            Module1.Sleep(1000);
            for (int nCount = 0; m_CooltouchDevice.RebootDevice != 22 && nCount <= 30; nCount++)
            {
                if (m_CooltouchDevice.RebootDevice == 23)
                    m_CooltouchDevice.RebootDevice = 2;
                Module1.Sleep(2000);
                raise_EventMonitorReset(this, EventArgs.Empty);
            }
            bool back = m_CooltouchDevice.RebootDevice == 22;
            m_CooltouchDevice.RebootDevice = 0;
            if (back)
                Module1.Sleep(2000);
            return back;
        }

        /// <summary>
        /// Reads the parameter block, in flash (between MOD_EnableFlash and MOD_DisableFlash) with
        /// p_InFlash, else the running one; p_Change, if given, then sets words of it and
        /// ControllerSendParams writes them. Returns 100, or 999 with the error of the step that
        /// failed: the mode refused, the read or the write.
        /// </summary>
        public int MOD_AccessParameters(bool p_InFlash, Action p_Change)
        {
            int result = 999;
            Module1.ConsoleShow("TestItem::MOD_AccessParameters()");
            if (p_InFlash && MOD_EnableFlash() != 0)
            {
                m_ErrorCode = (uint)ERROR_CODES.ERR_FLASH_ENTER_PARAMETER_MODE;
                m_ErrorMsg = "Enter Parameter Mode Error";
                return result;
            }
            if (!m_CooltouchDevice.ControllerGetParams())
            {
                m_ErrorCode = 1607;
                m_ErrorMsg = "Reading Configuration Error";
            }
            else
            {
                if (p_Change != null)
                    p_Change();
                if (p_Change != null && !m_CooltouchDevice.ControllerSendParams())
                {
                    m_ErrorCode = 1608;
                    m_ErrorMsg = "Writing Configuration Error";
                }
                else
                    result = 100;
            }
            if (p_InFlash)
                MOD_DisableFlash();
            return result;
        }

        /// <summary>
        /// The parameter word p_Index as last read or set; the block is read from the device
        /// when none has been yet. Null when it can't be.
        /// </summary>
        private RandomAccessParameter MOD_Parameter(int p_Index)
        {
            if (m_CooltouchDevice.m_RandomAccessParameters == null)
                m_CooltouchDevice.ControllerGetParams();
            if (m_CooltouchDevice.m_RandomAccessParameters == null || p_Index >= m_CooltouchDevice.m_RandomAccessParameters.Length)
                return null;
            return m_CooltouchDevice.m_RandomAccessParameters[p_Index];
        }

        public ushort MOD_GetUInt16(int p_Index)
        {
            RandomAccessParameter parameter = MOD_Parameter(p_Index);
            return parameter == null ? (ushort)0 : Convert.ToUInt16(parameter.Value);
        }

        /// <summary>
        /// Sets the word in the parameters; ControllerSendParams writes it to the device.
        /// </summary>
        public void MOD_SetUInt16(int p_Index, ushort p_Value)
        {
            RandomAccessParameter parameter = MOD_Parameter(p_Index);
            if (parameter != null)
                parameter.Value = p_Value.ToString();
        }

        /// <summary>
        /// The words p_Index (low) and p_Index + 1 (high).
        /// </summary>
        public uint MOD_GetUInt32(int p_Index)
        {
            return MOD_GetUInt16(p_Index) | (uint)MOD_GetUInt16(p_Index + 1) << 16;
        }

        /// <summary>
        /// Selects the image the device sends (see SHOW_TOUCH_DATA_TYPE); with p_Wait, until its
        /// status shows it, for at most a second.
        /// </summary>
        public void MOD_SetImageSrc(int p_ImageSrc, [MarshalAs(UnmanagedType.U1)] bool p_Wait)
        {
            MOD_SendCommand(CooltouchDevice.CMD_IMAGE_SOURCE, (ushort)p_ImageSrc);
            m_CooltouchDevice.currentImgSrc = (ushort)p_ImageSrc;
            for (int i = 0; p_Wait && i < 20 && !(m_CooltouchDevice.ControllerUpdateStatus() && m_CooltouchDevice.Status_ImgSource == p_ImageSrc); i++)
                Module1.Sleep(50);
        }

        /// <summary>
        /// Reads p_Count live frames of the selected image, each FrameWidth x FrameHeight row by
        /// row of CD, with the debug interface open; it is closed after if it was closed before.
        /// Null when a frame can't be read.
        /// </summary>
        public int[][] MOD_GetFrames(int p_Count)
        {
            bool wasOpen = m_CooltouchDevice.DebugInterfaceOpen;
            int[][] frames = new int[p_Count][];
            if (!wasOpen)
                m_CooltouchDevice.ControllerStartDebugInterface();
            for (int i = 0; i < p_Count && frames != null; i++)
            {
                frames[i] = new int[m_CooltouchDevice.FrameWidth * m_CooltouchDevice.FrameHeight];
                if (!m_CooltouchDevice.ControllerGetImg(frames[i], true))
                    frames = null;
            }
            if (!wasOpen)
                m_CooltouchDevice.ControllerStopDebugInterface();
            return frames;
        }

        /// <summary>
        /// The cells an item judges: with channel mode 1 the channel window, FirstCS..LastCS by
        /// FirstCD..LastCD, else the whole frame.
        /// </summary>
        public System.Drawing.Rectangle MOD_ChannelWindow(int p_ChannelMode)
        {
            CooltouchDevice device = m_CooltouchDevice;
            if (p_ChannelMode == 1)
                return System.Drawing.Rectangle.FromLTRB(device.FirstCS, device.FirstCD, device.LastCS + 1, device.LastCD + 1);
            return new System.Drawing.Rectangle(0, 0, device.FrameWidth, device.FrameHeight);
        }

        /// <summary>
        /// Statistics of each column (p_Columns) or row of p_Window over the cells it has there in
        /// all p_Frames: mean, standard deviation, minimum and maximum, indexed by channel. A
        /// window one row high gives each cell's statistics over the frames.
        /// </summary>
        public void MOD_ChannelStats(int[][] p_Frames, System.Drawing.Rectangle p_Window, [MarshalAs(UnmanagedType.U1)] bool p_Columns,
            out double[] p_Mean, out double[] p_Std, out int[] p_Min, out int[] p_Max)
        {
            int width = m_CooltouchDevice.FrameWidth;
            int channels = p_Columns ? width : m_CooltouchDevice.FrameHeight;
            p_Mean = new double[channels];
            p_Std = new double[channels];
            p_Min = new int[channels];
            p_Max = new int[channels];
            for (int channel = p_Columns ? p_Window.Left : p_Window.Top; channel < (p_Columns ? p_Window.Right : p_Window.Bottom); channel++)
            {
                System.Drawing.Rectangle cells = p_Columns ? new System.Drawing.Rectangle(channel, p_Window.Top, 1, p_Window.Height)
                    : new System.Drawing.Rectangle(p_Window.Left, channel, p_Window.Width, 1);
                double sum = 0, squares = 0;
                int count = 0;
                p_Min[channel] = int.MaxValue;
                p_Max[channel] = int.MinValue;
                foreach (int[] frame in p_Frames)
                    for (int cd = cells.Top; cd < cells.Bottom; cd++)
                        for (int cs = cells.Left; cs < cells.Right; cs++)
                        {
                            int value = frame[cd * width + cs];
                            sum += value;
                            squares += (double)value * value;
                            count++;
                            p_Min[channel] = Math.Min(p_Min[channel], value);
                            p_Max[channel] = Math.Max(p_Max[channel], value);
                        }
                p_Mean[channel] = sum / count;
                p_Std[channel] = Math.Sqrt(Math.Max(0, squares / count - p_Mean[channel] * p_Mean[channel]));
            }
        }

        /// <summary>
        /// p_Key=, then p_Values comma-separated, on a line.
        /// </summary>
        public static string MOD_ValuesLine<T>(string p_Key, System.Collections.Generic.IEnumerable<T> p_Values)
        {
            return p_Key + "=" + string.Join(",", System.Linq.Enumerable.Select(p_Values, value => string.Format("{0:0.#}", value))) + Environment.NewLine;
        }

        /// <summary>
        /// Starts counting failures: none yet, no cell marked.
        /// </summary>
        protected void ResetChecks()
        {
            m_Failed = new bool[m_CooltouchDevice.FrameWidth * m_CooltouchDevice.FrameHeight];
            m_FailCount = 0;
            m_FirstFail = "";
        }

        /// <summary>
        /// Counts a failure unless p_Ok, its cells marked for the matrix; the first one's name is
        /// kept for m_ErrorMsg.
        /// </summary>
        protected void Check([MarshalAs(UnmanagedType.U1)] bool p_Ok, string p_Name, System.Drawing.Rectangle p_Cells)
        {
            if (p_Ok)
                return;
            if (m_FailCount++ == 0)
                m_FirstFail = p_Name;
            for (int cd = p_Cells.Top; cd < p_Cells.Bottom; cd++)
                for (int cs = p_Cells.Left; cs < p_Cells.Right; cs++)
                    m_Failed[cd * m_CooltouchDevice.FrameWidth + cs] = true;
        }

        /// <summary>
        /// Shows the cells of p_Window on the full-screen matrix window that p_Show brings up, for
        /// two seconds (Escape closes it sooner), those of failing channels red; p_Close closes it.
        /// </summary>
        protected void DrawMatrix(System.Drawing.Rectangle p_Window, Action p_Show, Action p_Close)
        {
            int width = m_CooltouchDevice.FrameWidth;
            // The window shows and closes on the main window's thread (see OnControlThread).
            if (m_progressBar == null || !OnControlThread(m_progressBar, p_Show))
                p_Show();
            BriteFen.FullScreen matrix = m_CooltouchDevice.m_FullScreen;
            int cellWidth = matrix.Width / width;
            int cellHeight = matrix.Height / m_CooltouchDevice.FrameHeight;
            // Drawn again and again: what is drawn before the window shows is lost.
            for (int i = 0; i < 20 && !matrix.IsDisposed; i++)
            {
                for (int cd = p_Window.Top; cd < p_Window.Bottom; cd++)
                    for (int cs = p_Window.Left; cs < p_Window.Right; cs++)
                        matrix.trackedTouchesGfx.FillRectangle(m_Failed[cd * width + cs] ? System.Drawing.Brushes.Red : System.Drawing.Brushes.Lime, cs * cellWidth + 1, cd * cellHeight + 1, cellWidth - 2, cellHeight - 2);
                Module1.Sleep(100);
            }
            if (m_progressBar == null || !OnControlThread(m_progressBar, p_Close))
                p_Close();
        }

        /// <summary>
        /// The frames as text: a "Frame n" line, then a line of values per CD.
        /// </summary>
        public string MOD_FramesText(int[][] p_Frames)
        {
            string text = "";
            int width = m_CooltouchDevice.FrameWidth;
            for (int i = 0; i < p_Frames.Length; i++)
            {
                text += "Frame " + (i + 1) + Environment.NewLine;
                for (int cd = 0; cd < p_Frames[i].Length / width; cd++)
                    text += string.Join(",", new ArraySegment<int>(p_Frames[i], cd * width, width)) + Environment.NewLine;
            }
            return text;
        }
        #endregion

        #region Get/Set
        public string getXmlTestType() { return m_XML_TestType; }
        public string getXmlTestName() { return m_XML_TestName; }
        public string getTestName() { return m_TestName; }
        public double getLowLimit() { return m_LowLimit; }
        public double getHighLimit() { return m_HighLimit; }
        public string getStrValue() { return m_StrValue; }

        public void setTestType(string p_TestType) { m_XML_TestType = p_TestType; }
        public void setTestName(string p_TestName) { m_TestName = p_TestName; }
        public void setSubType(uint p_SubType) { m_SubType = p_SubType; }
        public void setEnConsole([MarshalAs(UnmanagedType.U1)] bool p_enConsole) { m_enConsole = p_enConsole; }
        public void setEnLog([MarshalAs(UnmanagedType.U1)] bool p_enLog) { m_enLog = p_enLog; }
        public void setLowLimit(double p_LowLimit) { m_LowLimit = p_LowLimit; }
        public void setHighLimit(double p_HighLimit) { m_HighLimit = p_HighLimit; }
        public void setCSLimit(int p_Limit) { m_CSLimit = p_Limit; }
        public void setCDLimit(int p_Limit) { m_CDLimit = p_Limit; }
        public void setCSEdgeLimit(int p_Limit) { m_CSEdgeLimit = p_Limit; }
        public void setCDEdgeLimit(int p_Limit) { m_CDEdgeLimit = p_Limit; }
        public void setICEdgeChannel0(int p_Channel) { m_ICEdgeChannel0 = p_Channel; }
        public void setICEdgeChannel1(int p_Channel) { m_ICEdgeChannel1 = p_Channel; }
        public void setICEdgeChannel2(int p_Channel) { m_ICEdgeChannel2 = p_Channel; }
        public void setICEdgeLimit(int p_Limit) { m_ICEdgeLimit = p_Limit; }
        public void setLimit(int p_Limit) { m_Limit = p_Limit; }
        public void setDotNumLimit(int p_Limit) { m_DotNumLimit = p_Limit; }
        public void setDriveNumLimit(int p_Limit) { m_DriveNumLimit = p_Limit; }
        public void setICNode0(int p_Node) { m_ICNode0 = p_Node; }
        public void setICNode1(int p_Node) { m_ICNode1 = p_Node; }
        public void setStrValue(string p_StrValue) { m_StrValue = p_StrValue; }
        #endregion

        #region Properties
        /// <summary>
        /// Type and Description are bound by name in the item list of the editor.
        /// </summary>
        public string Type { get { return m_Type; } }
        public string Description { get { return m_Description; } }
        public string XML_TestName { get { return m_XML_TestName; } }
        public uint SubType { get { return m_SubType; } }
        public int Position { get { return m_Position; } set { m_Position = value; } }
        public bool enConsole { get { return m_enConsole; } }
        public bool enLog { get { return m_enLog; } }
        public double LowLimit { get { return m_LowLimit; } }
        public double HighLimit { get { return m_HighLimit; } }
        public int CSLimit { get { return m_CSLimit; } }
        public int CDLimit { get { return m_CDLimit; } }
        public int CSEdgeLimit { get { return m_CSEdgeLimit; } }
        public int CDEdgeLimit { get { return m_CDEdgeLimit; } }
        public int ICEdgeChannel0 { get { return m_ICEdgeChannel0; } }
        public int ICEdgeChannel1 { get { return m_ICEdgeChannel1; } }
        public int ICEdgeChannel2 { get { return m_ICEdgeChannel2; } }
        public int ICEdgeLimit { get { return m_ICEdgeLimit; } }
        public int Limit { get { return m_Limit; } }
        public int DotNumLimit { get { return m_DotNumLimit; } }
        public int DriveNumLimit { get { return m_DriveNumLimit; } }
        public int ICNode0 { get { return m_ICNode0; } }
        public int ICNode1 { get { return m_ICNode1; } }
        public string StrValue { get { return m_StrValue; } }

        /// <summary>
        /// The verdict as the result list shows it.
        /// </summary>
        public string sState { get { return m_TestState == t_TState.Pass ? "PASS" : "FAIL"; } }
        #endregion
    }
}
