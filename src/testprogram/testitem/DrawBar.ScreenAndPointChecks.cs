/*
 * Runs the full-screen touch drawing tests of DrawBar. It opens and closes the shared full-screen
 * window, checks whether a recorded stroke starts and ends inside corner zones of the frame, and
 * runs one polling step of the four-corner point test. open_touches has to run first, because it
 * sets the window size and the graphics surface that the other methods draw on and measure
 * against. Each four_points_check call reads touches, appends mapped points to the unmanaged
 * crossline list and, once the finger lifts, judges that list against the current corner. It then
 * advances m_DrawTestStage or sets the retry or cancel flag.
 */
namespace testprogram.testitem
{
    using BriteFen;
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.InteropServices;

    public partial class DrawBar : TestItem
    {
        /// <summary>
        /// Closes the shared full-screen window. The IsDisposed check lets repeated calls skip a
        /// window that is already gone.
        /// </summary>
        public void close_touches()
        {
            Module1.ConsoleShow("DrawBar::close_touches()");
            if (!m_CooltouchDevice.m_FullScreen.IsDisposed)
            {
                m_CooltouchDevice.m_FullScreen.Close();
            }
        }
        /// <summary>
        /// Prepares the full-screen window and its drawing surface for the current m_SubType, then
        /// draws that sub-test's starting picture. FreeTest only matters for sub-type 0, where it
        /// chooses between a free-drawing banner and one showing LowLimit fingers.
        /// </summary>
        public unsafe void open_touches([MarshalAs(UnmanagedType.U1)] bool FreeTest)
        {
            Font ffont_FreeDrawing = null;
            Font ffont_FingersDrawing = null;
            Module1.ConsoleShow("DrawBar::open_touches()");

            // Resets the palette and paint colour so each test opens with the basic colours.
            // myColors[8] below is the brush used for the banner text.
            myColors = myBasicColors; //use basic colors
            PaintColor = 1;

            
            // A new FullScreen is built from the screen size and paint settings only after an
            // earlier close has disposed the old one. Otherwise the existing form and its graphics
            // are reused.
            if (m_CooltouchDevice.m_FullScreen.IsDisposed)
            {
                m_CooltouchDevice.m_FullScreen = new FullScreen(ScreenWidth, ScreenHeight, PaintLines, PaintThickness);
            }
            // Drawing goes to the graphics object owned by the window, so this reference must be
            // refreshed after a new window is created.
            trackedTouchesGfx = m_CooltouchDevice.m_FullScreen.trackedTouchesGfx;
            // Sub-types 1 to 5 show the window minimised and then restore it to Normal. Every
            // other sub-type only brings the existing window to the front and shows it.
            if (m_SubType == 1 || m_SubType == 2 || m_SubType == 3 || m_SubType == 4 || m_SubType == 5)
            {
                m_CooltouchDevice.m_FullScreen.WindowState = FormWindowState.Minimized;
                m_CooltouchDevice.m_FullScreen.Show();
                m_CooltouchDevice.m_FullScreen.WindowState = FormWindowState.Normal;
            }
            else
            {
                m_CooltouchDevice.m_FullScreen.BringToFront();
                m_CooltouchDevice.m_FullScreen.Show();
            }
            // Width and Height are read after Show, so the touch mapping and zone limits used
            // later follow the window as displayed.
            touchWindowWidth = m_CooltouchDevice.m_FullScreen.Width;
            touchWindowHeight = m_CooltouchDevice.m_FullScreen.Height;
            // Both the live surface and its copy are cleared to Color.Empty, so strokes from an
            // earlier run do not remain on either surface.
            trackedTouchesGfx.Clear(Color.Empty);
            trackedTouchesGfxCopy.Clear(Color.Empty);
            // Sub-type 0 only writes a banner a third of the way across and down. For example, a
            // 1920x1080 window puts the text at (640, 360).
            if (m_SubType == 0)
            {
                if (FreeTest)
                {
                    ffont_FreeDrawing = new Font("Arial", 20f);
                    trackedTouchesGfx.DrawString("   Free  Drawing ....", ffont_FreeDrawing, this.myColors[8], (float)(((float)this.touchWindowWidth) / 3.0), (float)(((float)this.touchWindowHeight) / 3.0));
                }
                else
                {
                    ffont_FingersDrawing = new Font("Arial", 20f);
                    // LowLimit is written ahead of the label, so a limit of 2 shows "2  Finger(s)
                    // Drawing ....".
                    string LowLimitShow = this.LowLimit.ToString() + "  Finger(s) Drawing ....";
                    trackedTouchesGfx.DrawString(LowLimitShow, ffont_FingersDrawing, this.myColors[8], (float)(((float)this.touchWindowWidth) / 3.0), (float)(((float)this.touchWindowHeight) / 3.0));

                }
            }
            else if (m_SubType == 1)
            {
                // Sub-types 1 to 5 each hand the first picture to their own drawing routine. The
                // routines for 1 to 3 receive the current test type and stage together with true.
                show_graph_of_frame_or_cross_test(m_TestType, m_DrawTestStage, true);
            }
            else if (m_SubType == 2)
            {
                update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
            }
            else if (m_SubType == 3)
            {
                update_drawing_four_points_check(m_TestType, m_DrawTestStage, true);
            }
            else if (m_SubType == 4)
            {
                update_drawing_ten_fingers_check();
            }
            else if (m_SubType == 5)
            {
                update_drawing_stylus_check();
            }
        }

        /// <summary>
        /// Returns whether the stroke stored at line_head[LineIndex] starts and ends in the corner
        /// zones required by the given stage. A zone is a band xframe to xframe+xwid pixels in from
        /// the left or right edge, and yframe to yframe+ywid in from the top or bottom. An empty
        /// line returns false. Any SubType, TestType or Stage combination that no branch handles
        /// falls through to the final return true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool CheckFirstPointLastPoint(int SubType, int TestType, int LineIndex, int Stage)
        {
            int yframe = 0;
            int xframe = 0;
            int xwid = 0;
            int ywid = 0;
            // xframe and xwid are the frame and path widths in pixels along x, yframe and ywid
            // along y.
            if (SubType == 1)
            {
                // For SubType 1 the widths are scaled by window pixels per physical unit. For
                // example, a 1920-pixel window over a physical width of 480 gives 4 pixels per
                // unit, so a path width of 10 makes xwid 40. The physical sizes are read through
                // pointers.
                xwid = (int)(this.m_PathWidth * (((double)this.touchWindowWidth) / ((double)(*this.m_physicalWidth))));
                ywid = (int)(this.m_PathWidth * (((double)this.touchWindowHeight) / ((double)(*this.m_physicalHeight))));
                xframe = (int)(this.m_FrameWidth * (((double)this.touchWindowWidth) / ((double)(*this.m_physicalWidth))));
                yframe = (int)(this.m_FrameWidth * (((double)this.touchWindowHeight) / ((double)(*this.m_physicalHeight))));
            }
            else if (SubType == 2)
            {
                // For SubType 2 the same widths are scaled by a fixed factor and then by window
                // pixels per resolution step. For example, m_PathWidth 10, a 1920-pixel window and
                // m_MaxResolutionWidth 4096 give (int)(10 * 3.779527559055 * 0.46875) = 17.
                xwid = (int)(this.m_PathWidth * 3.779527559055 * (((double)this.touchWindowWidth) / ((double)this.m_MaxResolutionWidth)));
                ywid = (int)(this.m_PathWidth * 3.779527559055 * (((double)this.touchWindowHeight) / ((double)this.m_MaxResolutionHeight)));
                xframe = (int)(this.m_FrameWidth * 3.779527559055 * (((double)this.touchWindowWidth) / ((double)this.m_MaxResolutionWidth)));
                yframe = (int)(this.m_FrameWidth * 3.779527559055 * (((double)this.touchWindowHeight) / ((double)this.m_MaxResolutionHeight)));
            }

            int lastpointx;//this line's last point x coordinates
            int lastpointy;//this line's last point y coordinates		

            int firstpointx;//this line's first point x coordinates
            int firstpointy;//this line's first point y coordinates

            // SubType 1 treats the list head as the first touched point and the tail as the last
            // one.
            if (SubType == 1)
            {
                unsafe
                {
                    coordinate* temp;
                    temp = line_head[LineIndex];

                    // An empty line has no points, so it fails without checking any zone.
                    if (temp == null)
                        return false;
                    firstpointx = temp->x;
                    firstpointy = temp->y;

                    // Walks to the tail node. A line with a single point leaves the first and last
                    // points equal.
                    while (temp->next != null)
                        temp = temp->next;

                    lastpointx = temp->x;
                    lastpointy = temp->y;


                    // In the width test each stage is one edge, and only the two endpoints are
                    // checked. Stage 0 runs from the top-left zone to the top-right zone, 1 from
                    // top-right down to bottom-right, 2 from top-left down to bottom-left, and 3
                    // from bottom-left across to bottom-right.
                    if (TestType == 0)// width
                    {
                        switch (Stage)
                        {
                            case 0://upLeftBasic 
                                // With a 1920-wide window, xframe 20 and xwid 40, the start x must
                                // lie in 20..60 and the end x in 1860..1900.
                                if ((firstpointx >= xframe) && (firstpointx <= xframe + xwid) && (firstpointy >= yframe) && (firstpointy <= yframe + ywid) && (lastpointx >= touchWindowWidth - (xframe + xwid)) && (lastpointx <= touchWindowWidth - xframe) && (lastpointy >= yframe) && (lastpointy <= yframe + ywid))
                                    return true;
                                return false;

                            case 1://upRightBasic 
                                if ((firstpointx >= touchWindowWidth - (xframe + xwid)) && (firstpointx <= touchWindowWidth - xframe) && (firstpointy >= yframe) && (firstpointy <= yframe + ywid) && (lastpointx >= touchWindowWidth - (xframe + xwid)) && (lastpointx <= touchWindowWidth - xframe) && (lastpointy >= touchWindowHeight - (yframe + ywid)) && (lastpointy <= touchWindowHeight - yframe))
                                    return true;
                                return false;

                            case 2://downLeftBasic 
                                if ((firstpointx >= xframe) && (firstpointx <= xframe + xwid) && (firstpointy >= yframe) && (firstpointy <= yframe + ywid) && (lastpointx >= xframe) && (lastpointx <= xframe + xwid) && (lastpointy >= touchWindowHeight - (yframe + ywid)) && (lastpointy <= touchWindowHeight - yframe))
                                    return true;
                                return false;

                            case 3://downRightBasic 
                                if ((firstpointx >= xframe) && (firstpointx <= xframe + xwid) && (firstpointy >= touchWindowHeight - (yframe + ywid)) && (firstpointy <= touchWindowHeight - yframe) && (lastpointx >= touchWindowWidth - (xframe + xwid)) && (lastpointx <= touchWindowWidth - xframe) && (lastpointy >= touchWindowHeight - (yframe + ywid)) && (lastpointy <= touchWindowHeight - yframe))
                                    return true;
                                return false;
                        } // end of switch (Stage)
                    }//end of if (TestType == 0)// width

                    else if (TestType == 2)//cross
                    {
                        // The cross test needs one stroke that starts at top-left, then passes
                        // top-right, bottom-right and bottom-left in that order, and ends back at
                        // top-left. Each flag can only turn true after the previous one, so
                        // visiting the corners in any other order leaves the later flags false.
                        bool CheckPointUpLeft = false;
                        bool CheckPointUpRigh = false;
                        bool CheckPointDownLe = false;
                        bool CheckPointDownRi = false;
                        bool CheckPointStage = false;

                        // The walk restarts from the head because temp was moved to the tail to
                        // find the last point.
                        temp = line_head[LineIndex];

                        // The start point alone decides the top-left flag. Without it, no later
                        // corner can be recorded.
                        if ((firstpointx >= xframe) && (firstpointx <= xframe + xwid) && (firstpointy >= yframe) && (firstpointy <= yframe + ywid))
                        {
                            CheckPointUpLeft = true;
                        }
                        while (temp != null)
                        {
                            if (CheckPointUpRigh != true)
                            {
                                if (CheckPointUpLeft == true)
                                {
                                    if ((temp->x >= touchWindowWidth - (xframe + xwid)) && (temp->x <= touchWindowWidth - xframe) && (temp->y >= yframe) && (temp->y <= yframe + ywid))
                                    {
                                        CheckPointUpRigh = true;
                                    }
                                }
                            }

                            if (CheckPointDownRi != true)
                            {
                                if (CheckPointUpRigh == true)
                                {
                                    if ((temp->x >= touchWindowWidth - (xframe + xwid)) && (temp->x <= touchWindowWidth - xframe) && (temp->y >= touchWindowHeight - (yframe + ywid)) && (temp->y <= touchWindowHeight - yframe))
                                    {
                                        CheckPointDownRi = true;
                                    }
                                }
                            }

                            // Bottom-left is the last corner tracked in the loop. Once it is found
                            // the walk stops, because the end point was already captured before
                            // the loop.
                            if (CheckPointDownLe != true)
                            {
                                if (CheckPointDownRi == true)
                                {
                                    if ((temp->x >= xframe) && (temp->x <= xframe + xwid) && (temp->y >= touchWindowHeight - (yframe + ywid)) && (temp->y <= touchWindowHeight - yframe))
                                    {
                                        CheckPointDownLe = true;
                                        break;//this line's point must be correct, so break it;
                                    }
                                }
                            }
                            temp = temp->next;
                        }

                        // The end point must be back in the top-left zone. If it is there but
                        // bottom-left was never reached, the stroke fails at once. If it is
                        // elsewhere, CheckPointStage stays false and the final test fails.
                        if ((lastpointx >= xframe) && (lastpointx <= xframe + xwid) && (lastpointy >= yframe) && (lastpointy <= yframe + ywid))
                        {
                            if (CheckPointDownLe == false)
                            {
                                return false;
                            }
                            CheckPointStage = true;
                        }

                        // All five flags must hold, so a stroke that reaches every corner but ends
                        // outside the top-left zone still returns false.
                        if (CheckPointUpLeft == true && CheckPointUpRigh == true && CheckPointDownLe == true && CheckPointDownRi == true && CheckPointStage == true)
                            return true;
                        return false;
                    }//end of cross
                }//end of (SubType == 1)
            }
            else if (SubType == 2)
            {
                // Here the list head goes into lastpoint and the tail into firstpoint, the reverse
                // of the SubType 1 reading. Every condition below uses these names as assigned.
                coordinate* temp;
                temp = line_head[LineIndex];

                // An empty line fails, as in SubType 1.
                if (temp == null)
                    return false;
                lastpointx = temp->x;
                lastpointy = temp->y;

                while (temp->next != null)
                    temp = temp->next;

                firstpointx = temp->x;
                firstpointy = temp->y;
                // Width and cross share one table of six stages, each pairing a zone for lastpoint
                // (the head) with one for firstpoint (the tail). Stage 0 wants the head at
                // top-left and the tail at top-right.
                if (TestType == 0 || TestType == 1)//width or cross
                {
                    switch (Stage)
                    {
                        case 0://upLeft
                            if (lastpointx <= (xframe + xwid) && lastpointx >= xframe && lastpointy <= (yframe + ywid) && lastpointy >= yframe && firstpointx >= touchWindowWidth - (xframe + xwid) && firstpointx <= touchWindowWidth - xframe && firstpointy <= (yframe + ywid) && firstpointy >= yframe)
                            {
                                return true;
                            }
                            return false;

                        // Stage 1 wants the head at top-right and the tail at bottom-right. Stage
                        // 2 wants the head at top-left and the tail at bottom-left. Stage 3 wants
                        // the head at bottom-left and the tail at bottom-right.
                        case 1://upRight
                            if (lastpointx >= touchWindowWidth - (xframe + xwid) && lastpointx <= touchWindowWidth - xframe && lastpointy >= yframe && lastpointy <= (yframe + ywid) && firstpointx >= touchWindowWidth - (xframe + xwid) && firstpointx <= touchWindowWidth - xframe && firstpointy >= touchWindowHeight - (yframe + ywid) && firstpointy <= touchWindowHeight - yframe)
                            {
                                return true;
                            }
                            return false;

                        case 2://downLeft
                            if (lastpointx <= (xframe + xwid) && lastpointx >= xframe && lastpointy <= (yframe + ywid) && lastpointy >= yframe && firstpointx <= (xframe + xwid) && firstpointx >= xframe && firstpointy >= touchWindowHeight - (yframe + ywid) && firstpointy <= touchWindowHeight - yframe)
                            {
                                return true;
                            }
                            return false;

                        case 3://downRight
                            if (lastpointx <= (xframe + xwid) && lastpointx >= xframe && lastpointy >= touchWindowHeight - (yframe + ywid) && lastpointy <= touchWindowHeight - yframe && firstpointx >= touchWindowWidth - (xframe + xwid) && firstpointx <= touchWindowWidth - xframe && firstpointy >= touchWindowHeight - (yframe + ywid) && firstpointy <= touchWindowHeight - yframe)
                            {
                                return true;
                            }
                            return false;

                        // Stage 4 wants the head at top-left and the tail at bottom-right. Stage 5
                        // wants the head at top-right and the tail at bottom-left.
                        case 4://midLeft
                            if (lastpointx <= (xframe + xwid) && lastpointx >= xframe && lastpointy <= yframe + ywid && lastpointy >= yframe && firstpointx >= touchWindowWidth - (xframe + xwid) && firstpointx <= touchWindowWidth - xframe && firstpointy >= touchWindowHeight - (yframe + ywid) && firstpointy <= touchWindowHeight - yframe)
                            {
                                return true;
                            }
                            return false;

                        case 5://midRight
                            if (lastpointx >= touchWindowWidth - (xframe + xwid) && lastpointx <= touchWindowWidth - xframe && lastpointy <= yframe + ywid && lastpointy >= yframe && firstpointx <= xframe + xwid && firstpointx >= xframe && firstpointy >= touchWindowHeight - (yframe + ywid) && firstpointy <= touchWindowHeight - yframe)
                            {
                                return true;
                            }
                            return false;
                    }//end of switch (Stage)
                }//end of if(TestType == 0 || TestType == 1)//width or cross

                else if (TestType == 2)
                {
                    // TestType 2 uses only the outer band, from the screen edge to xframe or
                    // yframe, and leaves out the path width. Stage 0 wants the head at top-left
                    // and the tail at bottom-right; stage 1 wants the head at top-right and the
                    // tail at bottom-left. With xframe 20, the head of stage 0 needs x from 0 to
                    // 20.
                    switch (Stage)
                    {
                        case 0://up
                            if (lastpointx <= xframe && lastpointx >= 0 && lastpointy <= yframe && lastpointy >= 0 && firstpointx >= touchWindowWidth - xframe && firstpointx <= touchWindowWidth && firstpointy <= touchWindowHeight && firstpointy >= touchWindowHeight - yframe)
                            {
                                return true;
                            }
                            return false;

                        case 1://down
                            if (lastpointx >= touchWindowWidth - xframe && lastpointx <= touchWindowWidth && lastpointy >= 0 && lastpointy <= yframe && firstpointx >= 0 && firstpointx <= xframe && firstpointy >= touchWindowHeight - yframe && firstpointy <= touchWindowHeight)
                            {
                                return true;
                            }
                            return false;
                    }
                }//end of cross
            }//end of else if(subtype == 2)

            // Reached when no branch above returned. This covers other SubType values, where all
            // widths stay 0, unhandled TestType values and stages without a case. All of these
            // count as a pass.
            return true;
        }


        /// <summary>
        /// Runs one polling step of the four-corner test. It redraws the countdown, reads touches,
        /// draws and records the first touch slot, and when no finger is down judges the recorded
        /// points against the corner for m_DrawTestStage. The corners are top-left (0), top-right
        /// (1), bottom-right (2) and bottom-left (3). A failed corner frees the points and sets
        /// m_flagRetry, or sets m_flagDrawCancel once m_SimpleDrawStageFailCnt reaches
        /// m_FailureTolerance.
        /// </summary>
        public unsafe void four_points_check(Panel BarTouches)
        {
            int xwid = 0;
            int ywid = 0;

            Font countFont = null;
            StringFormat countformat = null;
            Brush WhiteBrush = null;
            Brush BlueBrush = null;
            Brush BlackBrush = null;
            Point[] countpointF = null;
            double angle;
            int beforeX;
            int beforeY;
            coordinate* temp;
            coordinate* beforepot;
            coordinate* temp_compare;
            PointF[] points;
            coordinate* free_next;
            int temp_linewidth;
            int testTime;
            System.Exception e = null;
            Pen PenWhite = null;

            points = null;

            Module1.ConsoleShow("DrawBar::four_points_check()");

            // The target size uses the same scaling as SubType 2 in CheckFirstPointLastPoint. Its
            // half, xwid/2 and ywid/2, is both the target centre's offset from the edges and the
            // radius passed to the corner checks.
            xwid = (int)(this.m_PathWidth * 3.779527559055 * (((double)touchWindowWidth) / ((double)m_MaxResolutionWidth)));
            ywid = (int)(this.m_PathWidth * 3.779527559055 * (((double)touchWindowHeight) / ((double)m_MaxResolutionHeight)));

            PenWhite = new Pen(Color.White, 3);
            // The countdown font size is a quarter of xwid, computed with integer division. For
            // example, xwid 17 gives size 4.
            countFont = new Font("Arial", xwid / 4);
            countformat = new StringFormat();
            countformat.Alignment = StringAlignment.Center;
            countformat.LineAlignment = StringAlignment.Center;
            WhiteBrush = new SolidBrush(Color.White);
            BlueBrush = System.Drawing.Brushes.Blue;
            BlackBrush = System.Drawing.Brushes.Black;

            // The remaining count is m_TestTime minus the difference between Module1.time(0) now
            // and m_IniTime. For example, m_TestTime 30 with a difference of 12 gives 18.
            Int64 current_time = Module1.time(0);
            int elapsed_time = Convert.ToInt32(current_time - this.m_IniTime);
            testTime = this.m_TestTime - elapsed_time;

            // The counter box is repainted only when the value changes. m_tempCountDownTime holds
            // the last value drawn, so repeated calls with the same value do not redraw it.
            if (testTime != m_tempCountDownTime)
            {
                // A 160x160 black square centred in the window is painted over the old number. The
                // new number is then written into the same rectangle, centred by countformat.
                countpointF = new Point[4];
                countpointF[0] = new Point(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80);
                countpointF[1] = new Point(touchWindowWidth / 2 - 80 + 160, touchWindowHeight / 2 - 80);
                countpointF[2] = new Point(touchWindowWidth / 2 - 80 + 160, touchWindowHeight / 2 - 80 + 160);
                countpointF[3] = new Point(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80 + 160);
                trackedTouchesGfx.FillPolygon(BlackBrush, countpointF);
                trackedTouchesGfx.DrawString(testTime.ToString(), countFont, WhiteBrush, new RectangleF(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80, 160, 160), countformat);

                m_tempCountDownTime = testTime;
                // When the countdown reaches zero the test restarts at stage 0. The area flag,
                // point and touch counters and failure count are reset, the first corner is
                // redrawn, the timer restarts and every recorded point is freed.
                if (m_tempCountDownTime <= 0)
                {
                    m_DrawTestStage = 0;

                    m_CheckLineInArea = true;
                    m_pointcount = 0;
                    m_MaxTouches = 0;
                    m_SimpleDrawStageFailCnt = 0;
                    update_drawing_four_points_check(m_TestType, m_DrawTestStage, true);

                    m_IniTime = Module1.time(0);
                    while (crossline != null)
                    {
                        temp = crossline;
                        crossline = crossline->next;
                        Module1.free(temp);
                    }
                    // With m_CountdownAndShowFail set to 1, a time-out cancels the test instead of
                    // continuing with a fresh countdown.
                    if (m_CountdownAndShowFail == 1)
                    {
                        countpointF = null;
                        m_flagDrawCancel = true;
                        return;
                    }
                }
                countpointF = null;
            }
            // If reading touches fails, the step ends here. m_prevTouches is then not updated, and
            // the next call compares against the older snapshot.
            if (!m_CooltouchDevice.ControllerGetTouches(m_Touches))
            {
                return;
            }

            if (m_Touches.nTotal != 0)
            {
                // Only the first touch slot is examined, and IDs of 0 or above 60 are skipped.
                for (idx = 0; idx < 1; idx++)
                {
                    if (m_Touches.touches[idx].ID == 0 || m_Touches.touches[idx].ID > 60)
                    {
                        continue;
                    }

                    // A thickness of 1 is stored as 0, so a single pixel is plotted instead of an
                    // ellipse.
                    if (PaintThickness == 1)
                        zimage = 0;
                    else
                        zimage = PaintThickness;
                    // Touch coordinates are fractions of the window, and m_PressF1 and m_PressF2
                    // mirror x and y. For example, x 0.25 in a 1920 window maps to 480, or to 1440
                    // when mirrored.
                    if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                        ximage = touchWindowWidth - (int)(m_Touches.touches[idx].x * (float)touchWindowWidth);
                    else
                        ximage = (int)(m_Touches.touches[idx].x * (float)touchWindowWidth);

                    if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                        yimage = touchWindowHeight - (int)(m_Touches.touches[idx].y * (float)touchWindowHeight);
                    else
                        yimage = (int)(m_Touches.touches[idx].y * (float)touchWindowHeight);

                    // Nothing is drawn or recorded unless tipsw is true for the slot.
                    if (m_Touches.touches[idx].tipsw == true)
                    {
                        // The window may have been disposed between calls, so the step stops
                        // rather than drawing on its graphics.
                        if ((m_CooltouchDevice.m_FullScreen.IsDisposed) || (trackedTouchesGfx == null))
                        {
                            return;
                        }

                        if (zimage == 0)
                        {
                            // The brush is picked by touch ID, cycling through ten colours: ID 1
                            // uses myColors[0], and ID 11 wraps back to myColors[0].
                            trackedTouchesGfx.FillRectangle(myColors[(m_Touches.touches[idx].ID - 1) % 10], ximage, yimage, 1, 1);
                        }
                        else
                        {
                            // If drawing the dot throws, the touch is skipped, so it is neither
                            // joined to the previous point nor recorded.
                            try
                            {
                                Rectangle dot = new Rectangle(ximage - zimage / 2, yimage - zimage / 2, zimage, zimage);
                                trackedTouchesGfx.FillEllipse(myColors[(m_Touches.touches[idx].ID - 1) % 10], dot);
                            }
                            catch (System.Exception err)
                            {
                                e = err;
                                string errorMessage = e.Message;
                                continue;
                            }


                        }

                        // Points are recorded and joined only when m_DrawType is positive and the
                        // previous snapshot's first slot holds the same touch ID with the tip
                        // down. As a result, the first sample of a stroke is drawn but not stored.
                        if (m_DrawType > 0)
                        {
                            for (int m = 0; m < 1; m++)
                            {
                                if (m_prevTouches.touches[m].ID == m_Touches.touches[idx].ID && m_prevTouches.touches[m].tipsw == true)
                                {
                                    // The previous position is mapped with the same mirroring, so
                                    // both ends of the segment share one coordinate space.
                                    if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                                        beforeX = touchWindowWidth - (int)(m_prevTouches.touches[m].x * (float)touchWindowWidth);
                                    else
                                        beforeX = (int)(m_prevTouches.touches[m].x * (float)touchWindowWidth);

                                    if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                                        beforeY = touchWindowHeight - (int)(m_prevTouches.touches[m].y * (float)touchWindowHeight);
                                    else
                                        beforeY = (int)(m_prevTouches.touches[m].y * (float)touchWindowHeight);

                                    temp_linewidth = zimage;
                                    // Each point is a coordinate node from Module1.malloc,
                                    // appended at the tail of crossline. The list holds the nodes
                                    // until one of the free loops below releases them.
                                    temp = (coordinate*)(Module1.malloc((uint)sizeof(coordinate)));
                                    temp->x = ximage;
                                    temp->y = yimage;
                                    temp->next = null;

                                    beforepot = crossline;
                                    if (crossline == null)
                                    {
                                        crossline = temp;
                                    }
                                    else
                                    {
                                        while (beforepot->next != null)
                                            beforepot = beforepot->next;
                                        beforepot->next = temp;
                                    }
                                    // m_pointcount tells the lift check that this stroke has
                                    // points to judge.
                                    m_pointcount++;

                                    double dy = yimage - beforeY;
                                    double dx = ximage - beforeX;

                                    if (dx == 0)
                                        dx = 1;
                                    angle = Math.Atan(dy / dx);

                                    if (dx < 0)
                                        angle = angle + Math.PI;

                                    PointF upleft = new PointF(Convert.ToSingle(beforeX) + (Convert.ToSingle(temp_linewidth) / 2) * Convert.ToSingle(Math.Sin(angle)), Convert.ToSingle(beforeY) - (Convert.ToSingle(temp_linewidth) / 2) * Convert.ToSingle(Math.Cos(angle)));
                                    PointF upright = new PointF(Convert.ToSingle(ximage) + (Convert.ToSingle(zimage) / 2) * Convert.ToSingle(Math.Sin(angle)), Convert.ToSingle(yimage) - (Convert.ToSingle(zimage) / 2) * Convert.ToSingle(Math.Cos(angle)));
                                    PointF downright = new PointF(Convert.ToSingle(ximage) - (Convert.ToSingle(zimage) / 2) * Convert.ToSingle(Math.Sin(angle)), Convert.ToSingle(yimage) + (Convert.ToSingle(zimage) / 2) * Convert.ToSingle(Math.Cos(angle)));
                                    PointF downleft = new PointF(Convert.ToSingle(beforeX) - (Convert.ToSingle(temp_linewidth) / 2) * Convert.ToSingle(Math.Sin(angle)), Convert.ToSingle(beforeY) + (Convert.ToSingle(temp_linewidth) / 2) * Convert.ToSingle(Math.Cos(angle)));

                                    points = new PointF[4];
                                    points[0] = upleft;
                                    points[1] = upright;
                                    points[2] = downright;
                                    points[3] = downleft;

                                    if ((m_CooltouchDevice.m_FullScreen.IsDisposed) || (trackedTouchesGfx == null))
                                    {
                                        return;
                                    }

                                    // The segment is drawn one pixel wide without smoothing, and
                                    // +0.5 places it on pixel centres. Because PaintThickness
                                    // stays 1, later calls plot single pixels instead of ellipses.
                                    PaintThickness = 1; // always use 1;
                                    trackedTouchesGfx.SmoothingMode = SmoothingMode.None;
                                    using (Pen pen = new Pen(myColors[(m_Touches.touches[idx].ID - 1) % 10], (Convert.ToSingle(PaintThickness))))
                                        trackedTouchesGfx.DrawLine(pen, Convert.ToSingle(beforeX) + 0.5f, Convert.ToSingle(beforeY) + 0.5f, Convert.ToSingle(ximage) + 0.5f, Convert.ToSingle(yimage) + 0.5f);
                                }
                                // Invalidating the window makes it repaint with the new segment.
                                m_CooltouchDevice.m_FullScreen.Invalidate();
                            }

                        }
                    }
                }
            }

            // realcount counts tips that are down in the first slot, bounded by nMax. Zero means
            // the finger has lifted.
            realcount = 0;
            for (idx = 0; idx < 1; idx++)
            {
                if (idx >= m_Touches.nMax)
                {
                    break;
                }
                if (m_Touches.touches[idx].tipsw == true)
                    ++realcount;
            }
            // The stroke is judged only after lift and only if points were recorded, so a touch
            // that never formed a joined segment leaves the stage unchanged.
            if (realcount == 0 && m_pointcount > 0)
            {
                // The stage 0 target is the top-left corner, centred at (xwid/2, ywid/2). A point
                // fails when neither CheckPointsInCircle call, with radius xwid/2 or ywid/2,
                // returns true. One failing point clears m_CheckLineInArea for the whole stroke.
                if (m_DrawTestStage == 0)
                {
                    temp_compare = crossline;
                    while (temp_compare != null)
                    {
                        if ((!CheckPointsInCircle(xwid / 2, ywid / 2, temp_compare->x, temp_compare->y, xwid / 2)) && (!CheckPointsInCircle(xwid / 2, ywid / 2, temp_compare->x, temp_compare->y, ywid / 2)))
                        {
                            m_CheckLineInArea = false;
                        }

                        temp_compare = temp_compare->next;
                    }

                    // On failure the corner is redrawn with false and the points are freed. The
                    // fail count rises only when m_UseFailureTolerance is non-zero; at
                    // m_FailureTolerance the test is cancelled, and otherwise m_flagRetry asks for
                    // the same stage again. For example, a tolerance of 3 cancels on the third
                    // failed stroke in a row.
                    if (!m_CheckLineInArea)//not in area
                    {
                        update_drawing_four_points_check(m_TestType, m_DrawTestStage, false);
                        while (crossline != null)
                        {
                            free_next = crossline;
                            crossline = crossline->next;
                            Module1.free(free_next);
                        }

                        m_pointcount = 0;

                        if (m_UseFailureTolerance != 0)
                        {
                            m_SimpleDrawStageFailCnt++;
                        }

                        if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
                        {
                            m_flagDrawCancel = true;
                            return;
                        }

                        m_flagRetry = true;
                        m_CheckLineInArea = true;
                        return;
                    }
                    // On success the points are freed, the fail count resets to 0 and stage 1 is
                    // drawn.
                    while (crossline != null)
                    {
                        free_next = crossline;
                        crossline = crossline->next;
                        Module1.free(free_next);
                    }
                    m_pointcount = 0;
                    m_SimpleDrawStageFailCnt = 0;

                    m_DrawTestStage = 1;
                    update_drawing_four_points_check(m_TestType, m_DrawTestStage, true);
                    m_CheckLineInArea = true;
                }
                else if (m_DrawTestStage == 1)
                {
                    // Stage 1 targets the top-right corner, centred xwid/2 in from the right edge.
                    // With a 1920 window and xwid 40, the centre is at (1900, ywid/2).
                    temp_compare = crossline;
                    while (temp_compare != null)
                    {
                        if ((!CheckPointsInCircle(touchWindowWidth - xwid / 2, ywid / 2, temp_compare->x, temp_compare->y, xwid / 2)) && (!CheckPointsInCircle(touchWindowWidth - xwid / 2, ywid / 2, temp_compare->x, temp_compare->y, ywid / 2)))
                        {
                            m_CheckLineInArea = false;
                        }
                        temp_compare = temp_compare->next;
                    }

                    if (!m_CheckLineInArea)//not in area
                    {
                        update_drawing_four_points_check(m_TestType, m_DrawTestStage, false);
                        while (crossline != null)
                        {
                            free_next = crossline;
                            crossline = crossline->next;
                            Module1.free(free_next);
                        }

                        m_pointcount = 0;

                        if (m_UseFailureTolerance != 0)
                        {
                            m_SimpleDrawStageFailCnt++;
                        }

                        if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
                        {
                            m_flagDrawCancel = true;
                            return;
                        }

                        m_flagRetry = true;
                        m_CheckLineInArea = true;
                        return;
                    }
                    while (crossline != null)
                    {
                        free_next = crossline;
                        crossline = crossline->next;
                        Module1.free(free_next);
                    }
                    m_pointcount = 0;
                    m_SimpleDrawStageFailCnt = 0;

                    m_DrawTestStage = 2;
                    update_drawing_four_points_check(m_TestType, m_DrawTestStage, true);
                    m_CheckLineInArea = true;
                }
                else if (m_DrawTestStage == 2)
                {
                    // Stage 2 targets the bottom-right corner at (touchWindowWidth - xwid/2,
                    // touchWindowHeight - ywid/2), with the same failure and retry handling as the
                    // earlier stages.
                    temp_compare = crossline;
                    while (temp_compare != null)
                    {
                        if ((!CheckPointsInCircle(touchWindowWidth - xwid / 2, touchWindowHeight - ywid / 2, temp_compare->x, temp_compare->y, xwid / 2)) && (!CheckPointsInCircle(touchWindowWidth - xwid / 2, touchWindowHeight - ywid / 2, temp_compare->x, temp_compare->y, ywid / 2)))
                        {
                            m_CheckLineInArea = false;
                        }
                        temp_compare = temp_compare->next;
                    }

                    if (!m_CheckLineInArea)//not in area
                    {
                        update_drawing_four_points_check(m_TestType, m_DrawTestStage, false);
                        while (crossline != null)
                        {
                            free_next = crossline;
                            crossline = crossline->next;
                            Module1.free(free_next);
                        }

                        m_pointcount = 0;

                        if (m_UseFailureTolerance != 0)
                        {
                            m_SimpleDrawStageFailCnt++;
                        }

                        if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
                        {
                            m_flagDrawCancel = true;
                            return;
                        }

                        m_flagRetry = true;
                        m_CheckLineInArea = true;
                        return;
                    }
                    while (crossline != null)
                    {
                        free_next = crossline;
                        crossline = crossline->next;
                        Module1.free(free_next);
                    }
                    m_pointcount = 0;
                    m_SimpleDrawStageFailCnt = 0;

                    m_DrawTestStage = 3;
                    update_drawing_four_points_check(m_TestType, m_DrawTestStage, true);
                    m_CheckLineInArea = true;
                }
                else if (m_DrawTestStage == 3)
                {
                    // Stage 3 targets the bottom-left corner at (xwid/2, touchWindowHeight -
                    // ywid/2).
                    temp_compare = crossline;
                    while (temp_compare != null)
                    {
                        if ((!CheckPointsInCircle(xwid / 2, touchWindowHeight - ywid / 2, temp_compare->x, temp_compare->y, xwid / 2)) && (!CheckPointsInCircle(xwid / 2, touchWindowHeight - ywid / 2, temp_compare->x, temp_compare->y, ywid / 2)))
                        {
                            m_CheckLineInArea = false;
                        }
                        temp_compare = temp_compare->next;
                    }

                    if (!m_CheckLineInArea)//not in area
                    {
                        update_drawing_four_points_check(m_TestType, m_DrawTestStage, false);
                        while (crossline != null)
                        {
                            free_next = crossline;
                            crossline = crossline->next;
                            Module1.free(free_next);
                        }

                        m_pointcount = 0;

                        if (m_UseFailureTolerance != 0)
                        {
                            m_SimpleDrawStageFailCnt++;
                        }

                        if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
                        {
                            m_flagDrawCancel = true;
                            return;
                        }

                        m_flagRetry = true;
                        m_CheckLineInArea = true;
                        return;
                    }
                    while (crossline != null)
                    {
                        free_next = crossline;
                        crossline = crossline->next;
                        Module1.free(free_next);
                    }
                    m_pointcount = 0;
                    m_SimpleDrawStageFailCnt = 0;

                    // Passing the last corner sets stage 4, which no branch above handles, and
                    // raises m_flagNext and m_CrossPass.
                    m_DrawTestStage = 4;
                    update_drawing_four_points_check(m_TestType, m_DrawTestStage, true);
                    m_CheckLineInArea = true;
                    m_flagNext = true;
                    m_CrossPass = true;
                }
            }

            // The snapshot is copied after judging, so the next call can join its first point to
            // this call's position. The early returns above skip this copy.
            m_prevTouches.Assign(m_Touches);
            // m_FingerCount keeps the highest realcount seen. With only one slot counted, it can
            // reach at most 1 here.
            if (realcount > m_FingerCount)
            {
                m_FingerCount = realcount;
            }
        }
    }
}
