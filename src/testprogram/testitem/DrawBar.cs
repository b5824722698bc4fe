/*
 * Runs a family of touch-screen drawing tests on a full-screen window owned by the touch device,
 * with a subtype from 0 to 5 choosing the test. Every constructor calls SetupDesc, which gives
 * each subtype its names, a default semicolon-separated parameter string and its result limits.
 * PrepareEnv sets the screen and panel sizes and the palettes, and creates the full screen hidden.
 * Execute parses the parameter string and allocates native per-finger stroke lists and a
 * screen-sized bitmap. It then polls the device every 20 ms until the screen closes or a stage
 * check sets a flag. update_touches_tab reads one report, paints dots and joining segments, and
 * keeps the previous report and the most fingers seen down at once. For subtype 1 a timer copies
 * the bitmap through SysTick, and DrawingBuffer's lock keeps that copy apart from Execute's
 * drawing.
 */
using System;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using BriteFen;

using pelrevan;

namespace testprogram.testitem
{
    public partial class DrawBar:TestItem
    {
        /// <summary>
        /// Does nothing; the native stroke lists and the size block are freed in Execute's finally
        /// block instead.
        /// </summary>
        private void ReleaseResources()
        { 
                   
   
        }

        public Form       m_myForm;

        /// <summary>
        /// Fills the display and XML names and the default m_StrValue for the subtype, whose fields
        /// Execute reads by position. For example, subtype 3's "10;60;0;3;0" gives path width 10,
        /// test time 60, tolerance off, tolerance 3 and no countdown. A subtype above 5 keeps
        /// whatever strings it already had and only gets the settings set after the if chain.
        /// </summary>
        public void SetupDesc(uint p_SubType)
        {
            Module1.ConsoleShow("DrawBar::SetupDesc()");

            if (p_SubType == 0)
            {
                    m_XML_TestType  = "DrawBar";
                    m_XML_TestName = "Draw Test";
                    m_Description = "Draw Test is intended to verify that the touches on screen are well acquired.";
                    m_Type     = "DrawBar\t\t: Draw Test";
                    m_StrValue = "0;0";

             }
            else if (p_SubType == 1)
            {
                    m_XML_TestType  = "DrawBar";
                    m_XML_TestName = "Draw Frame/Cross Advanced Test";
                    m_Description = "Draw Frame/Cross Advanced Test is intended to verify that the touches on screen are well acquired.";
                    m_Type     = "DrawBar\t\t: Draw Frame/Cross Advanced Test";
                    m_StrValue = "20;10;0;0;0;480;270;1;0;60;3";
             }
            else if (p_SubType == 2)
            {
                    m_XML_TestType  = "DrawBar";
                    m_XML_TestName = "Draw Frame/Cross Simple Test";
                    m_Description = "Draw Frame/Cross Simple Test is intended to verify that the touches on screen are well acquired.";
                    m_Type     = "DrawBar\t\t: Draw Frame/Cross Simple Test";
                    m_StrValue = "20;0;1;0;60;0;3;0;0;1000";
             }

             else if (p_SubType == 3)
             {
                m_XML_TestType = "DrawBar";
                m_XML_TestName = "Four Points Test";
                m_Description = "Four Points Test is intended to verify that the touches on screen are well acquired.";
                m_Type = "DrawBar\t\t: Four Points Test";
                m_StrValue = "10;60;0;3;0";

             }

             else if (p_SubType == 4)
             {
                m_XML_TestType = "DrawBar";
                m_XML_TestName = "Ten Fingers Test";
                m_Description = "Ten Fingers Test is intended to verify that the touches on screen are well acquired.";
                m_Type = "DrawBar\t\t: Ten Fingers Test";
                m_StrValue = "60;10;0;10";       
             }
             
             else if (p_SubType == 5)
             {
                m_XML_TestType = "DrawBar";
                m_XML_TestName = "Stylus(Pen) Test";
                m_Description = "Stylus(Pen) test is intended to verify the stylus signal are well acquired on the FPC jig.";
                m_Type = "DrawBar\t\t: Stylus(Pen) Test";
                m_StrValue = "20;3;0;1;";       
             }


            // Console and log output are switched on for every subtype.
            m_SubType    = p_SubType;
            m_enConsole = true;
            m_enLog     = true;

            // Subtypes 0 to 4 get limits 5 to 5 and all others get 1 to 1. In Execute, only
            // subtypes 0 and 5 are judged against them: the Draw Test passes only when exactly
            // five fingers were down at once, and the stylus test only when a pen was seen.
            switch ( p_SubType )
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:

                    m_LowLimit = 5;
                    m_HighLimit = 5;
                    break;
                default:
                    m_LowLimit  = 1;
                    m_HighLimit = 1;
                    break;
            }
        }

        /// <summary>
        /// Set from field 3 of the Draw Test string and passed to open_touches.
        /// </summary>
        public bool m_FreeTest;
        /// <summary>
        /// When above 0, update_touches_tab joins each point to the same ID's point in the previous
        /// report; at 0 only dots are drawn. Subtypes 1 to 3 force it to 1, and subtype 4 leaves it
        /// as it was.
        /// </summary>
        public int  m_DrawType;
        /// <summary>
        /// Largest number of touches with tipsw set in one report since Execute reset it; this is
        /// the Draw Test's result.
        /// </summary>
        public int  m_FingerCount;
        /// <summary>
        /// Last value from ControllerGetTouchesAndPens; update_touches_tab treats -1 as a read
        /// error, 1 as touches and 2 as pens.
        /// </summary>
        public int  m_TouchObject;
        public int  m_PathWidth;
        public bool m_CrossPassOrFail;
        public bool m_CrossPass;
        public bool m_CrossFail;
        public bool m_NoTouchInCrossTest;
        public int  m_FrameWidth;

        public int  m_TestType;
        public int m_DrawTestStage;
        public int m_DrawTestLineCnt;
        /// <summary>
        /// One entry per tested finger, sized by m_NbOfFingerTest each time Execute starts.
        /// </summary>
        public int[]  m_PrevXForDirectionCheck;
        public int[]  m_PrevYForDirectionCheck;
        public int    m_OppositeCnt;
        public bool m_stage1clear;
        public bool m_stage2clear;
        public bool m_stage3clear;
        public bool m_stage4clear;

        /// <summary>
        /// Static, so every DrawBar shares it; each Execute sets it to -1.
        /// </summary>
        public static int m_TestNum;

        /// <summary>
        /// Touches with tipsw set in the last report read by update_touches_tab.
        /// </summary>
        public int realcount;
        public Panel m_BarTouches;
        //==== Dynamic mode
        public bool m_flagRetry;
        public bool m_flagNext;
        public bool m_flagDrawCancel;

        /// <summary>
        /// For subtype 1 both point into one native block of two shorts allocated by Execute, with
        /// m_physicalHeight at the second short, so only m_physicalWidth is passed to free.
        /// </summary>
        public unsafe short* m_physicalWidth;
        public unsafe short* m_physicalHeight;

        public int m_SizeFrom;

	
        public int m_leaveTPCnt;
        public int m_enableTarget;
        public bool m_firstTouchPoint;
        public bool m_passRelay;

        /// <summary>
        /// Set from the screen size at the start of each Execute.
        /// </summary>
        public 	uint m_MaxResolutionWidth;
        public 	uint m_MaxResolutionHeight;

        public int m_SimpleDrawStageFailCnt;

        /// <summary>
        /// Each constructor passes its arguments to the matching base constructor and then runs
        /// SetupDesc; if that throws, the half-built item is disposed before the exception goes on.
        /// This one takes the subtype from the given item.
        /// </summary>
        public DrawBar(TestItem p_TestItem):base(p_TestItem)
        {
            try
            {
                SetupDesc(p_TestItem.SubType);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        public DrawBar(uint p_SubType, TestItem p_TestItem):base(p_SubType, p_TestItem)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// The window handle is stored only after SetupDesc has succeeded.
        /// </summary>
        public DrawBar(uint p_SubType, int p_Position, string p_TestName, CooltouchDevice p_CooltouchDevice, IntPtr p_WindowHandle)
            : base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
        {
            try
            {
                SetupDesc(p_SubType);
                m_WindowHandle = p_WindowHandle;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        public DrawBar(uint p_SubType, int p_Position, string p_TestName, CooltouchDevice p_CooltouchDevice):base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        public DrawBar(uint p_SubType, int p_Position, string p_TestName):base(p_SubType, p_Position, p_TestName)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        public DrawBar(uint p_SubType, int p_Position):base(p_SubType, p_Position)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
        public DrawBar(uint p_SubType):base(p_SubType)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Runs the subtype's drawing test on the full screen until the screen closes. The Draw
        /// Test counts the fingers down at once and the stylus test whether a pen came with its
        /// tip down, both judged against the limits; the other subtypes pass when their check sets
        /// m_flagNext and fail when it sets m_flagDrawCancel. Closing the screen cancels, except
        /// for a Draw Test without a test time, which ends that way.
        /// </summary>
        public override unsafe void Execute()
        {
            Module1.ConsoleShow("DrawBar::Execute()");
            this.ResetProgress(1, 5);
            m_ErrorCode = (uint)ERROR_CODES.ERR_NONE;
            m_ErrorMsg = "";
            this.SetProgress(1, 100);
            // A positive CheckModel result ends the run at once with a device-open error; nothing
            // native has been allocated yet, so nothing needs freeing.
            if (CheckModel() > 0)
            {
                m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                m_ErrorMsg = "Open Device Error";
                FullProgress();
                return;
            }

            // The fields of m_StrValue in the editor's row order; a missing one is 0.
            string[] text = m_StrValue.Split(';');
            // Eleven slots hold the longest default string, subtype 1's. Fields past the eleventh
            // are ignored, and a field that is not a number, such as the empty one after the last
            // semicolon of "20;3;0;1;", also stays 0.
            int[] field = new int[11];
            for (int i = 0; i < text.Length && i < field.Length; i++)
                int.TryParse(text[i], out field[i]);
            // Pen-type mask passed to stylus_test_check; it stays 0 for every subtype but 5.
            ushort penType = 0;
            if (m_SubType == 0)
            {
                // Draw Test: test time, stroke thickness, draw type and the free-test flag, in
                // that order.
                m_TestTime = field[0];
                PaintThickness = field[1];
                m_DrawType = field[2];
                m_FreeTest = field[3] != 0;
            }
            else if (m_SubType == 1)
            {
                m_PathWidth = field[0];
                m_FrameWidth = field[1];
                m_TestType = field[2];
                m_DoNotUseAlertWindow = field[3];
                m_enableTarget = field[4];
                // Width and height share one malloc'd block; adding 1 to a short pointer steps two
                // bytes, so height follows width directly.
                m_physicalWidth = (short*)Module1.malloc(2 * sizeof(short));
                m_physicalHeight = m_physicalWidth + 1;
                *m_physicalWidth = (short)field[5];
                *m_physicalHeight = (short)field[6];
                m_NbOfFingerTest = field[7];
                m_UseTestTime = field[8];
                m_TestTime = field[9];
                m_FailureTolerance = field[10];
                // Frame and cross tests always draw joined segments, whatever the string holds.
                m_DrawType = 1;
            }
            else if (m_SubType == 2)
            {
                m_PathWidth = field[0];
                m_FrameWidth = field[1];
                m_NbOfFingerTest = field[2];
                m_UseTestTime = field[3];
                m_TestTime = field[4];
                m_UseFailureTolerance = field[5];
                m_FailureTolerance = field[6];
                m_CountdownAndShowFail = field[7];
                m_TestType = field[8];
                m_RedBarDelayTime = field[9];
                m_DrawType = 1;
            }
            else if (m_SubType == 3)
            {
                m_PathWidth = field[0];
                m_TestTime = field[1];
                m_UseFailureTolerance = field[2];
                m_FailureTolerance = field[3];
                m_CountdownAndShowFail = field[4];
                m_DrawType = 1;
            }
            else if (m_SubType == 4)
            {
                m_TestTime = field[0];
                m_NbOfFingerTest = field[1];
                m_CountdownAndShowFail = field[2];
                m_CountinuousCount = field[3];
            }
            else if (m_SubType == 5)
            {
                m_TestTime = field[0];
                PaintThickness = field[1];
                // Field 2 of the stylus string is not read; field 3 sets the draw type.
                m_DrawType = field[3];
                // Bit n is set when field 6 + n is non-zero. For example, fields 6 to 10 of 1, 0,
                // 1, 0, 0 set bits 0 and 2, giving mask 5; the default string has no such fields,
                // so its mask is 0.
                for (int bit = 0; bit < 5; bit++)
                    penType |= (ushort)(field[6 + bit] != 0 ? 1 << bit : 0);
            }

            // One stroke list a finger, the pens, and the buffer that subtype 1 draws in.
            line_head = (coordinate_head*)Module1.malloc((uint)(m_NbOfFingerTest * sizeof(coordinate*)));
            // Every head starts null, so the freeing loop in the finally block stops at once for a
            // finger that drew nothing.
            for (int i = 0; i < m_NbOfFingerTest; i++)
                line_head[i] = null;
            m_PrevXForDirectionCheck = new int[m_NbOfFingerTest];
            m_PrevYForDirectionCheck = new int[m_NbOfFingerTest];
            m_Pens = new PensContainer();
            m_prevPens = new PensContainer();
            // No pen is there before the first pen report.
            for (int i = 0; i < m_Pens.nMax; i++)
                m_Pens.pens[i].drawn = m_prevPens.pens[i].drawn = true;
            m_MaxResolutionWidth = (uint)ScreenWidth;
            m_MaxResolutionHeight = (uint)ScreenHeight;
            // The bitmap covers the whole screen, and trackedTouchesGfxCopy draws into it. Execute
            // holds its lock around each stage check, and SysTick takes the same lock before
            // copying it.
            DrawingBuffer = new Bitmap(ScreenWidth, ScreenHeight);
            trackedTouchesGfxCopy = Graphics.FromImage(DrawingBuffer);

            // Every per-run counter and flag is reset here, so a second Execute on the same item
            // starts from zero.
            m_DrawTestStage = 0;
            m_DrawTestLineCnt = 0;
            m_SimpleDrawStageFailCnt = 0;
            m_TestNum = -1;
            m_FingerCount = 0;
            m_pointcount = 0;
            m_MaxTouches = 0;
            m_TenFingerCountinuousCount = 0;
            m_PreTimeStamp = 0;
            m_flagRetry = m_flagNext = m_flagDrawCancel = false;
            m_CrossPass = m_CrossFail = false;
            m_flagOutOfPath = m_OutOfPathFlag = m_AnyFingerRemoveFlag = false;
            m_CheckLineInArea = true;
            // Start reading for the Draw Test's time limit, compared later with a new
            // Module1.time(0) reading.
            m_IniTime = Module1.time(0);
            // A fresh previous report, so the first touch of the run has no earlier point to join.
            m_prevTouches = new TouchesContainer();

            // Listeners hear of the start here, and the finally block raises the stop event
            // whatever the outcome.
            raise_EventStartRun(this, EventArgs.Empty);
            // penDown latches once a pen report with any pen arrives during the stylus test.
            // closed records whether the screen was shut and is read after the finally block.
            System.Timers.Timer tick = null;
            bool penDown = false;
            bool closed = false;
            try
            {
                // A screen that an item before closed is made anew on the main window's thread (see
                // OnControlThread), which then handles its menu and keys.
                if (m_CooltouchDevice.m_FullScreen.IsDisposed && m_progressBar != null)
                    OnControlThread(m_progressBar, () => m_CooltouchDevice.m_FullScreen = new FullScreen(ScreenWidth, ScreenHeight, PaintLines, PaintThickness));
                // Paired with close_touches in the finally block.
                open_touches(m_FreeTest);
                // Only subtype 1 repaints through a timer: every 100 ms, SysTick copies
                // DrawingBuffer to trackedTouchesGfx.
                if (m_SubType == 1)
                {
                    tick = new System.Timers.Timer(100);
                    tick.Elapsed += SysTick;
                    tick.Start();
                }
                // The loop ends when the screen is disposed or Esc is flagged, or earlier by one
                // of the breaks below.
                while (!m_CooltouchDevice.m_FullScreen.IsDisposed && !m_CooltouchDevice.m_FullScreen.m_PressEsc)
                {
                    // Each pass polls the device about every 20 ms.
                    Module1.Sleep(20);
                    // The Draw Test only paints touches. With test time 0 it runs until the screen
                    // is closed; otherwise it stops once the elapsed time reaches m_TestTime, e.g.
                    // a start reading of 1000 and a time of 60 end it at 1060.
                    if (m_SubType == 0)
                    {
                        update_touches_tab(m_BarTouches);
                        if (m_TestTime > 0 && Module1.time(0) - m_IniTime >= m_TestTime)
                            break;
                        continue;
                    }
                    // In the stylus test a set m_flagRetry ends the run, which is then judged on
                    // penDown alone.
                    if (m_SubType == 5)
                    {
                        stylus_test_check(penType);
                        update_touches_tab(m_BarTouches);
                        // Once true it stays true, even after the pen lifts.
                        penDown = penDown || (m_TouchObject == 2 && m_Pens.nTotal != 0);
                        if (m_flagRetry)
                            break;
                        continue;
                    }
                    // Keeps SysTick from copying the bitmap while a check draws into it.
                    lock (DrawingBuffer)
                    {
                        // For subtype 2, a test type of 2 (field 8) picks the cross-only check,
                        // and any other value the frame with cross check.
                        if (m_SubType == 1)
                            update_touches_frame_or_cross_check(m_BarTouches);
                        else if (m_SubType == 2 && m_TestType == 2)
                            update_touches_cross_check_only(m_BarTouches);
                        else if (m_SubType == 2)
                            update_touches_frame_with_cross_check(m_BarTouches);
                        else if (m_SubType == 3)
                            four_points_check(m_BarTouches);
                        else if (m_SubType == 4)
                            ten_touches_check(m_BarTouches);
                        // The checks report through flags: m_flagNext passes, m_flagDrawCancel
                        // fails and m_flagRetry replays the current stage.
                        if (m_flagNext || m_flagDrawCancel)
                            break;
                        if (m_flagRetry)
                        {
                            // A new try of the stage: its picture again, a stray stroke counts anew, and
                            // the touches read last are the previous ones, so that the next touch
                            // joins no line to the stroke judged before.
                            m_flagRetry = false;
                            m_flagOutOfPath = false;
                            m_prevTouches.Assign(m_Touches);
                            // Each subtype redraws its current stage with the retry argument true;
                            // subtype 4's redraw takes no stage.
                            if (m_SubType == 1)
                                show_graph_of_frame_or_cross_test(m_TestType, m_DrawTestStage, true);
                            else if (m_SubType == 2)
                                update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                            else if (m_SubType == 3)
                                update_drawing_four_points_check(m_TestType, m_DrawTestStage, true);
                            else if (m_SubType == 4)
                                update_drawing_ten_fingers_check();
                        }
                    }
                }
            }
            catch (Exception) when (m_CooltouchDevice.m_FullScreen.IsDisposed || m_CooltouchDevice.m_FullScreen.m_PressEsc)
            {
                // A draw on the screen being closed.
            }
            finally
            {
                // Read before anything is torn down, so the verdict below knows whether the loop
                // ended by closing the screen. Any other exception is not caught: it leaves after
                // this block with no verdict set.
                closed = m_CooltouchDevice.m_FullScreen.IsDisposed || m_CooltouchDevice.m_FullScreen.m_PressEsc;
                // The timer is disposed and the touches closed while the lock is held, so a
                // SysTick already copying finishes first.
                lock (DrawingBuffer)
                {
                    if (tick != null)
                        tick.Dispose();
                    close_touches();
                }
                // Walks each finger's list, reading next before freeing the node, and leaves
                // line_head[i] null.
                for (int i = 0; i < m_NbOfFingerTest; i++)
                {
                    while (line_head[i] != null)
                    {
                        coordinate* temp_p = line_head[i];
                        line_head[i] = temp_p->next;
                        Module1.free(temp_p);
                    }
                }
                // The cross line list is freed the same way.
                while (crossline != null)
                {
                    coordinate* temp_p = crossline;
                    crossline = temp_p->next;
                    Module1.free(temp_p);
                }
                Module1.free(line_head);
                line_head = null;
                // Frees the two-short block through its first pointer and clears both, so neither
                // keeps pointing at freed memory.
                Module1.free(m_physicalWidth);
                m_physicalWidth = m_physicalHeight = null;
                FullProgress();
                raise_EventStopRun(this, EventArgs.Empty);
            }

            // A closed screen fails as a user cancel, except for the Draw Test with no test time,
            // which then ends only by closing and falls through to the finger count.
            if (closed && !(m_SubType == 0 && m_TestTime == 0))
            {
                m_Console += "User cancel action, drawing test is fail." + Environment.NewLine;
                m_ErrorCode = (uint)ERROR_CODES.ERR_USER_CANCEL_ACTION;
                m_ErrorMsg = "User Cancel Action";
                m_TestState = t_TState.Fail;
            }
            else if (m_SubType == 0 || m_SubType == 5)
            {
                // Example: five fingers down at once give result 5, inside limits 5 to 5, so the
                // Draw Test passes, while four fail. The stylus test scores 1 if a pen was seen,
                // which meets its 1 to 1 limits.
                m_Result = m_SubType == 0 ? m_FingerCount : (penDown ? 1 : 0);
                m_Console += "Result " + m_Result + ", limits " + m_LowLimit + " to " + m_HighLimit + Environment.NewLine;
                m_TestState = (m_Result >= m_LowLimit && m_Result <= m_HighLimit) ? t_TState.Pass : t_TState.Fail;
            }
            else
            {
                // The other subtypes pass only when their check set m_flagNext; a break on
                // m_flagDrawCancel leaves it false and fails.
                m_TestState = m_flagNext ? t_TState.Pass : t_TState.Fail;
            }
        }

        /// <summary>
        /// y of the line y = k * x + b at x.
        /// </summary>
        public double get_y_value_in_equation(double k, double b, int x)
        {
            return k * x + b;
        }

        public Panel BarTouches
        {
            set
            {
                m_BarTouches = value;
            }
            get
            {
                return m_BarTouches;
            }
        }

        /// <summary>
        /// Sets the drawing defaults, the screen and panel sizes and the palettes, and creates the
        /// full screen owned by myForm. Execute reads ScreenWidth, ScreenHeight and the full screen
        /// set here.
        /// </summary>
        public override void PrepareEnv(Panel BarTouches, Form myForm, int p_ScreenW, int p_ScreenH)
        {
            Module1.ConsoleShow("DrawBar::PrepareEnv()");

            // Six past positions are kept per touch row in prevCoords.
            NPOINTS_HISTORY = 6;
            kr = 1;
            PaintColor = 1;
            PaintThickness = 3;
            PaintLines = true;
            ScreenWidth = p_ScreenW;
            ScreenHeight = p_ScreenH;
            marginTouchWindow = 15;
            marginExtWindow = 20;

            // update_touches_tab scales touch coordinates by these panel sizes, even when it draws
            // on the full screen.
            touchWindowWidth = BarTouches.Width;
            touchWindowHeight = BarTouches.Height;

            // create touch panel
            trackedTouchesImg = new Bitmap(BarTouches.Width, BarTouches.Height);
            // The panel's graphics becomes trackedTouchesGfx until update_touches_tab swaps in the
            // full screen's graphics on each call.
            trackedTouchesGfx = BarTouches.CreateGraphics();
            
            trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Four palettes of ten brushes. update_touches_tab uses only the basic one: index 5
            // for touch dots and segments, and index 0 for pen segments and one-pixel pen dots.
            myBasicColors  = new Brush[10];
            myLum75Colors  = new Brush[10];
            myFluoColors   = new Brush[10];
            myVivaciousColors = new Brush[10];
            myBasicColors[0] = Brushes.Red;
            myBasicColors[1] = Brushes.Lime;
            myBasicColors[2] = Brushes.SteelBlue;
            myBasicColors[3] = Brushes.HotPink;
            myBasicColors[4] = Brushes.Orange;
            myBasicColors[5] = Brushes.White;
            myBasicColors[6] = Brushes.LightGreen;
            myBasicColors[7] = Brushes.Cyan;
            myBasicColors[8] = Brushes.Yellow;
            myBasicColors[9] = Brushes.Gray;

            Color c1 = Color.FromArgb(30,214,27);
            myLum75Colors[0] = new SolidBrush(c1);
            Color c2 = Color.FromArgb(178, 193, 13);
            myLum75Colors[1] = new SolidBrush(c2);
            Color c3 = Color.FromArgb(223,178,14);
            myLum75Colors[2] = new SolidBrush(c3);
            Color c4 = Color.FromArgb(253,159,145);
            myLum75Colors[3] = new SolidBrush(c4);
            Color c5 = Color.FromArgb(253,154,193);
            myLum75Colors[4] = new SolidBrush(c5);
            Color c6 = Color.FromArgb(216,165,254);
            myLum75Colors[5] = new SolidBrush(c6);
            Color c7 = Color.FromArgb(181,178,255);
            myLum75Colors[6] = new SolidBrush(c7);
            Color c8= Color.FromArgb(25,202,253);
            myLum75Colors[7] = new SolidBrush(c8);
            Color c9 = Color.FromArgb(27,206,208);
            myLum75Colors[8] = new SolidBrush(c9);
            Color c10 = Color.FromArgb(22, 212, 101);
            myLum75Colors[9] = new SolidBrush(c10);


            // Entries 5 to 9 repeat entries 0 to 4, so the palette cycles through five colours.
            Color f1  = Color.FromArgb(223,255,0);
            myFluoColors[0] = new SolidBrush(f1);
            Color f2 = Color.FromArgb(255, 0, 131);
            myFluoColors[1] = new SolidBrush(f2);
            Color f3 = Color.FromArgb(255, 149, 0);
            myFluoColors[2] = new SolidBrush(f3);
            Color f4 = Color.FromArgb(0, 255, 58);
            myFluoColors[3] = new SolidBrush(f4);
            Color f5 = Color.FromArgb(12, 208, 247);
            myFluoColors[4] = new SolidBrush(f5);
            Color f6 = Color.FromArgb(223,255,0);
            myFluoColors[5] = new SolidBrush(f6);
            Color f7 = Color.FromArgb(255, 0, 131);
            myFluoColors[6] = new SolidBrush(f7);
            Color f8 = Color.FromArgb(255, 149, 0);
            myFluoColors[7] = new SolidBrush(f8);
            Color f9 = Color.FromArgb(0, 255, 58);
            myFluoColors[8] = new SolidBrush(f9);
            Color f10 = Color.FromArgb(12, 208, 247);
            myFluoColors[9] = new SolidBrush(f10);

            // Like the fluorescent palette, entries 5 to 9 repeat entries 0 to 4.
            Color v1 = Color.FromArgb(204, 12, 57);
            myVivaciousColors[0] = new SolidBrush(v1);
            Color v2 = Color.FromArgb(230, 120, 30);
            myVivaciousColors[1] = new SolidBrush(v2);
            Color v3 = Color.FromArgb(200, 207, 2);
            myVivaciousColors[2] = new SolidBrush(v3);
            Color v4 = Color.FromArgb(248, 252, 193);
            myVivaciousColors[3] = new SolidBrush(v4);
            Color v5 = Color.FromArgb(22, 147, 167);
            myVivaciousColors[4] = new SolidBrush(v5);
            Color v6 = Color.FromArgb(204, 12, 57);
            myVivaciousColors[5] = new SolidBrush(v6);
            Color v7 = Color.FromArgb(230, 120, 30);
            myVivaciousColors[6] = new SolidBrush(v7);
            Color v8 = Color.FromArgb(200, 207, 2);
            myVivaciousColors[7] = new SolidBrush(v8);
            Color v9 = Color.FromArgb(248, 252, 193);
            myVivaciousColors[8] = new SolidBrush(v9);
            Color v10 = Color.FromArgb(22, 147, 167);
            myVivaciousColors[9] = new SolidBrush(v10);

            // Sixty rows, one per touch ID that update_touches_tab accepts; a read error resets
            // every cell to (0,0).
            prevCoords = new PointF[60, NPOINTS_HISTORY];

            // Created with thickness 3, whatever PaintThickness is later parsed to; Execute
            // recreates it with the current thickness only if it was closed.
            m_CooltouchDevice.m_FullScreen = new FullScreen(ScreenWidth, ScreenHeight, PaintLines, 3);
            trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            m_CooltouchDevice.m_FullScreen.Owner = myForm;
            m_CooltouchDevice.m_FullScreen.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.Height = ScreenHeight;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Height = ScreenHeight;
            m_CooltouchDevice.m_FullScreen.Hide();
        }

        /// <summary>
        /// Elapsed handler of the subtype 1 timer, run on a thread-pool thread; it copies the whole
        /// DrawingBuffer to trackedTouchesGfx.
        /// </summary>
        public void SysTick(object state, ElapsedEventArgs e)
        {   
            // A tick is skipped while Execute draws in the buffer or the last tick still copies it.
            if (!System.Threading.Monitor.TryEnter(DrawingBuffer))
                return;
            try
            {
                // A disposed screen gets no copy.
                if (!m_CooltouchDevice.m_FullScreen.IsDisposed)
                {
                    trackedTouchesGfx.DrawImage(DrawingBuffer, 0, 0);
                    // Mono shows what was drawn only once the graphics is flushed.
                    trackedTouchesGfx.Flush();
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(DrawingBuffer);
            }
        }

        /// <summary>
        /// trackedTouchesGfxCopy draws into DrawingBuffer, while trackedTouchesGfx draws on the
        /// shown window or panel.
        /// </summary>
        public Graphics trackedTouchesGfxCopy;
        public Image trackedTouchesImg;
        public Graphics trackedTouchesGfx;
        public Bitmap DrawingBuffer;

        public SolidBrush myBrush;
        public Brush[]    myColors;
        public Brush[]    myBasicColors;
        public Brush[]    myLum75Colors;
        public Brush[]    myFluoColors;
        public Brush[]    myVivaciousColors;

        public int r;
        public int c;
        public int idx;
        public int radius;
        public int NPOINTS_HISTORY;
        public PointF[,] prevCoords;
        public int kr;
        public int ximage;
        public int yimage;
        public int zimage;
        public int ScreenWidth;
        public int ScreenHeight;

        public IntPtr m_WindowHandle;
        public int m_pointcount;
        /// <summary>
        /// Native linked list of points, freed node by node when Execute ends.
        /// </summary>
        public unsafe coordinate*     crossline;
        public int m_NbOfFingerTest;
        public int m_MaxTouches;
        public bool m_CheckLineInArea;
        /// <summary>
        /// Native array of list heads, one per tested finger, allocated and freed by Execute.
        /// </summary>
        public unsafe coordinate_head* line_head;

        public int touchWindowWidth;
        public int touchWindowHeight;
        public int touchPanelWidth;
        public int touchPanelHeight;
        public int marginTouchWindow;
        public int marginExtWindow;
        public int PaintColor;
        public int PaintThickness;
        public bool PaintLines;
        public int m_tempCountDownTime;
        public int m_TestTime;
        public int m_UseTestTime;
        public long m_IniTime;
        public int m_FailureTolerance;
        public int m_TenFingerCountinuousCount;
        public int m_CountinuousCount;
        public long m_PreTimeStamp;
        public int m_UseFailureTolerance;
        public int m_CountdownAndShowFail;
        public bool m_FullScreenUsed;
        public int m_RedBarDelayTime;
        public bool m_OutOfPathFlag;
        public int m_TouchStillComing;
        public int m_LastTouchTime;
        public bool m_flagOutOfPath;
        public bool m_AnyFingerRemoveFlag;
        public int m_DoNotUseAlertWindow;
        public bool m_GetTouch;
        public int m_MaxFingerSupport;
        public pelrevan.PensContainer      m_Pens;
        public pelrevan.PensContainer      m_prevPens;
        /// <summary>
        /// Current and previous reports. The previous one supplies the start of each joining
        /// segment, and update_touches_tab copies the current one into it after every read that is
        /// not an error.
        /// </summary>
        public pelrevan.TouchesContainer   m_Touches = new pelrevan.TouchesContainer();
        public pelrevan.TouchesContainer   m_prevTouches = new pelrevan.TouchesContainer();

        /// <summary>
        /// Reads one device report and paints it on the full screen. Each touch or pen with tipsw
        /// set gets a dot, and when m_DrawType is above 0 also a segment from the same ID's point
        /// in the previous report. It then counts the touches with tipsw set, raises m_FingerCount
        /// if the count is higher, and saves the report as the previous one. A read error, or a
        /// screen closed during drawing, returns early and leaves the previous report and the count
        /// unchanged.
        /// </summary>
        public void update_touches_tab(Panel BarTouches)
        {
            double atan0;
            int prevX;
            int prevY;
            PointF[] projPts;
            int dy;
            double dx;
            Exception ex;
            PointF Q2;
            PointF Q3;
            PointF Q4;
            PointF Q1;
            double prevWidth;
            Rectangle imageRectangle;
            PointF p3;
            PointF p2;
            PointF p1;
            PointF p0;
            string ErrMsg;
            Font fntBig;
            Font fntMiddle;
            //
            
            fntBig = null;
            fntMiddle = null;
            projPts = null;
            ErrMsg = null;
            fntBig = new Font("Arial", 48);
            fntMiddle = new Font("Arial", 20);
            // Nothing is written with them.
            fntBig.Dispose();
            fntMiddle.Dispose();
            
            // Touches and pens always draw with the basic palette.
            myColors = myBasicColors;
            // Drawing goes to the full screen's graphics, replacing the one PrepareEnv made on the
            // panel.
            trackedTouchesGfx = m_CooltouchDevice.m_FullScreen.trackedTouchesGfx;
            // The return value picks the branch below; a value other than -1, 1 or 2 draws nothing
            // but still counts and saves.
            m_TouchObject = m_CooltouchDevice.ControllerGetTouchesAndPens(m_Touches, m_Pens);
            if (m_TouchObject == -1) // Erreur lecture
            {
                // Clears the sixty-row history and skips the rest, so the previous report stays as
                // it was.
                for (r = 0; r < 60; r++)
                {
                    for (c = 0; c < NPOINTS_HISTORY; c++)
                    {
                        prevCoords[r, c] = new PointF(0, 0);
                    }
                }
                return;
            }
            else if (m_TouchObject == 1) // Tracé tactile
            {
                for (idx = 0; idx < m_Touches.nMax; idx++)
                {
                    // Only IDs 1 to 60 are drawn.
                    if (m_Touches.touches[idx].ID == 0 || m_Touches.touches[idx].ID > 60) continue;

                    // Thickness 1 draws a single pixel; any other thickness is the dot's diameter,
                    // e.g. 3 gives a 3 by 3 ellipse from x - 1 to x + 1.
                    if (PaintThickness == 1)
                        zimage = 0;
                    else
                        zimage = PaintThickness;

                    // When m_PressF1 is true, X is mirrored. With touchWindowWidth 800 and x
                    // 0.25 the result is 800 - 200 = 600; otherwise it is 200. The same
                    // rule must be used for the previous point (prevX) or segments would join
                    // mirrored and unmirrored ends.
                    if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                        ximage = touchWindowWidth - (int)((double)m_Touches.touches[idx].x * (float)(touchWindowWidth));
                    else
                        ximage = (int)((double)m_Touches.touches[idx].x * (float)(touchWindowWidth));

                    if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                        yimage = touchWindowHeight - (int)((double)m_Touches.touches[idx].y * (float)(touchWindowHeight));
                    else
                        yimage = (int)((double)m_Touches.touches[idx].y * (float)(touchWindowHeight));

                    // Only touches with tipsw set are drawn, but every slot is still saved in the
                    // previous report.
                    if (m_Touches.touches[idx].tipsw == true)
                    {
                        // Checked again before each draw in case the screen was closed meanwhile;
                        // returning here skips saving the report.
                        if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx == null) return;
                        if (zimage == 0)
                        {
                            trackedTouchesGfx.FillRectangle(myColors[5], ximage, yimage, 1, 1); // Blanc
                        }
                        else
                        {
                            // A failed fill keeps its message and moves to the next touch, so that
                            // touch gets no segment.
                            try
                            {
                                imageRectangle = new System.Drawing.Rectangle(ximage - zimage / 2, yimage - zimage / 2, zimage, zimage);
                                trackedTouchesGfx.FillEllipse(myColors[5], imageRectangle);
                            }
                            catch (Exception exc) { ex = exc; ErrMsg = ex.Message; continue; }
                        }
                        if (m_DrawType > 0) // dessin intermédiaire
                        {
                            // Every slot of the previous report with the same ID and tipsw set
                            // gets a segment to the current point.
                            for (int i = 0; i < m_Touches.nMax; i++)
                            {
                                if (m_prevTouches.touches[i].ID == m_Touches.touches[idx].ID && m_prevTouches.touches[i].tipsw == true)
                                {
                                    if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                                        prevX = touchWindowWidth - (int)((double)m_prevTouches.touches[i].x * (float)(touchWindowWidth));
                                    else
                                        prevX = (int)((double)m_prevTouches.touches[i].x * (float)(touchWindowWidth));

                                    if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                                        prevY = touchWindowHeight - (int)((double)m_prevTouches.touches[i].y * (float)(touchWindowHeight));
                                    else
                                        prevY = (int)((double)m_prevTouches.touches[i].y * (float)(touchWindowHeight));

                                    prevWidth = zimage;
                                    dy = (yimage - prevY);
                                    dx = (ximage - prevX);
                                    // A zero dx becomes 1 to avoid dividing by zero, giving a
                                    // near-vertical angle: dy 10 gives atan(10), about 1.47
                                    // radians.
                                    if (dx == 0) dx = 1;
                                    // dy is an int, but dx is a double, so this is a real
                                    // division. Math.Atan only returns angles between -pi/2 and
                                    // pi/2.
                                    atan0 = Math.Atan(dy / dx);
                                    // Turns the angle to the left half for strokes toward smaller
                                    // x, e.g. dx -10 and dy 0 give pi instead of 0.
                                    if (dx < 0) atan0 += 3.14159265358979;

                                    // p0 to p3 are the corners of a band along the stroke, offset
                                    // by half the width on each side. For example, prev (100,100),
                                    // current (110,100) and width 4 give angle 0, so p0 (100,98),
                                    // p1 (110,98), p2 (110,102) and p3 (100,102) form a 10 by 4
                                    // rectangle.
                                    p0 = new PointF((float)(Convert.ToSingle(prevX) + Convert.ToSingle(prevWidth) / 2 * Math.Sin(atan0)), (float)(Convert.ToSingle(prevY) - Convert.ToSingle(prevWidth) / 2 * Math.Cos(atan0)));
                                    p1 = new PointF((float)(Convert.ToSingle(ximage) + Convert.ToSingle(zimage) / 2 * Math.Sin(atan0)), (float)(Convert.ToSingle(yimage) - Convert.ToSingle(zimage) / 2 * Math.Cos(atan0)));
                                    p2 = new PointF((float)(Convert.ToSingle(ximage) - Convert.ToSingle(zimage) / 2 * Math.Sin(atan0)), (float)(Convert.ToSingle(yimage) + Convert.ToSingle(zimage) / 2 * Math.Cos(atan0)));
                                    p3 = new PointF((float)(Convert.ToSingle(prevX) - Convert.ToSingle(prevWidth) / 2 * Math.Sin(atan0)), (float)(Convert.ToSingle(prevY) + Convert.ToSingle(prevWidth) / 2 * Math.Cos(atan0)));

                                    projPts = new PointF[4];
                                    projPts[0] = p0;
                                    projPts[1] = p1;
                                    projPts[2] = p2;
                                    projPts[3] = p3;

                                    if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx == null) return;
                                    // Thickness 1 draws a one-pixel line through pixel centres
                                    // (the +0.5 offsets) and thickness 2 a plain line. Anything
                                    // thicker fills the band and outlines it with a one-pixel pen.
                                    if (PaintThickness == 1)
                                    {
                                        trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                                        using (Pen pen = new Pen(myColors[5], Convert.ToSingle(PaintThickness)))
                                            trackedTouchesGfx.DrawLine(pen, (float)(Convert.ToSingle(prevX) + 0.5f), (float)(Convert.ToSingle(prevY) + 0.5f), (float)(Convert.ToSingle(ximage) + 0.5f), (float)(Convert.ToSingle(yimage) + 0.5f));
                                    }
                                    else if (PaintThickness == 2)
                                    {
                                        trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                                        using (Pen pen = new Pen(myColors[5], Convert.ToSingle(PaintThickness)))
                                            trackedTouchesGfx.DrawLine(pen, prevX, prevY, (float)ximage, (float)yimage);
                                    }
                                    else
                                    {
                                        trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                                        trackedTouchesGfx.FillPolygon(myColors[5], projPts);
                                        using (Pen pen = new Pen(myColors[5], 1))
                                            trackedTouchesGfx.DrawPolygon(pen, projPts);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (m_TouchObject == 2) // Tracé stylet
            {
                // A pen marked drawn, or with an ID above 5, is skipped; Execute marks every pen
                // drawn at the start, so a slot is painted only once its drawn flag is cleared.
                for (idx = 0; idx < m_Pens.nMax; idx++)
                {
                    if (m_Pens.pens[idx].drawn == true || m_Pens.pens[idx].ID > 5) continue;

                    if (PaintThickness == 1)
                        zimage = 0;
                    else
                        zimage = PaintThickness;

                    if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                        ximage = touchWindowWidth - (int)((double)m_Pens.pens[idx].x * (float)(touchWindowWidth));
                    else
                        ximage = (int)((double)m_Pens.pens[idx].x * (float)(touchWindowWidth));

                    if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                        yimage = touchWindowHeight - (int)((double)m_Pens.pens[idx].y * (float)(touchWindowHeight));
                    else
                        yimage = (int)((double)m_Pens.pens[idx].y * (float)(touchWindowHeight));

                    // At thickness 1 a pen's dot is a red pixel, but a thicker dot uses the white
                    // brush; its segments are red.
                    if (m_Pens.pens[idx].tipsw == true)
                    {
                        if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx == null) return;
                        if (zimage == 0)
                        {
                            trackedTouchesGfx.FillRectangle(myColors[0], ximage, yimage, 1, 1);
                        }
                        else
                        {
                            try
                            {
                                Rectangle rect = new System.Drawing.Rectangle(ximage - zimage / 2, yimage - zimage / 2, zimage, zimage);
                                trackedTouchesGfx.FillEllipse(myColors[5], rect);
                            }
                            catch (Exception exc) { ex = exc; ErrMsg = ex.Message; continue; }
                        }
                        if (m_DrawType > 0) // dessin intermédiaire
                        {
                            for (int i = 0; i < m_Pens.nMax; i++)
                            {
                                // The previous pen must have the same ID and not be marked drawn;
                                // the segment is built the same way as for touches.
                                if (m_prevPens.pens[i].ID == m_Pens.pens[idx].ID && m_prevPens.pens[i].drawn == false)
                                {
                                    if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                                        prevX = touchWindowWidth - (int)((double)m_prevPens.pens[i].x * (float)(touchWindowWidth));
                                    else
                                        prevX = (int)((double)m_prevPens.pens[i].x * (float)(touchWindowWidth));

                                    if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                                        prevY = touchWindowHeight - (int)((double)m_prevPens.pens[i].y * (float)(touchWindowHeight));
                                    else
                                        prevY = (int)((double)m_prevPens.pens[i].y * (float)(touchWindowHeight));

                                    prevWidth = zimage;
                                    dy = (yimage - prevY);
                                    dx = (ximage - prevX);
                                    // As for touches, a zero dx becomes 1 and a negative dx adds
                                    // pi to the angle.
                                    if (dx == 0) dx = 1;
                                    atan0 = Math.Atan(dy / dx);
                                    if (dx < 0) atan0 += 3.14159265358979; // + pi

                                    Q1 = new PointF((float)(Convert.ToSingle(prevX) + Convert.ToSingle(prevWidth) / 2 * Math.Sin(atan0)), (float)(Convert.ToSingle(prevY) - Convert.ToSingle(prevWidth) / 2 * Math.Cos(atan0)));
                                    Q2 = new PointF((float)(Convert.ToSingle(ximage) + Convert.ToSingle(zimage) / 2 * Math.Sin(atan0)), (float)(Convert.ToSingle(yimage) - Convert.ToSingle(zimage) / 2 * Math.Cos(atan0)));
                                    Q3 = new PointF((float)(Convert.ToSingle(ximage) - Convert.ToSingle(zimage) / 2 * Math.Sin(atan0)), (float)(Convert.ToSingle(yimage) + Convert.ToSingle(zimage) / 2 * Math.Cos(atan0)));
                                    Q4 = new PointF((float)(Convert.ToSingle(prevX) - Convert.ToSingle(prevWidth) / 2 * Math.Sin(atan0)), (float)(Convert.ToSingle(prevY) + Convert.ToSingle(prevWidth) / 2 * Math.Cos(atan0)));

                                    projPts = new PointF[4];
                                    projPts[0] = Q1;
                                    projPts[1] = Q2;
                                    projPts[2] = Q3;
                                    projPts[3] = Q4;

                                    if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx == null) return;
                                    if (PaintThickness == 1)
                                    {
                                        trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                                        using (Pen pen = new Pen(myColors[0], Convert.ToSingle(PaintThickness)))
                                            trackedTouchesGfx.DrawLine(pen, (float)(Convert.ToSingle(prevX) + 0.5f), (float)(Convert.ToSingle(prevY) + 0.5f), (float)(Convert.ToSingle(ximage) + 0.5f), (float)(Convert.ToSingle(yimage) + 0.5f));
                                    }
                                    else if (PaintThickness == 2)
                                    {
                                        trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                                        using (Pen pen = new Pen(myColors[0], Convert.ToSingle(PaintThickness)))
                                            trackedTouchesGfx.DrawLine(pen, prevX, prevY, (float)ximage, (float)yimage);
                                    }
                                    else
                                    {
                                        trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                                        trackedTouchesGfx.FillPolygon(myColors[0], projPts);
                                        using (Pen pen = new Pen(myColors[0], 1))
                                            trackedTouchesGfx.DrawPolygon(pen, projPts);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Somme des touches actives
            realcount = 0;
            // Counts touches with tipsw set among the first nTotal slots, stopping at nMax; e.g.
            // nTotal 3 with two set gives 2. This also runs after a pen report, counting whatever
            // m_Touches holds.
            for (idx = 0; idx < m_Touches.nTotal; idx++)
            {
                if (idx >= m_Touches.nMax) break;
                if (m_Touches.touches[idx].tipsw == true)
                    realcount++;
            }
            // Sauvegarde avant rebouclage
            m_prevTouches.Assign(m_Touches);
            // Both previous reports are saved after every read that is not an error, even when
            // nothing was drawn.
            m_prevPens.Assign(m_Pens);
            // Comptage pour le nombre max de touches détectées simultanément

            if (realcount > m_FingerCount)
                m_FingerCount = realcount;
        }
    }
}
