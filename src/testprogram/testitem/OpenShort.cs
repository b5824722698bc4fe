using System;
using System.Windows.Forms;
using System.Drawing;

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
        ushort[] m_CS_Golden_Avg;
        ushort[] m_CD_Golden_Avg;
        ushort[] m_CS_Golden_Std;
        ushort[] m_CD_Golden_Std;

        ushort[,] m_Raw_Golden_Avg;
        ushort[,] m_Raw_Golden_Std;

        string m_GoldenFilePath;
        int m_ChannelMode, m_ShowMatrix;

        Image trackedTouchesImg;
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

        int m_SaveTestRawdata;

        int m_MethodOption;


        /// <summary>
        /// Constructor
        /// </summary>
        public OpenShort(TestItem p_TestItem)
            : base(p_TestItem)
        {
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


            m_SubType = p_SubType;
            m_enConsole = true;
            m_enLog = true;
            m_LowLimit = 0;
            m_HighLimit = 0;
            m_StrValue = "0;0;0;0";
        }

        /// <summary>
        /// Allocates zeroed golden reference arrays: 128 CS rows and 80 CD columns, plus a 128 x 80
        /// raw matrix for both average and standard deviation. Both branches give the same sizes,
        /// so protocol version 2 changes nothing. Calling this again discards earlier golden data.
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

            // New ushort arrays already start at zero; these loops only restate that.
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
        /// Takes the size of the given panel for the touch window, draws straight onto that panel,
        /// and builds a hidden full-screen matrix window at the screen size, owned by myForm.
        /// </summary>
        public override void PrepareEnv(Panel BarTouches, Form myForm, int p_ScreenW, int p_ScreenH)
        {
            Module1.ConsoleShow("OpenShort::PrepareEnv()");
            ScreenWidth = p_ScreenW;
            ScreenHeight = p_ScreenH;

            touchWindowWidth = (int)BarTouches.Width;
            touchWindowHeight = (int)BarTouches.Height;
            // The m_BarTouches field gets a fresh empty Panel, not the BarTouches argument; all
            // drawing here goes to the argument.
            m_BarTouches = new Panel();
            trackedTouchesImg = new Bitmap(BarTouches.Width, BarTouches.Height);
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

            // Slots 6, 7 and 9 of myColors are not assigned, so they stay null; code that indexes
            // this array must avoid them.
            myColors[0] = Brushes.Blue;
            myColors[1] = Brushes.Teal;
            myColors[2] = Brushes.HotPink;
            myColors[3] = Brushes.Red;
            myColors[4] = Brushes.White;
            myColors[5] = Brushes.Lime;
            myColors[8] = Brushes.Yellow;

            // The full-screen window is rebuilt on each PrepareEnv call and replaces any earlier
            // one held by the device.
            m_CooltouchDevice.m_FullScreen = new BriteFen.FullScreen(ScreenWidth, ScreenHeight, true, 3);
            trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            m_CooltouchDevice.m_FullScreen.Owner = myForm;

            m_CooltouchDevice.m_FullScreen.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.Height = ScreenHeight;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Height = ScreenHeight;

            // Kept hidden until show_matrix is called.
            m_CooltouchDevice.m_FullScreen.Hide();
        }

        /// <summary>
        /// Brings up the full-screen matrix window. It first recreates the window if it was closed,
        /// because close_matrix disposes it. Drawing then moves to that window's graphics.
        /// </summary>
        public void show_matrix()
        {
            Module1.ConsoleShow("OpenShort::show_matrix()");
            if (m_CooltouchDevice.m_FullScreen.IsDisposed)
                m_CooltouchDevice.m_FullScreen = new BriteFen.FullScreen(ScreenWidth, ScreenHeight, true, 3);

            // The panel graphics made in PrepareEnv is disposed here. From now on
            // trackedTouchesGfx points at the full-screen window's own graphics object.
            if (trackedTouchesGfx != null)
                trackedTouchesGfx.Dispose();
            trackedTouchesGfx = m_CooltouchDevice.m_FullScreen.trackedTouchesGfx;

            m_CooltouchDevice.m_FullScreen.Show();
    		m_CooltouchDevice.m_FullScreen.BringToFront();
            m_CooltouchDevice.m_FullScreen.trackedTouchesGfx.Clear(Color.Empty);
            // The touch window size switches to the full-screen window, so later drawing is scaled
            // to the screen and not to the panel.
            touchWindowWidth = m_CooltouchDevice.m_FullScreen.Width;
            touchWindowHeight = m_CooltouchDevice.m_FullScreen.Height;
            trackedTouchesGfx.Clear(Color.Empty);
        }

        public void close_matrix()
        {
            Module1.ConsoleShow("OpenShort::close_matrix()");
            // Closing disposes the window; show_matrix then recreates it when needed.
            if(m_CooltouchDevice.m_FullScreen.IsDisposed == false)
                m_CooltouchDevice.m_FullScreen.Close();
    	}

        /// <summary>
        /// Type 0 reads the average, any other value reads the standard deviation. Returns 0 when
        /// CreateGolden has not run yet. Index must be within 0..127, otherwise the array throws.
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

        /// <summary>
        /// Type 0 reads the average, any other value reads the standard deviation. Returns 0 before
        /// CreateGolden. Index must be within 0..79.
        /// </summary>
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
        /// Does nothing when the golden arrays have not been created yet. Type 0 writes the
        /// average, any other value writes the standard deviation.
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
        /// Does nothing before CreateGolden. Type 0 writes the average, any other value the
        /// standard deviation. Index must be within 0..79.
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
        /// IndexCS ranges over 0..127 and IndexCD over 0..79. Returns 0 before CreateGolden. Type 0
        /// reads the average, any other value the standard deviation.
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

        /// <summary>
        /// Does nothing before CreateGolden. Indices follow the same ranges as get_Raw_Golden.
        /// </summary>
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
        protected override void Dispose(bool a)
        {
            // Managed clean-up: the finally block makes sure base.Dispose(true) runs.
            if (a)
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

        public bool OpenShortGolden()
        {
            throw new NotImplementedException();
        }
    }
}
