/*
 * A WinForms main window that opens the touch controller at start, then lets the user load, edit
 * and run a test program against it and save a golden file. The constructor builds the controls
 * first, because NewTestProgram hands the black panel's handle to each new program before
 * OpenDevice attaches the device. LoadProgram and the editor both end in a fresh program that is
 * rewired to this window and to the progress bar and text box. The program's three events call
 * back into the window. Each handler first passes itself to TestItem.OnControlThread and returns
 * at once when that returns true.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using pelrevan;
using testprogram;
using testprogram.testitem;

namespace BriteFen
{
    /// <summary>
    /// Main window: holds the device and the test program, and offers the jobs on them.
    /// </summary>
    public class PTool_Main : Form
    {
        /// <summary>
        /// A single device object lasts for the window's life: OpenDevice reattaches it in place,
        /// and Dispose releases it.
        /// </summary>
        public CooltouchDevice m_CooltouchDevice;
        public TestProgram m_TestProgram;
        public RichTextBox richTextBox_main;
        public ProgressBar progressBar_main;
        public Panel panel_bar;
        public Label label_device;
        public Label label_counts;
        /// <summary>
        /// This is null until a file is loaded. It is set even when the file can't be read, and the
        /// editor is preset with it.
        /// </summary>
        public string m_ProgramFile;

        [STAThread]
        public static void Main()
        {
            // Turns off the check for controls used from threads other than the one that created
            // them, so such calls raise no exception.
            Control.CheckForIllegalCrossThreadCalls = false;
            Application.EnableVisualStyles();
            Application.Run(new PTool_Main());
        }

        public PTool_Main()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.Height = 36;
            AddButton(buttons, "Open program", button_open_Click);
            AddButton(buttons, "Edit program", button_edit_Click);
            AddButton(buttons, "Run", button_run_Click);
            AddButton(buttons, "Pause", button_pause_Click);
            AddButton(buttons, "Reset", button_reset_Click);
            AddButton(buttons, "Change password", button_password_Click);
            AddButton(buttons, "Golden file", button_golden_Click);
            label_device = new Label();
            label_device.Dock = DockStyle.Top;
            label_counts = new Label();
            label_counts.Dock = DockStyle.Top;
            progressBar_main = new ProgressBar();
            progressBar_main.Dock = DockStyle.Top;
            richTextBox_main = new RichTextBox();
            richTextBox_main.Dock = DockStyle.Left;
            richTextBox_main.Width = 420;
            panel_bar = new Panel();
            panel_bar.Dock = DockStyle.Fill;
            panel_bar.BackColor = Color.Black;
            // Docking is laid out from the last control added to the first. The buttons take the
            // top edge first, then the two labels and the progress bar; the text box takes the
            // left side and the panel fills the rest.
            Controls.Add(panel_bar);
            Controls.Add(richTextBox_main);
            Controls.Add(progressBar_main);
            Controls.Add(label_counts);
            Controls.Add(label_device);
            Controls.Add(buttons);
            ClientSize = new Size(900, 600);
            Text = "P-Tool";

            // The device must exist before NewTestProgram, which assigns it to the program;
            // reading panel_bar.Handle there creates the panel's window handle.
            m_CooltouchDevice = new CooltouchDevice();
            NewTestProgram();
            OpenDevice();
        }

        /// <summary>
        /// Finds and opens the device's touch and custom interfaces, streams the touch reports and
        /// reads the identity and the parameters. Returns whether the device is there.
        /// </summary>
        public bool OpenDevice()
        {
            CooltouchDevice device = m_CooltouchDevice;
            // Closing the links first lets a second call, as after a device reset, start from a
            // detached state.
            device.ControllerDetach();
            // The && chain stops at the first step that fails. The custom interface is looked up
            // by the VID and PID found on the touch interface, so the touch interface must attach
            // first.
            bool open = device.m_HidTouch.attachUsbDevice(0, 0)
                && device.m_HidCustom.attachUsbDevice((ushort)device.m_HidTouch.Real_VID, (ushort)device.m_HidTouch.Real_PID)
                && device.getHidCapabilities() && device.parseLinkCollectionNode();
            if (open)
            {
                // ControllerGetTouches uses this count to find where the records end in each
                // report, so it is set before streaming starts.
                device.NTouchPerReport = (byte)device.m_HidTouch.MaxTouchesPerReport;
                device.m_HidTouch.enableStreaming();
                device.readDeviceID();
                device.clearParameters();
                device.ControllerGetParams();
                // X4 writes the IDs as four upper-case hex digits, so a VID of 0x4F3 shows as
                // 04F3.
                label_device.Text = "Device " + device.m_HidTouch.Real_VID.ToString("X4") + ":" + device.m_HidTouch.Real_PID.ToString("X4") + ", firmware " + device.FWVersion + " (" + device.get_fwIdString() + "), controller type " + device.ControllerType;
            }
            else
                label_device.Text = "No device";
            return open;
        }

        /// <summary>
        /// The device's links are released once: a window closed at the application's exit is
        /// disposed again by its owner.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
                m_CooltouchDevice.Dispose();
            base.Dispose(disposing);
        }

        private static void AddButton(FlowLayoutPanel p_Panel, string p_Text, EventHandler p_Click)
        {
            Button button = new Button();
            button.Text = p_Text;
            button.AutoSize = true;
            button.Click += p_Click;
            p_Panel.Controls.Add(button);
        }

        /// <summary>
        /// Replaces the test program by an empty one on the device, wired to this window.
        /// </summary>
        private void NewTestProgram()
        {
            // The field is null only on the first call, from the constructor; afterwards the old
            // program is disposed before it is replaced.
            if (m_TestProgram != null)
                m_TestProgram.Dispose();
            m_TestProgram = new TestProgram();
            m_TestProgram.CooltouchDevice = m_CooltouchDevice;
            m_TestProgram.WindowHandle = panel_bar.Handle;
            m_TestProgram.EventTPMonitorReset += new EventHandler(CatchMonitorReset);
            m_TestProgram.EventStartRun += new EventHandler(CatchStartRun);
            m_TestProgram.EventStopRun += new EventHandler(CatchStopRun);
        }

        /// <summary>
        /// Loads a program file the way the editor does: through its readable copy, which is
        /// deleted after the load. A file that can't be read leaves an empty program.
        /// </summary>
        public void LoadProgram(string p_FileName)
        {
            NewTestProgram();
            m_ProgramFile = p_FileName;
            if (Module1.Decrypt_file(p_FileName))
            {
                string fileName = Module1.Dec_fileName(p_FileName);
                try
                {
                    // The using closes the stream before the finally block deletes the readable
                    // copy. The copy is deleted even when loadProgram throws.
                    using (FileStream fl = new FileStream(fileName, FileMode.Open))
                        m_TestProgram.loadProgram(fl);
                }
                finally
                {
                    File.Delete(fileName);
                }
            }
            // Runs whether or not the load succeeded, so an empty program is also wired to the bar
            // and text box.
            m_TestProgram.DefProgress(progressBar_main, richTextBox_main);
            richTextBox_main.AppendText("Program: " + m_TestProgram.getProgramName() + ", " + m_TestProgram.getItemCount() + " items" + Environment.NewLine);
        }

        private void button_open_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg_File = new OpenFileDialog())
            {
                dlg_File.InitialDirectory = Module1.GetCurrentPath();
                dlg_File.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                if (dlg_File.ShowDialog() == DialogResult.OK)
                    LoadProgram(dlg_File.FileName);
            }
        }

        private void button_edit_Click(object sender, EventArgs e)
        {
            // The flag is cleared before the dialog opens, and the program is reloaded only if it
            // is true after the dialog closes.
            Module1.g_UpdateConfig = false;
            using (PTool_Params params_wnd = new PTool_Params(m_CooltouchDevice, richTextBox_main, progressBar_main))
            {
                // With no program file yet, Preset gives the editor an empty program.
                params_wnd.Preset(m_ProgramFile);
                params_wnd.ShowDialog(this);
                if (Module1.g_UpdateConfig)
                {
                    // The new file name is preferred over the one the editor opened. When both are
                    // empty, the current program stays.
                    string fileName = params_wnd.getNewFileName();
                    if (string.IsNullOrEmpty(fileName))
                        fileName = params_wnd.getFileName();
                    if (!string.IsNullOrEmpty(fileName))
                        LoadProgram(fileName);
                }
            }
        }

        /// <summary>
        /// The button stays disabled while the run goes on, since the window keeps handling
        /// clicks meanwhile.
        /// </summary>
        private void button_run_Click(object sender, EventArgs e)
        {
            // The run is synchronous: StartLot, Execute and StopLot happen in order on the
            // window's thread, and the counts are read only after the results are shown.
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            ((Button)sender).Enabled = false;
            m_TestProgram.DefProgress(progressBar_main, richTextBox_main);
            m_TestProgram.PrepareEnv(panel_bar, this, screen.Width, screen.Height);
            m_TestProgram.StartLot(m_TestProgram.getProgramName());
            m_TestProgram.Execute(false);
            m_TestProgram.StopLot();
            m_TestProgram.showTestListResult();
            richTextBox_main.AppendText(m_TestProgram.getConsole() + Environment.NewLine);
            label_counts.Text = "Tested: " + m_TestProgram.Tested + "   Passed: " + m_TestProgram.Passed + "   Failed: " + m_TestProgram.Failed;
            ((Button)sender).Enabled = true;
        }

        private void button_pause_Click(object sender, EventArgs e)
        {
            m_TestProgram.Pause();
        }

        private void button_reset_Click(object sender, EventArgs e)
        {
            m_TestProgram.Reset();
            // The progress bar is cleared here because Reset alone does not do it.
            progressBar_main.Value = 0;
        }

        /// <summary>
        /// The device's password is the old one; the one entered replaces it.
        /// </summary>
        private void button_password_Click(object sender, EventArgs e)
        {
            using (PasswordEntry password_wnd = new PasswordEntry())
            {
                // Only the first 8 bytes are shown as the old password; a null password leaves
                // that field unset.
                if (m_CooltouchDevice.m_DefinedPSW != null)
                    password_wnd.setOldPassword(System.Text.Encoding.ASCII.GetString(m_CooltouchDevice.m_DefinedPSW, 0, 8));
                if (password_wnd.ShowDialog(this) == DialogResult.OK)
                    m_CooltouchDevice.m_DefinedPSW = System.Text.Encoding.ASCII.GetBytes(password_wnd.getPasswordText());
            }
        }

        private void button_golden_Click(object sender, EventArgs e)
        {
            // The console output is appended whether the save succeeded or not.
            bool done = m_TestProgram.SaveGoldenFile();
            richTextBox_main.AppendText(m_TestProgram.getConsole() + Environment.NewLine);
            richTextBox_main.AppendText((done ? "Golden file saved: " : "Golden file not saved: ") + Module1.AppendCurrentPath("ptool_golden_limit.ini") + Environment.NewLine);
        }

        /// <summary>
        /// An item waits for the device to come back after a soft reset: 22 when it is back and
        /// open again, 23 to wait on.
        /// </summary>
        public void CatchMonitorReset(object Sender, EventArgs e)
        {
            if (TestItem.OnControlThread(this, () => CatchMonitorReset(Sender, e)))
                return;
            // Only state 2 is acted on. For example, 2 with a successful reopen becomes 22 and a
            // failed one becomes 23; any other value is left unchanged.
            if (m_CooltouchDevice.RebootDevice == 2)
                m_CooltouchDevice.RebootDevice = OpenDevice() ? 22 : 23;
        }

        public void CatchStartRun(object Sender, EventArgs e)
        {
            if (TestItem.OnControlThread(this, () => CatchStartRun(Sender, e)))
                return;
            // The title marks a run in progress until CatchStopRun restores it.
            Text = "P-Tool - running";
        }

        public void CatchStopRun(object Sender, EventArgs e)
        {
            if (TestItem.OnControlThread(this, () => CatchStopRun(Sender, e)))
                return;
            Text = "P-Tool";
        }
    }
}
