/*
 * Runs one poll of a two-stage crossing-line touch test. It reads the controller's touches, paints
 * each pressed finger onto trackedTouchesGfx, joins it to that finger's previous position with a
 * one-pixel line, and appends each moved position to a per-finger linked list of unmanaged
 * coordinate nodes in line_head. When test time is enabled it also redraws a countdown square, and
 * at zero it restarts the test from stage 0. Once every finger has lifted, the recorded lines and
 * flags are judged, and the result either advances m_DrawTestStage from 0 to 1 to 2 or sets
 * m_flagRetry or m_flagDrawCancel. Line drawing relies on m_prevTouches, which holds the touches
 * from the last earlier call that ran to the end.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using testprogram;
namespace testprogram.testitem
{
    /// <summary>
    /// Draw Bar and using different type to check touch down next line, ex: diagonal
    /// </summary>
    public partial class DrawBar : TestItem
    {
        /// <summary>
        /// Gives no return value; callers read m_flagDrawCancel, m_flagRetry, m_flagNext,
        /// m_CrossPass and m_DrawTestStage to learn what this poll decided.
        /// </summary>
        public unsafe void update_touches_cross_check_only( Panel BarTouches )
        {
            Module1.ConsoleShow("DrawBar::update_touches_cross_check_only()");

            // Scales a configured width by the fixed factor and by the
            // window-to-maximum-resolution ratio, then truncates; e.g. m_PathWidth 10 with a
            // 1920-wide window and a 1920 maximum gives 37.
            int tempBarPathW = (int)(m_PathWidth * 3.779527559055 * ((double)touchWindowWidth / (double)m_MaxResolutionWidth));
            // The frame size is scaled separately for each axis, so a non-square window ratio
            // gives different horizontal and vertical frame sizes.
            int tempBarFrameW = (int)(m_FrameWidth * 3.779527559055 * ((double)touchWindowWidth / (double)m_MaxResolutionWidth));
            int tempBarFrameH = (int)(m_FrameWidth * 3.779527559055 * ((double)touchWindowHeight / (double)m_MaxResolutionHeight));


            // The font size is a quarter of the scaled path width with integer division, so a
            // width of 37 gives a size of 9.
            Font countFont = new System.Drawing.Font("Arial", tempBarPathW / 4);
            StringFormat countFormat = new StringFormat();
            countFormat.Alignment = StringAlignment.Center;
            countFormat.LineAlignment = StringAlignment.Center;
            Brush whiteBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
            Brush blueBrush = System.Drawing.Brushes.Blue;
            //Compute count down timer.
            if (m_UseTestTime == 1)
            {
                // The remaining time is m_TestTime minus the difference between two Module1.time
                // readings; e.g. m_TestTime 30 with 12 elapsed leaves 18.
                Int64 current_time = Module1.time(0);
                int elapsed_time = Convert.ToInt32(current_time - m_IniTime);
                int remaining_time = m_TestTime - elapsed_time;
                // The countdown is redrawn only when the remaining value changes, so repeated
                // polls within one unit of time cost no drawing.
                if (remaining_time != m_tempCountDownTime)
                {
                    // The four corners form a 160 by 160 square centred horizontally and a quarter
                    // of the way down; a 1000 by 600 window gives corners (420,70) and (580,230).
                    Point[] point = new System.Drawing.Point[4];
                    point[0] = new System.Drawing.Point(touchWindowWidth / 2 - 80, touchWindowHeight / 4 - 80);
                    point[1] = new System.Drawing.Point(touchWindowWidth / 2 - 80 + 160, touchWindowHeight / 4 - 80);
                    point[2] = new System.Drawing.Point(touchWindowWidth / 2 - 80 + 160, touchWindowHeight / 4 - 80 + 160);
                    point[3] = new System.Drawing.Point(touchWindowWidth / 2 - 80, touchWindowHeight / 4 - 80 + 160);
                    if (m_TestType == 2)
                    {
                        // Only test type 2 fills the square blue before drawing, which covers the
                        // previous number; other types draw the new number over the old one.
                        trackedTouchesGfx.FillPolygon(blueBrush, point);
                    }
                    RectangleF countDownTimeRect = new RectangleF(touchWindowWidth / 2 - 80, touchWindowHeight / 4 - 80,
                                                                   160, 160);
                    trackedTouchesGfx.DrawString(remaining_time.ToString(), countFont, whiteBrush,
                                           countDownTimeRect, countFormat);

                    // The shown value is stored so the next poll can tell whether the countdown
                    // changed.
                    m_tempCountDownTime = remaining_time;
                    // A remaining time of zero or less restarts the whole test at stage 0 with all
                    // flags and counters cleared.
                    if (m_tempCountDownTime <= 0)
                    {
                        m_DrawTestStage = 0;
                        m_CheckLineInArea = true;
                        m_pointcount = 0;
                        m_MaxTouches = 0;
                        m_OutOfPathFlag = false;
                        m_AnyFingerRemoveFlag = false;
                        m_SimpleDrawStageFailCnt = 0;
                        // The frame is redrawn for stage 0 with true, as on a stage pass.
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                        // The timer restarts here, so the next countdown again starts at
                        // m_TestTime.
                        m_IniTime = Module1.time(0);

                        // Every finger's recorded path is freed node by node, leaving each
                        // line_head entry null.
                        for (int ix = 0; ix < m_NbOfFingerTest; ix++)
                        {
                            while (line_head[ix] != null)
                            {
                                coordinate* tempC = line_head[ix];
                                line_head[ix] = tempC->next;
                                Module1.free(tempC);
                            }
                        }

                        // With m_CountdownAndShowFail set to 1, the timeout cancels the test
                        // instead of letting it continue with the restarted timer.
                        if (m_CountdownAndShowFail == 1)
                        {
                            point = null;
                            m_flagDrawCancel = true;
                            return;
                        }
                    }
                    point = null;
                }
            }// count down timer

            // If the controller read fails, the poll does nothing more, and m_prevTouches keeps
            // its older set.
            if (m_CooltouchDevice.ControllerGetTouches(m_Touches))
            {
                // With no touches, drawing is skipped, but the counting below still runs, which is
                // how a full lift is detected.
                if (m_Touches.nTotal == 0)
                {
                }
                else
                {
                    int w1 = 0 - (touchWindowWidth - tempBarFrameW);
                    int h1 = tempBarFrameH - touchWindowHeight;
                    double k1 = (double)h1 / w1;
                    double b1 = (double)tempBarFrameH - k1 * 0;
                    int w2 = tempBarFrameW - touchWindowWidth;
                    int h2 = 0 - (touchWindowHeight - tempBarFrameH);
                    double k2 = (double)h2 / w2;
                    double b2 = 0.0 - k2 * (double)tempBarFrameW;
                    int w3 = touchWindowWidth - tempBarFrameW;
                    int h3 = 0 - (touchWindowHeight - tempBarFrameH);
                    double k3 = (double)h3 / w3;
                    double b3 = 0.0 - k3 * (double)(touchWindowWidth - tempBarFrameW);
                    int w4 = touchWindowWidth - tempBarFrameW;
                    int h4 = tempBarFrameH - touchWindowHeight;
                    double k4 = (double)h4 / w4;
                    double b4 = (double)tempBarFrameH - k4 * (double)touchWindowWidth;

                    // idx is a field, not a local, and the loop walks touch slots, not touch IDs.
                    for (idx = 0; idx < m_NbOfFingerTest; idx++)
                    {
                        // Only IDs 1 to 60 are drawn, which keeps the colour index (ID - 1) % 10
                        // between 0 and 9.
                        if (m_Touches.touches[idx].ID == 0 || m_Touches.touches[idx].ID > 60)
                            continue;  //no finger , skip!

                        // A thickness of 1 is stored as zimage 0 so that the touch is drawn as a
                        // single pixel below.
                        if (PaintThickness == 1)
                            zimage = 0;
                        else
                            zimage = PaintThickness;
                        // A normalised x is scaled to pixels and mirrored when F1 mode is on; x
                        // 0.25 in a 1000-wide window gives 250, or 750 when mirrored.
                        if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                            ximage = touchWindowWidth - (int)(m_Touches.touches[idx].x * (double)touchWindowWidth);
                        else
                            ximage = (int)(m_Touches.touches[idx].x * (double)touchWindowWidth);
                        if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                            yimage = touchWindowHeight - (int)(m_Touches.touches[idx].y * (double)touchWindowHeight);
                        else
                            yimage = (int)(m_Touches.touches[idx].y * (double)touchWindowHeight);

                        // The pixel position is computed before this check, but a touch that is
                        // not pressed is neither tested nor drawn.
                        if (m_Touches.touches[idx].tipsw == false)
                            continue;


                        // A pressed touch must lie inside one of the two diagonal bands. With a
                        // 1000 by 600 window and a 100-pixel frame at x 200, the first band spans
                        // y 55.6 to 211.1.
                        if (m_TestType == 2)
                        {
                            if ((yimage <= get_y_value_in_equation(k1, b1, ximage)
                                && yimage >= get_y_value_in_equation(k2, b2, ximage))
                                ||
                                (yimage <= get_y_value_in_equation(k4, b4, ximage)
                                && yimage >= get_y_value_in_equation(k3, b3, ximage)))
                            {
                                ;
                            }
                            else
                            {
                                // The flag stays set until a failure, retry or timeout clears it,
                                // so one stray sample fails the whole stage.
                                m_OutOfPathFlag = true;
                            }
                        }

                        // Drawing stops for the whole poll once the full-screen form is disposed
                        // or the graphics surface is gone.
                        if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx == null)
                            return;

                        // Zero thickness draws a 1 by 1 rectangle at the touch point.
                        if (zimage == 0)
                        {
                            /* use rectangle if no thickness is set to fix error ussue about fill*/
                            trackedTouchesGfx.FillRectangle(myColors[(m_Touches.touches[idx].ID - 1) % 10], ximage, yimage, 1, 1);
                        }
                        else
                        {
                            try
                            {
                                // The ellipse is centred on the touch, with a diameter equal to
                                // the thickness.
                                Rectangle touchRect = new Rectangle(ximage - zimage / 2, yimage - zimage / 2, zimage, zimage);
                                trackedTouchesGfx.FillEllipse(myColors[(m_Touches.touches[idx].ID - 1) % 10], touchRect);
                            }
                            catch (Exception)
                            {
                                // If the fill throws, the touch is skipped, and neither its line
                                // segment nor its path node is recorded.
                                continue;
                            }

                        }

                        // Paths are recorded and line segments drawn only when m_DrawType is
                        // positive.
                        if (m_DrawType > 0)
                        {

                            // The previous touch is matched by ID, not by slot, and the path is
                            // stored under the previous slot k, which can differ from idx.
                            for (int k = 0; k < m_NbOfFingerTest; k++)
                            {
                                if (m_prevTouches.touches[k].ID == m_Touches.touches[idx].ID &&
                                    m_prevTouches.touches[k].tipsw == true)
                                {
                                    // The previous position is converted with the same scaling and
                                    // mirroring as the current one, so the two ends of the segment
                                    // match.
                                    int ux = 0, uy = 0;
                                    if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                                        ux = touchWindowWidth - (int)(m_prevTouches.touches[k].x * (double)touchWindowWidth);
                                    else
                                        ux = (int)(m_prevTouches.touches[k].x * (double)touchWindowWidth);
                                    if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                                        uy = touchWindowHeight - (int)(m_prevTouches.touches[k].y * (double)touchWindowHeight);
                                    else
                                        uy = (int)(m_prevTouches.touches[k].y * (double)touchWindowHeight);

                                    // A node is added only when the finger moved, so a finger held
                                    // still adds nothing, and m_pointcount counts nodes across all
                                    // fingers.
                                    if (ximage != ux || yimage != uy)
                                    {
                                        // Each node is unmanaged memory from Module1.malloc and
                                        // must be released with Module1.free.
                                        coordinate* new_point = (coordinate*)Module1.malloc((uint)sizeof(coordinate));

                                        if (new_point == null)
                                        {
                                            // m_Console keeps all earlier text, while m_LogContent
                                            // is replaced by this message.
                                            m_Console += "Can not allocate a space for new point." + Environment.NewLine;
                                            m_LogContent = "Can not allocate a space for new point." + Environment.NewLine;

                                            // Which lists are freed depends on m_TestType:
                                            // line_head for type 0 and crossline for type 1.
                                            if (m_TestType == 0)
                                            {
                                                for (int ij = 0; ij < m_NbOfFingerTest; ij++)
                                                {
                                                    while (line_head[ij] != null)
                                                    {
                                                        coordinate* tempC = line_head[ij];
                                                        line_head[ij] = tempC->next;
                                                        Module1.free(tempC);
                                                    }
                                                }
                                            }
                                            if (m_TestType == 1)
                                            {
                                                while (crossline != null)
                                                {
                                                    coordinate* tempC = crossline;
                                                    crossline = crossline->next;
                                                    Module1.free(tempC);
                                                }
                                            }
                                            // A failed allocation cancels the test and ends the
                                            // poll.
                                            m_flagDrawCancel = true;
                                            return;
                                        }
                                        new_point->x = ximage;
                                        new_point->y = yimage;
                                        new_point->next = null;


                                        // New nodes go at the tail, so each list keeps the order
                                        // in which the finger moved, at the cost of walking the
                                        // whole list on each append.
                                        coordinate* temp_point = line_head[k];

                                        if (line_head[k] == null)
                                        {
                                            line_head[k] = new_point;
                                        }
                                        else
                                        {

                                            while (temp_point->next != null)
                                            {
                                                temp_point = temp_point->next;
                                            }
                                            temp_point->next = new_point;
                                        }
                                        // This total feeds the m_pointcount > 1 gate that decides
                                        // whether a full lift is judged.
                                        m_pointcount++;
                                    }


                                    // Drawing stops for the whole poll if the surface went away
                                    // during this poll.
                                    if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx == null)
                                        return;
                                    // Resetting the thickness to 1 makes every later touch dot a
                                    // single pixel, in this poll and in later ones.
                                    PaintThickness = 1;
                                    trackedTouchesGfx.SmoothingMode = SmoothingMode.None;
                                    // Adding 0.5 to each end places the one-pixel, unsmoothed line
                                    // on pixel centres.
                                    using (Pen pen = new System.Drawing.Pen(myColors[(m_Touches.touches[idx].ID - 1) % 10], Convert.ToSingle(PaintThickness)))
                                        trackedTouchesGfx.DrawLine(pen, (float)(Convert.ToSingle(ux) + 0.5), (float)(Convert.ToSingle(uy) + 0.5), (float)(Convert.ToSingle(ximage) + 0.5), (float)(Convert.ToSingle(yimage) + 0.5));//drawing testline


                                }
                            }

                        }


                    }
                }
                // realcount is the number of pressed touches in the tested slots during this poll.
                realcount = 0;
                for (idx = 0; idx < m_NbOfFingerTest; idx++)
                {
                    // Slots beyond the controller's nMax are not counted.
                    if (idx >= m_Touches.nMax) break;
                    if (m_Touches.touches[idx].tipsw == true)
                        realcount++;
                }

                // m_MaxTouches holds the most fingers seen down at once since the last reset; the
                // judgement below uses it.
                if (realcount > m_MaxTouches)
                    m_MaxTouches = realcount;

                //check lift up touchdraw finger number.
                if (realcount < m_MaxTouches && !m_AnyFingerRemoveFlag)
                {
                    for (int i = 0; i < m_NbOfFingerTest; i++)
                    {

                        // A single false from CheckFirstPointLastPoint for any finger marks the
                        // attempt as having a finger removed.
                        if (!CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage))
                        {
                            m_AnyFingerRemoveFlag = true; //for single line test.
                        }
                    }
                }



                // Judging happens only once every finger is up, the required number of fingers was
                // reached, and more than one node was recorded; a tap without movement is ignored.
                if (realcount == 0 && m_MaxTouches >= m_NbOfFingerTest && m_pointcount > 1)
                {
                    // In stage 0 the first line of the cross is judged.
                    if (m_DrawTestStage == 0)
                    {
                        for (int i = 0; i < m_NbOfFingerTest; i++)
                        {

                            // Every finger's path must pass the first-point and last-point check
                            // for this stage, or the line counts as outside its area.
                            if (!CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage))
                            {
                                m_CheckLineInArea = false;

                            }
                        }

                        // Any one of the three failure flags fails the stage.
                        if (m_OutOfPathFlag == true || m_AnyFingerRemoveFlag == true || m_CheckLineInArea == false)
                        {
                            // The frame is redrawn for the current stage with false after a
                            // failure.
                            update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);
                            for (int ij = 0; ij < m_NbOfFingerTest; ij++)
                            {
                                while (line_head[ij] != null)
                                {
                                    coordinate* tempC = line_head[ij];
                                    line_head[ij] = tempC->next;
                                    Module1.free(tempC);
                                }
                            }


                            // With the paths freed, the node count must restart so the next
                            // attempt's gate sees only its own points.
                            m_pointcount = 0;

                            //add for retry count
                            if (m_UseFailureTolerance != 0)
                            {
                                // Failures are counted only when tolerance is enabled; with
                                // m_FailureTolerance 3, the first two failures retry and the third
                                // cancels.
                                m_SimpleDrawStageFailCnt += 1;
                            }
                            // The count is compared even when tolerance is disabled, so a count
                            // and tolerance left at 0 and 0 cancel on the first failure.
                            if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
                            {
                                m_flagDrawCancel = true;
                                return;
                            }

                            // A retry clears the peak and the failure flags, so the same stage
                            // starts over on the next poll.
                            m_flagRetry = true;
                            m_MaxTouches = 0;
                            m_CheckLineInArea = true;
                            m_OutOfPathFlag = false;
                            m_AnyFingerRemoveFlag = false;
                            return;
                        }
                        else
                        {

                            // On a pass, the paths are freed and the failure count reset before
                            // moving to stage 1.
                            for (int ij = 0; ij < m_NbOfFingerTest; ij++)
                            {
                                while (line_head[ij] != null)
                                {
                                    coordinate* tempC = line_head[ij];
                                    line_head[ij] = tempC->next;
                                    Module1.free(tempC);
                                }
                            }

                            m_pointcount = 0;

                            //add for retry count
                            m_SimpleDrawStageFailCnt = 0;


                            /* add for cross test*/
                            m_DrawTestStage = 1;
                            // The frame for stage 1 is drawn with true; reaching this branch
                            // required both failure flags to be false, so they need no reset.
                            update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                            // m_DrawTestLineCnt counts each stage passed.
                            m_DrawTestLineCnt++;
                            m_CheckLineInArea = true;
                            m_MaxTouches = 0;
                            /* add for cross test*/
                        }
                    }
                    else if (m_DrawTestStage == 1)
                    {
                        // Stage 1 judges the second line of the cross with the same rules as stage
                        // 0.
                        for (int i = 0; i < m_NbOfFingerTest; i++)
                        {

                            if (!CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage))
                            {
                                m_CheckLineInArea = false;

                            }
                        }

                        if (m_OutOfPathFlag == true || m_AnyFingerRemoveFlag == true || m_CheckLineInArea == false)
                        {
                            // The stage 1 failure path matches stage 0's: redraw with false, free,
                            // count, then cancel or retry.
                            update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);
                            for (int ij = 0; ij < m_NbOfFingerTest; ij++)
                            {
                                while (line_head[ij] != null)
                                {
                                    coordinate* tempC = line_head[ij];
                                    line_head[ij] = tempC->next;
                                    Module1.free(tempC);
                                }
                            }


                            m_pointcount = 0;

                            //add for retry count
                            if (m_UseFailureTolerance != 0)
                            {
                                m_SimpleDrawStageFailCnt += 1;
                            }
                            if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
                            {
                                m_flagDrawCancel = true;
                                return;
                            }

                            m_flagRetry = true;
                            m_MaxTouches = 0;
                            m_CheckLineInArea = true;
                            m_OutOfPathFlag = false;
                            m_AnyFingerRemoveFlag = false;
                            return;
                        }
                        else
                        {


                            // A stage 1 pass frees the paths and, without redrawing the frame,
                            // marks the cross test passed.
                            for (int ij = 0; ij < m_NbOfFingerTest; ij++)
                            {
                                while (line_head[ij] != null)
                                {
                                    coordinate* tempC = line_head[ij];
                                    line_head[ij] = tempC->next;
                                    Module1.free(tempC);
                                }
                            }

                            m_pointcount = 0;

                            //add for retry count
                            m_SimpleDrawStageFailCnt = 0;


                            /* add for cross test*/
                            m_DrawTestStage = 2;

                            // m_DrawTestStage is now 2, which neither judging branch handles, so
                            // later full lifts judge nothing.
                            m_DrawTestLineCnt++;
                            /* add for cross test*/
                            m_flagNext = true;
                            // m_flagNext and m_CrossPass tell the caller both lines passed.
                            m_CrossPass = true;
                            m_CheckLineInArea = true;
                            m_MaxTouches = 0;
                        }
                    }
                }
                else if (realcount == 0 && m_MaxTouches < m_NbOfFingerTest && m_pointcount > 1)
                {



                    // If all fingers lift after fewer than m_NbOfFingerTest were ever down at
                    // once, the attempt fails in whatever stage is current.
                    update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);
                    for (int ij = 0; ij < m_NbOfFingerTest; ij++)
                    {
                        while (line_head[ij] != null)
                        {
                            coordinate* tempC = line_head[ij];
                            line_head[ij] = tempC->next;
                            Module1.free(tempC);
                        }
                    }


                    m_pointcount = 0;

                    //add for retry count
                    if (m_UseFailureTolerance != 0)
                    {
                        m_SimpleDrawStageFailCnt += 1;
                    }
                    // The same tolerance rule as the stage failures decides between cancel and
                    // retry.
                    if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
                    {
                        m_flagDrawCancel = true;
                        return;
                    }

                    // The retry resets the same flags as the stage failure paths and returns
                    // before m_prevTouches is updated.
                    m_flagRetry = true;
                    m_MaxTouches = 0;
                    m_CheckLineInArea = true;
                    m_OutOfPathFlag = false;
                    m_AnyFingerRemoveFlag = false;
                    return;
                }

                // The current touches become the previous set only when the poll reaches this
                // point. Polls that return earlier keep the older set; after a retry, Execute sets
                // it from the touches read last.
                m_prevTouches.Assign(m_Touches);

                // m_FingerCount keeps the highest pressed-finger count seen, and this method never
                // lowers it.
                if (realcount > m_FingerCount)
                    m_FingerCount = realcount;
            }
        }

    }
}
