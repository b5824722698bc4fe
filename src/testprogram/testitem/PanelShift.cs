using System;
using System.Windows.Forms;
using System.Drawing;
using pelrevan;
using testprogram;
using BriteFen;

namespace testprogram.testitem
{
    public partial class PanelShift : TestItem
    {
        // For shifting
        public Point[] m_TargetedXY;   // Expected touch XY
        /// <summary>
        /// Filled only at index 0 in the four-corner mode: each corner's computed touch is written
        /// there, one spot at a time.
        /// </summary>
        public Point[] m_ReceivedXY;   // Real touch XY
        /// <summary>
        /// One row per calibration point, column 0 for X and column 1 for Y. computeCoefficients
        /// reads rows 0 to RasterPoint-1 on the same 0..32767 scale as the targets.
        /// </summary>
        public double[,] m_AveragedXY; // Average touch values in each calibration point
        // For affine
        public Single m_A00, m_A01, m_A10, m_A11;
        /// <summary>
        /// Offsets stored in panel units and clamped to the Int16 range in computeCoefficients.
        /// </summary>
        public Int16 m_B0, m_B1;
        /// <summary>
        /// Rotation in degrees, taken as atan(A10 / A11).
        /// </summary>
        public Single m_Angle;
        public UInt16 m_TouchesReceived;
        public UInt16 m_SpotIndex;          // Calibration tracked points index
        /// <summary>
        /// SetupDesc sets this to 300. startSequence leaves its wait loop once this many touches
        /// have arrived for the current spot.
        /// </summary>
        public UInt16 m_NbOfTouchPerSpot;   // Number of touch input that will be tracked per each calibration points
        /// <summary>
        /// Seconds to wait for the first touch on spots after the first. Zero means wait with no
        /// time limit.
        /// </summary>
        public UInt32 m_PrepareTime;
        public UInt16 m_AutoNext;
        public string m_PointTxtFile;
        public Boolean m_Exp2mm;

        private FullScreen m_FullScreen;
        private PSEdgeForm m_PSEdgeForm;
        private Boolean m_SequenceFinished;
        private Boolean m_TestCanceled;
        private IntPtr m_WindowHandle;                  // System Main window object handle
        private String m_Message;     // Warning message
        private int m_TP_Width;
        private int m_TP_Height;

        /// <summary>
        /// Constructor, make clone test item
        /// </summary>
        /// <param name="p_TestItem">Target test item to be copyed</param>
        public PanelShift(TestItem p_TestItem)
            : base(p_TestItem)
        {

            try
            {
                this.SetupDesc(p_TestItem.SubType);
            }
            catch
            {
                // Release whatever the base constructor acquired before passing the setup failure
                // on to the caller.
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor, make clone test item
        /// </summary>
        /// <param name="p_SubType">Test item type</param>
        /// <param name="p_TestItem">Target test item to be copyed</param>
        public PanelShift(UInt32 p_SubType, TestItem p_TestItem)
            : base(p_SubType, p_TestItem)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PanelShift(UInt32 p_SubType, Int32 p_Position, string p_TestName, CooltouchDevice p_SelsatiaDevice, IntPtr p_WindowHandle)
            : base(p_SubType, p_Position, p_TestName, p_SelsatiaDevice)
        {

            try
            {
                this.m_WindowHandle = p_WindowHandle;
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PanelShift(UInt32 p_SubType, Int32 p_Position, string p_TestName, CooltouchDevice p_SelsatiaDevice)
            : base(p_SubType, p_Position, p_TestName, p_SelsatiaDevice)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PanelShift(UInt32 p_SubType, Int32 p_Position, string p_TestName)
            : base(p_SubType, p_Position, p_TestName)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PanelShift(UInt32 p_SubType, Int32 p_Position)
            : base(p_SubType, p_Position)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PanelShift(UInt32 p_SubType)
            : base(p_SubType)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Dispose/Finalize this instance
        /// </summary>
        /// <param name="disposing">Flag: Indicates whether this method has been called by Dispose() [true] or the destructor [false].</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions] // Possible error code: 0xc0000005
        protected override void Dispose(bool disposing)
        {
            if (disposing){
                try
                {
                    // The full-screen form is only released on an explicit Dispose. The finalizer
                    // path leaves managed objects alone.
                    if (this.m_FullScreen != null)
                        this.m_FullScreen.Dispose();
                }
                finally {
                    base.Dispose(true);
                }
            } else
                base.Dispose(false);
        }

        /// <summary>
        /// Setup description data
        /// </summary>
        public void SetupDesc(UInt32 p_SubType)
        {
            Module1.ConsoleShow("PanelShift::SetupDesc()");
            
            this.m_XML_TestType = "PanelShift";
            // SubType selects the mode. 0 measures touches, 1 takes entered corner values, 2
            // inverts stored coefficients, and any other value measures and writes to flash.
            if (p_SubType == 0)
            {
                this.m_XML_TestName = "Measure Spots";
                this.m_Type = "Panel Shift\t: Measure Spots";
                this.m_Description = "Measure Spots test is intended to measure a possible shift between the display panel and the touch panel. Results will be displayed, and written to the device RAM.";
            }
            else if (p_SubType == 1)
            {
                this.m_XML_TestName = "Measure Edge Corner";
                this.m_Type = "Panel Shift\t: Measure Edge Corner";
                this.m_Description = "Measure Edge Corner test is intended to compute four edge corner between the display panel and the touch panel. Results will be displayed, and written to the device RAM.";
            }
            else if (p_SubType == 2)
            {
                this.m_XML_TestName = "Inverse Edge Corner";
                this.m_Type = "Panel Shift\t: Inverse Edge Corner";
                this.m_Description = "Inverse Edge Corner test is intended to inverse CALIBRATION_A[n], CALIBRATION_B[n] to four edge corner values.";
            }
            else
            {
                this.m_XML_TestName = "Panel Shift";
                this.m_Type = "Panel Shift\t: Measure, apply, and write to flash";
                this.m_Description = "Panel Shift test is intended to measure a possible shift between the display panel and the touch panel. Results will be displayed, written to the device RAM, and in the flash.";
            }

            // Default parameter string, semicolon separated. The fields are read again in
            // startSequence and computeCoefficients.
            this.m_StrValue = "0;0";
            this.m_SubType = p_SubType;

            this.m_enConsole = true;
            this.m_enLog = true;
            this.m_NbOfTouchPerSpot = 300;
        }

        //----------------------------------------------------
        // Function Definition
        //----------------------------------------------------
        /// <summary>
        /// Function entry point
        /// </summary>
        public override void Execute()
        {
            Module1.ConsoleShow("PanelShift::Execute()");

            // Initialization
            this.ResetProgress(1, 14);
            m_ErrorCode = 0;
            m_ErrorMsg = "";
            SetProgress(1, 100);

            // Check controller
            if (this.CheckModel() > 0)
            {
                // Open Device Error
                m_ErrorCode = 1001;
                m_ErrorMsg = "Open Device Error";
                this.FullProgress();
            }
            else
            {
                // Succeed
                // Start debug interface
                m_CooltouchDevice.DebugInterfaceOpen = false;   // Force debug interface start mode
                // The flag is cleared on the line above, so this always reads false and the debug
                // interface is always stopped at the end.
                Boolean PrevDebugInterfaceOpen = m_CooltouchDevice.DebugInterfaceOpen;
                m_CooltouchDevice.ControllerStartDebugInterface();                 // Start debug interface mode

                raise_EventStartRun(this, EventArgs.Empty);

                Module1.Sleep(200);
                if (m_SubType == 2)
                {
                    this.SetRichText("Inverse Edge Corner from Flash ...", true);
                    m_Result = InverseEdge();
                }
                else
                {
                    if (m_SubType == 1)
                        this.SetRichText("Compute Edge Corner and Write to Flash ...", true);
                    else
                        this.SetRichText("Measure spot and Write to Flash ...", true);
                    m_Result = MeasureSpot();
                }

                // Only a method result of exactly 100 counts as a pass.
                if (m_Result == 100)
                    m_TestState = t_TState.STATE_PASS;
                else
                    m_TestState = t_TState.STATE_FAIL;

                // The result is cleared once it has been turned into the test state.
                m_Result = 0;

                // Stop debug interface
                if (PrevDebugInterfaceOpen == false)
                    m_CooltouchDevice.ControllerStopDebugInterface();

                this.FullProgress();

                raise_EventStopRun(this, EventArgs.Empty);
            }
            
        }

        private void startSequence(UInt16 p_SpotIndex)
        {
            Module1.ConsoleShow("PanelShift::startSequence()");
            UInt16 RasterSpots = 0;
            Int32 EndTime;
            Boolean bFinish;
            string[] mySetting;
            string[] mySetting2;
            string temp = null;
            float dX = 0, dY = 0;

            RasterSpots = 0;
            m_AutoNext = 0;
            m_PrepareTime = 0;
            m_PointTxtFile = "0";
            m_Exp2mm = false;

            // In SubType 0 the fields are spot-set code, prepare seconds and auto-next. Any other
            // SubType uses four corner spots, with the fields point file name and an expand flag.
            if (m_SubType == 0)
            {
                if (m_StrValue.Length > 0)
                {
                    temp = m_StrValue;
                    mySetting = temp.Split(';');
                    if ((mySetting.Length > 0) && (mySetting[0].Length > 0))
                        RasterSpots = (UInt16)(Convert.ToInt16(mySetting[0]));
                    if ((mySetting.Length > 1) && (mySetting[1].Length > 0))
                        m_PrepareTime = (UInt32)(Convert.ToInt32(mySetting[1]));
                    if ((mySetting.Length > 2) && (mySetting[2].Length > 0))
                        m_AutoNext = (UInt16)(Convert.ToInt32(mySetting[2]));
                }
            }
            else
            {
                RasterSpots = 4;
                if (m_StrValue.Length > 0)
                {
                    temp = m_StrValue;
                    mySetting2 = temp.Split(';');
                    if ((mySetting2.Length > 0) && (mySetting2[0].Length > 0))
                        m_PointTxtFile = mySetting2[0];
                    if ((mySetting2.Length > 1) && (mySetting2[1].Length > 0))
                        if (Convert.ToInt32(mySetting2[1]) == 1) m_Exp2mm = true;
                }
            }


            if (RasterSpots == 4)
            {
                if (p_SpotIndex == 0)
                {
                    // The corner dialog is shown only for the first spot. Later spots read the
                    // corner values it keeps after it has been disposed.
                    m_PSEdgeForm = new PSEdgeForm(m_PointTxtFile);
                    if (m_PSEdgeForm.ShowDialog() == DialogResult.Cancel)
                        m_TestCanceled = true;
                    if (m_PSEdgeForm != null) m_PSEdgeForm.Dispose();
                    Application.DoEvents();
                }

                // This reads the form built at spot 0, so startSequence must be called with index
                // 0 before any other index.
                if (m_PSEdgeForm.m_PressEsc == false)
                {
                    m_TouchesReceived = 1;
                    if (p_SpotIndex == 0)
                    {
                        dX= m_PSEdgeForm.DX0;
                        dY= m_PSEdgeForm.DY0;
                        // The expand option moves each corner 2 units inward: +X at the left and
                        // -X at the right, +Y at the top and -Y at the bottom.
                        if (m_Exp2mm == true)
                        {
                            dX+=2.0f;
                            dY+=2.0f;
                        }
                    }
                    else if (p_SpotIndex == 1)
                    {
                        dX= m_PSEdgeForm.DX1;
                        dY= m_PSEdgeForm.DY1;
                        if (m_Exp2mm == true)
                        {
                            dX-=2.0f;
                            dY+=2.0f;
                        }
                    }
                    else if (p_SpotIndex == 3)
                    {
                        dX= m_PSEdgeForm.DX2;
                        dY= m_PSEdgeForm.DY2;
                        if (m_Exp2mm == true)
                        {
                            dX+=2.0f;
                            dY-=2.0f;
                        }
                    }
                    else
                    {
                        dX= m_PSEdgeForm.DX3;
                        dY= m_PSEdgeForm.DY3;
                        if (m_Exp2mm == true)
                        {
                            dX-=2.0f;
                            dY-=2.0f;
                        }
                    }

                    try
                    {
                        // Converts a physical offset to the 0..32768 panel scale. For example,
                        // with a width of 200 the value 1.0 becomes 163.84, which rounds to 164.
                        dX = (float)(dX * 32768.0 / m_TP_Width);
                        dY = (float)(dY * 32768.0 / m_TP_Height);
                        m_ReceivedXY[0].X = m_TargetedXY[p_SpotIndex].X + Convert.ToInt32(dX);
                        m_ReceivedXY[0].Y = m_TargetedXY[p_SpotIndex].Y + Convert.ToInt32(dY);
                    }
                    catch (Exception)
                    {
                        // If the conversion fails, for instance when the width is zero, the touch
                        // is recorded at the target itself, meaning no shift.
                        m_ReceivedXY[0].X = m_TargetedXY[p_SpotIndex].X;
                        m_ReceivedXY[0].Y = m_TargetedXY[p_SpotIndex].Y;
                    }

                }
                else
                    m_TestCanceled = true;
            }
            else
            {
                // Clear tracking area and draw cross at target position
                m_FullScreen.trackedTouchesGfx.Clear(Color.Empty);
                Application.DoEvents();
                m_FullScreen.drawCross(m_TargetedXY[p_SpotIndex]);

                // set up environment
                m_TouchesReceived = 0;
                // The pause before each spot after the first gives the operator time to lift from
                // the previous cross.
                if (p_SpotIndex != 0) Module1.Sleep(1500);
                // The handler is attached only for the duration of this spot's loop and is removed
                // below, so touches are collected for one spot at a time.
                m_CooltouchDevice.m_HidTouch.EventNewData += new EventHandler(CatchTouch);
                EndTime = Module1.clock() + (Int32)m_PrepareTime*1000;
                // The timeout applies only after the first spot. The first spot waits until enough
                // touches arrive or the test is cancelled.
                if ((m_PrepareTime > 0) && (p_SpotIndex != 0))
                    bFinish = true;
                else
                    bFinish = false;
                while ((m_TestCanceled == false) && (m_SequenceFinished == false))
                {
                    // Check to see if testing is complete
                    if (m_TouchesReceived >= m_NbOfTouchPerSpot)
                        m_SequenceFinished = true;
                    if (((bFinish == true) && (m_TouchesReceived == 0))
                         && (Module1.clock() > EndTime))
                        break;
                    // Pumping messages keeps the form and the touch events alive while the loop
                    // waits.
                    Application.DoEvents();
                }

                m_CooltouchDevice.m_HidTouch.EventNewData -= new EventHandler(CatchTouch);
            }

        }

        /// <summary>
        /// Used to cancel the running sequence
        /// </summary>
        private void stopSequence(object sender, EventArgs e)
        {
            Module1.ConsoleShow("PanelShift::stopSequence()");

            m_TestCanceled = true;
        }

        /// <summary>
        /// Check and average touches
        /// </summary>
        /// <returns>Always false</returns>
        private Boolean checkAveragedTouches()
        {
            Module1.ConsoleShow("PanelShift::checkAveragedTouches()");
            
            Boolean ret_value = false;

            return ret_value;
        }

        /// <summary>
        /// Compute A/B and Angle
        /// </summary>
        /// <returns>false if bad case in inverseMatrix(), can't caculate inverse Matrix</returns>
        private Boolean computeCoefficients()
        {
            Module1.ConsoleShow("PanelShift::computeCoefficients()");
            UInt16 RasterSpots;
            UInt16 RasterPoint;
            double[] DeviceR = null;
            double[] RasterPointR = null;
            double[] DevicePlanT = null;
            double[] DevicePlanTT = null;
            double[] DevicePlanTTT = null;
            double[] DevicePlanTTTT = null;
            double[] v = null;
            Boolean ret_value;
            int i,j,k;
            string[] mySetting;
            UInt16 SubType = Convert.ToUInt16(this.SubType);
            string temp2;

            RasterSpots = 0;
            m_PrepareTime = 0;
            m_PointTxtFile = "0";
            m_Exp2mm = false;

            if (m_SubType == 0)
            {
                if (m_StrValue.Length > 0)
                {
                    temp2 = m_StrValue;
                    mySetting = temp2.Split(';');
                    if ((mySetting.Length > 0) && (mySetting[0].Length > 0))
                        RasterSpots = (UInt16)(Convert.ToInt16(mySetting[0]));
                    if ((mySetting.Length > 1) && (mySetting[1].Length > 0))
                        m_PrepareTime = (UInt32)(Convert.ToInt32(mySetting[1]));
                }
            }
            else
            {
                RasterSpots = 4;
                if (m_StrValue.Length > 0)
                {
                    temp2 = m_StrValue;
                    mySetting = temp2.Split(';');
                    if ((mySetting.Length > 0) && (mySetting[0].Length > 0))
                        m_PointTxtFile = mySetting[0];
                    if ((mySetting.Length > 1) && (mySetting[1].Length > 0))
                        if (Convert.ToInt32(mySetting[1]) == 1) m_Exp2mm = true;
                }
            }


            // Maps the spot-set code to a point count. Any unknown code falls back to 3 points.
            if (RasterSpots == 0)       // 0: 3 point
                RasterPoint = 3;
            else if (RasterSpots == 1)  // 1: 5 point
                RasterPoint = 5;
            else if (RasterSpots == 2)  // 2: 9 point
                RasterPoint = 9;
            else if (RasterSpots == 4)  // 4: 4 point
                RasterPoint = 4;
            else
                RasterPoint = 3;

            // Init
            RasterPointR = new double[RasterPoint*2];
            // Each point has a third row fixed at 1, so the fit can solve for a translation along
            // with the linear terms.
            DeviceR = new double[RasterPoint*3];
            DevicePlanT = new double[RasterPoint*3];
            DevicePlanTT = new double[3*3];
            DevicePlanTTT = new double[3*3];
            DevicePlanTTTT = new double[RasterPoint*3];
            v = new double[2*3];

            //------------------------------------------------
            // g(v)								---->RasterPointR
            //------------------------------------------------
            for(i=0;i<RasterPoint;i++)
            {
                // Targets are scaled to physical units by dividing by 32767, while startSequence
                // multiplies by 32768. The two scales differ slightly.
                RasterPointR[i] = (double)((double)m_TargetedXY[i].X/32767.0*m_TP_Width);
                RasterPointR[RasterPoint+i] = (double)((double)m_TargetedXY[i].Y/32767.0*m_TP_Height);
            }

            //------------------------------------------------
            // f(p)								---->DeviceR
            //------------------------------------------------
            for(j=0;j<RasterPoint;j++)
            {
                DeviceR[j] = (double)((double)m_AveragedXY[j,0] / 32767.0 * m_TP_Width);
                DeviceR[RasterPoint+j] = (double)((double)m_AveragedXY[j,1] / 32767.0 * m_TP_Height);
                DeviceR[RasterPoint*2+j] = 1;
            }

            //------------------------------------------------
            // f(p)'							---->DevicePlanT
            //------------------------------------------------
            for(k=0;k<3;k++)
            {
                for(i=0;i<RasterPoint;i++)
                    DevicePlanT[k+i*3] = DeviceR[k*RasterPoint+i];
            }

            //------------------------------------------------
            // f(p) * f(p)'						---->DevicePlanTTT
            //------------------------------------------------
            for(k=0;k<3;k++)//型態是3*3
            {
                // Builds the 3x3 normal matrix f(p)·f(p)ᵀ. The least-squares solution is v =
                // g(v)·f(p)ᵀ·(f(p)f(p)ᵀ)⁻¹.
                for(j=0;j<3;j++)
                {
                    DevicePlanTTT[j+k*3]=0;
                    for(i=0;i<RasterPoint;i++)
                        DevicePlanTTT[j+k*3] = DevicePlanTTT[j+k*3] + DeviceR[i+k*RasterPoint]*DevicePlanT[j+i*3];
                }
            }

            //------------------------------------------------
            // Inverse Matrix					---->DevicePlanTT
            //------------------------------------------------
            if( inverseMatrix(DevicePlanTTT,DevicePlanTT,3) == false )
                return false;
            

            //------------------------------------------------
            // f(p)' * (f(p) * f(p)')^-1		---->DevicePlanTTTT
            //------------------------------------------------
            for(k=0;k<RasterPoint;k++)
            {
                for(j=0;j<3;j++)
                {
                    DevicePlanTTTT[j+k*3]=0;
                    for(i=0;i<3;i++)
                        DevicePlanTTTT[j+k*3] = DevicePlanTTTT[j+k*3] + DevicePlanT[i+k*3]*DevicePlanTT[j+i*3];
                }
            }


            //------------------------------------------------
            // g(v) * DevicePlanTTTT			---->v
            //------------------------------------------------
            for(k=0;k<2;k++)
            {
                for(j=0;j<3;j++)
                {
                    v[j+k*3]=0;
                    for(i=0;i<RasterPoint;i++)
                        v[j+k*3] = v[j+k*3] + RasterPointR[i+k*RasterPoint]*DevicePlanTTTT[j+i*3];
                }
            }

            // In v, row 0 holds the X mapping and row 1 the Y mapping. Index 2 and index 5 are the
            // offsets in physical units.
            m_A00 = Convert.ToSingle(v[0]);    //x1 
            m_A01 = Convert.ToSingle(v[1]);    //x2
            m_A10 = Convert.ToSingle(v[3]);    //y1
            m_A11 = Convert.ToSingle(v[4]);    //y2

            // scale factor
            v[2] = Convert.ToInt32(v[2] * 32767.0 / m_TP_Width);
            if (v[2] > 32767.0)
                m_B0 = 32767;
            else if (v[2] < -32768.0)
                m_B0 = -32768;
            else
                m_B0 = Convert.ToInt16(v[2]);
            v[5] = Convert.ToInt32(v[5] * 32767.0 / m_TP_Height);
            if (v[5] > 32767.0)
                m_B1 = 32767;
            else if (v[5] < -32768.0)
                m_B1 = -32768;
            else
                m_B1 = Convert.ToInt16(v[5]);

            // When A11 is 0 the division gives ±Infinity, and atan turns that into ±90°.
            m_Angle = Convert.ToSingle(180.0 / Math.PI * Math.Atan((double)m_A10 / m_A11));
           
            ret_value = true;


            return ret_value;
        }
        //----------------------------------------
        // INPUT ::馬特夾
        // OUTPUT :: 馬特夾p_mat2
        // 成功回傳1，失敗回傳0
        //----------------------------------------
        private Boolean inverseMatrix(double[] p_Mat1, double[] p_Mat2,int dim)
        {

            Module1.ConsoleShow("PanelShift::inverseMatrix()");
            double[] m = null;
            int i,j,k;
            int ret;
            double temp=0;
            double z=0;
            ret=0;
            // The input matrix is changed in place and reduced to the identity. The inverse is
            // built up in p_Mat2.
            m=p_Mat1;


            //產生單位矩陣
            for (i=0;i<dim;i++)
                for (j=0;j<dim;j++)
                    if(j==i)
                        p_Mat2[i*dim+j]=1;
                    else
                        p_Mat2[i*dim+j]=(double) 0;

            for (i=0;i<dim;i++)
            {
                // A pivot that is near zero is fixed by adding later columns into it until it is
                // large enough.
                temp=m[i*dim+i];
                ret=0;
                while (Math.Abs(temp)<1e-9)
                {
                    ret++;
                    for (k=0;k<dim;k++)
                    {
                        // This bound stops the repair loop from reading past the end of the array.
                        if ((i+ret+k*dim) >= m.Length) break;
                        m[i+k*dim]=m[i+k*dim]+m[i+ret+k*dim];
                        p_Mat2[i+k*dim]=p_Mat2[i+k*dim]+p_Mat2[i+ret+k*dim];
                    }
                    temp=m[i*dim+i];
                }

                // Only an exact zero pivot fails. Tiny pivots that survive the repair are still
                // used as divisors.
                if (temp==0)
                    return(false);
                for (j=0;j<dim;j++)
                {
                    m[i+j*dim]=m[i+j*dim]/temp;
                    p_Mat2[i+j*dim]=p_Mat2[i+j*dim]/temp;
                }

                // Gauss-Jordan step: the pivot column is removed from every other row in both
                // matrices.
                for (k=0;k<dim;k++)
                {
                    z=m[k+i*dim];
                    if (k!=i)
                        for (j=0;j<dim;j++)
                        {
                        m[k+j*dim]=m[k+j*dim]-z*m[i+j*dim];
                        p_Mat2[k+j*dim]=p_Mat2[k+j*dim]-z*p_Mat2[i+j*dim];
                        }
                }
            }


            return(true);

        }
        
        public IntPtr WindowHandle
        {
            get
            {
                return this.m_WindowHandle;
            }
            set
            {
                this.m_WindowHandle = value;
            }
        }

        public Int32 MeasureSpot()
        {
            throw new NotImplementedException();
        }

        public Int32 InverseEdge()
        {
            throw new NotImplementedException();
        }

        public void CatchTouch(object Sender, EventArgs e)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Class for bar code information
    /// </summary>
    public class BarCodeInfo : TestItem
    {
        public Int32 m_BarCodeLength;
        public Int32 m_UseCountdown;
        public Int32 m_ProgramBarCodeAsTouchSN;
        public Int32 m_ProgramBarCodeAsSystemSN;
        public Int32 m_ProgramBarCodeAsKeySN;
        /// <summary>
        /// Constructor, make clone test item
        /// </summary>
        /// <param name="p_TestItem">Target test item to be copyed</param>
        public BarCodeInfo(TestItem p_TestItem)
            : base(p_TestItem)
        {

            try
            {
                this.SetupDesc(p_TestItem.SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor, make clone test item
        /// </summary>
        /// <param name="p_SubType">Test item type</param>
        /// <param name="p_TestItem">Target test item to be copyed</param>
        public BarCodeInfo(UInt32 p_SubType, TestItem p_TestItem)
            : base(p_SubType, p_TestItem)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BarCodeInfo(UInt32 p_SubType, Int32 p_Position, string p_TestName, CooltouchDevice p_SelsatiaDevice)
            : base(p_SubType, p_Position, p_TestName, p_SelsatiaDevice)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BarCodeInfo(UInt32 p_SubType, Int32 p_Position, string p_TestName)
            : base(p_SubType, p_Position, p_TestName)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BarCodeInfo(UInt32 p_SubType, Int32 p_Position)
            : base(p_SubType, p_Position)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BarCodeInfo(UInt32 p_SubType)
            : base(p_SubType)
        {

            try
            {
                this.SetupDesc(p_SubType);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Dispose/Finalize this instance
        /// </summary>
        /// <param name="disposing">Flag: Indicates whether this method has been called by Dispose() [true] or the destructor [false].</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions] // Possible error code: 0xc0000005
        protected override void Dispose(bool disposing)
        {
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
                base.Dispose(false);
        }

        /// <summary>
        /// Setup description data
        /// </summary>
        public void SetupDesc(UInt32 p_SubType)
        {
            
            Module1.ConsoleShow("BarCodeInfo::SetupDesc()");
            m_XML_TestType = "BarCodeInfo";

            // This tests the field before the line below assigns it, so the descriptions depend on
            // the value left by the base constructor.
            if (m_SubType == 0)
            {
                this.m_XML_TestName = "Get BarCode";
                this.m_Description = "Get BarCode.";
                this.m_Type = "BarCodeInfo\t: Get BarCode";
                // Default parameters, semicolon separated. The first field, 19, is presumably the
                // bar code length.
                this.m_StrValue = "19;0;0";
            }

            this.m_SubType = p_SubType;

            this.m_enConsole = true;
            this.m_enLog = true;
            m_HighLimit = 1;
            m_LowLimit = 0;
        }
    }
}
