/*
 * Runs two test items on a touch controller. PanelShift shows targets (crosses on a full screen,
 * or the corners of an edge dialog) and gathers touches for each target through CatchTouch. It
 * averages them and fits, by least squares in millimetres, an affine map from touched to targeted
 * positions, then writes the matrix and offset words to the device; its Inverse Edge mode reads
 * those words back as corner shifts. MeasureSpot calls startSequence once per target and then
 * computeCoefficients, which uses inverseMatrix, with the point arrays, touch counter and cancel
 * and finish flags shared with the touch handler. BarCodeInfo takes a bar code of set length from
 * a dialog, logs it and can program it as serial numbers.
 */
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
        /// Sized to m_NbOfTouchPerSpot by MeasureSpot and refilled from index 0 for every spot; in
        /// corner mode only element 0 is written.
        /// </summary>
        public Point[] m_ReceivedXY;   // Real touch XY
        /// <summary>
        /// One row per target, column 0 for X and column 1 for Y, on the same 0..32767 scale as
        /// m_TargetedXY.
        /// </summary>
        public double[,] m_AveragedXY; // Average touch values in each calibration point
        // For affine
        public Single m_A00, m_A01, m_A10, m_A11;
        /// <summary>
        /// Offset of the fit, converted from mm back to the 0..32767 scale and clamped to the Int16
        /// range.
        /// </summary>
        public Int16 m_B0, m_B1;
        /// <summary>
        /// Degrees, from atan(A10 / A11).
        /// </summary>
        public Single m_Angle;
        /// <summary>
        /// Advanced by CatchTouch for cross spots; set to 1 in corner mode, where one computed
        /// touch stands for the spot.
        /// </summary>
        public UInt16 m_TouchesReceived;
        public UInt16 m_SpotIndex;          // Calibration tracked points index
        /// <summary>
        /// SetupDesc sets 300; it caps CatchTouch and is the length of m_ReceivedXY.
        /// </summary>
        public UInt16 m_NbOfTouchPerSpot;   // Number of touch input that will be tracked per each calibration points
        /// <summary>
        /// Second settings field for sub type 0; scaled by 1000 into a clock deadline that applies
        /// only to spots after the first, while no touch has come.
        /// </summary>
        public UInt32 m_PrepareTime;
        /// <summary>
        /// Third settings field for sub type 0; nonzero skips MeasureSpot's wait for the panel to
        /// be released between spots.
        /// </summary>
        public UInt16 m_AutoNext;
        /// <summary>
        /// First settings field for the other sub types, handed to PSEdgeForm; "0" when the field
        /// is empty.
        /// </summary>
        public string m_PointTxtFile;
        /// <summary>
        /// Second settings field equal to 1 moves each corner reading 2 mm toward the inside of the
        /// panel.
        /// </summary>
        public Boolean m_Exp2mm;

        /// <summary>
        /// Created only for cross spots; MeasureSpot's finally disposes and clears it, and Dispose
        /// covers it too.
        /// </summary>
        private FullScreen m_FullScreen;
        /// <summary>
        /// Created and shown at spot 0 of corner mode; its DX and DY values are read again for the
        /// other three spots.
        /// </summary>
        private PSEdgeForm m_PSEdgeForm;
        /// <summary>
        /// Set by the wait loop once enough touches arrive; MeasureSpot clears it before each spot.
        /// </summary>
        private Boolean m_SequenceFinished;
        /// <summary>
        /// Set by Escape on the full screen, by a cancelled edge dialog or by m_PressEsc; checked
        /// after every spot.
        /// </summary>
        private Boolean m_TestCanceled;
        private IntPtr m_WindowHandle;                  // System Main window object handle
        private String m_Message;     // Warning message
        /// <summary>
        /// Panel width and height in mm, taken from m_LowLimit and m_HighLimit when MeasureSpot
        /// starts; they divide or multiply every scale conversion.
        /// </summary>
        private int m_TP_Width;
        private int m_TP_Height;

        /// <summary>
        /// Constructor, make clone test item
        /// </summary>
        /// <param name="p_TestItem">Target test item to be copyed</param>
        public PanelShift(TestItem p_TestItem)
            : base(p_TestItem)
        {

            // SetupDesc runs after the base constructor and sets m_StrValue to "0;0" and the touch
            // count to 300, so those do not come from p_TestItem.
            try
            {
                this.SetupDesc(p_TestItem.SubType);
            }
            catch
            {
                // A failing SetupDesc disposes the half-built item before the exception goes on to
                // the caller.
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
                // The handle is only stored and returned by WindowHandle.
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
            // Only when disposing are managed objects released: the full screen first, with the
            // finally making sure the base is disposed even if that throws.
            if (disposing){
                try
                {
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
            // Sub type 0 measures crosses, 1 measures corners, 2 runs InverseEdge in Execute; any
            // other value is a corner measurement too, since MeasureSpot treats every sub type but
            // 0 as four corners.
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

            // For sub type 0 this means three spots and no timeout; for the others, point file "0"
            // and no 2 mm shift.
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
            // Error fields are cleared so that the messages of an earlier run do not remain.
            m_ErrorCode = 0;
            m_ErrorMsg = "";
            SetProgress(1, 100);

            // Check controller
            if (this.CheckModel() > 0)
            {
                // Open Device Error
                m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                // On a failed device open no start or stop event is raised and m_TestState is not
                // changed here.
                m_ErrorMsg = "Open Device Error";
                this.FullProgress();
            }
            else
            {
                // Succeed
                // Start debug interface
                // The flag is read before it is cleared, so the debug interface is stopped at the
                // end only if it was closed before.
                Boolean PrevDebugInterfaceOpen = m_CooltouchDevice.DebugInterfaceOpen;
                // The flag is forced false so ControllerStartDebugInterface starts the mode even
                // when the flag claimed it was already open.
                m_CooltouchDevice.DebugInterfaceOpen = false;   // Force debug interface start mode
                m_CooltouchDevice.ControllerStartDebugInterface();                 // Start debug interface mode

                raise_EventStartRun(this, EventArgs.Empty);

                Module1.Sleep(200);
                if (m_SubType == 2)
                {
                    this.SetRichText("Inverse Edge Corner from Flash ...", true);
                    // InverseEdge only reads and shows the stored coefficients; nothing is written
                    // to the device.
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

                // Only 100 passes; MeasureSpot and InverseEdge return 999 on every failure, after
                // setting m_ErrorMsg.
                if (m_Result == 100)
                    m_TestState = t_TState.STATE_PASS;
                else
                    m_TestState = t_TState.STATE_FAIL;

                // The 100 or 999 is only used to choose the state and is cleared afterwards.
                m_Result = 0;

                // Stop debug interface
                if (PrevDebugInterfaceOpen == false)
                    m_CooltouchDevice.ControllerStopDebugInterface();

                this.FullProgress();

                raise_EventStopRun(this, EventArgs.Empty);
            }
            
        }

        /// <summary>
        /// Handles one target. In corner mode it turns the edge dialog's measured shift for corner
        /// p_SpotIndex into one computed touch; otherwise it draws a cross and runs a message loop
        /// while CatchTouch collects touches. The settings are read again from m_StrValue on every
        /// call, after the fields are reset, so an empty or missing field falls back to zero, "0"
        /// or false.
        /// </summary>
        private void startSequence(UInt16 p_SpotIndex)
        {
            Module1.ConsoleShow("PanelShift::startSequence()");
            UInt16 RasterSpots = 0;
            Int32 EndTime;
            Boolean bTimeLimit;
            string[] mySetting;
            float dX = 0, dY = 0;

            RasterSpots = 0;
            m_AutoNext = 0;
            m_PrepareTime = 0;
            m_PointTxtFile = "0";
            m_Exp2mm = false;

            // Convert throws on a field that is not a number, and the exception leaves through
            // MeasureSpot.
            if (m_SubType == 0)
            {
                if (m_StrValue.Length > 0)
                {
                    mySetting = m_StrValue.Split(';');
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
                // Every sub type but 0 takes the four corners.
                RasterSpots = 4;
                if (m_StrValue.Length > 0)
                {
                    mySetting = m_StrValue.Split(';');
                    if ((mySetting.Length > 0) && (mySetting[0].Length > 0))
                        m_PointTxtFile = mySetting[0];
                    if ((mySetting.Length > 1) && (mySetting[1].Length > 0))
                        if (Convert.ToInt32(mySetting[1]) == 1) m_Exp2mm = true;
                }
            }


            if (RasterSpots == 4)
            {
                if (p_SpotIndex == 0)
                {
                    // The dialog is shown only at spot 0; spots 1 to 3 read the values kept in the
                    // form after its dialog closed.
                    m_PSEdgeForm = new PSEdgeForm(m_PointTxtFile);
                    // A cancelled dialog sets the flag, and the m_PressEsc check below still runs.
                    if (ShowDialog(m_PSEdgeForm) == DialogResult.Cancel)
                        m_TestCanceled = true;
                    if (m_PSEdgeForm != null) m_PSEdgeForm.Dispose();
                    Application.DoEvents();
                }

                if (m_PSEdgeForm.m_PressEsc == false)
                {
                    // With one touch, MeasureSpot's average for this spot is just m_ReceivedXY[0].
                    m_TouchesReceived = 1;
                    // Targets run clockwise from the top left, while the dialog's values follow
                    // reading order: target 2 (32767,32767) takes DX3 and target 3 (0,32767) takes
                    // DX2. Each 2 mm shift points toward the inside, e.g. +2,+2 at the top left
                    // and -2,-2 at the bottom right.
                    if (p_SpotIndex == 0)
                    {
                        dX= m_PSEdgeForm.DX0;
                        dY= m_PSEdgeForm.DY0;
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
                        // Mm become scale units: a 1.5 mm shift on a 200 mm wide panel gives 1.5 *
                        // 32768 / 200 = 245.76, rounded to 246 by Convert.ToInt32 below.
                        dX = (float)(dX * 32768.0 / m_TP_Width);
                        dY = (float)(dY * 32768.0 / m_TP_Height);
                        m_ReceivedXY[0].X = m_TargetedXY[p_SpotIndex].X + Convert.ToInt32(dX);
                        m_ReceivedXY[0].Y = m_TargetedXY[p_SpotIndex].Y + Convert.ToInt32(dY);
                    }
                    catch (Exception)
                    {
                        // Convert.ToInt32 throws on infinity or NaN, as a zero panel size gives;
                        // the touch then falls back to the target itself, with no shift.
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
                // The target is on the 0..32767 scale, as m_TargetedXY holds it.
                m_FullScreen.drawCross(m_TargetedXY[p_SpotIndex]);

                // set up environment
                m_TouchesReceived = 0;
                // Spots after the first wait 1.5 s before touches are taken, after the release
                // wait in MeasureSpot.
                if (p_SpotIndex != 0) Module1.Sleep(1500);
                // CatchTouch listens only while this spot waits and is removed again after the
                // loop.
                m_CooltouchDevice.m_HidTouch.EventNewData += new EventHandler(CatchTouch);
                // A prepare time of 5 puts the deadline 5000 clock units ahead.
                EndTime = Module1.clock() + (Int32)m_PrepareTime*1000;
                // The first spot never times out; it waits until touches arrive or the run is
                // cancelled.
                if ((m_PrepareTime > 0) && (p_SpotIndex != 0))
                    bTimeLimit = true;
                else
                    bTimeLimit = false;
                // The loop ends on cancel, on reaching m_NbOfTouchPerSpot touches, or on the
                // timeout; DoEvents keeps the screen and the touch and key events running.
                while ((m_TestCanceled == false) && (m_SequenceFinished == false))
                {
                    // Check to see if testing is complete
                    if (m_TouchesReceived >= m_NbOfTouchPerSpot)
                        m_SequenceFinished = true;
                    // The timeout counts only while no touch has come; after the first touch the
                    // loop waits for all of them. A timeout leaves m_TouchesReceived at 0, which
                    // MeasureSpot reports as no touch.
                    if (((bTimeLimit == true) && (m_TouchesReceived == 0))
                         && (Module1.clock() > EndTime))
                        break;
                    Application.DoEvents();
                }

                // A new delegate for the same target and method removes the one subscribed, since
                // delegates compare by target and method.
                m_CooltouchDevice.m_HidTouch.EventNewData -= new EventHandler(CatchTouch);
            }

        }

        /// <summary>
        /// Used to cancel the running sequence
        /// </summary>
        private void stopSequence(object sender, EventArgs e)
        {
            Module1.ConsoleShow("PanelShift::stopSequence()");

            // The flag is checked by the wait loop and by MeasureSpot after each spot.
            m_TestCanceled = true;
        }

        /// <summary>
        /// Check and average touches
        /// </summary>
        /// <returns>Always false</returns>
        private Boolean checkAveragedTouches()
        {
            Module1.ConsoleShow("PanelShift::checkAveragedTouches()");
            
            return false;
        }

        /// <summary>
        /// Compute A/B and Angle
        /// </summary>
        /// <returns>false if bad case in inverseMatrix(), can't caculate inverse Matrix</returns>
        private Boolean computeCoefficients()
        {
            // Fits target = A * touch + B by least squares. Averaged touches in mm form a 3 x N
            // matrix R (rows x, y and 1) and targets in mm a 2 x N matrix G; V = G * Rt * (R *
            // Rt)^-1 is then 2 x 3, with A in its first two columns and B in its third. All
            // matrices are flat row-major arrays.
            Module1.ConsoleShow("PanelShift::computeCoefficients()");
            UInt16 RasterSpots;
            UInt16 RasterPoint;
            double[] DeviceR = null;
            double[] RasterPointR = null;
            double[] DeviceRT = null;
            double[] NormalInverse = null;
            double[] NormalMatrix = null;
            double[] PseudoInverse = null;
            double[] v = null;
            int i,j,k;
            string[] mySetting;
            UInt16 SubType = Convert.ToUInt16(this.SubType);

            RasterSpots = 0;
            // The settings are read the same way as in startSequence and MeasureSpot, so the spot
            // count here matches the rows of m_TargetedXY and m_AveragedXY.
            m_PrepareTime = 0;
            m_PointTxtFile = "0";
            m_Exp2mm = false;

            if (m_SubType == 0)
            {
                if (m_StrValue.Length > 0)
                {
                    mySetting = m_StrValue.Split(';');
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
                    mySetting = m_StrValue.Split(';');
                    if ((mySetting.Length > 0) && (mySetting[0].Length > 0))
                        m_PointTxtFile = mySetting[0];
                    if ((mySetting.Length > 1) && (mySetting[1].Length > 0))
                        if (Convert.ToInt32(mySetting[1]) == 1) m_Exp2mm = true;
                }
            }


            // A field of 3 or any other unlisted value gives 3 spots, as MeasureSpot's fallback
            // does.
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
            // DeviceR is 3 x N, DeviceRT N x 3, the normal matrices 3 x 3, PseudoInverse N x 3 and
            // v 2 x 3.
            DeviceR = new double[RasterPoint*3];
            DeviceRT = new double[RasterPoint*3];
            NormalInverse = new double[3*3];
            NormalMatrix = new double[3*3];
            PseudoInverse = new double[RasterPoint*3];
            v = new double[2*3];

            //------------------------------------------------
            // g(v)								---->RasterPointR
            //------------------------------------------------
            for(i=0;i<RasterPoint;i++)
            {
                // Target units become mm: 16383 / 32767 * 200 gives about 99.997 mm on a 200 mm
                // wide panel.
                RasterPointR[i] = m_TargetedXY[i].X/32767.0*m_TP_Width;
                RasterPointR[RasterPoint+i] = m_TargetedXY[i].Y/32767.0*m_TP_Height;
            }

            //------------------------------------------------
            // f(p)								---->DeviceR
            //------------------------------------------------
            for(j=0;j<RasterPoint;j++)
            {
                DeviceR[j] = m_AveragedXY[j,0] / 32767.0 * m_TP_Width;
                DeviceR[RasterPoint+j] = m_AveragedXY[j,1] / 32767.0 * m_TP_Height;
                // The row of ones gives the fit its offset column.
                DeviceR[RasterPoint*2+j] = 1;
            }

            //------------------------------------------------
            // f(p)'							---->DeviceRT
            //------------------------------------------------
            for(k=0;k<3;k++)
            {
                // Row k, column i of R becomes row i, column k of Rt.
                for(i=0;i<RasterPoint;i++)
                    DeviceRT[k+i*3] = DeviceR[k*RasterPoint+i];
            }

            //------------------------------------------------
            // f(p) * f(p)'						---->NormalMatrix
            //------------------------------------------------
            for(k=0;k<3;k++)//型態是3*3
            {
                for(j=0;j<3;j++)
                {
                    NormalMatrix[j+k*3]=0;
                    // NormalMatrix is R * Rt, row k and column j; it is singular when all averaged
                    // touches lie on one line.
                    for(i=0;i<RasterPoint;i++)
                        NormalMatrix[j+k*3] = NormalMatrix[j+k*3] + DeviceR[i+k*RasterPoint]*DeviceRT[j+i*3];
                }
            }

            //------------------------------------------------
            // Inverse Matrix					---->NormalInverse
            //------------------------------------------------
            if( inverseMatrix(NormalMatrix,NormalInverse,3) == false )
                return false;
            

            //------------------------------------------------
            // f(p)' * (f(p) * f(p)')^-1		---->PseudoInverse
            //------------------------------------------------
            for(k=0;k<RasterPoint;k++)
            {
                for(j=0;j<3;j++)
                {
                    PseudoInverse[j+k*3]=0;
                    // PseudoInverse is Rt * (R * Rt)^-1; with exactly three spots not on one line
                    // it is R's plain inverse and the fit is exact.
                    for(i=0;i<3;i++)
                        PseudoInverse[j+k*3] = PseudoInverse[j+k*3] + DeviceRT[i+k*3]*NormalInverse[j+i*3];
                }
            }


            //------------------------------------------------
            // g(v) * PseudoInverse			---->v
            //------------------------------------------------
            for(k=0;k<2;k++)
            {
                for(j=0;j<3;j++)
                {
                    v[j+k*3]=0;
                    // Row 0 of v gives the target X, row 1 the target Y.
                    for(i=0;i<RasterPoint;i++)
                        v[j+k*3] = v[j+k*3] + RasterPointR[i+k*RasterPoint]*PseudoInverse[j+i*3];
                }
            }

            // v[0], v[1] are the X gains on touch x and y, and v[3], v[4] the Y gains; v[2] and
            // v[5] are the mm offsets.
            m_A00 = Convert.ToSingle(v[0]);    //x1 
            m_A01 = Convert.ToSingle(v[1]);    //x2
            m_A10 = Convert.ToSingle(v[3]);    //y1
            m_A11 = Convert.ToSingle(v[4]);    //y2

            // scale factor
            v[2] = Convert.ToInt32(v[2] * 32767.0 / m_TP_Width);
            // An offset of 1.2 mm on a 200 mm wide panel gives 1.2 * 32767 / 200 = 196.6, stored
            // as 197; values beyond the Int16 range are clamped to it.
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

            // A10 = 0.01 and A11 = 1 give about 0.573 degrees; A11 = 0 makes the division infinite
            // and the angle 90 or -90 degrees.
            m_Angle = Convert.ToSingle(180.0 / Math.PI * Math.Atan((double)m_A10 / m_A11));
           
            return true;
        }
        //----------------------------------------
        // INPUT ::馬特夾
        // OUTPUT :: 馬特夾p_mat2
        // 成功回傳1，失敗回傳0
        //----------------------------------------
        private Boolean inverseMatrix(double[] p_Mat1, double[] p_Mat2,int dim)
        {

            // Gauss-Jordan inversion by column operations on dim x dim row-major arrays: every
            // column step is applied to p_Mat1 and to p_Mat2, which starts as the identity. When
            // p_Mat1 has become the identity, p_Mat2 holds the inverse.
            Module1.ConsoleShow("PanelShift::inverseMatrix()");
            double[] m = null;
            int i,j,k;
            int offset;
            double pivot=0;
            double z=0;
            offset=0;
            // m refers to the caller's array, so p_Mat1 is overwritten; the callers do not read it
            // again.
            m=p_Mat1;


            //產生單位矩陣
            for (i=0;i<dim;i++)
                for (j=0;j<dim;j++)
                    if(j==i)
                        p_Mat2[i*dim+j]=1;
                    else
                        p_Mat2[i*dim+j]=0;

            for (i=0;i<dim;i++)
            {
                // A pivot that is near zero is fixed by adding later columns into it until it is
                // large enough or none is left.
                pivot=m[i*dim+i];
                offset=0;
                // Only columns after i can be added, so columns already reduced stay as they are.
                while ((Math.Abs(pivot)<1e-9) && (offset<dim-1-i))
                {
                    offset++;
                    for (k=0;k<dim;k++)
                    {
                        if ((i+offset+k*dim) >= m.Length) break;
                        // Index i + k * dim is row k of column i: column i + offset is added into
                        // column i, in both matrices.
                        m[i+k*dim]=m[i+k*dim]+m[i+offset+k*dim];
                        p_Mat2[i+k*dim]=p_Mat2[i+k*dim]+p_Mat2[i+offset+k*dim];
                    }
                    pivot=m[i*dim+i];
                }

                // A pivot still near zero after the repair fails: the matrix is singular, e.g.
                // for touches on one line.
                if (Math.Abs(pivot)<1e-9)
                    return(false);
                // Column i is divided by its pivot so the diagonal becomes 1: for [[2,0],[0,4]],
                // column 0 is halved and later column 1 quartered, leaving [[0.5,0],[0,0.25]] in
                // p_Mat2.
                for (j=0;j<dim;j++)
                {
                    m[i+j*dim]=m[i+j*dim]/pivot;
                    p_Mat2[i+j*dim]=p_Mat2[i+j*dim]/pivot;
                }

                // Every other column k loses z times column i, where z is its entry in row i, so
                // row i ends as a unit row.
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

        /// <summary>
        /// Stored for the caller; nothing in this class reads it.
        /// </summary>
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

        /// <summary>
        /// Takes a touch at each spot (a cross held on the screen, or a corner of PSEdgeForm),
        /// fits the coefficients to them, shows and logs them and writes them to the device RAM.
        /// The panel size in mm is the low (width) and high (height) limit.
        /// </summary>
        /// <returns>100 when the coefficients are written, else 999</returns>
        public Int32 MeasureSpot()
        {
            // The screen of crosses and its dialogs live on the thread of the window the item
            // reports to (see OnControlThread): under Mono a screen painted from the run thread
            // races that window's painting for the caret.
            Int32 result = 0;
            // When OnControlThread has run the nested MeasureSpot elsewhere, its result is
            // returned here; otherwise the method carries on in this thread.
            if ((m_richTextBox != null) && OnControlThread(m_richTextBox, () => result = MeasureSpot()))
                return result;
            Module1.ConsoleShow("PanelShift::MeasureSpot()");
            // The default "0;0" gives spot count 0, that is three crosses.
            string[] mySetting = m_StrValue.Split(';');
            UInt16 RasterSpots = 0;
            Boolean bCorners;
            Int32 i, j, Count;
            Int32[] Pos = { 3276, 16383, 29490 };  // 10, 50 and 90 % of the axis
            string strValue;

            // Only sub type 0 reads a spot count; the other sub types always measure corners.
            if ((m_SubType == 0) && (mySetting[0].Length > 0))
                RasterSpots = (UInt16)(Convert.ToInt16(mySetting[0]));
            // The spots as computeCoefficients counts them; four corners as startSequence takes them.
            bCorners = (m_SubType != 0) || (RasterSpots == 4);
            // Corners run clockwise from the top left, the order startSequence maps to the
            // dialog's DX and DY values.
            if (bCorners)
                m_TargetedXY = new Point[] { new Point(0, 0), new Point(32767, 0), new Point(32767, 32767), new Point(0, 32767) };
            else if (RasterSpots == 2)
            {
                m_TargetedXY = new Point[9];
                // The grid runs row by row: i = 4 gives (16383, 16383), the centre.
                for (i = 0; i < 9; i++)
                    m_TargetedXY[i] = new Point(Pos[i % 3], Pos[i / 3]);
            }
            else if (RasterSpots == 1)
                m_TargetedXY = new Point[] { new Point(Pos[0], Pos[0]), new Point(Pos[2], Pos[0]), new Point(Pos[2], Pos[2]), new Point(Pos[0], Pos[2]), new Point(Pos[1], Pos[1]) };
            else
                m_TargetedXY = new Point[] { new Point(Pos[0], Pos[0]), new Point(Pos[2], Pos[1]), new Point(Pos[1], Pos[2]) };
            Count = m_TargetedXY.Length;
            // One slot per touch for one spot; every spot reuses it from index 0.
            m_ReceivedXY = new Point[m_NbOfTouchPerSpot];
            m_AveragedXY = new double[Count, 2];
            // The limits hold the panel size in mm; the cast drops any fraction.
            m_TP_Width = (int)m_LowLimit;
            m_TP_Height = (int)m_HighLimit;
            m_TestCanceled = false;

            try
            {
                if (bCorners == false)
                {
                    // The cross screen covers the whole primary screen, so its pixels span the
                    // full 0..32767 range of the targets.
                    Rectangle screen = Screen.PrimaryScreen.Bounds;
                    m_FullScreen = new FullScreen(screen.Width, screen.Height, true);
                    m_FullScreen.EventCatchEsc += new EventHandler(stopSequence);
                    // The screen takes the keys (Escape cancels) and is painted before the first cross.
                    m_FullScreen.Show();
                    m_FullScreen.Focus();
                    m_FullScreen.Refresh();
                }

                for (i = 0; i < Count; i++)
                {
                    m_SpotIndex = (UInt16)i;
                    // The flag must be cleared for each spot, or the wait loop would end at once.
                    m_SequenceFinished = false;
                    startSequence((UInt16)i);
                    if (m_TestCanceled)
                    {
                        m_ErrorCode = (uint)ERROR_CODES.ERR_USER_CANCEL_ACTION;
                        m_ErrorMsg = "User cancel action";
                        return 999;
                    }
                    // A spot without touches fails with a message only; m_ErrorCode stays 0.
                    if (m_TouchesReceived == 0)
                    {
                        m_ErrorMsg = "No touch at spot " + (i + 1);
                        return 999;
                    }
                    m_AveragedXY[i, 0] = 0;
                    m_AveragedXY[i, 1] = 0;
                    for (j = 0; j < m_TouchesReceived; j++)
                    {
                        // Each touch adds its share: X values 100 and 102 give 50 + 51 = 101.
                        m_AveragedXY[i, 0] += (double)m_ReceivedXY[j].X / m_TouchesReceived;
                        m_AveragedXY[i, 1] += (double)m_ReceivedXY[j].Y / m_TouchesReceived;
                    }
                    // Without Auto Next the next spot waits until the panel is released.
                    while ((m_AutoNext == 0) && (m_TestCanceled == false) && m_CooltouchDevice.ControllerUpdateStatus()
                           && m_CooltouchDevice.Status_TouchesDetected)
                    {
                        // The status is polled every 10 ms; the wait also ends if a status update
                        // fails.
                        Application.DoEvents();
                        Module1.Sleep(10);
                    }
                }
            }
            finally
            {
                // The finally closes the cross screen on every exit, the early returns and
                // exceptions included.
                if (m_FullScreen != null)
                {
                    m_FullScreen.EventCatchEsc -= new EventHandler(stopSequence);
                    m_FullScreen.Dispose();
                    m_FullScreen = null;
                }
            }

            // The fit runs after the screen is closed, from m_TargetedXY and m_AveragedXY.
            if (computeCoefficients() == false)
            {
                m_ErrorMsg = "Coefficients can't be computed";
                return 999;
            }
            // Values appear as, for example, "A00=1.0000", "B0=197" and "Angle=0.57", one per
            // line.
            strValue = "A00=" + m_A00.ToString("F4") + Environment.NewLine + "A01=" + m_A01.ToString("F4") + Environment.NewLine
                     + "A10=" + m_A10.ToString("F4") + Environment.NewLine + "A11=" + m_A11.ToString("F4") + Environment.NewLine
                     + "B0=" + m_B0 + Environment.NewLine + "B1=" + m_B1 + Environment.NewLine
                     + "Angle=" + m_Angle.ToString("F2") + Environment.NewLine;
            this.SetRichText(strValue, false);
            m_Console += strValue;
            m_LogContent += strValue;

            // CALIBRATION_A: four floats of two words, low word first; CALIBRATION_B: two signed words.
            if (m_CooltouchDevice.ControllerGetParams() == false)
            {
                // A failed read stops before any word is changed.
                m_ErrorMsg = "Write Coefficients Error";
                return 999;
            }
            Single[] A = { m_A00, m_A01, m_A10, m_A11 };
            for (i = 0; i < 4; i++)
            {
                // The float's bits are split into two words: 1.0f is 0x3F800000, so 0x0000 goes to
                // the first word and 0x3F80 to the second.
                UInt32 Bits = BitConverter.ToUInt32(BitConverter.GetBytes(A[i]), 0);
                MOD_SetUInt16((int)XMLS.CALIBRATION_A + 2 * i, (UInt16)Bits);
                MOD_SetUInt16((int)XMLS.CALIBRATION_A + 2 * i + 1, (UInt16)(Bits >> 16));
            }
            // The cast keeps the bits of the signed offset: -5 is stored as 0xFFFB, which
            // InverseEdge reads back as -5.
            MOD_SetUInt16((int)XMLS.CALIBRATION_B, (UInt16)m_B0);
            MOD_SetUInt16((int)XMLS.CALIBRATION_B + 1, (UInt16)m_B1);
            // A failed send gives the same message as a failed read.
            if (m_CooltouchDevice.ControllerSendParams() == false)
            {
                m_ErrorMsg = "Write Coefficients Error";
                return 999;
            }
            return 100;
        }

        /// <summary>
        /// Reads the coefficients stored in the device and shows, for each corner T in reading
        /// order, the shift DXn, DYn = R - T of the touch R = A⁻¹(T - B) that they map onto it, on
        /// the 0..32767 scale.
        /// </summary>
        /// <returns>100, or 999 when A can't be inverted</returns>
        public Int32 InverseEdge()
        {
            Module1.ConsoleShow("PanelShift::InverseEdge()");
            double[] A = new double[4];
            double[] Inv = new double[4];
            // Unlike MeasureSpot, the corners here run in reading order, which numbers DX0 to DX3.
            Point[] Corners = { new Point(0, 0), new Point(32767, 0), new Point(0, 32767), new Point(32767, 32767) };
            string strValue = "";
            int i;

            if (m_CooltouchDevice.ControllerGetParams() == false)
            {
                m_ErrorMsg = "Reading Coefficients Error";
                return 999;
            }
            for (i = 0; i < 4; i++)
                A[i] = BitConverter.ToSingle(BitConverter.GetBytes(MOD_GetUInt32((int)XMLS.CALIBRATION_A + 2 * i)), 0);
            // Erased words (0xFFFF) read as NaN: no more coefficients than a singular A.
            if ((inverseMatrix(A, Inv, 2) == false) || Array.Exists(Inv, v => double.IsNaN(v) || double.IsInfinity(v)))
            {
                m_ErrorMsg = "No coefficients stored";
                return 999;
            }
            // The words are read as signed, undoing the cast in MeasureSpot.
            double B0 = (Int16)MOD_GetUInt16((int)XMLS.CALIBRATION_B);
            double B1 = (Int16)MOD_GetUInt16((int)XMLS.CALIBRATION_B + 1);
            for (i = 0; i < 4; i++)
            {
                // With A the identity and B = (100, -50), corner (0,0) gives X = -100, Y = 50, so
                // DX0 = -100 and DY0 = 50.
                double X = Corners[i].X - B0, Y = Corners[i].Y - B1;
                // Math.Round rounds halves to the even neighbour, so 2.5 is shown as 2.
                strValue += "DX" + i + "=" + Math.Round(Inv[0] * X + Inv[1] * Y - Corners[i].X) + Environment.NewLine
                          + "DY" + i + "=" + Math.Round(Inv[2] * X + Inv[3] * Y - Corners[i].Y) + Environment.NewLine;
            }
            this.SetRichText(strValue, false);
            m_Console += strValue;
            m_LogContent += strValue;
            return 100;
        }

        /// <summary>
        /// Takes the first contact with its tip down of a new touch report into m_ReceivedXY, up
        /// to m_NbOfTouchPerSpot touches a spot.
        /// </summary>
        public void CatchTouch(object Sender, EventArgs e)
        {
            TouchesContainer Touches = new TouchesContainer();
            // The guard keeps the index inside m_ReceivedXY; a failed read of the touches drops
            // that report quietly.
            if ((m_TouchesReceived >= m_NbOfTouchPerSpot) || (m_CooltouchDevice.ControllerGetTouches(Touches) == false))
                return;
            foreach (OneTouch Touch in Touches.touches)
            {
                // Only contacts with the tip switch down count, and at most one per report.
                if (Touch.tipsw)
                {
                    // The counter is advanced after storing, so the first touch goes into index 0.
                    m_ReceivedXY[m_TouchesReceived++] = new Point(Touch.xu, Touch.yu);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Class for bar code information
    /// </summary>
    public class BarCodeInfo : TestItem
    {
        /// <summary>
        /// First settings field, the number of characters the bar code must have.
        /// </summary>
        public Int32 m_BarCodeLength;
        /// <summary>
        /// Second field; nonzero shows the count of missing characters in the dialog's title.
        /// </summary>
        public Int32 m_UseCountdown;
        /// <summary>
        /// The third to fifth fields choose, when nonzero, which serial numbers receive the bar
        /// code.
        /// </summary>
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
                // SetupDesc runs after the base constructor; if it throws, the item is disposed
                // and the exception goes on.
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
            // No resources of its own; only the base is disposed.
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

            // The test is on m_SubType as the base constructor left it, before p_SubType is stored
            // below.
            if (m_SubType == 0)
            {
                this.m_XML_TestName = "Get BarCode";
                this.m_Description = "Get BarCode.";
                this.m_Type = "BarCodeInfo\t: Get BarCode";
                // The default is 19 characters, no countdown and no touch serial number; the two
                // missing fields read as 0 in Execute.
                this.m_StrValue = "19;0;0";
            }

            this.m_SubType = p_SubType;

            this.m_enConsole = true;
            this.m_enLog = true;
            m_HighLimit = 1;
            m_LowLimit = 0;
        }

        /// <summary>
        /// Takes a bar code, typed or scanned, of Bar Code Length characters, logs it and programs
        /// it as the serial numbers the item names.
        /// </summary>
        public override void Execute()
        {
            Module1.ConsoleShow("BarCodeInfo::Execute()");
            string[] mySetting = m_StrValue.Split(';');
            Int32[] Fields = new Int32[5];
            string BarCode;

            // Missing or empty fields stay 0, and Convert.ToInt32 throws on a field that is not a
            // number: "19;1;1" gives 19 characters, a countdown and the touch serial number only.
            for (int i = 0; i < Fields.Length; i++)
                if ((i < mySetting.Length) && (mySetting[i].Length > 0))
                    Fields[i] = Convert.ToInt32(mySetting[i]);
            m_BarCodeLength = Fields[0];
            m_UseCountdown = Fields[1];
            m_ProgramBarCodeAsTouchSN = Fields[2];
            m_ProgramBarCodeAsSystemSN = Fields[3];
            m_ProgramBarCodeAsKeySN = Fields[4];

            ResetProgress(1, 5);
            m_ErrorCode = 0;
            m_ErrorMsg = "";
            SetProgress(1, 100);
            SetRichText("Get BarCode ...", true);

            // The using block disposes the dialog on every path, the early return included.
            using (PasswordForm Entry = new PasswordForm())
            {
                Entry.setTitle("Bar Code (" + m_BarCodeLength + " characters)", 32767);
                foreach (Control Box in Entry.Controls)
                {
                    // Only the dialog's direct child controls are visited; each text box shows its
                    // typed characters in plain text.
                    if (Box is TextBox)
                    {
                        ((TextBox)Box).PasswordChar = '\0';
                        // The countdown: how many characters are still missing.
                        EventHandler Countdown = delegate { Entry.Text = Math.Max(0, m_BarCodeLength - Box.Text.Length) + " characters missing"; };
                        // With 19 characters required and 5 typed the title reads "14 characters
                        // missing"; more than 19 typed shows 0.
                        if (m_UseCountdown != 0)
                        {
                            Box.TextChanged += Countdown;
                            // The first call sets the title before anything is typed.
                            Countdown(Box, EventArgs.Empty);
                        }
                    }
                }
                // Anything but OK counts as a cancel, and no bar code is logged.
                if (ShowDialog(Entry) != DialogResult.OK)
                {
                    m_ErrorCode = (uint)ERROR_CODES.ERR_USER_CANCEL_ACTION;
                    m_ErrorMsg = "User cancel action";
                    FullProgress();
                    return;
                }
                BarCode = Entry.getPasswordText();
            }

            SetRichText("BarCode: " + BarCode, true);
            m_Console += "BarCode: " + BarCode + Environment.NewLine;
            // The log line takes the form "BarCode,<code>".
            m_LogContent += "BarCode," + BarCode + Environment.NewLine;
            // A wrong length sets only the message; nothing is programmed and the state is not set
            // to pass here.
            if (BarCode.Length != m_BarCodeLength)
                m_ErrorMsg = "BarCode Length Error";
            else if ((m_ProgramBarCodeAsTouchSN != 0) || (m_ProgramBarCodeAsSystemSN != 0) || (m_ProgramBarCodeAsKeySN != 0))
            {
                // The device is opened only when some serial number is to be programmed. Writes go
                // in the order touch, system, key; the || chain stops at the first failed write,
                // so later ones are not sent.
                if (CheckModel() > 0)
                {
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                    m_ErrorMsg = "Open Device Error";
                }
                else if (((m_ProgramBarCodeAsTouchSN != 0) && !m_CooltouchDevice.ControllerSendSerialNumber(CooltouchDevice.SN_TOUCH, BarCode))
                      || ((m_ProgramBarCodeAsSystemSN != 0) && !m_CooltouchDevice.ControllerSendSerialNumber(CooltouchDevice.SN_SYSTEM, BarCode))
                      || ((m_ProgramBarCodeAsKeySN != 0) && !m_CooltouchDevice.ControllerSendSerialNumber(CooltouchDevice.SN_KEY, BarCode)))
                    m_ErrorMsg = "Program SN Error";
                else
                    m_TestState = t_TState.STATE_PASS;
            }
            else
                m_TestState = t_TState.STATE_PASS;
            // Every path but the cancel ends here; the cancel path calls FullProgress itself.
            FullProgress();
        }
    }
}
