/*
 * Runs the open/short test on a touch controller. Execute parses m_StrValue and picks a channel
 * window. For subtypes 10 to 29 it loads golden values from an INI file. ReadStats then reads
 * frames and turns them into means and standard deviations per CS column, per CD row and per cell.
 * Judge compares those by subtype against fixed limits, golden values or neighbouring channels.
 * The golden arrays are allocated by CreateGolden, filled by LoadGolden from a file or by
 * OpenShortGolden from live frames, and reached through the get_ and set_ accessors. PrepareEnv
 * and show_matrix share trackedTouchesGfx and the device's full-screen window, which is used to
 * draw the matrix when Show Matrix is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

namespace testprogram.testitem
{
    /// <summary>
    /// This class handles the OpenShort testitem.
    /// </summary>
    public class OpenShort : TestItem
    {
        /// <summary>
        /// Trace variables
        /// </summary>
        public System.Windows.Forms.Panel m_BarTouches;
        /// <summary>
        /// Golden mean per CS channel, indexed by channel number. CreateGolden sizes it to 128
        /// entries, and it is reached through Type 0 of get_CS_Golden and set_CS_Golden.
        /// </summary>
        ushort[] m_CS_Golden_Avg;
        /// <summary>
        /// Golden mean per CD channel, indexed by channel number. CreateGolden sizes it to 80
        /// entries.
        /// </summary>
        ushort[] m_CD_Golden_Avg;
        ushort[] m_CS_Golden_Std;
        ushort[] m_CD_Golden_Std;

        /// <summary>
        /// Golden per-cell values, indexed [CS, CD] and sized 128 by 80 by CreateGolden. The Avg
        /// array is Type 0 of get_Raw_Golden and set_Raw_Golden; the Std array is any other Type.
        /// </summary>
        ushort[,] m_Raw_Golden_Avg;
        ushort[,] m_Raw_Golden_Std;

        /// <summary>
        /// While this is null, LoadGolden falls back to ptool_golden_limit.ini in the program's
        /// folder.
        /// </summary>
        string m_GoldenFilePath;
        /// <summary>
        /// m_ChannelMode is passed to MOD_ChannelWindow to choose the window. A nonzero
        /// m_ShowMatrix makes Execute draw the matrix after judging.
        /// </summary>
        int m_ChannelMode, m_ShowMatrix;

        /// <summary>
        /// A bitmap the size of the panel given to PrepareEnv. It is replaced on each PrepareEnv
        /// call and released in Dispose.
        /// </summary>
        Image trackedTouchesImg;
        /// <summary>
        /// First holds the panel's graphics from PrepareEnv. show_matrix later swaps in the
        /// full-screen window's graphics, and Dispose releases whichever one it holds at that
        /// point.
        /// </summary>
        Graphics trackedTouchesGfx;

        System.Drawing.SolidBrush myBrush;

        Brush[] myColors;
        Brush[] myBasicColors, myLum75Colors, myFluoColors, myVivaciousColors;

        int touchWindowWidth;
        int touchWindowHeight;
        int touchPanelWidth;
        int touchPanelHeight;
        int ScreenWidth;
        int ScreenHeight;

        int m_TP_Width;
        int m_TP_Height;

        /// <summary>
        /// When nonzero, ReadStats appends the text of every frame it reads to m_LogContent.
        /// </summary>
        int m_SaveTestRawdata;

        /// <summary>
        /// Number of cells at each end of a row that Double Drive averages. Execute forces it to at
        /// least 1.
        /// </summary>
        int m_MethodOption;

        // Statistics of the last frames read.
        double[] m_CSAvg, m_CSStd, m_CDAvg, m_CDStd;
        /// <summary>
        /// Jagged arrays indexed [cd][cs]. ReadStats fills only the rows inside the window, so rows
        /// outside it stay null.
        /// </summary>
        double[][] m_CellAvg, m_CellStd;

        /// <summary>
        /// Constructor
        /// </summary>
        public OpenShort(TestItem p_TestItem)
            : base(p_TestItem)
        {
            // Every constructor calls SetupDesc after the base constructor has run. Its defaults
            // (limits 0, m_StrValue "0;0;0;0") therefore overwrite whatever the base took from
            // p_TestItem.
            SetupDesc(p_TestItem.SubType);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public OpenShort(uint p_SubType, TestItem p_TestItem)
            : base(p_SubType, p_TestItem)
        {
            SetupDesc(p_SubType);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public OpenShort(uint p_SubType, int p_Position, string p_TestName, pelrevan.CooltouchDevice p_CooltouchDevice)
            : base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
        {
            SetupDesc(p_SubType);
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public OpenShort(uint p_SubType, int p_Position, string p_TestName)
            : base(p_SubType, p_Position, p_TestName)
        {
            SetupDesc(p_SubType);
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public OpenShort(uint p_SubType, int p_Position)
            : base(p_SubType, p_Position)
        {
            SetupDesc(p_SubType);
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public OpenShort(uint p_SubType)
            : base(p_SubType)
        {
            SetupDesc(p_SubType);
        }

        /// <summary>
        /// Setup OpenShort Description
        /// </summary>
        public void SetupDesc(uint p_SubType)
        {
            Module1.ConsoleShow("OpenShort::SetupDesc()");
            // A subtype matching none of these branches keeps the base's names and description.
            // The settings after the chain are applied in every case.
            if (p_SubType == (uint)OpenShortTestType.OpenShort)
            {
                m_XML_TestType = "OpenShort";
                m_XML_TestName = "Open Short - Avg";
                m_Type = "OpenShort\t: Open Short - Avg";
                m_Description = "Open Short test is intended to check bad contact " + 
                                "on the CS and CD pins. It reads many raw data frames, " + 
                                "and compute the average of the data per row and per column.";
            }
            else if (p_SubType == (uint)OpenShortTestType.OpenShort_Std)
            {
                m_XML_TestType = "OpenShort";
                m_XML_TestName = "Open Short - Std";
                m_Type = "OpenShort\t: Open Short - Std";
                m_Description = "Open Short test is intended to check bad contact " + 
                                "on the CS and CD pins. It reads many raw data frames, " + 
                                "and compute the standard deviation of the data per row and per column.";
            }
                else if (p_SubType == (uint)OpenShortTestType.OpenShort_Adv)
            {
                m_XML_TestType = "OpenShort_Adv";
                m_XML_TestName = "Open Short - Avg";
                m_Type = "OpenShort_Adv\t: Open Short - Avg";
                m_Description = "Open Short Adv test is intended to check bad contact " +
                                "on the CS and CD pins. It reads many raw data frames, " +
                                "and compute the average of the data per row and per column.";
            }
            else if (p_SubType == (uint)OpenShortTestType.OpenShort_Adv_Std)
            {
                m_XML_TestType = "OpenShort_Adv";
                m_XML_TestName = "Open Short - Std";
                m_Type = "OpenShort_Adv\t: Open Short - Std";
                m_Description = "Open Short Adv test is intended to check bad contact " +
                                "on the CS and CD pins. It reads many raw data frames, " +
                                "and compute the standard deviation of the data per row and per column.";
            }
            else if (p_SubType == (uint)OpenShortTestType.OpenShort_Cell)
            {
                m_XML_TestType = "OpenShort_Cell";
                m_XML_TestName = "Open Short - Avg";
                m_Type = "OpenShort_Cell\t: Open Short - Avg";
                m_Description = "Open Short Cell test is intended to check bad contact " +
                                "on the CS and CD pins. It reads many raw data frames, " +
                                "and compute the average of the data per row and per column.";
            }
            else if (p_SubType == (uint)OpenShortTestType.OpenShort_Cell_Std)
            {
                m_XML_TestType = "OpenShort_Cell";
                m_XML_TestName = "Open Short - Std";
                m_Type = "OpenShort_Cell\t: Open Short - Std";
                m_Description = "Open Short Cell test is intended to check bad contact " +
                                "on the CS and CD pins. It reads many raw data frames, " +
                                "and compute the standard deviation of the data per row and per column.";
            }
            else if (p_SubType == (uint)OpenShortTestType.OpenShort_Line2Line)
            {
                m_XML_TestType = "OpenShort";
                m_XML_TestName = "Open Short - Line2Line";
                m_Type = "OpenShort\t: Open Short - Line2Line";
                m_Description = "Open Short Line to Line test is intended to check bad contact " + 
                                "on the CS and CD pins. It reads many raw data frames, and " + 
                                "compute the difference between rows and columns.";
            }
            else if (p_SubType == (uint)OpenShortTestType.OpenShort_Dot2Dot)
            {
                m_XML_TestType = "OpenShort";
                m_XML_TestName = "Open Short - Dot2Dot";
                m_Type = "OpenShort\t: Open Short - Dot2Dot";
                m_Description = "Open Short Dot to Dot test is intended to check bad contact " + 
                                "on the cells. It reads many raw data frames, and compute the " + 
                                "difference between cells by rows.";

            }
            else if (p_SubType == (uint)OpenShortTestType.OpenShort_DoubleDrive)
            {
                m_XML_TestType = "OpenShort";
                m_XML_TestName = "Open Short - Double Drive";
                m_Type = "OpenShort\t: Open Short - Double Drive";
                m_Description = "Open Short Double Drive test is intended to check bad contact " + 
                                "on the CD pins. It reads many raw data frames, and compute the " + 
                                "difference between fronts and ends by rows.";

            }
            else if (p_SubType == (uint)OpenShortTestType.OpenShort_DoubleDriveMultiple)
            {
                m_XML_TestType = "OpenShort";
                m_XML_TestName = "Open Short - Double Drive Multiple";
                m_Type = "OpenShort\t: Open Short - Double Drive Multiple";
                m_Description = "Open Short Double Drive test is intended to check bad contact " +
                                "on the CD pins. It reads many raw data frames, and compute the " +
                                "difference between fronts and ends by rows.";

            }


            // With the default m_StrValue, Execute reads 0 frames and raises that to 1. It uses
            // channel mode 0, draws no matrix, saves no raw data and uses method option 1.
            m_SubType = p_SubType;
            m_enConsole = true;
            m_enLog = true;
            m_LowLimit = 0;
            m_HighLimit = 0;
            m_StrValue = "0;0;0;0";
        }

        /// <summary>
        /// Allocates new golden arrays, 128 CS by 80 CD, all zero, and drops any earlier values.
        /// LoadGolden and OpenShortGolden call it before they fill the arrays.
        /// </summary>
        public void CreateGolden()
        {
            Module1.ConsoleShow("OpenShort::CreateGolden()");
            int i, j;
            int rowM1, colM1;
            rowM1 = 127;
            colM1 = 79;
            if (m_CooltouchDevice.ProtocolVersion == 2)
            {
                rowM1 = 127;
                colM1 = 79;
            }	// if ver=2

            m_CS_Golden_Avg = null;
            m_CS_Golden_Avg = new ushort[rowM1 + 1];
            m_CD_Golden_Avg = null;
            m_CD_Golden_Avg = new ushort[colM1 + 1];
            m_CS_Golden_Std = null;
            m_CS_Golden_Std = new ushort[rowM1 + 1];
            m_CD_Golden_Std = null;
            m_CD_Golden_Std = new ushort[colM1 + 1];
       
            m_Raw_Golden_Avg = null;
            m_Raw_Golden_Avg = new ushort[rowM1 + 1, colM1 + 1];
            m_Raw_Golden_Std = null;
            m_Raw_Golden_Std = new ushort[rowM1 + 1, colM1 + 1];

            for (i = 0; i < rowM1 + 1; i++)
            {
                m_CS_Golden_Avg[i] = 0;
                m_CS_Golden_Std[i] = 0;
            }
            for (j = 0; j < colM1 + 1; j++)
            {
                m_CD_Golden_Avg[j] = 0;
                m_CD_Golden_Std[j] = 0;
            }
            for (i = 0; i < rowM1 + 1; i++)
            {
                for (j = 0; j < colM1 + 1; j++)
                {
                    m_Raw_Golden_Avg[i, j] = 0;
                    m_Raw_Golden_Std[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Records the screen and panel sizes, replaces the bitmap and the drawing graphics, and
        /// fills the colour tables. It then rebuilds the device's full-screen window, sized to the
        /// screen and left hidden until show_matrix.
        /// </summary>
        public override void PrepareEnv(Panel BarTouches, Form myForm, int p_ScreenW, int p_ScreenH)
        {
            Module1.ConsoleShow("OpenShort::PrepareEnv()");
            ScreenWidth = p_ScreenW;
            ScreenHeight = p_ScreenH;

            touchWindowWidth = BarTouches.Width;
            touchWindowHeight = BarTouches.Height;
            m_BarTouches = new Panel();
            if (trackedTouchesImg != null)
                trackedTouchesImg.Dispose();
            if (trackedTouchesGfx != null)
                trackedTouchesGfx.Dispose();
            trackedTouchesImg = new Bitmap(BarTouches.Width, BarTouches.Height);
            // The graphics draw straight onto the BarTouches panel through CreateGraphics, not
            // onto trackedTouchesImg.
            trackedTouchesGfx = BarTouches.CreateGraphics();
            trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            myBasicColors = new Brush[10];
            myColors = new Brush[10];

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

            myColors[0] = Brushes.Blue;
            myColors[1] = Brushes.Teal;
            myColors[2] = Brushes.HotPink;
            myColors[3] = Brushes.Red;
            myColors[4] = Brushes.White;
            myColors[5] = Brushes.Lime;
            myColors[8] = Brushes.Yellow;

            // The full-screen window is rebuilt on each PrepareEnv call and replaces, and
            // disposes, any earlier one held by the device.
            if (m_CooltouchDevice.m_FullScreen != null)
                m_CooltouchDevice.m_FullScreen.Dispose();
            m_CooltouchDevice.m_FullScreen = new BriteFen.FullScreen(ScreenWidth, ScreenHeight, true, 3);
            trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            m_CooltouchDevice.m_FullScreen.Owner = myForm;

            m_CooltouchDevice.m_FullScreen.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.Height = ScreenHeight;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Height = ScreenHeight;

            m_CooltouchDevice.m_FullScreen.Hide();
        }

        /// <summary>
        /// Shows the full-screen window for drawing. Execute passes this method to DrawMatrix
        /// together with close_matrix.
        /// </summary>
        public void show_matrix()
        {
            Module1.ConsoleShow("OpenShort::show_matrix()");
            // close_matrix closes the window, and a WinForms form that has been shown is disposed
            // when closed. A second drawing therefore builds a new window here.
            if (m_CooltouchDevice.m_FullScreen.IsDisposed)
                m_CooltouchDevice.m_FullScreen = new BriteFen.FullScreen(ScreenWidth, ScreenHeight, true, 3);

            // The panel graphics made in PrepareEnv is disposed here, but not the window's own
            // when it shows again. From now on trackedTouchesGfx points at the full-screen
            // window's own graphics object.
            if (trackedTouchesGfx != null && trackedTouchesGfx != m_CooltouchDevice.m_FullScreen.trackedTouchesGfx)
                trackedTouchesGfx.Dispose();
            trackedTouchesGfx = m_CooltouchDevice.m_FullScreen.trackedTouchesGfx;

            m_CooltouchDevice.m_FullScreen.Show();
    		m_CooltouchDevice.m_FullScreen.BringToFront();
            m_CooltouchDevice.m_FullScreen.trackedTouchesGfx.Clear(Color.Empty);
            // The touch window size now follows the full-screen window instead of the panel
            // measured in PrepareEnv.
            touchWindowWidth = m_CooltouchDevice.m_FullScreen.Width;
            touchWindowHeight = m_CooltouchDevice.m_FullScreen.Height;
            trackedTouchesGfx.Clear(Color.Empty);
        }

        /// <summary>
        /// Closes the full-screen window unless it is already disposed, so calling this twice is
        /// harmless.
        /// </summary>
        public void close_matrix()
        {
            Module1.ConsoleShow("OpenShort::close_matrix()");
            if(m_CooltouchDevice.m_FullScreen.IsDisposed == false)
                m_CooltouchDevice.m_FullScreen.Close();
    	}

        /// <summary>
        /// Type 0 returns the mean and any other Type the standard deviation. Before CreateGolden
        /// it returns 0. An Index outside 0..127 throws IndexOutOfRangeException.
        /// </summary>
        public ushort get_CS_Golden(int Type, int Index)
        {
            ushort val;
            if (m_CS_Golden_Avg == null || m_CS_Golden_Std == null )
                return 0;
            if (Type == 0)
                val = m_CS_Golden_Avg[Index];
            else
                val = m_CS_Golden_Std[Index];
            return val;
        }

        public ushort get_CD_Golden(int Type, int Index)
        {
            ushort val;
            if (m_CD_Golden_Avg == null || m_CD_Golden_Std == null )
                return 0;
            if (Type == 0)
                val = m_CD_Golden_Avg[Index];
            else
                val = m_CD_Golden_Std[Index];
            return val;
        }


        /// <summary>
        /// Before CreateGolden the value is dropped silently. Type works as in get_CS_Golden.
        /// </summary>
        public void set_CS_Golden(int Type, int Index, ushort Value)
        {
            if (m_CS_Golden_Avg == null || m_CS_Golden_Std == null)
                return;
            if (Type == 0)
                m_CS_Golden_Avg[Index] = Value;
            else
                m_CS_Golden_Std[Index] = Value;
        }

        /// <summary>
        /// Same as set_CS_Golden, for the 80 CD entries.
        /// </summary>
        public void set_CD_Golden(int Type, int Index, ushort Value)
        {
            if (m_CD_Golden_Avg == null || m_CD_Golden_Std == null)
                return;
            if (Type == 0)
                m_CD_Golden_Avg[Index] = Value;
            else
                m_CD_Golden_Std[Index] = Value;
        }

        /// <summary>
        /// The CS index comes first. Judge passes (type, cs, cd) in that order, and LoadGolden and
        /// OpenShortGolden store in the same order.
        /// </summary>
        public ushort get_Raw_Golden(int Type, int IndexCS, int IndexCD)
        {
            ushort val;
            if (m_Raw_Golden_Avg == null || m_Raw_Golden_Std == null )
                return 0;
            if (Type == 0)
                val = m_Raw_Golden_Avg[IndexCS, IndexCD];
            else
                val = m_Raw_Golden_Std[IndexCS, IndexCD];
            return val;
        }

        public void set_Raw_Golden(int Type, int IndexCS, int IndexCD, ushort Value)
        {
            if (m_Raw_Golden_Avg == null || m_Raw_Golden_Std == null )
                return;
            if (Type == 0)
                m_Raw_Golden_Avg[IndexCS, IndexCD] = Value;
            else
                m_Raw_Golden_Std[IndexCS, IndexCD]= Value;
        }

        public string GoldenFilePath
        {
            get
            {
                return m_GoldenFilePath;
            }
            set
            {
                m_GoldenFilePath = value;
            }
        }

        /// <summary>
        /// Dispose OpenShort
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Releases the bitmap and the graphics held at this point, which may be the
            // full-screen window's after show_matrix. base.Dispose sits in finally, so it runs
            // even when one of those calls throws.
            if (disposing)
            {
                try
                {
                    if (trackedTouchesImg != null)
                        trackedTouchesImg.Dispose();
                    if (trackedTouchesGfx != null)
                        trackedTouchesGfx.Dispose();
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
        /// Reads the frames (m_StrValue "frames; channel mode; show matrix; save raw data[; method
        /// option]", 1 to 32 frames, 8 when unreadable) and judges the channel window: 0 / 1 each
        /// CS column's and CD row's mean / standard deviation within [Low Limit, High Limit], 10 /
        /// 11 within golden - Low Limit .. golden + High Limit, 20 / 21 each cell's over the frames
        /// likewise; 30 Line2Line, 31 Dot2Dot, 32 and 33 Double Drive (see Judge). m_ErrorMsg names
        /// the first failing channel.
        /// </summary>
        public override void Execute()
        {
            Module1.ConsoleShow("OpenShort::Execute()");
            // Split always returns at least one element, so fields[0] exists. Later fields may be
            // missing, and the length checks below give them defaults.
            String[] fields = m_StrValue.Split(new char[] { ';' });
            int nbOfFrames;

            ResetProgress(1, 14);
            m_ErrorCode = 0;
            m_ErrorMsg = "";
            SetProgress(1, 100);
            // Any positive CheckModel result goes to the open-device error. Zero or a negative
            // result runs the test.
            switch (CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    // Unreadable text gives 8 frames. The uint cast maps negative counts to huge
                    // values, so "-5" becomes 32, as "40" does. Only "0" reaches the raise to 1
                    // below.
                    if (!int.TryParse(fields[0], out nbOfFrames))
                        nbOfFrames = 8;
                    else
                        nbOfFrames = (int)Math.Min((uint)nbOfFrames, 32u);
                    if (nbOfFrames < 1)
                        nbOfFrames = 1;
                    if (fields.Length <= 1 || !int.TryParse(fields[1], out m_ChannelMode))
                        m_ChannelMode = 0;
                    if (fields.Length <= 2 || !int.TryParse(fields[2], out m_ShowMatrix))
                        m_ShowMatrix = 0;
                    if (fields.Length <= 3 || !int.TryParse(fields[3], out m_SaveTestRawdata))
                        m_SaveTestRawdata = 0;
                    // A missing, unreadable, zero or negative method option becomes 1.
                    if (fields.Length <= 4 || !int.TryParse(fields[4], out m_MethodOption) || m_MethodOption < 1)
                        m_MethodOption = 1;

                    // The window's Left and Right span CS channels, and its Top and Bottom span CD
                    // channels.
                    Rectangle window = MOD_ChannelWindow(m_ChannelMode);
                    // Golden values load only for subtypes 10 to 29. When loading fails, break
                    // skips reading and judging and keeps the message LoadGolden set.
                    if (m_SubType >= 10 && m_SubType < 30 && !LoadGolden(window))
                        break;
                    if (!ReadStats(nbOfFrames, window))
                    {
                        m_ErrorCode = (uint)ERROR_CODES.ERR_READ_IMAGE;
                        m_ErrorMsg = "Read Frame Error";
                        break;
                    }
                    // Only this line sets the pass or fail state. The break paths above leave
                    // m_TestState as it was.
                    m_TestState = Judge(window) ? t_TState.Pass : t_TState.Fail;
                    // The matrix is drawn after judging, and only when Show Matrix is nonzero.
                    if (m_ShowMatrix != 0)
                        DrawMatrix(window, show_matrix, close_matrix);
                    break;

                case 1:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                    m_ErrorMsg = "Open Device Error";
                    break;
            }
            // Every path, including the errors above, ends here, so the progress always completes.
            FullProgress();
        }

        /// <summary>
        /// Reads p_Frames frames (to m_LogContent with Save Raw Data) and takes the mean and
        /// standard deviation of each CS column, each CD row and each cell (m_CellAvg[cd][cs]) of
        /// p_Window over them. False when a frame can't be read.
        /// </summary>
        bool ReadStats(int p_Frames, Rectangle p_Window)
        {
            int[] min, max;
            // A null result means a frame couldn't be read. The statistics are then left as they
            // were before the call.
            int[][] frames = MOD_GetFrames(p_Frames);
            if (frames == null)
                return false;
            if (m_SaveTestRawdata != 0)
                m_LogContent += MOD_FramesText(frames);
            // true asks for statistics per CS column and false per CD row. The min and max outputs
            // are thrown away. Judge indexes the results by absolute channel number.
            MOD_ChannelStats(frames, p_Window, true, out m_CSAvg, out m_CSStd, out min, out max);
            MOD_ChannelStats(frames, p_Window, false, out m_CDAvg, out m_CDStd, out min, out max);
            m_CellAvg = new double[m_CDAvg.Length][];
            m_CellStd = new double[m_CDAvg.Length][];
            // Each window row is passed as a one-row rectangle, so the per-column statistics of
            // that row are the per-cell mean and deviation over the frames.
            for (int cd = p_Window.Top; cd < p_Window.Bottom; cd++)
                MOD_ChannelStats(frames, new Rectangle(p_Window.Left, cd, p_Window.Width, 1), true, out m_CellAvg[cd], out m_CellStd[cd], out min, out max);
            return true;
        }

        /// <summary>
        /// Judges the statistics of p_Window by the subtype, the values to m_Console. 30 Line2Line:
        /// neighbouring column means differ by at most CS Limit, row means by CD Limit (see
        /// PairLimit). 31 Dot2Dot: the same limits between each cell and the one before it in its
        /// row and in its column; fails when more cells than Dot Number Limit exceed them. 32
        /// Double Drive: per row, the mean of its first n cells (n = Method Option) against its
        /// last n within Limit, the outer rows within CD Edge Limit; 33 fails when more rows than
        /// Drive Number Limit exceed Limit.
        /// </summary>
        bool Judge(Rectangle p_Window)
        {
            int width = m_CooltouchDevice.FrameWidth;
            // Subtypes below 30 take the last digit, 0 for mean and 1 for deviation: 21 gives 1,
            // 10 gives 0. Subtypes from 30 up always use means.
            int type = m_SubType < 30 ? (int)m_SubType % 10 : 0;
            int cs, cd;
            ResetChecks();
            // Subtypes below 20, and 30, check columns and rows. Subtypes 20 to 29, and 31, check
            // cells. All others, including 32 and 33, take the Double Drive branch.
            if (m_SubType < 20 || m_SubType == 30)
            {
                double[] csValues = type == 1 ? m_CSStd : m_CSAvg;
                double[] cdValues = type == 1 ? m_CDStd : m_CDAvg;
                // The ArraySegments log only the window's part of each array.
                m_Console += MOD_ValuesLine(type == 1 ? "CS_STD" : "CS_AVG", new ArraySegment<double>(csValues, p_Window.Left, p_Window.Width))
                    + MOD_ValuesLine(type == 1 ? "CD_STD" : "CD_AVG", new ArraySegment<double>(cdValues, p_Window.Top, p_Window.Height));
                for (cs = p_Window.Left; cs < p_Window.Right; cs++)
                {
                    // Line2Line compares each column with the one before it, so a window from 0 to
                    // 80 gives 79 pairs, 0-1 through 78-79. The pairs ending at 1 and at 79 get
                    // the edge limit from PairLimit.
                    if (m_SubType != 30)
                        Check(InRange(csValues[cs], get_CS_Golden(type, cs)), "CS " + cs, new Rectangle(cs, p_Window.Top, 1, p_Window.Height));
                    else if (cs > p_Window.Left)
                        Check(Math.Abs(csValues[cs] - csValues[cs - 1]) <= PairLimit(true, cs, p_Window.Left, p_Window.Right - 1), "CS " + (cs - 1) + "-" + cs, new Rectangle(cs - 1, p_Window.Top, 2, p_Window.Height));
                }
                for (cd = p_Window.Top; cd < p_Window.Bottom; cd++)
                {
                    if (m_SubType != 30)
                        Check(InRange(cdValues[cd], get_CD_Golden(type, cd)), "CD " + cd, new Rectangle(p_Window.Left, cd, p_Window.Width, 1));
                    else if (cd > p_Window.Top)
                        Check(Math.Abs(cdValues[cd] - cdValues[cd - 1]) <= PairLimit(false, cd, p_Window.Top, p_Window.Bottom - 1), "CD " + (cd - 1) + "-" + cd, new Rectangle(p_Window.Left, cd - 1, p_Window.Width, 2));
                }
            }
            else if (m_SubType < 30 || m_SubType == 31)
            {
                double[][] cells = type == 1 ? m_CellStd : m_CellAvg;
                for (cd = p_Window.Top; cd < p_Window.Bottom; cd++)
                {
                    m_Console += MOD_ValuesLine("CD_" + cd, new ArraySegment<double>(cells[cd], p_Window.Left, p_Window.Width));
                    for (cs = p_Window.Left; cs < p_Window.Right; cs++)
                    {
                        Rectangle cell = new Rectangle(cs, cd, 1, 1);
                        // In Dot2Dot, each cell is first compared with its left neighbour. If that
                        // difference is too large, the cell fails once and the comparison with the
                        // cell above is skipped. Otherwise it is compared with the cell above,
                        // using the CD limits. The top-left cell of the window has neither
                        // neighbour and is never checked.
                        if (m_SubType < 30)
                            Check(InRange(cells[cd][cs], get_Raw_Golden(type, cs, cd)), "CS " + cs + " CD " + cd, cell);
                        else if (cs > p_Window.Left && Math.Abs(cells[cd][cs] - cells[cd][cs - 1]) > PairLimit(true, cs, p_Window.Left, p_Window.Right - 1))
                            Check(false, "CS " + (cs - 1) + "-" + cs + " CD " + cd, cell);
                        else if (cd > p_Window.Top)
                            Check(Math.Abs(cells[cd][cs] - cells[cd - 1][cs]) <= PairLimit(false, cd, p_Window.Top, p_Window.Bottom - 1), "CS " + cs + " CD " + (cd - 1) + "-" + cd, cell);
                    }
                }
            }
            else
            {
                // The array spans every CD channel, but only window rows are filled and logged;
                // the others stay 0.
                double[] diffs = new double[m_CDAvg.Length];
                for (cd = p_Window.Top; cd < p_Window.Bottom; cd++)
                {
                    // Example: with Method Option 2 and means 500, 502 at the start of a row and
                    // 480, 484 at its end, the row's difference is |501 - 482| = 19.
                    diffs[cd] = Math.Abs(new ArraySegment<double>(m_CellAvg[cd], p_Window.Left, m_MethodOption).Average()
                        - new ArraySegment<double>(m_CellAvg[cd], p_Window.Right - m_MethodOption, m_MethodOption).Average());
                    // Only subtype 32 gives the first and last window rows the CD Edge Limit.
                    // Subtype 33 judges every row against m_Limit.
                    bool edge = m_SubType == 32 && (cd == p_Window.Top || cd == p_Window.Bottom - 1);
                    Check(diffs[cd] <= (edge ? m_CDEdgeLimit : m_Limit), "CD " + cd, new Rectangle(p_Window.Left, cd, p_Window.Width, 1));
                }
                m_Console += MOD_ValuesLine("CD_DIFF", new ArraySegment<double>(diffs, p_Window.Top, p_Window.Height));
            }

            // Allowed failures are Dot Number Limit for 31, Drive Number Limit for 33, and 0
            // otherwise, so any single failure fails those. With Dot Number Limit 3, three failing
            // cells pass and four fail.
            if (m_FailCount <= (m_SubType == 31 ? m_DotNumLimit : m_SubType == 33 ? m_DriveNumLimit : 0))
                return true;
            m_ErrorMsg = "Open Short fail at " + m_FirstFail + " (" + m_FailCount + " over the limits)";
            return false;
        }

        /// <summary>
        /// Subtypes 0 and 1 take [Low Limit, High Limit]; the others golden - Low Limit .. golden
        /// + High Limit.
        /// </summary>
        bool InRange(double p_Value, double p_Golden)
        {
            // Below 10 the golden value is ignored and the limits are absolute.
            if (m_SubType < 10)
                return p_Value >= m_LowLimit && p_Value <= m_HighLimit;
            // Example: golden 500, Low Limit 30 and High Limit 40 accept 470 to 540, both ends
            // included.
            return p_Value >= p_Golden - m_LowLimit && p_Value <= p_Golden + m_HighLimit;
        }

        /// <summary>
        /// The limit between channel p_Channel and the one before it, in a window from p_First to
        /// p_Last: IC Edge Limit for a CS pair ending at IC Edge Channel 0, 1 or 2 (0: none), the
        /// CS or CD Edge Limit for the outer pairs, else the CS or CD Limit.
        /// </summary>
        int PairLimit(bool p_CS, int p_Channel, int p_First, int p_Last)
        {
            // The IC edge test comes first, so it beats the outer-pair rule. CD pairs never use
            // it.
            if (p_CS && (p_Channel == m_ICEdgeChannel0 || p_Channel == m_ICEdgeChannel1 || p_Channel == m_ICEdgeChannel2))
                return m_ICEdgeLimit;
            // With p_First 0 and p_Last 79, the pairs ending at 1 and at 79 are the outer ones.
            if (p_Channel == p_First + 1 || p_Channel == p_Last)
                return p_CS ? m_CSEdgeLimit : m_CDEdgeLimit;
            return p_CS ? m_CSLimit : m_CDLimit;
        }

        /// <summary>
        /// Reads the golden values of the subtype into CreateGolden's arrays from GoldenFilePath,
        /// by default the file that TestProgram.SaveGoldenFile writes: [OPEN_SHORT] for 10 and 11,
        /// the rows of p_Window in [RAW_AVG] and [RAW_STD] for 20 and 21. A missing file or key
        /// fails, naming the file.
        /// </summary>
        bool LoadGolden(Rectangle p_Window)
        {
            // The ?? operator replaces only a null path.
            string path = m_GoldenFilePath ?? Module1.AppendCurrentPath("ptool_golden_limit.ini");
            System.Collections.Generic.Dictionary<string, ushort[]> keys = new System.Collections.Generic.Dictionary<string, ushort[]>();
            // section holds the last header line exactly as written, brackets included. Keys
            // become header plus name, for example "[OPEN_SHORT]CS_AVG". A later duplicate key
            // replaces an earlier one.
            string section = "";
            // Clearing the arrays first stops values from an earlier load surviving into this one.
            CreateGolden();
            try
            {
                foreach (string line in System.IO.File.ReadAllLines(path))
                {
                    if (line.StartsWith("["))
                        section = line;
                    else if (line.Contains("="))
                        keys[section + line.Substring(0, line.IndexOf('='))] = Array.ConvertAll(line.Substring(line.IndexOf('=') + 1).Split(','), ushort.Parse);
                }
                for (int type = 0; type < 2; type++)
                {
                    string name = type == 0 ? "AVG" : "STD";
                    // The subtype test comes first in each loop condition, so subtypes 20 and up
                    // never look up [OPEN_SHORT]. Subtypes 10 and 11 need both the AVG and the STD
                    // keys even though only one is judged. More than 128 CS values throw out of
                    // range and fail the load.
                    for (int i = 0; m_SubType < 20 && i < keys["[OPEN_SHORT]CS_" + name].Length; i++)
                        set_CS_Golden(type, i, keys["[OPEN_SHORT]CS_" + name][i]);
                    for (int i = 0; m_SubType < 20 && i < keys["[OPEN_SHORT]CD_" + name].Length; i++)
                        set_CD_Golden(type, i, keys["[OPEN_SHORT]CD_" + name][i]);
                    // Only the window's rows are required, one key per row such as
                    // "[RAW_STD]CD_5". The values in each row are stored from CS 0 upward.
                    for (int cd = p_Window.Top; m_SubType >= 20 && cd < p_Window.Bottom; cd++)
                        for (int cs = 0; cs < keys["[RAW_" + name + "]CD_" + cd].Length; cs++)
                            set_Raw_Golden(type, cs, cd, keys["[RAW_" + name + "]CD_" + cd][cs]);
                }
                return true;
            }
            catch (Exception)
            {
                m_ErrorMsg = "Golden file missing or incomplete: " + path;
                return false;
            }
        }

        /// <summary>
        /// Golden values of the open/short test over 8 frames of the whole panel: the mean and
        /// standard deviation of each CS column, each CD row and each cell, also in m_Console.
        /// False when a frame can't be read.
        /// </summary>
        public bool OpenShortGolden()
        {
            Module1.ConsoleShow("OpenShort::OpenShortGolden()");
            // Channel mode 0 is used whatever m_ChannelMode holds. The loops below index from 0
            // across the window's width and height.
            Rectangle window = MOD_ChannelWindow(0);
            CreateGolden();
            if (!ReadStats(8, window))
                return false;
            for (int cs = 0; cs < window.Width; cs++)
            {
                // Math.Round rounds halves to even, so 500.5 is stored as 500 and 501.5 as 502.
                set_CS_Golden(0, cs, (ushort)Math.Round(m_CSAvg[cs]));
                set_CS_Golden(1, cs, (ushort)Math.Round(m_CSStd[cs]));
                for (int cd = 0; cd < window.Height; cd++)
                {
                    set_Raw_Golden(0, cs, cd, (ushort)Math.Round(m_CellAvg[cd][cs]));
                    set_Raw_Golden(1, cs, cd, (ushort)Math.Round(m_CellStd[cd][cs]));
                }
            }
            for (int cd = 0; cd < window.Height; cd++)
            {
                set_CD_Golden(0, cd, (ushort)Math.Round(m_CDAvg[cd]));
                set_CD_Golden(1, cd, (ushort)Math.Round(m_CDStd[cd]));
            }
            // The whole arrays are logged here, not just the window's part as Judge logs them.
            m_Console += MOD_ValuesLine("CS_AVG", m_CSAvg) + MOD_ValuesLine("CD_AVG", m_CDAvg) + MOD_ValuesLine("CS_STD", m_CSStd) + MOD_ValuesLine("CD_STD", m_CDStd);
            for (int cd = 0; cd < window.Height; cd++)
                m_Console += MOD_ValuesLine("RAW_AVG CD_" + cd, m_CellAvg[cd]) + MOD_ValuesLine("RAW_STD CD_" + cd, m_CellStd[cd]);
            return true;
        }
    }
}
