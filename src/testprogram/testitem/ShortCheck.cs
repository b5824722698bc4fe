using System;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.IO.Ports;
using System.Linq;

using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using BriteFen;
using System.IO;


namespace testprogram.testitem
{
   public partial class ShortCheck : TestItem
   {
        public System.Windows.Forms.Panel m_BarTouches;                   // Place Holder for touches
        int m_CdStartChannel = 0;

        int m_ChannelMode   = 0;
        int m_ShowMatrix    = 0;
        int m_Y0 = 0;
        int m_Y1 = 0;
        int m_THRESHOLD = 0;
        int m_FREHOPPING_ENABLE = 0;
        int m_FH_ENABLE = 0;
        int m_CAL_INIT = 0;
        int m_CAL_FRAMES = 0;
        int m_SELFTEST_ENABLE = 0;
        int m_AUTOCAL_GEN_CONF = 0;
        int m_GEN_CONF = 0;
        int m_TEST0 = 0;
        int m_FREQ_DIV = 0;
        int m_DAQ_CONF2 = 0;
        int m_DAQ_CONF3 = 0;
        int m_DAQ_CONF4 = 0;
        int m_DAQ_CONF6 = 0;
        int m_DAQ_CONF8 = 0;
        int m_DAQ_CONF9 = 0;
        int m_DAQ_CONF10 = 0;
        int m_DAQ_CONF11 = 0;
        int m_DAQ_CONF12 = 0;
        int m_DAQ_CONF13 = 0;
        int m_DAQ_CONF14 = 0;
        int m_DAQ_CONF15 = 0;
        int m_SampleChannel = 0;
        int m_SaveData2Log = 0;
        int m_BURSTNB = 0;
        int m_BURSTPOL  = 0;
        int m_USB_DBG_CFG  = 0;
        int m_CD_CHNSEL0  = 0;
        int m_CD_CHNSEL1  = 0;
        int m_CD_CHNSEL2  = 0;
        int m_CD_CHNSEL3 = 0;
        int m_CD_CHNSEL4 = 0;
        int m_CD_CHNSEL5 = 0;
        int m_CDLL_ON_DLY = 0;
        int m_CDLL_OFF_DLY = 0;
        int m_CDCK_ON_DLY = 0;
        int m_CDCK_OFF_DLY = 0;
        int m_CDOE_ON_DLY = 0;
        int m_CDOE_OFF_DLY = 0;
        int m_EXTENDED0 = 0;
        int m_EXTENDED1 = 0;
        int m_EXTENDED2 = 0;
        int m_EXTENDED3 = 0;
        int m_ST_LN_CS = 0;
        int m_SP_LN_CS = 0;
        int m_ST_LN_CD = 0;
        int m_SP_LN_CD = 0;
        int m_CS_CHNSEL0  = 0;
        int m_CS_CHNSEL1  = 0;
        int m_CS_CHNSEL2  = 0;
        int m_CS_CHNSEL3 = 0;
        int m_CS_CHNSEL4 = 0;
        int m_CS_CHNSEL5 = 0;
        int m_CS_CHNSEL_F = 0;
        int m_CS_CHNSEL_L = 0;
        int m_NbOfFrames = 0;
        int m_Boundary = 0;
        int m_DoCSCalibration = 0;
        int m_SaveTestRawdata = 0;


        int m_MaskThreshold = 0;

        //  case 2

        int m_TotemType = 0;
        int m_SaveTotemData = 0;


        double[] CD_avg;

        //  Method2 Parameters
        int m_nbOfCD;
        int m_CS_head;
        int m_CS_tail;
        int m_CD_head;
        int m_CD_tail;

        //  Method3 Parameters
        int m_edge_diff;
        int m_edge_ratio;

        // Method4 (for setup 3)
        int m_doubleLayer;

        // Method5 (for CS Average Window)
        int m_UseAverageWindow;
        int m_AverageWindowChannelSize;
        int m_AverageWindowEffectiveDiffLimit;

        bool m_DebugInterfaceWasOpen;

        int m_CS_StdFailCount;
        int m_CS_MeanFailCount;

        int m_lowLimit_1;
        int m_highLimit_1;
        int m_lowLimit_2;
        int m_highLimit_2;


        private Image trackedTouchesImg;
        private Graphics trackedTouchesGfx;
        private SolidBrush myBrush;

        private Brush[] myColors;
        private Brush[] myBasicColors;
        private Brush[] myLum75Colors;
        private Brush[] myFluoColors;
        private Brush[] myVivaciousColors;
        

        int touchWindowWidth;
        int touchWindowHeight;
        int touchPanelWidth;
        int touchPanelHeight;
        int ScreenWidth;
        int ScreenHeight;

        int m_SaturationBound = 0;
        int m_ShortTolerence = 0;
        int m_Ratio = 0;
        int m_CriteriaOption = 0;
        int m_Calibration = 0;
        int m_MarkFailArea = 0;

        int m_TP_Width;
        int m_TP_Height;


        /// <summary>
        /// The fields that keep parameter words during a test, in the order of the index tables
        /// of ShortCheckStd_Parameters_FwVersion_Before_2000 and _After_2000.
        /// </summary>
        static readonly string[] s_WordFields = {
            "m_THRESHOLD", "m_FREHOPPING_ENABLE", "m_FH_ENABLE", "m_CAL_INIT", "m_CAL_FRAMES", "m_SELFTEST_ENABLE",
            "m_AUTOCAL_GEN_CONF", "m_GEN_CONF", "m_TEST0", "m_FREQ_DIV", "m_DAQ_CONF2", "m_DAQ_CONF3", "m_DAQ_CONF4",
            "m_DAQ_CONF6", "m_DAQ_CONF8", "m_DAQ_CONF9", "m_DAQ_CONF10", "m_DAQ_CONF11", "m_DAQ_CONF12", "m_DAQ_CONF13",
            "m_DAQ_CONF14", "m_DAQ_CONF15", "m_BURSTNB", "m_BURSTPOL", "m_USB_DBG_CFG", "m_CD_CHNSEL0", "m_CD_CHNSEL1",
            "m_CD_CHNSEL2", "m_CD_CHNSEL3", "m_CD_CHNSEL4", "m_CD_CHNSEL5", "m_CDLL_ON_DLY", "m_CDLL_OFF_DLY",
            "m_CDCK_ON_DLY", "m_CDCK_OFF_DLY", "m_CDOE_ON_DLY", "m_CDOE_OFF_DLY", "m_EXTENDED0", "m_EXTENDED1",
            "m_EXTENDED2", "m_EXTENDED3", "m_ST_LN_CS", "m_SP_LN_CS", "m_ST_LN_CD", "m_SP_LN_CD", "m_CS_CHNSEL0",
            "m_CS_CHNSEL1", "m_CS_CHNSEL2", "m_CS_CHNSEL3", "m_CS_CHNSEL4", "m_CS_CHNSEL5", "m_CS_CHNSEL_F", "m_CS_CHNSEL_L" };

        /// <summary>
        /// Every constructor calls SetupDesc, and on any exception disposes this item before
        /// rethrowing, so a half-built item holds no resources.
        /// </summary>
        public ShortCheck(TestItem p_TestItem) : base(p_TestItem)
        {
            try
            {
                SetupDesc(p_TestItem.SubType);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public ShortCheck(UInt32 p_SubType, TestItem p_TestItem) : base(p_SubType, p_TestItem)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public ShortCheck(UInt32 p_SubType, int p_Position, string p_TestName, pelrevan.CooltouchDevice p_CooltouchDevice) : base(p_SubType, p_Position, p_TestName, p_CooltouchDevice)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public ShortCheck(UInt32 p_SubType, int p_Position, string p_TestName) : base(p_SubType, p_Position, p_TestName)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public ShortCheck(UInt32 p_SubType, int p_Position) : base(p_SubType, p_Position)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public ShortCheck(UInt32 p_SubType) : base(p_SubType)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                Dispose();
                throw;
            }
        }


        private void ReleaseResources()
        {
            trackedTouchesImg?.Dispose();
            trackedTouchesGfx?.Dispose();
        }

        public void SetupDesc(UInt32 p_SubType)
        {
            Module1.ConsoleShow("ShortCheck::SetupDesc()");

            if (p_SubType == 0)
            {
                // CS_check
                m_XML_TestType = "ShortCheck";
                // The XML test name serves as a key in saved test scripts, so changing it breaks
                // the match with existing files.
                m_XML_TestName = "Short Check - Std";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - Std";
                m_Description = "Short Check test is intended to check bad contact on the CS pins. It reads many raw data frames, and compute the standard deviation of the data per column.";
                m_LowLimit  = 10;
                m_HighLimit = 10;
                // Fields in order, as parsed by CS_check: frames; channel mode; show matrix;
                // sample channel; save to log; CS head; CS tail; low/high limit 1; low/high limit
                // 2; do calibration; save raw data; double layer.
                m_StrValue  = "1;0;0;90;0;0;0;10;10;10;10;1;0;0";
            }
            else if (p_SubType == 1)
            {
                // CD_check_4points
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - CD";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - CD";
                m_Description = "Short Check test is intended to check bad contact on the CD pins. It reads many raw data frames, and compute the averaged of the data per column.";
                m_LowLimit  = 0;
                m_HighLimit = 0;
                m_StrValue  =  "1;0;0;0;0;0;0;0;25;10;0;0";
            }
            else if (p_SubType == 2)
            {
                // Check_Totem_TM2D1
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - Check Totem for TM2.1";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - Check Totem for TM2.1";
                m_Description = "Short Check test is intended to check the Totem we expect for TM2.1.";
                m_LowLimit  = 0;
                m_HighLimit = 0;

                // last parameter is selection of totem type - 1 = "Small Totem"; 0 = "Full Totem"
                // last params before totem type is mask threshold
                m_StrValue  = "0;0;0;5000;0";  // {N Frames; SaveData2Log; SaveRawdata; MaskThreshold; SeletedTotem (Full|Small)}
            }
            else if (p_SubType == 3)
            {
                // Check_Totem_TM2D0
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - Check Totem for TM2.0";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - Check Totem for TM2.0";
                m_Description = "Short Check test is intended to check the Totem we expect for TM2.0.";
                m_LowLimit  = 0;
                m_HighLimit = 0;
                m_StrValue  = "0;0;0;5000";
            }
            else if (p_SubType == 5)
            {
                // Check_Totem_Slash
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - Check Slash Totem";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - Check Slash Totem";
                m_Description = "Short Check test is intended to check the Totem we expect for Slash Totem.";
                m_LowLimit  = 0;
                m_HighLimit = 0;
                m_StrValue  = "0;0;0;5000";
            }
            else if (p_SubType == 6)
            {
                // CS_CD_check_CrossShort
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - CS and CD cross short";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - CS and CD cross short";
                m_Description = "Short Check test is intended to check cross short between CS and CD.";
                m_LowLimit  = 0;
                m_StrValue  = "0;0";
            }
            else if (p_SubType == 7)
            {
                // CS_check_wh_HW_AverageWindow
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - Std Avg. Window";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - Std Avg. Window";
                m_Description = "Short Check test is intended to check bad contact on the CS pins. It reads many raw data frames, and group each average data of CS pins into subgroups, and judge the result.";
                m_LowLimit  = 90;
                m_HighLimit = 110;
                m_StrValue  = "1;0;0;0;16;1000"; // {No. of Frame; SaveData2Log; SaveRawdata; DoCalibration; ChannelSize; Diff}
            }
            else if (p_SubType == 8)
            {
                // CD_check_DisablePin
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - CD use Disable Pin";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - CD use Disable Pin";
                m_Description = "Short Check test is intended to check bad contact on the CD pins use Disable Pin. It reads many raw data frames, and compute the averaged of the data per Enable column.";
                m_LowLimit  = 130;
                m_HighLimit = 0;
                m_StrValue  = "65500;1;0;0;0;0;0";
            }
            else if (p_SubType == 9)
            {
                // CD_check_DisablePinMerge
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - CD use Disable Pin Merge";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - CD use Disable Pin Merge";
                m_Description = "Short Check test is intended to check bad contact on the CD pins use Disable Pin Merge. It reads many raw data frames, and compares rawdata by merging disable pin rawdata.";
                m_LowLimit  = 0;
                m_HighLimit = 0;
                m_StrValue  = "1;0;0;0;0";
            }
            else if (p_SubType == 10)
            {
                // CS_check_Ratio
                m_XML_TestType = "ShortCheck";
                m_XML_TestName = "Short Check - CS use Disable Pin(Ratio)";  //  do not change this string !!!
                m_Type = "ShortCheck\t: Short Check - CS use Disable Pin(Ratio)";
                m_Description = "Short Check test is intended to check bad contact on the CS pins use Disable Pin. It reads many raw data frames, and compute the averaged of the data per Enable column. And use ratio between original raw data and raw data use disable pin to do shortcheck.";
                m_LowLimit  = 1.5;
                m_HighLimit = 130;
                m_StrValue  = "0;1;0;0;1;0;0;0;0";
            }
            else
            {
                // customize subtype of Short Check
                m_SubType   = p_SubType;
                m_enConsole = true;
                m_enLog     = true;
                m_StrValue  = "1;0;0;90;0";
            }
        }

        public override void Execute()
        {
            Module1.ConsoleShow("ShortCheck::Execute()");

            if (m_SubType == 0)
            {
                // CS_check
                CS_check();
            }
            else if (m_SubType == 1)
            {
                // CD_check_4points
                CD_check_4points();
            }
            else if (m_SubType == 2)
            {
                // Check_Totem_TM2D1
                Check_Totem_TM2D1();
            }
            else if (m_SubType == 3)
            {
                // Check_Totem_TM2D0
                Check_Totem_TM2D0();
            }
            else if (m_SubType == 5)
            {
                // Check_Totem_Slash
                Check_Totem_Slash();
            }
            else if (m_SubType == 6)
            {
                // CS_CD_check_CrossShort
                CS_CD_check_CrossShort();
            }
            else if (m_SubType == 7)
            {
                // CS_check_wh_HW_AverageWindow
                CS_check_wh_HW_AverageWindow();
            }
            else if (m_SubType == 8)
            {
                // CD_check_DisablePin
                CD_check_DisablePin();
            }
            else if (m_SubType == 9)
            {
                // CD_check_DisablePinMerge
                CD_check_DisablePinMerge();
            }
            else if(m_SubType == 10)
            {
                // CS_check_Ratio
                CS_check_Ratio();
            }
        }

        public override void PrepareEnv(Panel BarTouches, Form myForm, int p_ScreenW, int p_ScreenH)
        {
            Module1.ConsoleShow("ShortCheck::PrepareEnv()");
            
            ScreenWidth  = p_ScreenW;
            ScreenHeight = p_ScreenH;
            
            // Save the dimensions of the current touch panel to use in offset later
            touchWindowWidth  = BarTouches.Width;
            touchWindowHeight = BarTouches.Height;
            
            // Need to assign this to something to get the graphics creation to work.
            m_BarTouches = new Panel();
            
            //  Setup the graphics for the current touch panel, releasing those of an earlier call
            trackedTouchesImg?.Dispose();
            trackedTouchesGfx?.Dispose();
            trackedTouchesImg = new Bitmap(BarTouches.Width, BarTouches.Height);
            // The Graphics comes from the live control rather than from trackedTouchesImg, so
            // drawing appears on screen directly and is lost when the control repaints.
            trackedTouchesGfx = BarTouches.CreateGraphics();
            trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            
            // color list for touches
            myBasicColors = new Brush[10];
            // Only slots 0 to 5 and 8 of myColors are filled. Slots 6, 7 and 9 stay null and must
            // not be used as brushes.
            myColors      = new Brush[10];
            myBasicColors[0] = Brushes.Red ;
            myBasicColors[1] = Brushes.Lime ;
            myBasicColors[2] = Brushes.SteelBlue ;
            myBasicColors[3] = Brushes.HotPink ;
            myBasicColors[4] = Brushes.Orange ;
            myBasicColors[5] = Brushes.White ;
            myBasicColors[6] = Brushes.LightGreen ;
            myBasicColors[7] = Brushes.Cyan ;
            myBasicColors[8] = Brushes.Yellow ;
            myBasicColors[9] = Brushes.Gray ;
            
            myColors[0] = Brushes.Blue ;
            myColors[1] = Brushes.Teal ;
            myColors[2] = Brushes.HotPink ;
            myColors[3] = Brushes.Red ;
            myColors[4] = Brushes.White ;
            myColors[5] = Brushes.Lime ;
            myColors[8] = Brushes.Yellow ;
            
            // A full-screen window is created here, in place of the earlier one, which is
            // disposed, and kept hidden until show_matrix. It is owned by myForm, so it stays
            // above that form.
            m_CooltouchDevice.m_FullScreen?.Dispose();
            m_CooltouchDevice.m_FullScreen = new FullScreen(ScreenWidth, ScreenHeight, true, 3);
            trackedTouchesGfx.SmoothingMode   = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            m_CooltouchDevice.m_FullScreen.Owner = myForm;
            m_CooltouchDevice.m_FullScreen.Width = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.Height = ScreenHeight;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Width  = ScreenWidth;
            m_CooltouchDevice.m_FullScreen.TrackedTouches.Height = ScreenHeight;
            m_CooltouchDevice.m_FullScreen.Hide();
        }

        public void show_matrix()
        {
            Module1.ConsoleShow("ShortCheck::show_matrix()");
            
            // Closing the matrix disposes the form, so it is recreated before each new show.
            if (m_CooltouchDevice.m_FullScreen.IsDisposed) m_CooltouchDevice.m_FullScreen = new FullScreen(ScreenWidth, ScreenHeight, true, 3);
            
            // The Graphics from PrepareEnv is released first (not the form's own when it shows
            // again), and drawing then targets the full-screen form's own Graphics.
            if (trackedTouchesGfx != m_CooltouchDevice.m_FullScreen.trackedTouchesGfx)
                trackedTouchesGfx?.Dispose();
            trackedTouchesGfx = m_CooltouchDevice.m_FullScreen.trackedTouchesGfx;
            m_CooltouchDevice.m_FullScreen.Show();
            m_CooltouchDevice.m_FullScreen.BringToFront();
            m_CooltouchDevice.m_FullScreen.trackedTouchesGfx.Clear(System.Drawing.Color.Empty);
            // After the switch, the window size reflects the full screen, so later scaling uses
            // these dimensions.
            touchWindowWidth  = m_CooltouchDevice.m_FullScreen.Width;
            touchWindowHeight = m_CooltouchDevice.m_FullScreen.Height;
            trackedTouchesGfx.Clear(Color.Empty);
        }


        public void close_matrix()
        {
            Module1.ConsoleShow("ShortCheck::close_matrix()");
            
            // The check avoids calling Close on a form that has already been disposed.
            if (!m_CooltouchDevice.m_FullScreen.IsDisposed)
                m_CooltouchDevice.m_FullScreen.Close();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Setup5Params(
          [MarshalAs(UnmanagedType.U1)] bool DebugValue, 
          int FlashSize)
        {
            Module1.ConsoleShow("ShortCheck::Setup5Params()");

            // Only the low 12 bits of firmwareId are compared. Example: 0x17D4 & 0xFFF = 0x7D4 =
            // 2004, which takes the 2000-and-later path.
            if((m_CooltouchDevice.firmwareId & 0xFFF) < 2000 )
                return ShortCheckStd_Parameters_FwVersion_Before_2000(DebugValue, FlashSize);
            else
                return ShortCheckStd_Parameters_FwVersion_After_2000(DebugValue, FlashSize);
        }


        public void CS_check()
        {
            String[] fields = null;

            ResetProgress(1, 14);
            m_ErrorCode = 0;
            m_ErrorMsg = "";

            SetProgress(1, 100);
            // CheckModel() > 0 maps to case 1, the device open error 1001. Because the switch only
            // ever yields 0 or 1, the default branch and its 1008 code are not reached from this
            // switch.
            switch(CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    fields = StrValue.Split(new char[] { ';' });

                    // An unparsable frame count falls back to 8. A parsed value is cast to uint
                    // before Min, so a negative number becomes a large unsigned value and clamps
                    // to 32 instead of going below 1. Range after the next check: 1..32.
                    if (!int.TryParse(fields[0], out m_NbOfFrames))
                        m_NbOfFrames = 8;
                    else
                        m_NbOfFrames = (int)Math.Min((uint)m_NbOfFrames, 32u);
                    // Only 0 reaches this check, because negatives were already clamped to 32
                    // above.
                    if (m_NbOfFrames < 1)
                        m_NbOfFrames = 1;

                    // Each field after the first is optional. A missing or unparsable field gets
                    // the default on its line, so short strings such as older parameter sets still
                    // run.
                    if (fields.Length <= 1 || !int.TryParse(fields[1], out m_ChannelMode))
                        m_ChannelMode = 0;
                    if (fields.Length <= 2 || !int.TryParse(fields[2], out m_ShowMatrix))
                        m_ShowMatrix = 0;
                    if (fields.Length <= 3 || !int.TryParse(fields[3], out m_SampleChannel))
                        m_SampleChannel = 90;
                    // The sample channel value is clamped to the range 10..100, with 90 used when
                    // it is absent.
                    if (m_SampleChannel < 10)
                        m_SampleChannel = 10;
                    else if (m_SampleChannel > 100)
                        m_SampleChannel = 100;
                    if (fields.Length <= 4 || !int.TryParse(fields[4], out m_SaveData2Log))
                        m_SaveData2Log = 0;
                    if (fields.Length <= 5 || !int.TryParse(fields[5], out m_CS_head))
                        m_CS_head = 0;
                    if (fields.Length <= 6 || !int.TryParse(fields[6], out m_CS_tail))
                        m_CS_tail = 0;
                    if (fields.Length <= 7 || !int.TryParse(fields[7], out m_lowLimit_1))
                        m_lowLimit_1 = 0;
                    if (fields.Length <= 8 || !int.TryParse(fields[8], out m_highLimit_1))
                        m_highLimit_1 = 10;
                    if (fields.Length <= 9 || !int.TryParse(fields[9], out m_lowLimit_2))
                        m_lowLimit_2 = 10;
                    if (fields.Length <= 10 || !int.TryParse(fields[10], out m_highLimit_2))
                        m_highLimit_2 = 10;
                    if (fields.Length <= 11 || !int.TryParse(fields[11], out m_DoCSCalibration))
                        m_DoCSCalibration = 1;
                    if (fields.Length <= 12 || !int.TryParse(fields[12], out m_SaveTestRawdata))
                        m_SaveTestRawdata = 0;
                    if (fields.Length <= 13 || !int.TryParse(fields[13], out m_doubleLayer))
                        m_doubleLayer = 0;

                    // Zero selects the hardware path, and any other value selects the path without
                    // it.
                    if (m_doubleLayer == 0)
                        CS_check_wh_HW();
                    else
                        CS_check_wo_HW();

                    // Calibration runs after the check, so the check measures the panel as it is.
                    // It runs by default when field 11 is absent.
                    if (m_DoCSCalibration != 0)
                    {
                        SetRichText("Start calibration ...", true);
                        StartCalibration();
                    }
                    FullProgress();
                    break;

                case 1:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                    m_ErrorMsg = "Open Device Error";
                    FullProgress();
                    break;

                default:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT;
                    m_ErrorMsg = "Not support this model";
                    FullProgress();
                    break;
            }
        }

        public string CD_checkValid(int cd_index, int threshold, int diff, int ratio)
        {
            string result = "Succ";

            // Edge lookups mirror at the ends: with no previous line, the value two lines ahead
            // stands in, and with no line two ahead, the previous one stands in. The caller must
            // keep cd_index + 1 below m_nbOfCD, or nextAvg reads past the array, and m_nbOfCD must
            // be at least 3 so the mirrored indexes exist.
            int prevAvg  = (cd_index - 1 < 0) ? (int)CD_avg[cd_index + 2] : (int)CD_avg[cd_index - 1];
            int curAvg   = (int)CD_avg[cd_index];
            int nextAvg  = (int)CD_avg[cd_index + 1];
            int afterAvg = (cd_index + 2 >= m_nbOfCD) ? (int)CD_avg[cd_index - 1] : (int)CD_avg[cd_index + 2];

            // leftDiff is the step up into this line and rightDiff the step down after the next
            // line. A flag needs leftDiff > 0 and rightDiff < 0, a rise then a fall.
            int leftDiff  = curAvg - prevAvg;
            int rightDiff = afterAvg - nextAvg;
            // Example: prev 100, cur 160, next 158, after 98 gives leftDiff 60, rightDiff -60,
            // edgeDiff 120, avgDiff 2 and edgeRatio 1, a symmetric bump across two lines.
            int edgeDiff  = Module1.abs(rightDiff - leftDiff);

            // 11 is the ratio used when both diffs are zero. Then leftDiff > 0 fails, so nothing
            // is flagged however the ratio limit is set.
            int edgeRatio = 11;
            // The larger magnitude is divided by the smaller using integer division, so the ratio
            // is at least 1 and truncates, for example 70/30 = 2. The zero checks keep the divisor
            // from being zero.
            if (Module1.abs(leftDiff) > Module1.abs(rightDiff) && rightDiff != 0)
                edgeRatio = Module1.abs(leftDiff) / Module1.abs(rightDiff);
            else if (leftDiff != 0)
                edgeRatio = Module1.abs(rightDiff) / Module1.abs(leftDiff);

            int avgDiff = Module1.abs(curAvg - nextAvg);
            // All five conditions must hold: a large edge step, almost equal averages on the two
            // middle lines, steps of similar size, and rise-then-fall polarity. Any string other
            // than "Succ" means this line failed.
            if (edgeDiff > threshold && avgDiff < diff && edgeRatio < ratio && leftDiff > 0 && rightDiff < 0)
            {
                result = " Diff = " + edgeDiff.ToString() + "(" + threshold.ToString() + ")"
                       + " AVG_diff = " + avgDiff.ToString() + "(" + diff.ToString() + ")"
                       + " Ratio = " + edgeRatio.ToString() + " (" + ratio.ToString() + ")";
            }

            return result;
        }

        public void Check_Totem_CD_Short(int row, int column, int nbOfCD, int nbOfCS, UInt16[] CD_failed_line, UInt16[] resultImg)
        {
            // A neighbour three columns away is checked diagonally on the rows above and below.
            // hasLeft and hasRight keep the column index inside the row of nbOfCS cells.
            bool hasLeft  = column - 3 >= 0;
            bool hasRight = column + 3 < nbOfCS;

            if (row - 1 >= 0)
            {
                // resultImg is row-major with nbOfCS cells per row, so a cell's index is row *
                // nbOfCS + column. CD_failed_line must hold at least nbOfCD entries.
                int upperRow = (row - 1) * nbOfCS;
                if ((hasLeft && resultImg[upperRow + (column - 3)] == 1) || (hasRight && resultImg[upperRow + (column + 3)] == 1))
                {
                    // Both CD lines next to the hit are marked, because a short between two lines
                    // affects both. Marks only ever go from 0 to 1 here.
                    CD_failed_line[row] = 1;
                    CD_failed_line[row - 1] = 1;
                }
            }

            if (row + 1 < nbOfCD)
            {
                int lowerRow = (row + 1) * nbOfCS;
                if ((hasLeft && resultImg[lowerRow + (column - 3)] == 1) || (hasRight && resultImg[lowerRow + (column + 3)] == 1))
                {
                    CD_failed_line[row] = 1;
                    CD_failed_line[row + 1] = 1;
                }
            }
        }

        public void Check_Totem_TM2D1()
        {
            String[] fields = null;

            ResetProgress(1, 14);
            m_ErrorCode = 0;
            m_ErrorMsg = "";

            SetProgress(1, 100);
            switch(CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    fields = StrValue.Split(new char[] { ';' });

                    // Split always returns at least one element, so this guard always passes. An
                    // empty string fails TryParse and falls back to 8 frames.
                    if (fields.Length > 0)
                    {
                        if (!int.TryParse(fields[0], out m_NbOfFrames))
                            m_NbOfFrames = 8;
                        else
                            m_NbOfFrames = (int)Math.Min((uint)m_NbOfFrames, 32u);
                    }
                    if (m_NbOfFrames < 1)
                        m_NbOfFrames = 1;

                    if (fields.Length <= 1 || !int.TryParse(fields[1], out m_SaveData2Log))
                        m_SaveData2Log = 0;
                    if (fields.Length <= 2 || !int.TryParse(fields[2], out m_SaveTestRawdata))
                        m_SaveTestRawdata = 0;
                    if (fields.Length <= 3 || !int.TryParse(fields[3], out m_MaskThreshold))
                        m_MaskThreshold = 0;
                    if (fields.Length <= 4 || !int.TryParse(fields[4], out m_TotemType))
                        m_TotemType = 0;

                    // Totem type 0 means the full totem, and any other value means the smaller
                    // one, matching the last field of the default string.
                    if (m_TotemType == 0)
                        Check_Totem_TM2D1_FullChannel();
                    else
                        Check_Totem_TM2D1_SmallerScale();

                    SetProgress(1, 100);
                    FullProgress();
                    break;

                case 1:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                    m_ErrorMsg = "Open Device Error";
                    FullProgress();
                    break;

                default:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT;
                    m_ErrorMsg = "Not support this model";
                    FullProgress();
                    break;
            }
        }

        public void Check_Totem_TM2D0()
        {
            String[] fields = null;

            ResetProgress(1, 14);
            m_ErrorCode = 0;
            m_ErrorMsg = "";

            SetProgress(1, 100);
            switch(CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    fields = StrValue.Split(new char[] { ';' });

                    if (fields.Length > 0)
                    {
                        if (!int.TryParse(fields[0], out m_NbOfFrames))
                            m_NbOfFrames = 8;
                        else
                            m_NbOfFrames = (int)Math.Min((uint)m_NbOfFrames, 32u);
                    }
                    if (m_NbOfFrames < 1)
                        m_NbOfFrames = 1;

                    if (fields.Length <= 1 || !int.TryParse(fields[1], out m_SaveData2Log))
                        m_SaveData2Log = 0;
                    if (fields.Length <= 2 || !int.TryParse(fields[2], out m_SaveTestRawdata))
                        m_SaveTestRawdata = 0;
                    if (fields.Length <= 3 || !int.TryParse(fields[3], out m_MaskThreshold))
                        m_MaskThreshold = 0;

                    Check_Totem_TM2D0_FullChannel();

                    SetProgress(1, 100);
                    FullProgress();
                    break;

                case 1:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                    m_ErrorMsg = "Open Device Error";
                    FullProgress();
                    break;

                default:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_DEVICE_NOT_SUPPORT;
                    m_ErrorMsg = "Not support this model";
                    FullProgress();
                    break;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReadTotemScriptFile(FileStream fileStream, ref string errorMsg, ref UInt16[] totemImg)
        {
            Module1.ConsoleShow("ShortCheck::ReadTotemScriptFile()");

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver keeps the loaded pattern file from fetching external DTDs or
            // entities.
            xmlDoc.XmlResolver = null;
            int nbOfCD = 1;
            int nbOfCS = 1;

            try
            {
                // A stream that cannot be read is reported as "File Not Found" rather than an
                // exception.
                if (!fileStream.CanRead)
                {
                    errorMsg = "File Not Found";
                    return false;
                }

                xmlDoc.Load(fileStream);
                XmlElement root = xmlDoc.DocumentElement;
                XmlNode header = root.SelectSingleNode("TotemHeader");
                // The counts are parsed as UInt16, so each must be between 0 and 65535. Larger
                // values, negative values or a missing node throw, and that exception's message
                // comes back through errorMsg.
                nbOfCS = Convert.ToUInt16(header.SelectSingleNode("NumberOfCS").InnerText);
                nbOfCD = Convert.ToUInt16(header.SelectSingleNode("NumberOfCD").InnerText);
                // totemImg is only replaced after the header parses. On an early failure the
                // caller's array is left as it was.
                totemImg = new UInt16[nbOfCD * nbOfCS];

                // Each listed cell is set to 1 and every other cell stays 0. Duplicate cells just
                // set the same flag again.
                XmlNodeList cells = root.SelectNodes("Totem/Cell");
                foreach (XmlNode cell in cells)
                {
                    int cdIndex = Convert.ToInt32(cell.SelectSingleNode("CD_Index").InnerText);
                    int csIndex = Convert.ToInt32(cell.SelectSingleNode("CS_Index").InnerText);
                    // The indexes are not checked against the header counts, so an out-of-range
                    // cell throws IndexOutOfRange, which is caught and returns false with a partly
                    // filled image.
                    totemImg[cdIndex * nbOfCS + csIndex] = 1;
                }

                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return false;
            }
        }

        public void CD_check_DisablePin()
        {
        }

        /// <summary>
        /// This attribute lets cleanup run even when native device code has corrupted process
        /// state.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    // base.Dispose runs in finally, so base resources are released even if local
                    // cleanup throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// CS_check with Double Layer off: the frames read between Setup5Params(true, …), which
        /// keeps the parameter words, and Setup5Params(false, …), which writes them back; the
        /// columns judged with Low Limit 1 and High Limit 1.
        /// </summary>
        public void CS_check_wh_HW()
        {
            Module1.ConsoleShow("ShortCheck::CS_check_wh_HW()");
            int[][] frames = ReadFramesWithHW();
            if (frames != null)
                CheckColumns(frames, m_lowLimit_1, m_highLimit_1);
        }

        /// <summary>
        /// CS_check with Double Layer on: the columns judged with Low Limit 2 and High Limit 2.
        /// </summary>
        public void CS_check_wo_HW()
        {
            Module1.ConsoleShow("ShortCheck::CS_check_wo_HW()");
            int[][] frames = ReadFrames(m_NbOfFrames);
            if (frames != null)
                CheckColumns(frames, m_lowLimit_2, m_highLimit_2);
        }

        /// <summary>
        /// Fields: frames; save to log; save raw data; do calibration; channel size; diff. With
        /// CS_check_wh_HW's set-up, the column means of the panel in groups of Channel Size
        /// columns: a column fails when its mean is outside Low Limit .. High Limit % of its
        /// group's mean and more than Diff from it. Then the calibration, with Do Calibration.
        /// </summary>
        public void CS_check_wh_HW_AverageWindow()
        {
            Module1.ConsoleShow("ShortCheck::CS_check_wh_HW_AverageWindow()");
            double[] mean, std;
            int[] min, max;
            string[] fields = Begin(0);
            if (fields == null)
                return;
            m_UseAverageWindow = 1;
            m_SaveData2Log = Field(fields, 1, 0);
            m_SaveTestRawdata = Field(fields, 2, 0);
            m_DoCSCalibration = Field(fields, 3, 0);
            m_AverageWindowChannelSize = Field(fields, 4, 16);
            m_AverageWindowEffectiveDiffLimit = Field(fields, 5, 1000);

            int[][] frames = ReadFramesWithHW();
            if (frames != null)
            {
                MOD_ChannelStats(frames, MOD_ChannelWindow(0), true, out mean, out std, out min, out max);
                Values("CS_AVG", mean);
                ResetChecks();
                for (int first = 0; first < mean.Length; first += m_AverageWindowChannelSize)
                {
                    int size = Math.Min(m_AverageWindowChannelSize, mean.Length - first);
                    double group = new ArraySegment<double>(mean, first, size).Average();
                    for (int cs = first; cs < first + size; cs++)
                        Check((mean[cs] >= group * m_LowLimit / 100 && mean[cs] <= group * m_HighLimit / 100)
                            || Math.Abs(mean[cs] - group) <= m_AverageWindowEffectiveDiffLimit, "CS " + cs, Rectangle.Empty);
                }
                Verdict(0);
            }
            Calibrate();
            FullProgress();
        }

        /// <summary>
        /// Fields: frames; channel mode; show matrix; save to log; CD head; CD tail; CS head; CS
        /// tail; edge diff; edge ratio; (unread); save raw data. CD_avg holds the mean of each row
        /// CD Head..CD Tail over CS Head..CS Tail of the channel window; a row whose
        /// CD_checkValid(edge diff, High Limit, edge ratio) is not "Succ" fails, logged with it.
        /// </summary>
        public void CD_check_4points()
        {
            Module1.ConsoleShow("ShortCheck::CD_check_4points()");
            double[] mean, std;
            int[] min, max;
            string[] fields = Begin(0);
            if (fields == null)
                return;
            m_ChannelMode = Field(fields, 1, 0);
            m_ShowMatrix = Field(fields, 2, 0);
            m_SaveData2Log = Field(fields, 3, 0);
            m_CD_head = Field(fields, 4, 0);
            m_CD_tail = Field(fields, 5, 0);
            m_CS_head = Field(fields, 6, 0);
            m_CS_tail = Field(fields, 7, 0);
            m_edge_diff = Field(fields, 8, 25);
            m_edge_ratio = Field(fields, 9, 10);
            m_SaveTestRawdata = Field(fields, 11, 0);

            Rectangle window = Rectangle.Intersect(MOD_ChannelWindow(m_ChannelMode), Rectangle.FromLTRB(m_CS_head, m_CD_head,
                LastChannel(m_CS_tail, m_CooltouchDevice.FrameWidth) + 1, LastChannel(m_CD_tail, m_CooltouchDevice.FrameHeight) + 1));
            int[][] frames = ReadFrames(m_NbOfFrames);
            if (frames != null)
            {
                MOD_ChannelStats(frames, window, false, out mean, out std, out min, out max);
                CD_avg = new ArraySegment<double>(mean, window.Top, window.Height).ToArray();
                m_nbOfCD = CD_avg.Length;
                Values("CD_AVG", CD_avg);
                ResetChecks();
                for (int i = 0; i + 1 < m_nbOfCD; i++)
                {
                    string result = CD_checkValid(i, m_edge_diff, (int)m_HighLimit, m_edge_ratio);
                    if (result != "Succ")
                        m_LogContent += "CD " + (window.Top + i) + result + Environment.NewLine;
                    Check(result == "Succ", "CD " + (window.Top + i), new Rectangle(window.Left, window.Top + i, window.Width, 1));
                }
                Verdict(0);
                if (m_ShowMatrix != 0)
                    DrawMatrix(window, show_matrix, close_matrix);
            }
            FullProgress();
        }

        /// <summary>
        /// Fields: frames; save to log; save raw data; mask threshold. The totem check of the
        /// file Check_Totem_Slash.totem.
        /// </summary>
        public void Check_Totem_Slash()
        {
            Module1.ConsoleShow("ShortCheck::Check_Totem_Slash()");
            string[] fields = Begin(0);
            if (fields == null)
                return;
            m_SaveData2Log = Field(fields, 1, 0);
            m_SaveTestRawdata = Field(fields, 2, 0);
            m_MaskThreshold = Field(fields, 3, 0);
            CheckTotem("Check_Totem_Slash", true);
            FullProgress();
        }

        /// <summary>
        /// Fields: frames; save to log. A cell whose mean over the frames is at or above Low Limit
        /// is a short between its CS and CD lines.
        /// </summary>
        public void CS_CD_check_CrossShort()
        {
            Module1.ConsoleShow("ShortCheck::CS_CD_check_CrossShort()");
            int width = m_CooltouchDevice.FrameWidth;
            string[] fields = Begin(0);
            if (fields == null)
                return;
            m_SaveData2Log = Field(fields, 1, 0);

            double[] cells = CellMeans(ReadFrames(m_NbOfFrames));
            if (cells != null)
            {
                ResetChecks();
                for (int i = 0; i < cells.Length; i++)
                    Check(cells[i] < m_LowLimit, "CS " + (i % width) + " CD " + (i / width), Rectangle.Empty);
                RowValues(cells, cells.Length);
                Verdict(0);
            }
            FullProgress();
        }

        /// <summary>
        /// Fields: frames; save to log; cell limit; save raw data; count limit. The frames with the
        /// odd CD lines off and with the even ones off, merged (each gives its enabled rows),
        /// against the frames with all lines on: fails when more cells than Count Limit differ by
        /// more than Cell Limit. All lines are on again at the end.
        /// </summary>
        public void CD_check_DisablePinMerge()
        {
            Module1.ConsoleShow("ShortCheck::CD_check_DisablePinMerge()");
            int width = m_CooltouchDevice.FrameWidth;
            string[] fields = Begin(0);
            if (fields == null)
                return;
            m_SaveData2Log = Field(fields, 1, 0);
            int cellLimit = Field(fields, 2, 0);
            m_SaveTestRawdata = Field(fields, 3, 0);
            int countLimit = Field(fields, 4, 0);

            OpenDebugInterface();
            double[] allOn = PinMeans(0, false);
            double[] evenOn = allOn == null ? null : PinMeans(3, false);
            double[] oddOn = evenOn == null ? null : PinMeans(4, false);
            m_CooltouchDevice.SetDisablePin(m_CooltouchDevice.m_HidTouch, 0);
            RestoreDebugInterface();
            if (oddOn != null)
            {
                ResetChecks();
                for (int i = 0; i < allOn.Length; i++)
                {
                    double merged = i / width % 2 == 0 ? evenOn[i] : oddOn[i];
                    Check(Math.Abs(merged - allOn[i]) <= cellLimit, "CS " + (i % width) + " CD " + (i / width), Rectangle.Empty);
                    allOn[i] -= merged;
                }
                RowValues(allOn, allOn.Length);
                Verdict(countLimit);
            }
            FullProgress();
        }

        /// <summary>
        /// Fields: (unread); frames; save to log; save raw data; do calibration; (rest unread).
        /// Each column's mean with all lines on over its mean with its neighbours off (the odd CS
        /// lines off for an even column, the even ones for an odd one) must not exceed Low Limit
        /// (a short), and its mean must reach High Limit (an open). All lines are on again at the
        /// end; then the calibration, with Do Calibration.
        /// </summary>
        public void CS_check_Ratio()
        {
            Module1.ConsoleShow("ShortCheck::CS_check_Ratio()");
            string[] fields = Begin(1);
            if (fields == null)
                return;
            m_SaveData2Log = Field(fields, 2, 0);
            m_SaveTestRawdata = Field(fields, 3, 0);
            m_DoCSCalibration = Field(fields, 4, 1);

            OpenDebugInterface();
            double[] allOn = PinMeans(0, true);
            double[] evenOn = allOn == null ? null : PinMeans(1, true);
            double[] oddOn = evenOn == null ? null : PinMeans(2, true);
            m_CooltouchDevice.SetDisablePin(m_CooltouchDevice.m_HidTouch, 0);
            RestoreDebugInterface();
            if (oddOn != null)
            {
                double[] ratio = new double[allOn.Length];
                ResetChecks();
                for (int cs = 0; cs < allOn.Length; cs++)
                {
                    ratio[cs] = allOn[cs] / (cs % 2 == 0 ? evenOn[cs] : oddOn[cs]);
                    Check(ratio[cs] <= m_LowLimit && allOn[cs] >= m_HighLimit, "CS " + cs, Rectangle.Empty);
                }
                Values("CS_AVG", allOn);
                Values("CS_RATIO", ratio);
                Verdict(0);
            }
            Calibrate();
            FullProgress();
        }

        public void Check_Totem_TM2D1_FullChannel()
        {
            Module1.ConsoleShow("ShortCheck::Check_Totem_TM2D1_FullChannel()");
            CheckTotem("Check_Totem_TM2D1_FullChannel", true);
        }

        public void Check_Totem_TM2D1_SmallerScale()
        {
            Module1.ConsoleShow("ShortCheck::Check_Totem_TM2D1_SmallerScale()");
            CheckTotem("Check_Totem_TM2D1_SmallerScale", false);
        }

        public void Check_Totem_TM2D0_FullChannel()
        {
            Module1.ConsoleShow("ShortCheck::Check_Totem_TM2D0_FullChannel()");
            CheckTotem("Check_Totem_TM2D0_FullChannel", true);
        }

        /// <summary>
        /// As TestProgram.DoPreTest: starts a full calibration (0xA2, 0xFF) and asks each second,
        /// for 30 s at most, whether it goes on; a timeout fails the item.
        /// </summary>
        public void StartCalibration()
        {
            Module1.ConsoleShow("ShortCheck::StartCalibration()");
            int timeout = 0;
            m_CooltouchDevice.ControllerSendCommand(m_CooltouchDevice.m_HidTouch, pelrevan.CooltouchDevice.CMD_CALIBRATION, 0xFF);
            Module1.Sleep(1000);
            while (m_CooltouchDevice.CalibrationOnGoing() != 0 && timeout < 30)
            {
                timeout++;
                Module1.Sleep(1000);
            }
            if (timeout >= 30)
            {
                m_TestState = t_TState.Fail;
                m_ErrorCode = (uint)ERROR_CODES.ERR_CALIBRATION_TIMEOUT;
                m_ErrorMsg = "Calibration is timeout";
            }
        }

        /// <summary>
        /// Firmware before 2000: with DebugValue, keeps the parameter words in the fields of
        /// s_WordFields; without, writes the fields back to them. True when done. FlashSize is
        /// not read.
        /// </summary>
        public bool ShortCheckStd_Parameters_FwVersion_Before_2000(bool DebugValue, int FlashSize)
        {
            Module1.ConsoleShow("ShortCheck::ShortCheckStd_Parameters_FwVersion_Before_2000()");
            // The word of each field of s_WordFields, from XMLS.SHORTCHECK_BEFORE_2000 on.
            int[] index = { 24, 25, 26, 27, 28, 29, (int)XMLS.AUTOCAL_GEN_CONF, (int)XMLS.GEN_CONF, 30, 31, 32, 33, 34, 35,
                36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62,
                63, 64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74 };
            return ParameterWords(DebugValue, index);
        }

        /// <summary>
        /// Firmware from 2000 on: as ShortCheckStd_Parameters_FwVersion_Before_2000, with the
        /// words in their places for it.
        /// </summary>
        public bool ShortCheckStd_Parameters_FwVersion_After_2000(bool DebugValue, int FlashSize)
        {
            Module1.ConsoleShow("ShortCheck::ShortCheckStd_Parameters_FwVersion_After_2000()");
            // The word of each field of s_WordFields, from XMLS.SHORTCHECK_AFTER_2000 on.
            int[] index = { 75, 76, 77, 78, 79, 80, (int)XMLS.AUTOCAL_GEN_CONF, (int)XMLS.GEN_CONF, 81, 82, 83, 84, 85, 86,
                87, 88, 89, 90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110,
                111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 123, 124, 125 };
            return ParameterWords(DebugValue, index);
        }

        /// <summary>
        /// With p_Keep, reads the running parameter block and keeps word p_Index[i] in the field
        /// s_WordFields[i]; else writes each field back to its word. True when done; else
        /// MOD_AccessParameters has set the error.
        /// </summary>
        bool ParameterWords(bool p_Keep, int[] p_Index)
        {
            System.Reflection.FieldInfo[] fields = Array.ConvertAll(s_WordFields,
                name => typeof(ShortCheck).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance));
            if (!p_Keep)
            {
                return MOD_AccessParameters(false, () =>
                {
                    for (int i = 0; i < fields.Length; i++)
                        MOD_SetUInt16(p_Index[i], (ushort)(int)fields[i].GetValue(this));
                }) == 100;
            }
            if (MOD_AccessParameters(false, null) != 100)
                return false;
            for (int i = 0; i < fields.Length; i++)
                fields[i].SetValue(this, (int)MOD_GetUInt16(p_Index[i]));
            return true;
        }

        /// <summary>
        /// What each routine that Execute calls does first, as CS_check: the progress, the error
        /// cleared, 1001 without a device (null then), else the fields of m_StrValue, the frames
        /// (1 to 32, 8 when unreadable) taken from field p_Frames.
        /// </summary>
        string[] Begin(int p_Frames)
        {
            ResetProgress(1, 14);
            m_ErrorCode = 0;
            m_ErrorMsg = "";
            SetProgress(1, 100);
            if (CheckModel() > 0)
            {
                m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                m_ErrorMsg = "Open Device Error";
                FullProgress();
                return null;
            }
            string[] fields = StrValue.Split(new char[] { ';' });
            if (fields.Length <= p_Frames || !int.TryParse(fields[p_Frames], out m_NbOfFrames))
                m_NbOfFrames = 8;
            else
                m_NbOfFrames = (int)Math.Min((uint)m_NbOfFrames, 32u);
            if (m_NbOfFrames < 1)
                m_NbOfFrames = 1;
            return fields;
        }

        /// <summary>
        /// Field p_Index of p_Fields as a number; p_Default when it is missing or unreadable.
        /// </summary>
        static int Field(string[] p_Fields, int p_Index, int p_Default)
        {
            int value;
            return p_Index < p_Fields.Length && int.TryParse(p_Fields[p_Index], out value) ? value : p_Default;
        }

        /// <summary>
        /// A CS or CD tail of 0 or past the p_Count channels of the panel means its last channel.
        /// </summary>
        static int LastChannel(int p_Tail, int p_Count)
        {
            return p_Tail == 0 || p_Tail >= p_Count ? p_Count - 1 : p_Tail;
        }

        /// <summary>
        /// Opens the debug interface for a routine's reads if it is closed;
        /// RestoreDebugInterface closes it after them unless it was open (m_DebugInterfaceWasOpen).
        /// </summary>
        void OpenDebugInterface()
        {
            m_DebugInterfaceWasOpen = m_CooltouchDevice.DebugInterfaceOpen;
            if (!m_DebugInterfaceWasOpen)
                m_CooltouchDevice.ControllerStartDebugInterface();
        }

        void RestoreDebugInterface()
        {
            if (!m_DebugInterfaceWasOpen)
                m_CooltouchDevice.ControllerStopDebugInterface();
        }

        /// <summary>
        /// Reads p_Count frames (to m_LogContent with Save Raw Data); null, with the error set,
        /// when a frame can't be read.
        /// </summary>
        int[][] ReadFrames(int p_Count)
        {
            int[][] frames = MOD_GetFrames(p_Count);
            if (frames == null)
            {
                m_ErrorCode = (uint)ERROR_CODES.ERR_READ_IMAGE;
                m_ErrorMsg = "Read Frame Error";
            }
            else if (m_SaveTestRawdata != 0)
                m_LogContent += MOD_FramesText(frames);
            return frames;
        }

        /// <summary>
        /// CS_check_wh_HW's set-up: the frames read between Setup5Params(true, …) and
        /// Setup5Params(false, …); null, with the error set, when the words can't be kept or
        /// written back, or a frame can't be read.
        /// </summary>
        int[][] ReadFramesWithHW()
        {
            int[][] frames = null;
            if (Setup5Params(true, 0))
            {
                frames = ReadFrames(m_NbOfFrames);
                if (!Setup5Params(false, 0))
                    frames = null;
            }
            return frames;
        }

        /// <summary>
        /// Each cell's mean over p_Frames; null when they are.
        /// </summary>
        static double[] CellMeans(int[][] p_Frames)
        {
            if (p_Frames == null)
                return null;
            double[] cells = new double[p_Frames[0].Length];
            foreach (int[] frame in p_Frames)
                for (int i = 0; i < cells.Length; i++)
                    cells[i] += (double)frame[i] / p_Frames.Length;
            return cells;
        }

        /// <summary>
        /// With the disable pins set to p_Code (see the framing comment of the stand-in), the
        /// mean of each column (p_Columns) or cell over the frames; null, with the error set,
        /// when the pins can't be set or a frame read.
        /// </summary>
        double[] PinMeans(ushort p_Code, bool p_Columns)
        {
            double[] mean, std;
            int[] min, max;
            if (m_CooltouchDevice.SetDisablePin(m_CooltouchDevice.m_HidTouch, p_Code) != 0)
            {
                m_ErrorMsg = "Set Disable Pin Error";
                return null;
            }
            int[][] frames = ReadFrames(m_NbOfFrames);
            if (frames == null || !p_Columns)
                return CellMeans(frames);
            MOD_ChannelStats(frames, MOD_ChannelWindow(0), true, out mean, out std, out min, out max);
            return mean;
        }

        /// <summary>
        /// Per column CS Head..CS Tail of the channel window, over the middle Sample Channel % of
        /// its rows: the standard deviation within [p_Low, p_High] (m_CS_StdFailCount counts the
        /// columns outside) and the mean from Low Limit % below to High Limit % above the median
        /// column mean (m_CS_MeanFailCount counts the columns outside); the matrix shown with Show
        /// Matrix.
        /// </summary>
        void CheckColumns(int[][] p_Frames, int p_Low, int p_High)
        {
            double[] mean, std;
            int[] min, max;
            Rectangle window = Rectangle.Intersect(MOD_ChannelWindow(m_ChannelMode),
                Rectangle.FromLTRB(m_CS_head, 0, LastChannel(m_CS_tail, m_CooltouchDevice.FrameWidth) + 1, m_CooltouchDevice.FrameHeight));
            int rows = Math.Max(1, window.Height * m_SampleChannel / 100);
            window = new Rectangle(window.Left, window.Top + (window.Height - rows) / 2, window.Width, rows);
            MOD_ChannelStats(p_Frames, window, true, out mean, out std, out min, out max);
            double[] sorted = new ArraySegment<double>(mean, window.Left, window.Width).OrderBy(value => value).ToArray();
            double median = (sorted[(sorted.Length - 1) / 2] + sorted[sorted.Length / 2]) / 2;
            Values("CS_AVG", new ArraySegment<double>(mean, window.Left, window.Width));
            Values("CS_STD", new ArraySegment<double>(std, window.Left, window.Width));
            m_CS_StdFailCount = m_CS_MeanFailCount = 0;
            ResetChecks();
            for (int cs = window.Left; cs < window.Right; cs++)
            {
                bool stdOk = std[cs] >= p_Low && std[cs] <= p_High;
                bool meanOk = mean[cs] >= median * (1 - m_LowLimit / 100) && mean[cs] <= median * (1 + m_HighLimit / 100);
                m_CS_StdFailCount += stdOk ? 0 : 1;
                m_CS_MeanFailCount += meanOk ? 0 : 1;
                Check(stdOk && meanOk, "CS " + cs, new Rectangle(cs, window.Top, 1, window.Height));
            }
            Verdict(0);
            if (m_ShowMatrix != 0)
                DrawMatrix(window, show_matrix, close_matrix);
        }

        /// <summary>
        /// Reads the totem file p_Name.totem (XML) of the program's folder (ReadTotemScriptFile);
        /// with p_Full its size must be the panel's, else its cells are compared with the panel's
        /// from the first channel on. A cell is on when its mean over the frames less the reference
        /// exceeds Mask Threshold; a cell that is not as the totem has it is 1 in resultImg, and
        /// Check_Totem_CD_Short marks the CD lines of a short. A mismatch fails, naming the first
        /// one and the marked lines; a missing or unreadable file fails, naming it.
        /// </summary>
        void CheckTotem(string p_Name, bool p_Full)
        {
            string path = Module1.AppendCurrentPath(p_Name + ".totem");
            string errorMsg = "File Not Found";
            UInt16[] totemImg = null;
            int width = m_CooltouchDevice.FrameWidth;
            int panel = width * m_CooltouchDevice.FrameHeight;
            bool read = File.Exists(path);
            if (read)
            {
                using (FileStream file = File.OpenRead(path))
                    read = ReadTotemScriptFile(file, ref errorMsg, ref totemImg);
            }
            if (read && (p_Full ? totemImg.Length != panel : totemImg.Length > panel))
            {
                read = false;
                errorMsg = "not the size of the panel";
            }
            if (!read)
            {
                m_ErrorMsg = "Totem file " + path + ": " + errorMsg;
                return;
            }

            OpenDebugInterface();
            double[] cells = CellMeans(ReadFrames(m_NbOfFrames));
            MOD_SetImageSrc((int)SHOW_TOUCH_DATA_TYPE.REFERENCE_DATA, true);
            int[][] reference = MOD_GetFrames(1);
            MOD_SetImageSrc((int)SHOW_TOUCH_DATA_TYPE.PROCESSING_DATA, true);
            RestoreDebugInterface();
            if (cells == null || reference == null)
            {
                m_ErrorCode = (uint)ERROR_CODES.ERR_READ_IMAGE;
                m_ErrorMsg = "Read Frame Error";
                return;
            }

            int nbOfCD = (totemImg.Length + width - 1) / width;
            UInt16[] resultImg = new UInt16[nbOfCD * width];
            UInt16[] CD_failed_line = new UInt16[nbOfCD];
            for (int i = 0; i < totemImg.Length; i++)
            {
                cells[i] -= reference[0][i];
                if ((cells[i] > m_MaskThreshold) != (totemImg[i] == 1))
                    resultImg[i] = 1;
            }
            ResetChecks();
            for (int i = 0; i < totemImg.Length; i++)
            {
                if (resultImg[i] == 1)
                    Check_Totem_CD_Short(i / width, i % width, nbOfCD, width, CD_failed_line, resultImg);
                Check(resultImg[i] == 0, "CS " + (i % width) + " CD " + (i / width), Rectangle.Empty);
            }
            RowValues(cells, totemImg.Length);
            if (!Verdict(0) && CD_failed_line.Contains((UInt16)1))
                m_ErrorMsg += "; CD short at " + string.Join(", ", Enumerable.Range(0, nbOfCD).Where(cd => CD_failed_line[cd] == 1).Select(cd => "CD " + cd));
        }

        /// <summary>
        /// With Do Calibration, the calibration, as CS_check has it.
        /// </summary>
        void Calibrate()
        {
            if (m_DoCSCalibration == 0)
                return;
            SetRichText("Start calibration ...", true);
            StartCalibration();
        }

        /// <summary>
        /// A line of channel values to m_Console, and with Save Data to Log to m_LogContent.
        /// </summary>
        void Values(string p_Key, System.Collections.Generic.IEnumerable<double> p_Values)
        {
            string line = MOD_ValuesLine(p_Key, p_Values);
            m_Console += line;
            if (m_SaveData2Log != 0)
                m_LogContent += line;
        }

        /// <summary>
        /// The first p_Count cell values as Values lines, one a CD row.
        /// </summary>
        void RowValues(double[] p_Cells, int p_Count)
        {
            int width = m_CooltouchDevice.FrameWidth;
            for (int cd = 0; cd * width < p_Count; cd++)
                Values("CD_" + cd, new ArraySegment<double>(p_Cells, cd * width, Math.Min(width, p_Count - cd * width)));
        }

        /// <summary>
        /// Passes with at most p_Allowed failures counted, else names the first in m_ErrorMsg.
        /// </summary>
        bool Verdict(int p_Allowed)
        {
            m_TestState = m_FailCount <= p_Allowed ? t_TState.Pass : t_TState.Fail;
            if (m_TestState == t_TState.Fail)
                m_ErrorMsg = "Short Check fail at " + m_FirstFail + " (" + m_FailCount + " over the limits)";
            return m_TestState == t_TState.Pass;
        }
   }
}
