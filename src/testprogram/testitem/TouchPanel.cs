/*
 * Runs one of eleven touch-panel test steps against the device in m_CooltouchDevice, choosing the
 * step by the subtype number 0 to 0x0A, and records the outcome in the shared test-item fields.
 * Every constructor passes the subtype to SetupDesc, which fills in the names, the description and
 * the default limits. PrepareEnv then builds a hidden full-screen form and, for the subtypes that
 * need one, a dialog window; the calibration and DX/DY steps rely on that form and on the screen
 * size it stores. Execute checks the model, starts the debug interface and calls the step method
 * for the subtype. It turns that method's return value into Pass for exactly 100 and Fail
 * otherwise, with 999 on the failure paths. The step methods reach the controller through
 * Ctrl_AutoCal, Ctrl_DxDy, GetRefImage and SetPOPMaskCommand, each reads m_LowLimit, m_HighLimit
 * and m_StrValue in its own way, and each appends its findings to m_Console and m_LogContent.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using BriteFen; 
using pelrevan;

namespace testprogram.testitem
{
    public partial class TouchPanel : TestItem
    {
        /// <summary>
        /// Surface that Calibration draws its messages on. After PrepareEnv it is the BarTouches
        /// panel's Graphics; once open_window has run, it is the full-screen form's own Graphics.
        /// Calibration treats a null value here, like a disposed full-screen form, as a user
        /// cancel.
        /// </summary>
        public Graphics trackedTouchesGfx;
        /// <summary>
        /// Brushes for the "Calibrating" and "Don't Touch" text. They are assigned in open_window,
        /// so Calibration can draw with them only after open_window has run.
        /// </summary>
        public Brush myColorYellow;
        public Brush myColorRed;
        /// <summary>
        /// Shared dialog for Show Touch Data, Show Gaussian and Show Ref Image. PrepareEnv replaces
        /// it for subtypes 1, 3 and 5, and each of those step methods creates one itself if it is
        /// still null.
        /// </summary>
        public ShowTouchData ShowTouchData_wnd;
        /// <summary>
        /// Entry dialog for DX/DY Manual. PrepareEnv replaces it for subtype 4, and DXDY_Manual
        /// creates it on demand.
        /// </summary>
        public DxDyEntry DxDyEntry_wnd;

        /// <summary>
        /// Starts as IntPtr.Zero and is set only by the constructor that takes p_WindowHandle or
        /// through the WindowHandle property.
        /// </summary>
        public IntPtr m_WindowHandle = new System.IntPtr();
        /// <summary>
        /// Screen size saved by PrepareEnv and used whenever a FullScreen form is built, both there
        /// and in open_window or DXDY_Manual.
        /// </summary>
        public Int32 ScreenWidth, ScreenHeight;
        /// <summary>
        /// Size of the current drawing area. Text is placed at a third of each side, so a 1920 by
        /// 1080 area puts "Calibrating ..." at 640, 360 and "Don't Touch" 200 pixels lower, at 560.
        /// </summary>
        public Int32 touchWindowWidth;
        public Int32 touchWindowHeight;
        /// <summary>
        /// Blink state for "Don't Touch" during Calibration's wait: true means the text was drawn
        /// on the last pass.
        /// </summary>
        public bool showmessage;

        //*****************************************************
        // Constructor
        //*****************************************************
        public TouchPanel(TestItem p_TestItem)
            : base(p_TestItem)
        {
            // If SetupDesc throws, the base class is disposed before the exception is passed on,
            // so the caller never receives a half-built item. The call goes to the base method
            // directly, not through this class's Dispose override.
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
        // Constructor
        public TouchPanel(uint p_SubType, TestItem p_TestItem)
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
        // Constructor
        public TouchPanel(uint p_SubType, Int32 p_Position, String p_TestName, pelrevan.CooltouchDevice p_CooltouchDevice, IntPtr p_WindowHandle)
            : base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
        {
            // The handle is stored only after SetupDesc succeeds; on failure the item is disposed
            // as in the other constructors, and the handle stays unset.
            try
            {
                SetupDesc(p_SubType);
                m_WindowHandle = p_WindowHandle;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Same as the constructor above but without a window handle, which keeps its IntPtr.Zero
        /// start value.
        /// </summary>
        public TouchPanel(uint p_SubType, Int32 p_Position, String p_TestName, pelrevan.CooltouchDevice p_CooltouchDevice)
            : base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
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
        // Constructor
        public TouchPanel(uint p_SubType, Int32 p_Position, String p_TestName)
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
        // Constructor
        public TouchPanel(uint p_SubType, Int32 p_Position)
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
        // Constructor
        public TouchPanel(uint p_SubType)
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

        /// <summary>
        /// Runs from Dispose(true), before the base class is disposed.
        /// </summary>
        private void ReleaseResources()
        {}

        //*****************************************************
        // This function is intended to setup test item description.
        //*****************************************************
        public void SetupDesc(uint p_SubType)
        {
            // Maps the subtype to the XML test name, the display type ("TouchPanel", a tab, then
            // the step name) and a description. A subtype above 0x0A matches no branch and leaves
            // these fields as they were, though m_SubType and the flags below are still set.
            Module1.ConsoleShow("TouchPanel::SetupDesc()");
            this.m_XML_TestType = "TouchPanel";
            if (p_SubType == 0x00)
            {
                this.m_XML_TestName = "Calibration";
                this.m_Type = "TouchPanel" + "\t: " + "Calibration";
                this.m_Description = "Calibration is intended to calibration touch panel";
            }
            else if (p_SubType == 0x01)
            {
                this.m_XML_TestName = "Show Touch Data";
                this.m_Type = "TouchPanel" + "\t: " + "Show Touch Data";
                this.m_Description = "Show Touch Data is intended to show touch finger information";
            }
            else if (p_SubType == 0x02)
            {
                this.m_XML_TestName = "Get X/Y Value";
                this.m_Type = "TouchPanel" + "\t: " + "Get X/Y/Calib Value";
                this.m_Description = "Get X/Y/Calib Value is intended to get X0, Xn, Y0, Yn, CALIBRATION_A[n], CALIBRATION_B[n] values";
            }
            else if (p_SubType == 0x03)
            {
                this.m_XML_TestName = "Show Gaussian";
                this.m_Type = "TouchPanel" + "\t: " + "Show Gaussian";
                this.m_Description = "Show Gaussian is intended to show touch frame information";
            }
            else if (p_SubType == 0x04)
            {
                this.m_XML_TestName = "DX/DY Manual";
                this.m_Type = "TouchPanel" + "\t: " + "DX/DY Manual";
                this.m_Description = "DX/DY Manual is intended to set DX, DY values in Flash";
            }
            else if (p_SubType == 0x05)
            {
                this.m_XML_TestName = "Show Ref Image";
                this.m_Type = "TouchPanel" + "\t: " + "Show Ref Image";
                this.m_Description = "Show Ref Image is intended to show touch ref frame information";
            }
            else if (p_SubType == 0x06)
            {
                this.m_XML_TestName = "Save Raw Data";
                this.m_Type = "TouchPanel" + "\t: " + "Save Raw Data";
                this.m_Description = "Save Raw Data is intended to save Raw Data of N frames to the CSV file";
            }
            else if (p_SubType == 0x07)
            {
                this.m_XML_TestName = "Local Min Check";
                this.m_Type = "TouchPanel" + "\t: " + "Local Min Check";
                this.m_Description = "Local Min Check is intended to check if the local minimal is ok";
                // Default depth limit for Local Min Check; LocalMinCheck reads it from the first
                // ';' field of m_StrValue.
                this.m_StrValue = "8";
            }
            else if (p_SubType == 0x08)
            {
                this.m_XML_TestName = "Remove Mask";
                this.m_Type = "TouchPanel" + "\t: " + "Remove Mask";
                this.m_Description = "Remove Mask Data in flash";
            }else if (p_SubType == 0x09)
            {
                this.m_XML_TestName = "Set Mask";
                this.m_Type = "TouchPanel" + "\t: " + "Set Mask";
                this.m_Description = "Set Mask Data in flash";
            }
            else if (p_SubType == 0x0A)
            {
                this.m_XML_TestName = "Use Global Reference Image";
                this.m_Type = "TouchPanel" + "\t: " + "Use Global Reference Image";
                this.m_Description = "To speedup. Provide a reference image to be used in some test items.";
            }

            // Execute dispatches on this stored value, and PrepareEnv uses it to decide which
            // dialog to build.
            this.m_SubType = p_SubType;
            this.m_enConsole = true;
            this.m_enLog = true;

            // Default limits for each subtype; every step reads them differently. Calibration
            // treats them as mode switches, and Show Touch Data as colour and display type. Show
            // Gaussian uses them as a statistics mask and a compare mode, Show Ref Image as a
            // statistics mask, DX/DY Manual as scale divisors and Save Raw Data as a frame count.
            // m_HighLimit is left untouched for subtypes 0, 2 and 7 to 0x0A.
            this.m_LowLimit = 0;
            if (p_SubType == 0x00)
                m_LowLimit = 0;

            if (p_SubType == 0x01)
            {
                m_LowLimit = 1;
                m_HighLimit = 0;
                m_StrValue = "0";
            }

            if (p_SubType == 0x04)
            {
                m_HighLimit = 1;
                m_LowLimit = 1;
            }

            if (p_SubType == 0x03 || p_SubType == 0x05)
            {
                m_HighLimit = 1;
                // 15 has the four low bits set; a statistic is logged when every bit of its enum
                // flag is set in m_LowLimit.
                m_LowLimit = 15;
            }

            if (p_SubType == 0x06)
            {
                // Eight frames by default. An m_StrValue of "0" makes SaveRawData build a
                // time-stamped file name beside the program.
                m_LowLimit = 8;
                m_HighLimit = 0;
                m_StrValue = "0";
            }

         }
        //*****************************************************
        // This function is intended to run this test item
        //*****************************************************
        public override void Execute()
        {
            Module1.ConsoleShow("TouchPanel::Execute()");
            this.ResetProgress(1, 5);
            // The error fields are cleared first, so any code and message left after the run come
            // from this run's step method.
            m_ErrorCode = (uint)ERROR_CODES.ERR_NONE;
            m_ErrorMsg = "";

            this.SetProgress(1, 100);
            // Any positive CheckModel result becomes 1 and is reported as a device open failure.
            // The run then ends without starting the debug interface and without raising the start
            // or stop events.
            Int32 modelState = (CheckModel() > 0) ? 1 : 0;
            if (modelState != 0)
            {
                switch (modelState)
                {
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
                return;
            }

            // debugInterfaceWasOpen is read before DebugInterfaceOpen is forced to false, so
            // ControllerStopDebugInterface below runs only if the interface was closed before.
            bool debugInterfaceWasOpen = m_CooltouchDevice.DebugInterfaceOpen;
            m_CooltouchDevice.DebugInterfaceOpen = false;
            m_CooltouchDevice.ControllerStartDebugInterface();

            // Listeners are told the run has started only after the debug interface is on. The
            // stop event is raised last, after the interface state has been restored.
            raise_EventStartRun(this, EventArgs.Empty);

            Module1.Sleep(200);
            // A subtype outside 0 to 0x0A calls no step method, so m_Result keeps its old value.
            // Since the end of every run resets it to 0, such a run fails unless m_Result already
            // held 100.
            if (m_SubType == 0x00)
            {
                SetRichText("Calibration ...", true);
                m_Result = Calibration();
            }
            else if (m_SubType == 0x01)
            {
                SetRichText("Show Touch Data ...", true);
                m_Result = ShowTouchInfo();
            }
            else if (m_SubType == 0x02)
            {
                SetRichText("Get X/Y/Calib Value ...", true);
                m_Result = GetXYData();
            }
            else if (m_SubType == 0x03)
            {
                SetRichText("Show Gaussian ...", true);
                m_Result = ShowGaussian();
            }
            else if (m_SubType == 0x04)
            {
                SetRichText("DX/DY Manual ...", true);
                m_Result = DXDY_Manual();
            }
            else if (m_SubType == 0x05)
            {
                SetRichText("Show Ref Image ...", true);
                m_Result = ShowRefImage();
            }
            else if (m_SubType == 0x06)
            {
                SetRichText("Save Raw Data ...", true);
                m_Result = SaveRawData();
            }
            else if (m_SubType == 0x07)
            {
                SetRichText("Local Min Check ...", true);
                m_Result = LocalMinCheck();
            }
            else if (m_SubType == 0x08) {
                SetRichText("Remove Mask ...", true);
                m_Result = RemoveMask();
            }
            else if (m_SubType == 0x09) {
                SetRichText("Set Mask ...", true);
                m_Result = SetMask();
            } else if (m_SubType == 0x0A) {
                SetRichText("Use Global Reference Image ...", true);
                m_Result = UseGlobalReferenceImage();
            }

            // Only exactly 100 passes. 999, or any other value a step returns, fails.
            if (m_Result == 100)
            {
                m_TestState = t_TState.Pass;
            }
            else
            {
                m_TestState = t_TState.Fail;
            }

            // m_Result is cleared after the verdict, so the next run starts from 0.
            m_Result = 0;
            if (!debugInterfaceWasOpen) m_CooltouchDevice.ControllerStopDebugInterface(); //reset control to disabled, to previous state.
            FullProgress();
            raise_EventStopRun(this, EventArgs.Empty);
        }

        //*****************************************************
        // This function is intended to prepare test environment
        //*****************************************************
        public override void PrepareEnv(Panel BarTouches, Form myForm, Int32 p_ScreenW, Int32 p_ScreenH)
        {
            Module1.ConsoleShow("TouchPanel::PrepareEnv()");
            // The screen and panel sizes are kept for open_window, for FullScreen construction and
            // for placing Calibration's text before the full-screen form takes over.
            ScreenWidth = p_ScreenW;
            ScreenHeight = p_ScreenH;
            touchWindowWidth = BarTouches.Width;
            touchWindowHeight = BarTouches.Height;
            // This Graphics object is later replaced by the full-screen one in open_window, which
            // disposes it there. The one of an earlier prepare is disposed here.
            if (trackedTouchesGfx != null)
                trackedTouchesGfx.Dispose();
            trackedTouchesGfx = BarTouches.CreateGraphics();

            trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // A fresh FullScreen is created for every prepare, in place of the earlier one, which
            // is disposed, and kept hidden until open_window shows it.
            if (m_CooltouchDevice.m_FullScreen != null)
                m_CooltouchDevice.m_FullScreen.Dispose();
            m_CooltouchDevice.m_FullScreen = new FullScreen(ScreenWidth, ScreenHeight, true, 3);
            // Setting Owner keeps the form above myForm and closes it together with myForm.
            m_CooltouchDevice.m_FullScreen.Owner = myForm;

            m_CooltouchDevice.m_FullScreen.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.Height = ScreenHeight;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Height = ScreenHeight;

            // The form stays hidden until open_window shows it. Calibration and DX/DY Manual read
            // IsDisposed on this object, so it has to exist before those steps run.
            m_CooltouchDevice.m_FullScreen.Hide();

            // Only the subtypes that show this dialog get a new one; the old window is disposed
            // first, so at most one is held.
            if (m_SubType == 0x01 || m_SubType == 0x03 || m_SubType == 0x05)
            {
                if (ShowTouchData_wnd != null)
                    ShowTouchData_wnd.Dispose();

                ShowTouchData_wnd = new ShowTouchData(m_CooltouchDevice);
                ShowTouchData_wnd.Owner = myForm;
                ShowTouchData_wnd.Hide();
            }

            if (m_SubType == 0x04)
            {
                if (DxDyEntry_wnd != null)
                    DxDyEntry_wnd.Dispose();

                DxDyEntry_wnd = new DxDyEntry(m_CooltouchDevice);
                DxDyEntry_wnd.Owner = myForm;
                DxDyEntry_wnd.Hide();
            }

        }

        //*****************************************************
        // This function is intended to calibration.
        //*****************************************************
        public Int32 Calibration()
        {
            Module1.ConsoleShow("TouchPanel::Calibration()");
            // An m_HighLimit above 0 selects a plain mode-2 calibration with no window, no restart
            // and no saved reference, and its result is returned unchanged.
            if (m_HighLimit > 0)
            {
                m_Result = Ctrl_AutoCal(2);
                return (Int32)m_Result;
            }
        
            Font font = null;
            // Opening the window first keeps "Don't Touch" on screen for the whole mode-1
            // calibration below.
            open_window();
            Module1.Sleep(500);

            // An m_LowLimit above 0 adds a mode-1 calibration before the restart and a mode-0
            // calibration that saves the reference at the end. With m_LowLimit at 0, neither runs
            // and m_Result starts at 100.
            if (m_LowLimit > 0)
            {
                m_Result = Ctrl_AutoCal(1);
                if (m_Result != 100)
                {

                    // A failed mode-1 calibration closes the window here, because the rest of the
                    // method, including its own close calls, is skipped.
                    close_window();
                    Module1.Sleep(500);
                    return (Int32)m_Result;
                }
            }
            else
            {
                m_Result = 100;
            }

            // debugInterfaceWasOpen is read before the flag is set to false, so the stop call after
            // the wait runs only if the interface was closed before.
            bool debugInterfaceWasOpen = m_CooltouchDevice.DebugInterfaceOpen;
            m_CooltouchDevice.DebugInterfaceOpen = false;
            m_CooltouchDevice.ControllerStartDebugInterface();
            // The device is restarted with the debug interface on; the six-second loop below then
            // waits while the panel must not be touched.
            MOD_RestartDevice();

            UInt32 prevTimeStamp, stayTime = 6;
            Single posX, posY;
            prevTimeStamp = Module1.GetTickCount();
            showmessage = false;
            font = new Font("Arial", 50f);
            // GetTickCount gives an unsigned count, so the subtraction stays correct across its
            // wrap. A stayTime of 6 means 6000 ms, about 15 passes of 400 ms.
            while (Module1.GetTickCount() - prevTimeStamp < (stayTime * 1000))
            {
                Module1.Sleep(400);

                // Closing the non-modal full-screen form disposes it, so IsDisposed turns true
                // once the user closes it. The wait then ends with 999 and a user-cancel code, and
                // the later save step is skipped because m_Result is no longer 100.
                if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx==null)
                {
                    m_Console += "User cancel action, calibration is fail." + Environment.NewLine;
                    m_Result = 999;
                    m_ErrorCode = (uint)ERROR_CODES.ERR_USER_CANCEL_ACTION;
                    m_ErrorMsg = "User Cancel Action";
                    break;
                }
                posX = (Single)(touchWindowWidth / 3.0);
                posY = (Single)(touchWindowHeight / 3.0);
                // Each pass clears the surface and redraws "Calibrating ...". "Don't Touch" is
                // drawn on every other pass, so it shows for one 400 ms pass and disappears for
                // the next.
                trackedTouchesGfx.Clear(Color.Empty);
                trackedTouchesGfx.DrawString("Calibrating ...", font, myColorYellow, posX, posY);
                if (!showmessage)
                {
                    trackedTouchesGfx.DrawString("Don't Touch", font, myColorRed, posX, (Single)(posY + 200));
                    showmessage = true;
                }
                else
                {
                    showmessage = false;
                }
            }

            // Without the mode-1 and mode-0 steps, the window closes right after the wait.
            // Otherwise it stays open for the save step and closes at the end.
            if (m_LowLimit <= 0)
            {
                close_window();
                Module1.Sleep(500);
            }

            // Touch is enabled and the debug interface is restored even after a cancel, because
            // the break only leaves the loop.
            MOD_EnableTouch();
            if (!debugInterfaceWasOpen) m_CooltouchDevice.ControllerStopDebugInterface(); //reset control to disabled, to previous state.

            if (m_LowLimit > 0)
            {
                if (m_Result == 100)
                {
                    // The cancel check is repeated, as the form may have been closed after the
                    // last pass of the loop.
                    if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx==null)
                    {
                        m_Console += "User cancel action, calibration is fail." + Environment.NewLine;
                        m_Result = 999;
                        m_ErrorCode = (uint)ERROR_CODES.ERR_USER_CANCEL_ACTION;
                        m_ErrorMsg = "User Cancel Action";
                    }
                    else
                    {
                        posX = (Single)(touchWindowWidth / 3.0);
                        posY = (Single)(touchWindowHeight / 3.0);
                        trackedTouchesGfx.Clear(Color.Empty);
                        trackedTouchesGfx.DrawString("Calibrating ...", font, myColorYellow, posX, posY);
                        trackedTouchesGfx.DrawString("Save Image ...", font, myColorRed, posX, (Single)(posY + 200));

                        // Debug mode is started again around Ctrl_AutoCal(0), because it may have
                        // been stopped just above.
                        debugInterfaceWasOpen = m_CooltouchDevice.DebugInterfaceOpen;
                        m_CooltouchDevice.DebugInterfaceOpen = false;
                        m_CooltouchDevice.ControllerStartDebugInterface();
                        // This result replaces the 100 from mode 1, so a failed save fails the
                        // whole calibration.
                        m_Result = Ctrl_AutoCal(0);

                        if (!debugInterfaceWasOpen) m_CooltouchDevice.ControllerStopDebugInterface(); //reset control to disabled, to previous state.
                    }
                }
                // Reached both after a save and after a cancel when m_LowLimit is above 0, so the
                // window is closed on either path.
                close_window();
            }

            // font is never null here, because every path that reaches this line has passed its
            // creation.
            font.Dispose();
            return (Int32)m_Result;
        }

        public void open_window()
        {
            // The screen shows and closes on the main window's thread (see OnControlThread), which
            // then handles its Escape.
            if (m_progressBar != null && OnControlThread(m_progressBar, open_window))
                return;
            Font font = null;
            Module1.ConsoleShow("TouchPanel::open_window()");
            myColorYellow = Brushes.Yellow;
            myColorRed = Brushes.Red;
            // A form closed by an earlier run is disposed and can't be shown again, so a new one
            // is built with the stored screen size.
            if (m_CooltouchDevice.m_FullScreen.IsDisposed)
            {
                m_CooltouchDevice.m_FullScreen = new FullScreen(ScreenWidth, ScreenHeight, true, 3);
            }
            // The old Graphics object is disposed before it is replaced by the full-screen form's
            // own one, unless it is that one already.
            if (trackedTouchesGfx!=null && trackedTouchesGfx!=m_CooltouchDevice.m_FullScreen.trackedTouchesGfx)
                trackedTouchesGfx.Dispose();

            // From here on, trackedTouchesGfx belongs to the full-screen form, so the check above
            // won't dispose it on a later call.
            trackedTouchesGfx = m_CooltouchDevice.m_FullScreen.trackedTouchesGfx;

            m_CooltouchDevice.m_FullScreen.Show();
            m_CooltouchDevice.m_FullScreen.BringToFront();
            m_CooltouchDevice.m_FullScreen.trackedTouchesGfx.Clear(Color.Empty);

            // Text positions now follow the full-screen size instead of the panel size saved by
            // PrepareEnv.
            touchWindowWidth = m_CooltouchDevice.m_FullScreen.Width;
            touchWindowHeight = m_CooltouchDevice.m_FullScreen.Height;
            trackedTouchesGfx.Clear(Color.Empty);

            Single posX = (Single)(touchWindowWidth / 3.0),
                   posY = (Single)(touchWindowHeight / 3.0);
            font = new Font("Arial", 50f);
            trackedTouchesGfx.DrawString("Calibrating ...", font, myColorYellow, posX, posY);
            trackedTouchesGfx.DrawString("Don't Touch", font, myColorRed, posX, (Single)(posY + 200));
            // The font is disposed at once; Calibration creates its own for the redraws.
            font.Dispose();
            showmessage = true; //use in calibration only
        }

        public void close_window()
        {
            if (m_progressBar != null && OnControlThread(m_progressBar, close_window))
                return;
            Module1.ConsoleShow("TouchPanel::close_window()");
            // Closing disposes the non-modal form, so the next open_window builds a new one.
            if (!(m_CooltouchDevice.m_FullScreen.IsDisposed))
            {
                m_CooltouchDevice.m_FullScreen.Close();
            }
        }

        //*****************************************************
        // This function is intended to show touch data window.
        //*****************************************************
        public Int32 ShowTouchInfo()
        {
            String strValue = null;
            Module1.ConsoleShow("TouchPanel::ShowTouchInfo()");

            // Processing data is selected, with a 500 ms pause, before the window opens, so it
            // receives processed frames rather than reference frames.
            MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.PROCESSING_DATA, true);
            Module1.Sleep(500);

            if (ShowTouchData_wnd == null)
                ShowTouchData_wnd = new ShowTouchData(m_CooltouchDevice);

            // m_LowLimit and m_HighLimit go to the window's colour and display type, and
            // m_StrValue to its range. m_StrValue has to parse as an integer or Convert.ToInt32
            // throws FormatException; a null value gives 0.
            ShowTouchData_wnd.m_Display = true;
            ShowTouchData_wnd.m_JetColor = (Int32)m_LowLimit;
            ShowTouchData_wnd.m_ShowType = (Int32)m_HighLimit;
            ShowTouchData_wnd.m_ShowRange = Convert.ToInt32(m_StrValue);
            ShowTouchData_wnd.PreSetEnv();
            // The statistics, coordinates and timestamps logged below are read from the window
            // after ShowDialog returns.
            ShowDialog(ShowTouchData_wnd);

            // The mask here is the constant 15, so whether each statistic is logged depends only
            // on its enum value, not on any setting.
            if ((15 & (Int32)SHOW_TOUCH_DAT_OP.EN_OP_MAX) == (Int32)(SHOW_TOUCH_DAT_OP.EN_OP_MAX))
            {
                strValue = "Processing_Max=" + ShowTouchData_wnd.m_reg_max + Environment.NewLine;
                m_Console += strValue;
                m_LogContent += strValue;
            }

            if ((15 & (Int32)SHOW_TOUCH_DAT_OP.EN_OP_MIN) == (Int32)(SHOW_TOUCH_DAT_OP.EN_OP_MIN))
            {
                strValue = "Processing_Min=" + ShowTouchData_wnd.m_reg_min + Environment.NewLine;
                m_Console += strValue;
                m_LogContent += strValue;
            }

            if ((15 & (Int32)SHOW_TOUCH_DAT_OP.EN_OP_MEAN) == (Int32)(SHOW_TOUCH_DAT_OP.EN_OP_MEAN))
            {
                strValue = "Processing_Avg=" + ShowTouchData_wnd.m_reg_mean + Environment.NewLine;
                m_Console += strValue;
                m_LogContent += strValue;
            }

            if ((15 & (Int32)SHOW_TOUCH_DAT_OP.EN_OP_STD) == (Int32)(SHOW_TOUCH_DAT_OP.EN_OP_STD))
            {
                strValue = "Processing_StdDev=" + ShowTouchData_wnd.m_reg_std + Environment.NewLine;
                m_Console += strValue;
                m_LogContent += strValue;
            }
            Int32 finger;
            // Ten fingers are logged with 1-based numbers, so index 0 is written as X_coord[1] and
            // Y_coord[1]; both arrays need at least ten entries.
            for (finger = 0; finger < 10; finger += 1)
            {
                Int32 fingerNumber = finger + 1;
                strValue = "X_coord[" + fingerNumber +
                           "]=" + ShowTouchData_wnd.m_finger_X_End[finger] +
                           ", Y_coord[" + fingerNumber +
                           "]=" + ShowTouchData_wnd.m_finger_Y_End[finger] +
                           Environment.NewLine;
                m_Console += strValue;
                m_LogContent += strValue;
            }

            strValue = "Timestamp(16 bits)=" + ShowTouchData_wnd.m_TimeStamp16_End + Environment.NewLine;
            m_Console += strValue;
            m_LogContent += strValue;

            strValue = "Timestamp(32 bits)=" + ShowTouchData_wnd.m_TimeStamp32_End + Environment.NewLine;
            m_Console += strValue;
            m_LogContent += strValue;

            strValue = "Timestamp(sec)=" + ShowTouchData_wnd.m_TimeStampSec_End + Environment.NewLine;
            m_Console += strValue;
            m_LogContent += strValue;

            // PreClrEnv runs after every value has been read. The step always returns 100, because
            // Show Touch Data has no pass limit.
            ShowTouchData_wnd.PreClrEnv();
            return 100;

        }

        //*****************************************************
        // This function is intended to show gaussian data window.
        //*****************************************************
        public int ShowGaussian()
        {
            string[] split = null;
            String strValue = null;
            Module1.ConsoleShow("TouchPanel::ShowGaussian()");

            MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.PROCESSING_DATA, true);
            Module1.Sleep(500);

            if (ShowTouchData_wnd == null)
                ShowTouchData_wnd = new ShowTouchData(m_CooltouchDevice);

            // m_LowLimit goes to m_ShowData and m_HighLimit to m_ShowType; both are used again
            // below, as the logging mask and the compare mode.
            ShowTouchData_wnd.m_Display = false;
            ShowTouchData_wnd.m_ShowData = (Int32)m_LowLimit;
            ShowTouchData_wnd.m_ShowType = (Int32)m_HighLimit;
            Int32 Timeout_ms = 0;
            Int32 Max_Limit = 0, Min_Limit = 0, Avg_Limit = 0, StdDev_Limit = 0;

            char[] delimiterChars = { ';' };
            // m_StrValue holds "timeout;max;min;avg;stddev", for example "3000;120;0;0;0". A
            // missing field stays 0, and so does one that fails to parse, since TryParse writes 0
            // in that case; a limit of 0 is skipped in the check below. A null m_StrValue throws
            // here.
            split = m_StrValue.Split(delimiterChars);
            if (split.Length > 0)                                                 // Timeout_ms 
                Int32.TryParse(split[0], out Timeout_ms);
            if (split.Length > 1)                                               // Max_Limit
                Int32.TryParse(split[1], out Max_Limit);
            if (split.Length > 2)                                               // Min_Limit
                Int32.TryParse(split[2], out Min_Limit);
            if (split.Length > 3)                                               // Avg_Limit
                Int32.TryParse(split[3], out Avg_Limit);
            if (split.Length > 4)                                               // StdDev_Limit
                Int32.TryParse(split[4], out StdDev_Limit);

            ShowTouchData_wnd.m_TimeoutExit = Timeout_ms;
            ShowTouchData_wnd.m_Max_Limit = Max_Limit;
            ShowTouchData_wnd.m_Min_Limit = Min_Limit;
            ShowTouchData_wnd.m_Avg_Limit = Avg_Limit;
            ShowTouchData_wnd.m_StdDev_Limit = StdDev_Limit;
            ShowTouchData_wnd.m_Gaussian_Mode = 1;
            ShowTouchData_wnd.m_ShowRange = 0;

            // The statistics window gets a fixed size of 280 by 160.
            ShowTouchData_wnd.Width = 280;
            ShowTouchData_wnd.Height = 160;

            ShowTouchData_wnd.PreSetEnv();
            ShowDialog(ShowTouchData_wnd);
            ShowTouchData_wnd.PreClrEnv();

            // A statistic is logged when every bit of its flag is set in m_LowLimit; the default
            // of 15 from SetupDesc sets the four low bits.
            if (((Int32)m_LowLimit & (Int32)SHOW_GAUSSIAN_DAT_OP.EN_OP_MAX) == (Int32)(SHOW_GAUSSIAN_DAT_OP.EN_OP_MAX))
            {
                strValue = "Processing_Max=" + ShowTouchData_wnd.m_reg_max + System.Environment.NewLine;
                m_Console += strValue;

                m_LogContent += strValue;
            }

            if (((Int32)m_LowLimit & (Int32)SHOW_GAUSSIAN_DAT_OP.EN_OP_MIN) == (Int32)(SHOW_GAUSSIAN_DAT_OP.EN_OP_MIN))
            {
                strValue = "Processing_Min=" + ShowTouchData_wnd.m_reg_min + System.Environment.NewLine;
                m_Console += strValue;

                m_LogContent += strValue;
            }

            if (((Int32)m_LowLimit & (Int32)SHOW_GAUSSIAN_DAT_OP.EN_OP_MEAN) == (Int32)(SHOW_GAUSSIAN_DAT_OP.EN_OP_MEAN))
            {
                strValue = "Processing_Avg=" + ShowTouchData_wnd.m_reg_mean + System.Environment.NewLine;
                m_Console += strValue;

                m_LogContent += strValue;
            }

            if (((Int32)m_LowLimit & (Int32)SHOW_GAUSSIAN_DAT_OP.EN_OP_STD) == (Int32)(SHOW_GAUSSIAN_DAT_OP.EN_OP_STD))
            {
                strValue = "Processing_StdDev=" + ShowTouchData_wnd.m_reg_std + System.Environment.NewLine;
                m_Console += strValue;

                m_LogContent += strValue;
            }

            // An m_HighLimit of 2 treats the limits as upper bounds, 0 or 1 treats them as lower
            // bounds, and any other value checks nothing. With "3000;120;0;0;0", m_HighLimit 2
            // fails a max of 130, while m_HighLimit 1 fails a max of 100 and passes 130. One
            // statistic outside its bound is enough to fail.
            if ((m_HighLimit == 2) && (((Max_Limit > 0) && (ShowTouchData_wnd.m_reg_max > Max_Limit)) ||
       ((Min_Limit > 0) && (ShowTouchData_wnd.m_reg_min > Min_Limit)) ||
       ((Avg_Limit > 0) && (ShowTouchData_wnd.m_reg_mean > Avg_Limit)) ||
       ((StdDev_Limit > 0) && (ShowTouchData_wnd.m_reg_std > StdDev_Limit))) ||
       (((m_HighLimit == 0) || (m_HighLimit == 1)) && (((Max_Limit > 0) && (ShowTouchData_wnd.m_reg_max < Max_Limit)) ||
       ((Min_Limit > 0) && (ShowTouchData_wnd.m_reg_min < Min_Limit)) ||
       ((Avg_Limit > 0) && (ShowTouchData_wnd.m_reg_mean < Avg_Limit)) ||
       ((StdDev_Limit > 0) && (ShowTouchData_wnd.m_reg_std < StdDev_Limit)))))
            {
                {
                    m_ErrorCode = (uint)ERROR_CODES.ERR_NOISE_OVER_RANGE;
                    m_ErrorMsg = "Noise is over range";
                    return 999;
                }
            }

            return 100;
        }

        //*****************************************************
        // This function is intended to show ref image window.
        //*****************************************************
        public Int32 ShowRefImage()
        {
            String strValue = null;
            string[] split = null;
            Module1.ConsoleShow("TouchPanel::ShowRefImage()");

            // Reference data is selected for the window, and processing data is selected again
            // after it, so the next step that reads touch data gets processed frames.
            MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.REFERENCE_DATA, true);
            Module1.Sleep(500);

            if (ShowTouchData_wnd == null)
                ShowTouchData_wnd = new ShowTouchData(m_CooltouchDevice);

            ShowTouchData_wnd.m_Display = true;
            // Colour and display type are fixed. From the settings, only m_LowLimit (the logging
            // mask) is used, and m_StrValue supplies "timeout;max;min" parsed as in ShowGaussian.
            ShowTouchData_wnd.m_JetColor = 1;
            ShowTouchData_wnd.m_ShowData = (Int32)m_LowLimit;
            ShowTouchData_wnd.m_ShowType = 0;
            Int32 Timeout_ms = 0;
            Int32 Max_Limit = 0, Min_Limit = 0;

            char[] delimiterChars = { ';' };
            split = m_StrValue.Split(delimiterChars);
            if (split.Length > 0)                                                 // Timeout_ms 
                Int32.TryParse(split[0], out Timeout_ms);
            if (split.Length > 1)                                               // Max_Limit
                Int32.TryParse(split[1], out Max_Limit);
            if (split.Length > 2)                                               // Min_Limit
                Int32.TryParse(split[2], out Min_Limit);

            ShowTouchData_wnd.m_TimeoutExit = Timeout_ms;
            ShowTouchData_wnd.m_Max_Limit = Max_Limit;
            ShowTouchData_wnd.m_Min_Limit = Min_Limit;
            ShowTouchData_wnd.m_Gaussian_Mode = 0;
            ShowTouchData_wnd.m_ShowRange = 1;


            ShowTouchData_wnd.PreSetEnv();
            ShowDialog(ShowTouchData_wnd);
            ShowTouchData_wnd.PreClrEnv();

            if (((Int32)m_LowLimit & (Int32)SHOW_GAUSSIAN_DAT_OP.EN_OP_MAX) == (Int32)(SHOW_GAUSSIAN_DAT_OP.EN_OP_MAX))
            {
                strValue = "Processing_Max=" + ShowTouchData_wnd.m_reg_max + System.Environment.NewLine;
                m_Console += strValue;

                m_LogContent += strValue;
            }

            if (((Int32)m_LowLimit & (Int32)SHOW_GAUSSIAN_DAT_OP.EN_OP_MIN) == (Int32)(SHOW_GAUSSIAN_DAT_OP.EN_OP_MIN))
            {
                strValue = "Processing_Min=" + ShowTouchData_wnd.m_reg_min + System.Environment.NewLine;
                m_Console += strValue;

                m_LogContent += strValue;
            }

            if (((Int32)m_LowLimit & (Int32)SHOW_GAUSSIAN_DAT_OP.EN_OP_MEAN) == (Int32)(SHOW_GAUSSIAN_DAT_OP.EN_OP_MEAN))
            {
                strValue = "Processing_Avg=" + ShowTouchData_wnd.m_reg_mean + System.Environment.NewLine;
                m_Console += strValue;

                m_LogContent += strValue;
            }

            if (((Int32)m_LowLimit & (Int32)SHOW_GAUSSIAN_DAT_OP.EN_OP_STD) == (Int32)(SHOW_GAUSSIAN_DAT_OP.EN_OP_STD))
            {
                strValue = "Processing_StdDev=" + ShowTouchData_wnd.m_reg_std + System.Environment.NewLine;
                m_Console += strValue;

                m_LogContent += strValue;
            }
            MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.PROCESSING_DATA, true);
            Module1.Sleep(500);


            // Both limits are lower bounds here, and the max is checked first. With "0;500;100", a
            // max of 450 fails as too low even if the min is also low; the min is checked only
            // when the max passes. The two failures report ERR_SPECIAL and the value after it.
            if ((Max_Limit > 0) && (ShowTouchData_wnd.m_reg_max < Max_Limit))
            {
                m_ErrorCode = (uint)ERROR_CODES.ERR_SPECIAL;
                m_ErrorMsg = "Max Ref Image is too low";
                return 999;
            }
            else if ((Min_Limit > 0) && (ShowTouchData_wnd.m_reg_min < Min_Limit))
            {
                m_ErrorCode = (uint)(ERROR_CODES.ERR_SPECIAL + 1);
                m_ErrorMsg = "Min Ref Image is too low";
                return 999;
            }
            return 100;
        }

        //*****************************************************
        // This function is intended to manual adjust X/Y screen
        //*****************************************************
        public Int32 DXDY_Manual()
        {
            Double DX, DY;
            Module1.ConsoleShow("TouchPanel::DXDY_Manual()");

            if (DxDyEntry_wnd == null)
                DxDyEntry_wnd = new DxDyEntry(m_CooltouchDevice);

            // A disposed full-screen form is replaced using the stored screen size; this method
            // doesn't show it.
            if (m_CooltouchDevice.m_FullScreen.IsDisposed)
            {
                m_CooltouchDevice.m_FullScreen = new FullScreen(ScreenWidth, ScreenHeight, true, 3);
            }

            // The dialog's bounds are set to -100 and 100 for both values.
            DxDyEntry_wnd.Max_Width = 100;
            DxDyEntry_wnd.Max_Height = 100;
            DxDyEntry_wnd.Min_Width = -100;
            DxDyEntry_wnd.Min_Height = -100;
            ShowDialog(DxDyEntry_wnd);

            DX = DxDyEntry_wnd.Input_Width;
            DY = DxDyEntry_wnd.Input_Height;

            // A value of 999999 in either field is taken as a cancel, and nothing is written to
            // the device.
            if (DX == 999999 || DY == 999999)
            {
                m_Console += "Warning: User cancel entry data !!" + Environment.NewLine;
                m_Result = 999;
                m_ErrorCode = (uint)ERROR_CODES.ERR_USER_CANCEL_ACTION;
                m_ErrorMsg = "User cancel entry data";
                return 999;
            }

            Int32 iDX, iDY;
            // The offset is scaled so that DX equal to m_LowLimit maps to 32768, kept within
            // -32768..32767. For example, with m_LowLimit = 1 and DX = 0.5 this gives 16384,
            // DX = -0.25 gives -8192 and DX = 2 gives 32767. m_LowLimit must not be zero here,
            // because it is a divisor.
            iDX = (Int32)Math.Max(-32768, Math.Min(32767, (DX / m_LowLimit) * 32768));
            iDY = (Int32)Math.Max(-32768, Math.Min(32767, (DY / m_HighLimit) * 32768));
            // Negative values are moved into 0 to 65535 as their two's-complement word, so -8192
            // becomes 57344 (0xE000). In the default unchecked context, the (Int16) cast below
            // carries the same 16 bits, and Ctrl_DxDy writes them as UInt16 57344.
            if (iDX < 0)
                iDX += 65536;
            if (iDY < 0)
                iDY += 65536;

            m_Result = Ctrl_DxDy((Int16)iDX, (Int16)iDY);
            return (Int32)m_Result;
        }

        //*****************************************************
        // This function is intended to check product model
        //*****************************************************
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Check_DXDY_Model()
        {
            Int32 model;
            String modelDigits = null;
            Module1.ConsoleShow("TouchPanel::Check_DXDY_Model()");

            // The first four of the eight hex digits of firmwareId are read as a decimal number:
            // 0x133000C2 gives "1330", so model 1330. A letter among those four digits makes
            // Convert.ToInt32 throw FormatException.
            modelDigits = String.Format("{0:X8}", m_CooltouchDevice.firmwareId).Substring(0, 4);

            if (modelDigits.Length > 0)
                model = Convert.ToInt32(modelDigits);
            else
                model = 0;

            // The version is the low 12 bits; for 0x133000C2 that is 0x0C2, or 194.
            Int32 ver = (Int32)(m_CooltouchDevice.firmwareId & 0x00000FFF);

            // Model 1330 needs version 194 or later, and any higher model passes at any version,
            // so the example above passes.
            if (((ver >= 194) && (model == 1330)) || model > 1330)
                return true;
            else
                return false;
        }

        //*****************************************************
        // This function is intended to set mask command
        //*****************************************************
        public Int32 SetMask()
        {
            Module1.ConsoleShow("TouchPanel::SetMask()");
            Int32 ret = -1;
            m_Result = 999;

            // Touch is turned off and flash enabled around the request; a return of 0 from
            // MOD_EnableFlash is taken as success.
            MOD_DisableTouch();

            ret = MOD_EnableFlash();
            if (ret == 0)
            {
                Module1.ConsoleShow("TouchPanel::Set Mask ...");
                ret = SetPOPMaskCommand(m_CooltouchDevice.m_HidTouch, m_CooltouchDevice.ControllerType, FLASH_REQ_POPMASK_GROUP.SET);
                SetProgress(1, 100);
                if (ret != 0)
                {
                    m_Console += "Warning: Set mask error !!" + Environment.NewLine;
                    m_Result = 999;
                    m_ErrorCode = (uint)ERROR_CODES.ERR_SET_MASK;
                    m_ErrorMsg = "Set Mask Error";
                }
                else
                {
                    m_Result = 100;
                }
            }
            else
            {
                m_Console += "Enter Parameter Mode Error." + Environment.NewLine;
                m_Result = 999;
                m_ErrorCode = (uint)ERROR_CODES.ERR_FLASH_ENTER_PARAMETER_MODE;
                m_ErrorMsg = "Enter Parameter Mode Error";
            }

            // Flash is disabled and touch enabled again on every path, including after a failed
            // flash enable.
            MOD_DisableFlash();
            MOD_EnableTouch();

            return (Int32)m_Result;
        }

        //*****************************************************
        // This function is intended to remove mask command
        //*****************************************************
        public Int32 RemoveMask()
        {
            Module1.ConsoleShow("TouchPanel::RemoveMask()");
            Int32 ret = -1;
            m_Result = 999;

            // Same sequence as SetMask but with the REMOVE group; a confirming reply reports the
            // group as unmasked, with 0 in its last byte.
            MOD_DisableTouch();

            ret = MOD_EnableFlash();
            if (ret == 0)
            {
                Module1.ConsoleShow("TouchPanel::Remove Mask ...");
                ret = SetPOPMaskCommand(m_CooltouchDevice.m_HidTouch, m_CooltouchDevice.ControllerType, FLASH_REQ_POPMASK_GROUP.REMOVE);
                SetProgress(1, 100);
                if (ret != 0)
                {
                    m_Console += "Warning: Remove mask error !!" + Environment.NewLine;
                    m_Result = 999;
                    m_ErrorCode = (uint)ERROR_CODES.ERR_REMOVE_MASK;
                    m_ErrorMsg = "Remove Mask Error";
                }
                else
                {

                    m_Result = 100;
                }
            }
            else
            {
                m_Console += "Enter Parameter Mode Error." + Environment.NewLine;
                m_Result = 999;
                m_ErrorCode = (uint)ERROR_CODES.ERR_FLASH_ENTER_PARAMETER_MODE;
                m_ErrorMsg = "Enter Parameter Mode Error";
            }

            MOD_DisableFlash();
            MOD_EnableTouch();

            return (Int32)m_Result;
        }

        //*****************************************************
        //This function sets WM_TOUCH Notification for CoolTouch device.
        //*****************************************************
        public IntPtr WindowHandle
        {
            // Reads and writes the same m_WindowHandle that the constructor taking p_WindowHandle
            // sets.
            get
            {
                return m_WindowHandle;
            }
            set
            {
                m_WindowHandle = value;
            }
        }

        //*****************************************************
        // Dispose
        //*****************************************************
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
            [MarshalAs(UnmanagedType.U1)]
            bool disposing)
        {
            // With disposing false, ReleaseResources is skipped and only the base dispose runs,
            // also with false.
            if (disposing)
            {
                try
                {
                    // The base dispose runs in finally, so it happens even if ReleaseResources throws.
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

        //*****************************************************
        // This function is intended to get X/Y and calibration values
        //*****************************************************
        public Int32 GetXYData()
        {
            String strValue = null;
            Int32 i;
            Module1.ConsoleShow("TouchPanel::GetXYData()");

            // The MOD_GetUInt16 and MOD_GetUInt32 reads below happen only after
            // ControllerGetParams has succeeded; a failed read returns 999 and logs nothing.
            if (!m_CooltouchDevice.ControllerGetParams())
            {
                m_Console += "Warning: Read parameters error !!" + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_READ_PARAMETERS;
                m_ErrorMsg = "Read Parameters Error";
                return 999;
            }

            strValue = "X0=" + MOD_GetUInt16((Int32)XMLS.X0) + Environment.NewLine
                     + "Xn=" + MOD_GetUInt16((Int32)XMLS.Xn) + Environment.NewLine
                     + "Y0=" + MOD_GetUInt16((Int32)XMLS.Y0) + Environment.NewLine
                     + "Yn=" + MOD_GetUInt16((Int32)XMLS.Yn) + Environment.NewLine;
            // CALIBRATION_A holds four floats of two words each, low word first; CALIBRATION_B two
            // signed words.
            for (i = 0; i < 4; i++)
                strValue += "CALIBRATION_A[" + i + "]=" + BitConverter.ToSingle(BitConverter.GetBytes(MOD_GetUInt32((Int32)XMLS.CALIBRATION_A + 2 * i)), 0) + Environment.NewLine;
            // B words are one index apart, so i = 1 reads CALIBRATION_B + 1, while the A floats
            // step by 2, so A[3] starts at CALIBRATION_A + 6.
            for (i = 0; i < 2; i++)
                strValue += "CALIBRATION_B[" + i + "]=" + (Int16)MOD_GetUInt16((Int32)XMLS.CALIBRATION_B + i) + Environment.NewLine;
            m_Console += strValue;
            m_LogContent += strValue;
            return 100;
        }

        //*****************************************************
        // This function is intended to save N frames of raw data to a CSV file
        //*****************************************************
        public Int32 SaveRawData()
        {
            String fileName = m_StrValue;
            Int32 n, cd;
            Module1.ConsoleShow("TouchPanel::SaveRawData()");

            // "0" or no name saves beside the program.
            if (String.IsNullOrEmpty(fileName) || fileName == "0")
                fileName = Module1.AppendCurrentPath("RawData_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv");

            // Processing data is selected first, so the saved frames are processed frames, not
            // reference frames.
            MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.PROCESSING_DATA, true);
            Int32 width = m_CooltouchDevice.FrameWidth;
            // One buffer is reused for every frame. A 40 by 30 frame, for example, gives 1200
            // values, written as 30 lines of 40 per frame.
            Int32[] frame = new Int32[width * m_CooltouchDevice.FrameHeight];
            try
            {
                // The using block closes the file also on the early return below, so a failed read
                // leaves a file holding the frames written up to that point.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(fileName))
                {
                    // One "Frame n" line, then the CS values of each CD on a line.
                    for (n = 1; n <= (Int32)m_LowLimit; n++)
                    {
                        if (!m_CooltouchDevice.ControllerGetImg(frame, true))
                        {
                            m_Console += "Warning: Read raw data error !!" + Environment.NewLine;
                            m_ErrorCode = (uint)ERROR_CODES.ERR_READ_IMAGE;
                            m_ErrorMsg = "Read Raw Data Error";
                            return 999;
                        }
                        file.WriteLine("Frame " + n);
                        for (cd = 0; cd < m_CooltouchDevice.FrameHeight; cd++)
                            file.WriteLine(String.Join(",", new ArraySegment<Int32>(frame, cd * width, width)));
                    }
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                // Only I/O and access errors become ERR_SAVE_RAW_DATA; any other exception leaves
                // the method.
                m_Console += "Warning: " + e.Message + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_SAVE_RAW_DATA;
                m_ErrorMsg = e.Message;
                return 999;
            }

            // Reached for any frame count, including 0, which leaves a file with no lines.
            String strValue = "Raw data of " + (Int32)m_LowLimit + " frames saved to " + fileName + Environment.NewLine;
            m_Console += strValue;
            m_LogContent += strValue;
            return 100;
        }

        //*****************************************************
        // This function is intended to check the local minima of the reference frame
        //*****************************************************
        public Int32 LocalMinCheck()
        {
            Int32 limit = 0;
            Int32 cs, cd, i, j;
            Int32 worstCS = 0, worstCD = 0, worstDepth = 0;
            Module1.ConsoleShow("TouchPanel::LocalMinCheck()");

            // The first field of m_StrValue is the deepest local minimum allowed.
            Int32.TryParse(m_StrValue.Split(';')[0], out limit);
            // GetRefImage sets the error fields itself, so only 999 is returned here.
            Int32[] frame = GetRefImage();
            if (frame == null)
                return 999;

            // A cell lower than all its neighbours is a local minimum, as deep as its lowest
            // neighbour is above it.
            Int32 width = m_CooltouchDevice.FrameWidth, height = m_CooltouchDevice.FrameHeight;
            for (cd = 0; cd < height; cd++)
            {
                for (cs = 0; cs < width; cs++)
                {
                    // The neighbour window is clipped at the edges, so a corner cell has 3
                    // neighbours, an edge cell 5 and an inner cell 8. For a cell of 10 whose
                    // lowest neighbour is 14, the depth is 4; with the default limit of 8 it
                    // passes, while a depth of 9 would fail.
                    Int32 lowest = Int32.MaxValue;
                    for (j = Math.Max(0, cd - 1); j <= Math.Min(height - 1, cd + 1); j++)
                        for (i = Math.Max(0, cs - 1); i <= Math.Min(width - 1, cs + 1); i++)
                            if (i != cs || j != cd)
                                lowest = Math.Min(lowest, frame[j * width + i]);
                    Int32 depth = lowest - frame[cd * width + cs];
                    // A cell equal to its lowest neighbour has depth 0 and isn't counted, so flat
                    // areas are skipped.
                    if (depth <= 0)
                        continue;
                    String strValue = "Local_Min CS=" + cs + ", CD=" + cd + ", depth=" + depth + Environment.NewLine;
                    m_Console += strValue;
                    m_LogContent += strValue;
                    // The test is strictly greater, so on a tie the first cell in scan order (by
                    // CD, then CS) stays the reported one.
                    if (depth > worstDepth)
                    {
                        worstCS = cs;
                        worstCD = cd;
                        worstDepth = depth;
                    }
                }
            }

            // Every local minimum is logged, but only the deepest is tested. A limit field that
            // fails to parse is 0, so any local minimum then fails.
            if (worstDepth > limit)
            {
                m_ErrorCode = (uint)ERROR_CODES.ERR_LOCAL_MIN;
                m_ErrorMsg = "Local minimum too deep at CS=" + worstCS + ", CD=" + worstCD + ", depth " + worstDepth;
                return 999;
            }
            return 100;
        }

        //*****************************************************
        // This function is intended to calibrate once and read the reference image
        //*****************************************************
        public Int32 UseGlobalReferenceImage()
        {
            Module1.ConsoleShow("TouchPanel::UseGlobalReferenceImage()");

            // Mode 2 calibrates without saving; on failure Ctrl_AutoCal has already set the error
            // fields.
            if (Ctrl_AutoCal(2) != 100)
                return 999;
            Int32[] frame = GetRefImage();
            if (frame == null)
                return 999;

            // GetRefImage returns null for an empty frame, since TrueForAll is true on an empty
            // array, so Max and Min always have values here.
            String strValue = "Reference_Max=" + System.Linq.Enumerable.Max(frame) + Environment.NewLine
                            + "Reference_Min=" + System.Linq.Enumerable.Min(frame) + Environment.NewLine;
            m_Console += strValue;
            m_LogContent += strValue;
            return 100;
        }

        //*****************************************************
        // This function reads the reference frame, then selects processing data again; null when
        // it can't be read or holds only 0 (no touch panel), with the error set.
        //*****************************************************
        private Int32[] GetRefImage()
        {
            // The frame size is read from the device on every call.
            Int32[] frame = new Int32[m_CooltouchDevice.FrameWidth * m_CooltouchDevice.FrameHeight];
            MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.REFERENCE_DATA, true);
            bool read = m_CooltouchDevice.ControllerGetImg(frame, true);
            // Processing data is selected again before the read result is checked, so a failed
            // read still leaves processing data selected.
            MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.PROCESSING_DATA, true);
            if (!read)
            {
                m_Console += "Warning: Read ref image error !!" + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_READ_IMAGE;
                m_ErrorMsg = "Read Ref Image Error";
                return null;
            }
            if (Array.TrueForAll(frame, value => value == 0))
            {
                m_Console += "Warning : There is no TP. Please check the device." + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_NO_TP;
                m_ErrorMsg = "There is no TP";
                return null;
            }
            return frame;
        }

        //*****************************************************
        // This function is intended to run a calibration: mode 2 calibrates only, 1 calibrates
        // before a restart, 0 calibrates and keeps the reference in flash.
        //*****************************************************
        public Int32 Ctrl_AutoCal(Int32 p_Mode)
        {
            Int32 timeout = 0;
            Module1.ConsoleShow("TouchPanel::Ctrl_AutoCal()");

            // p_Mode is sent as the command's 16-bit argument; a failed send returns 999 before
            // any wait.
            if (!m_CooltouchDevice.ControllerSendCommand(m_CooltouchDevice.m_HidTouch, CooltouchDevice.CMD_CALIBRATION, (UInt16)p_Mode))
            {
                m_Console += "Warning: Calibration error !!" + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_CALIBRATION;
                m_ErrorMsg = "Calibration Error";
                return 999;
            }

            // As TestProgram.DoPreTest: once a second for up to 30 s, in mode 0 until the reference
            // is stored too.
            Module1.Sleep(1000);
            // After the first second, each pass adds 1 to timeout. A calibration still busy at the
            // 30th check makes timeout reach 30 and fails, so the whole wait takes at most about
            // 31 s.
            while ((m_CooltouchDevice.CalibrationOnGoing() != 0 || (p_Mode == 0 && m_CooltouchDevice.Status_UpdateRefImg)) && timeout < 30)
            {
                timeout++;
                Module1.Sleep(1000);
            }
            if (timeout >= 30)
            {
                m_Console += "Error : Calibration is timeout !!" + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_CALIBRATION_TIMEOUT;
                m_ErrorMsg = "Calibration is timeout";
                return 999;
            }
            // m_Result isn't set here; callers store the return value themselves.
            m_Console += "Calibration (mode " + p_Mode + ") done." + Environment.NewLine;
            return 100;
        }

        //*****************************************************
        // This function is intended to write the DX, DY words and read them back
        //*****************************************************
        public Int32 Ctrl_DxDy(Int16 p_DX, Int16 p_DY)
        {
            Module1.ConsoleShow("TouchPanel::Ctrl_DxDy()");

            // The model is checked first, so an unsupported device has no parameters read or
            // written.
            if (!Check_DXDY_Model())
            {
                m_Console += "Warning: DX/DY is not supported by this model !!" + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT;
                m_ErrorMsg = "Not support this model";
                return 999;
            }

            // Read-modify-write: the parameters are read, DX and DY changed, all of them sent
            // back, then read again. The write counts only when both words read back equal. A
            // failed send skips the readback because of the short-circuit &&.
            bool done = m_CooltouchDevice.ControllerGetParams();
            if (done)
            {
                MOD_SetUInt16((Int32)XMLS.DX, (UInt16)p_DX);
                MOD_SetUInt16((Int32)XMLS.DY, (UInt16)p_DY);
                done = m_CooltouchDevice.ControllerSendParams() && m_CooltouchDevice.ControllerGetParams()
                    && MOD_GetUInt16((Int32)XMLS.DX) == (UInt16)p_DX && MOD_GetUInt16((Int32)XMLS.DY) == (UInt16)p_DY;
            }
            if (!done)
            {
                m_Console += "Warning: Write DX/DY error !!" + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_WRITE_PARAMETERS;
                m_ErrorMsg = "Write DX/DY Error";
                return 999;
            }

            // Logged as signed values, so a p_DX of -8192 appears as DX=-8192.
            String strValue = "DX=" + p_DX + Environment.NewLine + "DY=" + p_DY + Environment.NewLine;
            m_Console += strValue;
            m_LogContent += strValue;
            return 100;
        }

        //*****************************************************
        // This function sends the mask request of p_Group: 0 when the reply confirms it, else -1
        //*****************************************************
        public Int32 SetPOPMaskCommand(UsbHid.usbHidCommunication hHidComm, String p_ControllerType, FLASH_REQ_POPMASK_GROUP p_Group)
        {
            bool status = false;
            Module1.ConsoleShow("TouchPanel::SetPOPMaskCommand()");

            // The reply [0xC2, 0xAA, group, masked] confirms the request.
            if (m_CooltouchDevice.ControllerSendCommand(hHidComm, CooltouchDevice.CMD_POPMASK, (UInt16)p_Group))
            {
                // ControllerGetBuffer sets status through ref, and the reply is indexed only when
                // status is true. SET expects a 1 in reply[3] and REMOVE a 0.
                byte[] reply = m_CooltouchDevice.ControllerGetBuffer(ref status);
                status = status && reply[1] == CooltouchDevice.CMD_POPMASK && reply[2] == (byte)p_Group
                    && reply[3] == (p_Group == FLASH_REQ_POPMASK_GROUP.SET ? 1 : 0);
            }
            // The 1 ms pause follows every request, whether it succeeded or not.
            Module1.Sleep(1);
            return status ? 0 : -1;
        }
    }

}
