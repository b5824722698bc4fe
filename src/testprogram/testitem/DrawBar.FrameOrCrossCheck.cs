/*
 * Works as one update step that keeps its progress in fields between calls. Each call reads the
 * current touches, draws them and records stroke points in unmanaged linked lists; a stroke is
 * judged once every finger has lifted. Test type 0 walks m_DrawTestStage through four strokes,
 * type 1 through two diagonal strokes, and type 2 judges a single stroke. Results leave the method
 * only through shared flags (m_flagRetry, m_flagDrawCancel, m_flagNext, m_CrossPass) and
 * m_SimpleDrawStageFailCnt. m_prevTouches holds the previous frame, which joins consecutive
 * positions into lines, and it is copied only at the end of a call that did not return earlier.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace testprogram.testitem
{
    unsafe public partial class DrawBar : TestItem
    {
        /// <summary>
        /// Every failure path follows the same order. It frees the point lists, zeroes m_pointcount
        /// and usually m_MaxTouches, and adds one to m_SimpleDrawStageFailCnt. It then either shows
        /// a Yes/No box, where Yes sets m_flagRetry and any other answer sets m_flagDrawCancel, or
        /// calls Module1.Sleep(2000) and sets m_flagRetry. Each such path returns, so on that call
        /// m_prevTouches and m_FingerCount are not updated.
        /// </summary>
        unsafe public void update_touches_frame_or_cross_check(Panel BarTouches)
        {

            Module1.ConsoleShow("DrawBar::update_touches_frame_or_cross_check()");
            // Converts the path width into window pixels using the ratio of window size to
            // physical size, separately for each axis. For example, m_PathWidth 10,
            // touchWindowWidth 1920 and *m_physicalWidth 480 give 10 * 4 = 40 pixels; the int cast
            // drops any fraction.
            int nLineWidth_physical = (int)((double)m_PathWidth * ((double)touchWindowWidth / (double)(*m_physicalWidth)));
            int nLineHeight_physical = (int)((double)m_PathWidth * ((double)touchWindowHeight / (double)(*m_physicalHeight)));

            // The frame width goes through the same conversion. nLineWidth and nLineHeight mark
            // the outer band along each window edge, and the path band lies just inside it, so the
            // valid ring runs from nLineWidth to nLineWidth + nLineWidth_physical in from each
            // edge.
            int nLineWidth = (int)((double)m_FrameWidth * ((double)touchWindowWidth / (double)(*m_physicalWidth)));
            int nLineHeight = (int)((double)m_FrameWidth * ((double)touchWindowHeight / (double)(*m_physicalHeight)));
            
            
            // Once the fail count reaches the tolerance, every later call only sets
            // m_flagDrawCancel and skips the rest of the method without reading touches. With a
            // tolerance of 3, this happens on the call after the third failure.
            if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
            {
                m_flagDrawCancel = true;
            }
            else
            {

                // The label font size is a quarter of the path width in pixels, taken with integer
                // division before the float cast, so both 40 and 43 give 10.
                Font tempFont = new System.Drawing.Font("Arial", (float)(nLineWidth_physical / 4));
                StringFormat drawFormat = new StringFormat();
                drawFormat.Alignment = StringAlignment.Center;
                drawFormat.LineAlignment = StringAlignment.Center;
                // White is used for all text; the boxes below are filled blue for test type 0 and
                // black for every other type.
                SolidBrush drawBrush = new SolidBrush(Color.White);
                Brush drawBrushA = Brushes.Blue;
                Brush drawBrushB = Brushes.Black;
                // m_TestNum remembers which fail count the banner was last drawn for, so the "Test
                // #" box is repainted only when that count changes, not on every call. The number
                // shown is one more than the fail count: 0 failures shows "Test #1", and 2
                // failures shows "Test #3".
                if (m_SimpleDrawStageFailCnt != m_TestNum)
                {
                    m_TestNum = m_SimpleDrawStageFailCnt;
                    Point[] pathPoints = new Point[4];
                    // The four corners form a 160 by 80 box, centred horizontally and starting at
                    // a quarter of the window height. On a 1920 by 1080 window it spans x 880 to
                    // 1040 and y 270 to 350.
                    pathPoints[0] = new Point(touchWindowWidth / 2 - 80, touchWindowHeight / 4);
                    pathPoints[1] = new Point(touchWindowWidth / 2 + 80, touchWindowHeight / 4);
                    pathPoints[2] = new Point(touchWindowWidth / 2 + 80, touchWindowHeight / 4 + 80);
                    pathPoints[3] = new Point(touchWindowWidth / 2 - 80, touchWindowHeight / 4 + 80);
                    if (m_TestType == 0)
                    {
                        trackedTouchesGfxCopy.FillPolygon(drawBrushA, pathPoints);
                    }
                    else
                    {
                        trackedTouchesGfxCopy.FillPolygon(drawBrushB, pathPoints);
                    }

                    string sDisplayString = "Test #";
                    // The text rectangle matches the filled box exactly, and the centred
                    // StringFormat places the label in its middle. The fill is drawn first so the
                    // new number covers the old one.
                    System.Drawing.RectangleF drawRect = new System.Drawing.RectangleF(touchWindowWidth / 2 - 80, touchWindowHeight / 4, 160, 80);

                    sDisplayString += (m_TestNum + 1);
                    trackedTouchesGfxCopy.DrawString(sDisplayString, tempFont, drawBrush, drawRect, drawFormat);


                }

                if (m_UseTestTime == 1) // enabled test time
                {
                    // The countdown is the configured test time minus the time elapsed since
                    // m_IniTime, both in the units returned by Module1.time(0).
                    long tempTestTime;
                    int tempCountDownTime;
                    tempTestTime = Module1.time(0);
                    // Convert.ToInt32 throws OverflowException if the elapsed difference does not
                    // fit in an int.
                    tempCountDownTime = Convert.ToInt32(tempTestTime - m_IniTime);
                    // Example: m_TestTime 30 with 12 units elapsed gives 18. The value reaches
                    // zero once m_TestTime units have passed and goes negative after that.
                    tempCountDownTime = m_TestTime - tempCountDownTime;

                    // m_tempCountDownTime holds the last value drawn. The centre box is therefore
                    // repainted only when the number changes, and the timeout check inside runs
                    // only on those calls.
                    if (tempCountDownTime != m_tempCountDownTime)
                    {
                        // The box is 160 by 160 and centred in the window; on 1920 by 1080 it
                        // spans x 880 to 1040 and y 460 to 620, below the "Test #" box.
                        System.Drawing.Point[] pathPoints = new Point[4];
                        pathPoints[0] = new Point(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80);
                        pathPoints[1] = new Point(touchWindowWidth / 2 - 80 + 160, touchWindowHeight / 2 - 80);
                        pathPoints[2] = new Point(touchWindowWidth / 2 - 80 + 160, touchWindowHeight / 2 - 80 + 160);
                        pathPoints[3] = new Point(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80 + 160);
                        if (m_TestType == 0)
                        {
                            trackedTouchesGfxCopy.FillPolygon(drawBrushA, pathPoints);
                        }
                        else
                        {
                            trackedTouchesGfxCopy.FillPolygon(drawBrushB, pathPoints);
                        }
                        System.Drawing.RectangleF drawRect = new System.Drawing.RectangleF(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80, 160, 160);
                        trackedTouchesGfxCopy.DrawString(tempCountDownTime + "", tempFont, drawBrush, drawRect, drawFormat);
                        m_tempCountDownTime = tempCountDownTime;
                        // Reaching zero or below counts as a failed attempt. Unlike the other
                        // failure paths, this one sets m_DrawTestStage back to 0, so the whole
                        // test restarts from its first stroke, and it shows no dialog.
                        if (m_tempCountDownTime <= 0)
                        {
                            // Zeroing m_pointcount and m_MaxTouches together with the list
                            // clean-up below leaves no stored stroke to be judged on the next
                            // call.
                            m_DrawTestStage = 0;
                            m_CheckLineInArea = true;
                            m_flagRetry = true;
                            m_pointcount = 0;
                            m_MaxTouches = 0;
                            // m_IniTime is taken from the current time so that the next attempt
                            // counts down the full m_TestTime again.
                            m_IniTime = Module1.time(0);
                            m_SimpleDrawStageFailCnt = m_SimpleDrawStageFailCnt + 1;
                            if (m_TestType == 0 || m_TestType == 2)
                            {
                                // Only the lists of the test type in use are freed here: types 0
                                // and 2 store their strokes in line_head, the cross in crossline.
                                for (int i = 0; i < m_NbOfFingerTest; i++)
                                {
                                    // Each node is unlinked from the head before it is freed, so
                                    // line_head[i] never points at freed memory. The same pattern
                                    // recurs for every list clean-up below.
                                    while (line_head[i] != null)
                                    {
                                        coordinate* temp_p = line_head[i];
                                        line_head[i] = line_head[i]->next;
                                        
                                        
                                        Module1.free(temp_p);
                                        
                                    }

                                }

                            }
                            else if (m_TestType == 1) // cross test
                            {
                                // Every cross stroke shares the single crossline list, which is
                                // emptied the same way.
                                while (crossline != null)
                                {

                                    
                                    coordinate* temp_p = crossline;
                                    crossline = crossline->next;
                                    Module1.free(temp_p);
                                    
                                }
                            }

                            // Returning here skips reading touches for this call, and
                            // m_prevTouches keeps its older frame.
                            return;

                        }
                    }

                }
                // ControllerGetTouches fills m_Touches in place. When it returns false the call
                // ends; apart from any boxes painted above, nothing is drawn or changed.
                if (!m_CooltouchDevice.ControllerGetTouches(this.m_Touches))
                {
                    return;
                }
                // With no touches reported the drawing loop is skipped, but realcount below is
                // still counted from the tipsw flags, which is how the lift of every finger is
                // seen.
                if (m_Touches.nTotal != 0)//points on screen
                {
                    // idx is a field, not a local. Only the first m_NbOfFingerTest slots of
                    // m_Touches are examined, however many touches were reported.
                    for (idx = 0; idx < this.m_NbOfFingerTest; idx++)
                    {
                        // IDs outside 1 to 60 are skipped, so the later colour index (ID - 1) % 10
                        // stays between 0 and 9; for example, ID 13 uses colour 2.
                        if (this.m_Touches.touches[idx].ID == 0 || this.m_Touches.touches[idx].ID > 60)
                        {
                            continue;
                        }
                        // PaintThickness 1 maps to zimage 0, which selects single-pixel drawing
                        // below; any other value is used as the dot diameter.
                        if (this.PaintThickness == 1)
                        {
                            this.zimage = 0;
                        }
                        else
                        {
                            this.zimage = this.PaintThickness;
                        }
                        // x is scaled by touchWindowWidth and, when m_PressF1 is set, mirrored. On
                        // a 1920-wide window x = 0.25 gives 480, or 1440 mirrored.
                        if (this.m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                        {
                            this.ximage = this.touchWindowWidth - (int)((double)this.m_Touches.touches[idx].x * (Single)this.touchWindowWidth);
                        }
                        else
                        {
                            this.ximage = (int)((double)this.m_Touches.touches[idx].x * (Single)this.touchWindowWidth);
                        }
                        // m_PressF2 mirrors the vertical axis the same way: y = 0.25 on a
                        // 1080-high window gives 270, or 810 mirrored.
                        if (this.m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                        {
                            this.yimage = this.touchWindowHeight - (int)((double)this.m_Touches.touches[idx].y * (Single)this.touchWindowHeight);
                        }
                        else
                        {
                            this.yimage = (int)((double)this.m_Touches.touches[idx].y * (Single)this.touchWindowHeight);
                        }
                        // Positions are computed before the tip check, so ximage and yimage hold
                        // the last examined slot even when its tip is up. Only tip-down touches
                        // are tested, drawn or recorded.
                        if (!this.m_Touches.touches[idx].tipsw)
                        {
                            continue;
                        }
                        // The path check applies to the frame and single-frame types. The cross
                        // type is judged only from its whole stroke later.
                        if (this.m_TestType == 0 || this.m_TestType == 2)
                        {
                            // A point fails when it lies in the outer frame band along any edge,
                            // or strictly inside the inner area beyond the frame and path bands.
                            // With a 1920-wide window, nLineWidth 20 and nLineWidth_physical 40, x
                            // 20 to 60 and 1860 to 1900 are on the path. x 10 fails in the outer
                            // band, and x 100 fails when y is also inside its inner limits. The
                            // upper tests are bounded by the window size, so coordinates beyond
                            // the window are not caught here.
                            if (ximage < nLineWidth || (ximage > touchWindowWidth - nLineWidth && ximage <= touchWindowWidth) || yimage < nLineHeight || (yimage > touchWindowHeight - nLineHeight && yimage <= touchWindowHeight) || ((ximage > nLineWidth + nLineWidth_physical && ximage < touchWindowWidth - nLineWidth - nLineWidth_physical && yimage > nLineHeight + nLineHeight_physical && yimage < touchWindowHeight - nLineHeight - nLineHeight_physical)))
                            {
                                // m_flagOutOfPath makes a violation count once. After it is set,
                                // later stray points skip this block and are drawn like any other
                                // point; nothing in this method clears it.
                                if (!this.m_flagOutOfPath)//outside of frame border or inner area
                                {
                                    // Only the line_head lists are freed here, which covers all
                                    // stored points since this block runs only for types 0 and 2.
                                    this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                                    this.m_MaxTouches = 0;
                                    this.m_pointcount = 0;
                                    for (int i = 0; i < this.m_NbOfFingerTest; i++)
                                    {
                                        while (line_head[i] != null)
                                        {
                                            coordinate* temp_p = line_head[i];
                                            line_head[i] = line_head[i]->next;
                                            Module1.free(temp_p);

                                        }

                                    }
                                    this.m_flagOutOfPath = true;
                                    // An m_DoNotUseAlertWindow value of 1 shows the Yes/No dialog;
                                    // any other value takes the automatic-retry path.
                                    if (this.m_DoNotUseAlertWindow == 1)
                                    {
                                        // The result of ShowDialog is compared with
                                        // DialogResult.Yes. Yes sets m_flagRetry; any other answer
                                        // sets m_flagDrawCancel and ends the test.
                                        if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                        {
                                            this.m_flagRetry = true;
                                            return;
                                        }
                                        else
                                        {
                                            this.m_flagDrawCancel = true;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // Without the dialog, the method pauses with
                                        // Module1.Sleep(2000) and always asks for a retry, so only
                                        // the failure tolerance checked at the top can end the
                                        // test this way.
                                        Module1.Sleep(2000);
                                        this.m_flagRetry = true;
                                        return;

                                    }

                                }

                            }
                        }

                        // Drawing stops if the full-screen form has been disposed or
                        // trackedTouchesGfx is null. The drawing itself goes to
                        // trackedTouchesGfxCopy.
                        if (this.m_CooltouchDevice.m_FullScreen.IsDisposed || (trackedTouchesGfx == null))
                        {
                            return;
                        }
                        // zimage 0 comes from PaintThickness 1, set either by the mapping above or
                        // by the line mode below. It draws one pixel in the colour chosen by touch
                        // ID.
                        if (this.zimage == 0)
                        {
                            trackedTouchesGfxCopy.FillRectangle(this.myColors[(this.m_Touches.touches[idx].ID - 1) % 10], this.ximage, this.yimage, 1, 1);
                        }
                        else
                        {
                            try
                            {
                                // The square bounding the circle is centred on the touch: zimage 6
                                // at x 100 gives a rectangle from 97 to 103.
                                System.Drawing.Rectangle temp_Rectangle = new Rectangle(this.ximage - this.zimage / 2, this.yimage - this.zimage / 2, this.zimage, this.zimage);
                                trackedTouchesGfxCopy.FillEllipse(this.myColors[(this.m_Touches.touches[idx].ID - 1) % 10], temp_Rectangle);
                            }
                            catch (Exception ex)
                            {
                                // A drawing exception skips the rest of this touch, so no line is
                                // drawn and no point is stored for it on this call.
                                string message = ex.Message;
                                continue;
                            }
                        }
                        // Line mode joins each touch to its position in the previous frame, and it
                        // is the only place in this method where stroke points are stored. With
                        // m_DrawType 0, m_pointcount never grows and none of the stroke checks
                        // below, which need more than one point, is reached.
                        if (this.m_DrawType > 0) //Draw with line
                        {
                            // The previous frame is searched for a touch with the same ID. The
                            // slot index i where it was found, not idx, selects the list and the
                            // m_Prev arrays, so a finger adds to the same list only while it stays
                            // in the same slot.
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            {
                                // A match needs both the same ID and a tip that was down in the
                                // previous frame, so the first frame after touchdown draws only
                                // the dot.
                                if ((this.m_prevTouches.touches[i].ID == this.m_Touches.touches[idx].ID) && (this.m_prevTouches.touches[i].tipsw == true))
                                {
                                    // The previous position is rebuilt with the same scaling and
                                    // mirroring as the current one, so both ends of the segment
                                    // use the same window coordinates.
                                    if (this.m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                                    {
                                        this.m_PrevXForDirectionCheck[i] = this.touchWindowWidth - (int)((double)this.m_prevTouches.touches[i].x * (Single)this.touchWindowWidth);

                                    }
                                    else
                                    {
                                        this.m_PrevXForDirectionCheck[i] = (int)((double)this.m_prevTouches.touches[i].x * (Single)this.touchWindowWidth);

                                    }
                                    if (this.m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                                    {
                                        this.m_PrevYForDirectionCheck[i] = this.touchWindowHeight - (int)((double)this.m_prevTouches.touches[i].y * (Single)this.touchWindowHeight);

                                    }
                                    else
                                    {
                                        this.m_PrevYForDirectionCheck[i] = (int)((double)this.m_prevTouches.touches[i].y * (Single)this.touchWindowHeight);

                                    }

                                    // A point is stored only when the position has changed since
                                    // the previous frame, so a finger held still adds no nodes and
                                    // does not raise m_pointcount.
                                    if (this.ximage != this.m_PrevXForDirectionCheck[i] || this.yimage != this.m_PrevYForDirectionCheck[i])
                                    {
                                        // Nodes come from Module1.malloc, and every list clean-up
                                        // in this method releases them with Module1.free.
                                        coordinate* newline = (coordinate*)Module1.malloc((uint)sizeof(coordinate));
                                        // On allocation failure, the message goes to both
                                        // m_Console and m_LogContent, and the lists of the current
                                        // test type are emptied. The test is then cancelled rather
                                        // than retried, and the fail count is not raised.
                                        if (newline == null)
                                        {
                                            this.m_Console += "Can not allocate a space for new point." + Environment.NewLine;
                                            this.m_LogContent = "Can not allocate a space for new point." + Environment.NewLine;
                                            if (this.m_TestType == 0 || this.m_TestType == 2)
                                            {
                                                for (int j = 0; j < m_NbOfFingerTest; j++)
                                                {
                                                    while (line_head[j] != null)
                                                    {
                                                        coordinate* temp_p = line_head[j];
                                                        line_head[j] = line_head[j]->next;
                                                        Module1.free(temp_p);
                                                        
                                                    }

                                                }
                                            }
                                            if (this.m_TestType == 1)//cross
                                            {
                                                while (crossline != null)
                                                {
                                                    
                                                    coordinate* temp_p = crossline;
                                                    crossline = crossline->next;
                                                    Module1.free(temp_p);
                                                    
                                                }
                                            }

                                            this.m_flagDrawCancel = true;
                                            return;

                                        }
                                        // The node is filled and terminated before it is linked,
                                        // so a list walk never meets an unset next pointer.
                                        newline->x = this.ximage;
                                        newline->y = this.yimage;
                                        newline->next = null;
                                        // Frame and single-frame strokes go into one list per
                                        // finger slot. Each new node is appended at the tail by
                                        // walking the whole list, so each append takes time
                                        // proportional to the points already stored.
                                        if (this.m_TestType == 0 || this.m_TestType == 2)
                                        {
                                            coordinate* p = line_head[i];
                                            if (line_head[i] == null)
                                            {
                                                line_head[i] = newline;
                                            }
                                            else
                                            {
                                                while (p->next != null)
                                                {
                                                    p = p->next;
                                                }
                                                p->next = newline;
                                            }

                                        }
                                        else if (this.m_TestType == 1)//cross
                                        {
                                            // The cross test puts points from every finger into
                                            // the one crossline list, in arrival order.
                                            coordinate* p = crossline;
                                            if (crossline == null)
                                            {
                                                crossline = newline;
                                            }
                                            else
                                            {
                                                while (p->next != null)
                                                {
                                                    p = p->next;
                                                }
                                                p->next = newline;
                                            }

                                        }
                                        // m_pointcount counts stored points over all lists; the
                                        // stroke checks below need more than 1 before judging.
                                        this.m_pointcount = this.m_pointcount + 1;
                                    }

                                    // The same disposal check as above guards the line drawing,
                                    // which comes after the point has already been stored.
                                    if (this.m_CooltouchDevice.m_FullScreen.IsDisposed || (this.trackedTouchesGfx == null))
                                    {
                                        return;
                                    }

                                    // PaintThickness is forced to 1 once a line is drawn, so for
                                    // every later touch zimage becomes 0 and dots shrink to single
                                    // pixels.
                                    this.PaintThickness = 1;
                                    this.trackedTouchesGfxCopy.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                                    // The pen takes the touch's colour and a width of
                                    // PaintThickness, now 1, and the using block disposes it after
                                    // this single DrawLine. Anti-aliasing is off, and both end
                                    // points are offset by 0.5 in x and y.
                                    using (Pen pen = new Pen(this.myColors[(this.m_Touches.touches[idx].ID - 1) % 10], System.Convert.ToSingle(this.PaintThickness)))
                                        this.trackedTouchesGfxCopy.DrawLine(pen, System.Convert.ToSingle(m_PrevXForDirectionCheck[i]) + 0.5f, System.Convert.ToSingle(m_PrevYForDirectionCheck[i]) + 0.5f, System.Convert.ToSingle(this.ximage) + 0.5f, System.Convert.ToSingle(this.yimage) + 0.5f);

                                }
                            }
                        }
                    }
                }

                // realcount is a field counting tip-down slots among the first m_NbOfFingerTest,
                // stopping at nMax. Unlike the drawing loop, it does not filter IDs. A value of 0
                // means every finger has lifted, which triggers the stroke judgements below.
                realcount = 0;
                for (idx = 0; idx < this.m_NbOfFingerTest; idx++)
                {
                    if (idx >= this.m_Touches.nMax)
                    {
                        break;
                    }
                    if (this.m_Touches.touches[idx].tipsw == true)
                    {
                        realcount = realcount + 1;
                    }
                }
                // For the frame and single-frame types, m_MaxTouches keeps the peak of
                // simultaneous contacts in the current stroke. A drop below that peak is the
                // moment fingers start lifting.
                if (this.m_TestType == 0 || this.m_TestType == 2)
                {
                    if (realcount > this.m_MaxTouches)
                    {
                        this.m_MaxTouches = realcount;
                    }
                    if (realcount < this.m_MaxTouches)
                    {
                        // If fewer than m_NbOfFingerTest fingers were ever down together before
                        // one lifted, the stroke fails. With m_NbOfFingerTest 2, touching with one
                        // finger and lifting gives peak 1 and realcount 0, so this branch fails.
                        if (this.m_MaxTouches < this.m_NbOfFingerTest)
                        {
                            // The lists and counters are cleared before the dialog, so a retry
                            // starts from an empty stroke; m_DrawTestStage keeps its value, so the
                            // same stroke is asked for again.
                            this.m_CheckLineInArea = true;
                            this.m_pointcount = 0;
                            this.m_MaxTouches = 0;
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            {
                                while (line_head[i] != null)
                                {
                                    coordinate* temp_p = line_head[i];
                                    line_head[i] = line_head[i]->next;
                                    Module1.free(temp_p);
                                    
                                }

                            }
                            this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;

                            if (this.m_DoNotUseAlertWindow == 1)
                            {
                                if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                {
                                    this.m_flagRetry = true;
                                    return;
                                }
                                else
                                {
                                    this.m_flagDrawCancel = true;
                                    return;
                                }
                                
                            }
                            else
                            {
                                Module1.Sleep(2000);
                                this.m_flagRetry=true;
                                return;

                            }
                            

                        }
                        // When the peak did reach the finger count, the stroke is checked as soon
                        // as the first finger lifts. Any list that fails CheckFirstPointLastPoint
                        // clears m_CheckLineInArea, which then stays false for the rest of the
                        // loop. This repeats on every call while realcount is below the peak, so
                        // points added by fingers still down are checked again. A pass leaves the
                        // lists in place for the completion checks below.
                        for (int i = 0; i < this.m_NbOfFingerTest; i++)
                        { //first point and last point cannot in the middle area, so not need to draw again.
                            if (CheckFirstPointLastPoint((int)this.m_SubType, this.m_TestType, i, this.m_DrawTestStage) == false)
                            {
                                this.m_CheckLineInArea = false;
                            }

                        }
                        // A failed check sets m_CheckLineInArea back to true before returning, so
                        // the next attempt starts with the flag clear.
                        if (this.m_CheckLineInArea == false)
                        {
                            this.m_CheckLineInArea = true;
                            this.m_pointcount = 0;
                            this.m_MaxTouches = 0;
                            for (int i = 0; i < m_NbOfFingerTest; i++)
                            {
                                while (line_head[i] != null)
                                {
                                    coordinate* temp_p = line_head[i];
                                    line_head[i] = line_head[i]->next;
                                    Module1.free(temp_p);
                                    
                                }

                            }
                            this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                            if (this.m_DoNotUseAlertWindow == 1)
                            {
                                if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                {
                                    this.m_flagRetry = true;
                                    return;
                                }
                                else
                                {
                                    this.m_flagDrawCancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                Module1.Sleep(2000);
                                this.m_flagRetry = true;
                                return;

                            }
                           
                        }

                    }


                }

                // A frame stroke is judged only when every finger is up, the peak reached
                // m_NbOfFingerTest, and more than one point was stored. Calls in between fall
                // through to the end of the method.
                if (this.m_TestType == 0) //frame
                {
                    if (realcount == 0 && this.m_MaxTouches >= this.m_NbOfFingerTest && this.m_pointcount > 1)
                    {
                        // Stages 0 to 3 repeat the same check. On success, each stage frees the
                        // lists, advances m_DrawTestStage by one and calls
                        // show_graph_of_frame_or_cross_test with the new stage.
                        if (this.m_DrawTestStage == 0)
                        {
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            { //first point and last point cannot in the middle area, so not need to draw again.
                                if (CheckFirstPointLastPoint((int)this.m_SubType, this.m_TestType, i, this.m_DrawTestStage) == false)
                                {
                                    this.m_CheckLineInArea = false;
                                }

                            }
                            // This failure leaves m_DrawTestStage unchanged, and m_CheckLineInArea
                            // is set back to true only after the lists and counters are reset.
                            if (this.m_CheckLineInArea == false)
                            {
                                for (int i = 0; i < this.m_NbOfFingerTest; i++)
                                {
                                    while (line_head[i] != null)
                                    {
                                        coordinate* temp_p = line_head[i];
                                        line_head[i] = line_head[i]->next;
                                        Module1.free(temp_p);
                                        
                                    }

                                }
                                this.m_pointcount = 0;
                                this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                                this.m_MaxTouches = 0;
                                this.m_CheckLineInArea = true;
                                if (this.m_DoNotUseAlertWindow == 1)
                                {
                                    if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                    {
                                        this.m_flagRetry = true;
                                        return;
                                    }
                                    else
                                    {
                                        this.m_flagDrawCancel = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    Module1.Sleep(2000);
                                    this.m_flagRetry = true;
                                    return;

                                }

                            }
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            { //after success, then reset buffer for next testing
                                while (line_head[i] != null)
                                {
                                    coordinate* temp_p = line_head[i];
                                    line_head[i] = line_head[i]->next;
                                    Module1.free(temp_p);
                                    
                                }

                            }
                            this.m_pointcount = 0;
                            this.m_DrawTestStage = 1; // next stage
                            this.m_CheckLineInArea = true;
                            this.m_MaxTouches = 0;
                            // show_graph_of_frame_or_cross_test is called only after the lists and
                            // counters are reset, with the stage already advanced.
                            show_graph_of_frame_or_cross_test(this.m_TestType, this.m_DrawTestStage, true);

                        }
                        else if (this.m_DrawTestStage == 1)
                        {
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            { //first point and last point cannot in the middle area, so not need to draw again.
                                if (CheckFirstPointLastPoint((int)this.m_SubType, this.m_TestType, i, this.m_DrawTestStage) == false)
                                {
                                    this.m_CheckLineInArea = false;
                                }

                            }
                            if (this.m_CheckLineInArea == false)
                            {

                                for (int i = 0; i < this.m_NbOfFingerTest; i++)
                                {
                                    while (line_head[i] != null)
                                    {
                                        coordinate* temp_p = line_head[i];
                                        line_head[i] = line_head[i]->next;
                                        Module1.free(temp_p);
                                        
                                    }

                                }
                                this.m_pointcount = 0;
                                this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                                this.m_MaxTouches = 0;
                                this.m_CheckLineInArea = true;
                                if (this.m_DoNotUseAlertWindow == 1)
                                {
                                    if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                    {
                                        this.m_flagRetry = true;
                                        return;
                                    }
                                    else
                                    {
                                        this.m_flagDrawCancel = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    Module1.Sleep(2000);
                                    this.m_flagRetry = true;
                                    return;

                                }

                            }
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            {
                                while (line_head[i] != null)
                                {
                                    coordinate* temp_p = line_head[i];
                                    line_head[i] = line_head[i]->next;
                                    Module1.free(temp_p);
                                    
                                }

                            }
                            this.m_pointcount = 0;
                            this.m_DrawTestStage = 2; // move to stage 3
                            this.m_CheckLineInArea = true;
                            this.m_MaxTouches = 0;
                            show_graph_of_frame_or_cross_test(this.m_TestType, this.m_DrawTestStage, true);

                        }
                        else if (this.m_DrawTestStage == 2)
                        {
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            { //first point and last point cannot in the middle area, so not need to draw again.
                                if (CheckFirstPointLastPoint((int)this.m_SubType, this.m_TestType, i, this.m_DrawTestStage) == false)
                                {
                                    this.m_CheckLineInArea = false;
                                }

                            }
                            if (this.m_CheckLineInArea == false)
                            {
                                for (int i = 0; i < this.m_NbOfFingerTest; i++)
                                {
                                    while (line_head[i] != null)
                                    {
                                        coordinate* temp_p = line_head[i];
                                        line_head[i] = line_head[i]->next;
                                        Module1.free(temp_p);
                                        
                                    }

                                }
                                this.m_pointcount = 0;
                                this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                                this.m_MaxTouches = 0;
                                this.m_CheckLineInArea = true;
                                if (this.m_DoNotUseAlertWindow == 1)
                                {
                                    if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                    {
                                        this.m_flagRetry = true;
                                        return;
                                    }
                                    else
                                    {
                                        this.m_flagDrawCancel = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    Module1.Sleep(2000);
                                    this.m_flagRetry = true;
                                    return;

                                }

                            }
                            for (int i = 0; i < m_NbOfFingerTest; i++)
                            {
                                while (line_head[i] != null)
                                {
                                    coordinate* temp_p = line_head[i];
                                    line_head[i] = line_head[i]->next;
                                    Module1.free(temp_p);
                                    
                                }


                            }
                            this.m_pointcount = 0;
                            this.m_DrawTestStage = 3; // move to stage 4
                            this.m_CheckLineInArea = true;
                            this.m_MaxTouches = 0;
                            show_graph_of_frame_or_cross_test(this.m_TestType, this.m_DrawTestStage, true);
                        }
                        else if (this.m_DrawTestStage == 3)
                        {
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            { //first point and last point cannot in the middle area, so not need to draw again.
                                if (CheckFirstPointLastPoint((int)this.m_SubType, this.m_TestType, i, this.m_DrawTestStage) == false)
                                {
                                    this.m_CheckLineInArea = false;
                                }

                            }
                            if (this.m_CheckLineInArea == false)
                            {
                                for (int i = 0; i < this.m_NbOfFingerTest; i++)
                                {
                                    while (line_head[i] != null)
                                    {
                                        coordinate* temp_p = line_head[i];
                                        line_head[i] = line_head[i]->next;
                                        Module1.free(temp_p);
                                        
                                    }
                                }
                                this.m_pointcount = 0;
                                this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                                this.m_MaxTouches = 0;
                                this.m_CheckLineInArea = true;
                                if (this.m_DoNotUseAlertWindow == 1)
                                {
                                    if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                    {
                                        this.m_flagRetry = true;
                                        return;
                                    }
                                    else
                                    {
                                        this.m_flagDrawCancel = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    Module1.Sleep(2000);
                                    this.m_flagRetry = true;
                                    return;

                                }

                            }
                            if (this.m_TestType == 0) //frame test is done, return to testitem
                            {
                                for (int i = 0; i < this.m_NbOfFingerTest; i++)
                                {
                                    while (line_head[i] != null)
                                    {
                                        coordinate* temp_p = line_head[i];
                                        line_head[i] = line_head[i]->next;
                                        Module1.free(temp_p);
                                        
                                    }

                                }
                                this.m_pointcount = 0;
                                // Completing stage 3 returns m_DrawTestStage to 0 and reports the
                                // result through m_flagNext and m_CrossPass. The return also skips
                                // copying this frame into m_prevTouches.
                                this.m_DrawTestStage = 0;//after complete, use for testitem
                                this.m_flagNext = true;
                                this.m_CrossPass = true;
                                this.m_CheckLineInArea = true;
                                this.m_MaxTouches = 0;
                                return;
                            }


                        }
                    }
                    else if (realcount == 0 && this.m_MaxTouches < this.m_NbOfFingerTest && this.m_pointcount > 1)
                    {//tips not correct, reset all variable
                        // This branch is reached only with m_MaxTouches at 0 or less: any lift
                        // from a nonzero peak below m_NbOfFingerTest already failed and returned
                        // above. It fails the stroke in the same way as the other frame failures.
                        for (int i = 0; i < this.m_NbOfFingerTest; i++)
                        {
                            while (line_head[i] != null)
                            {
                                coordinate* temp_p = line_head[i];
                                line_head[i] = line_head[i]->next;
                                Module1.free(temp_p);
                                
                            }
                        }
                        this.m_pointcount = 0;
                        this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                        this.m_MaxTouches = 0;
                        this.m_CheckLineInArea = true;
                        if (this.m_DoNotUseAlertWindow == 1)
                        {
                            if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                            {
                                this.m_flagRetry = true;
                                return;
                            }
                            else
                            {
                                this.m_flagDrawCancel = true;
                                return;
                            }
                        }
                        else
                        {
                            Module1.Sleep(2000);
                            this.m_flagRetry = true;
                            return;

                        }

                    }
                }
                // The cross stroke is judged once every finger is up and more than one point is
                // stored. Unlike the frame types, no peak finger count is required.
                if (this.m_TestType == 1 && realcount == 0 && this.m_pointcount > 1)
                {//cross
                    // dir stays 0 when the start-to-end slope is neither negative nor positive, as
                    // with a horizontal stroke or the NaN from identical end points. A vertical
                    // stroke divides by zero and gives an infinity, whose sign picks the
                    // direction.
                    int dir=0;
                    // The max trackers start at -32768 and the min trackers at 32768, so the first
                    // point of each pass sets both extremes for any coordinate inside that range.
                    double maxCross_x = -32768.0;
                    double maxCross_y = -32768.0;
                    double minCross_y = 32768.0;
                    double minCross_x = 32768.0;
                    double maxPoint_x = 0.0, maxPoint_y = 0.0, minPoint_x = 0.0, minPoint_y = 0.0;
                    double lineRemainRatio, point_sl, point_y;
                    coordinate* passtmptr;
                    lineRemainRatio = 0.015; //the flag for cross line remain =1.5%

                    // this_x and this_y take the first stored point, and the walk to the tail
                    // gives the last point, so only the two ends decide direction and corner
                    // placement.
                    passtmptr = crossline;
                    double this_x = passtmptr->x;
                    double this_y = passtmptr->y;
                    
                    //non-accuacy algorithm, but enough in this application
                    while (passtmptr->next != null)
                    {
                        passtmptr = passtmptr->next;
                    }
                    double end_x = passtmptr->x;
                    double end_y = passtmptr->y;
                    if ((end_y - this_y) / (end_x - this_x) < 0.0)//minus //check direction
                    {
                        dir = 0;
                    }
                    else if ((end_y - this_y) / (end_x - this_x) > 0.0)//positive
                    {
                        dir = 1;
                    }
                    // m_CrossFail only records a wrong direction: stage 0 expects a positive slope
                    // drawn left to right, and stage 1 a stroke drawn right to left. The steps
                    // below run whatever its value.
                    if (dir == 0 && this.m_DrawTestStage == 0)//right-down
                    {
                        this.m_CrossFail = true;
                    }
                    if (end_x < this_x && this.m_DrawTestStage == 0)//right to left
                    {
                        this.m_CrossFail = true;
                    }
                    if (end_x > this_x && this.m_DrawTestStage == 1)//left to right
                    {
                        this.m_CrossFail = true;
                    }
                    // Stage 0 needs the stroke to start in the top-left corner box (x up to
                    // nLineWidth, y up to nLineHeight) and end in the bottom-right one. On a 1920
                    // by 1080 window with a 20 by 20 band, start (5, 8) and end (1910, 1070) pass,
                    // while an end at x 1880 fails.
                    if (this.m_DrawTestStage == 0 && !(this_x <= nLineWidth && this_y <= nLineHeight && end_x >= touchWindowWidth - nLineWidth && end_x <= touchWindowWidth && end_y >= touchWindowHeight - nLineHeight && end_y <= touchWindowHeight))
                    {
                        // This failure frees crossline and zeroes m_pointcount, but leaves
                        // m_MaxTouches and m_DrawTestStage as they are.
                        this.m_SimpleDrawStageFailCnt += 1;
                        while (crossline != null)
                        {
                            passtmptr = crossline;
                            crossline = crossline->next;
                            Module1.free(passtmptr);
                            
                        }
                        this.m_pointcount = 0;

                        if (this.m_DoNotUseAlertWindow == 1)
                        {
                            if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                            {
                                this.m_flagRetry = true;
                                return;
                            }
                            else
                            {
                                this.m_flagDrawCancel = true;
                                return;
                            }
                        }
                        else
                        {
                            Module1.Sleep(2000);
                            this.m_flagRetry = true;
                            return;

                        }
                    }
                    // Stage 1 mirrors this: the stroke must start in the top-right corner box and
                    // end in the bottom-left one. On the same window, start (1905, 10) and end
                    // (12, 1075) pass.
                    if (this.m_DrawTestStage == 1 && !(this_x <= touchWindowWidth && this_x >= touchWindowWidth - nLineWidth && this_y <= nLineHeight && end_x <= nLineWidth && end_y >= touchWindowHeight - nLineHeight && end_y <= touchWindowHeight))
                    {
                        this.m_SimpleDrawStageFailCnt += 1;
                        while (crossline != null)
                        {
                            passtmptr = crossline;
                            crossline = crossline->next;
                            Module1.free(passtmptr);
                            
                        }
                        this.m_pointcount = 0;

                        if (this.m_DoNotUseAlertWindow == 1)
                        {
                            if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                            {
                                this.m_flagRetry = true;
                                return;
                            }
                            else
                            {
                                this.m_flagDrawCancel = true;
                                return;
                            }
                        }
                        else
                        {
                            Module1.Sleep(2000);
                            this.m_flagRetry = true;
                            return;

                        }
                    }
                    // A negative slope leads here. With W and H the window size, the reference is
                    // the diagonal through (0, H) and (W, 0). The passes below compare how widely
                    // the stored points spread across that diagonal with how far they run along
                    // it.
                    if (dir == 0) //right-down
                    {
                        int XLength = touchWindowWidth; // for slope calculate
                        int YLength = 0 - touchWindowHeight;// for slope calculate
                        // boundary_sl is -H/W and boundary_y works out to H, so the line y = -H/W
                        // x + H is that diagonal. boundary_R_sl is W/H, the perpendicular slope,
                        // and boundary_R_y is H, which gives a perpendicular through (0, H).
                        double boundary_sl = (double)YLength / (double)XLength;
                        double boundary_y = 0.0 - boundary_sl * (double)touchWindowWidth;
                        double boundary_R_sl = 0.0 - 1.0 / boundary_sl;
                        double boundary_R_y = (double)touchWindowHeight - boundary_R_sl * 0.0;
                        passtmptr = crossline; //find intersection point of boundary right-down
                        while (passtmptr != null)
                        {
                            this_x = passtmptr->x;
                            this_y = passtmptr->y;
                            point_sl = boundary_sl;
                            point_y = (double)this_y - point_sl * (double)this_x;
                            // Each point is carried along a line parallel to the diagonal onto the
                            // perpendicular. Points on one common parallel land on the same spot,
                            // so the spread of these landing points is the stroke's width across
                            // the diagonal.
                            double crouse_down_x = (double)(-(boundary_R_y - point_y) / (boundary_R_sl - point_sl));
                            double crouse_down_y = point_sl * crouse_down_x + point_y;
                            // Extremes are taken by x alone, which is enough because the
                            // perpendicular has a finite nonzero slope, so x orders points along
                            // it.
                            if (crouse_down_x > maxCross_x)
                            {
                                maxPoint_x = crouse_down_x;
                                maxPoint_y = crouse_down_y;
                                maxCross_x = crouse_down_x;
                            }
                            if (crouse_down_x < minCross_x)
                            {
                                minPoint_x = crouse_down_x;
                                minPoint_y = crouse_down_y;
                                minCross_x = crouse_down_x;
                            }
                            passtmptr = passtmptr->next;
                        }
                        // crouse_d is the distance between the two extreme landing points, that
                        // is, the stroke's width across the diagonal.
                        double crouse_d = Module1.sqrt(Module1.pow(maxPoint_x - minPoint_x, 2) + Module1.pow(maxPoint_y - minPoint_y, 2));
                        passtmptr = crossline; //find intersection point of boundary right-up
                        while (passtmptr != null)
                        {
                            this_x = passtmptr->x;
                            this_y = passtmptr->y;
                            point_sl = boundary_R_sl;
                            point_y = (double)this_y - point_sl * (double)this_x;
                            // The second pass carries each point along the perpendicular onto the
                            // diagonal itself, so the landing points spread over the stroke's
                            // length; this time extremes are taken by y.
                            double crouse_up_x = (double)(-(boundary_y - point_y) / (boundary_sl - point_sl));
                            double crouse_up_y = point_sl * crouse_up_x + point_y;
                            if (crouse_up_y > maxCross_y)
                            {
                                maxPoint_x = crouse_up_x;
                                maxPoint_y = crouse_up_y;
                                maxCross_y = crouse_up_y;
                            }
                            if (crouse_up_y < minCross_y)
                            {
                                minPoint_x = crouse_up_x;
                                minPoint_y = crouse_up_y;
                                minCross_y = crouse_up_y;
                            }
                            passtmptr = passtmptr->next;
                        }
                        // crouse_u is that length. maxPoint and minPoint are reused from the first
                        // pass, but maxCross_y and minCross_y start fresh, so the first point
                        // overwrites both.
                        double crouse_u = Module1.sqrt(Module1.pow(maxPoint_x - minPoint_x, 2) + Module1.pow(maxPoint_y - minPoint_y, 2));
                        // deviationRatio is width over length. For a straight stroke exactly along
                        // the diagonal, every point lands on the same spot in the first pass, so
                        // the ratio is 0. 0/0 gives NaN and a nonzero width over 0 gives infinity,
                        // and both fail the <= test below.
                        double deviationRatio = crouse_d / crouse_u;
                        // With m_enableTarget 0 the straightness test is skipped, and the stroke
                        // passes once its corners were accepted above.
                        if (this.m_enableTarget != 0)
                        {
                            // Passing means the width stays within 1.5% of the length, so a stroke
                            // 1000 pixels long may spread at most 15 pixels across.
                            if (deviationRatio <= lineRemainRatio)
                            {
                                this.m_CrossPass = true;
                                this.m_flagNext = true;
                            }
                            else
                            {
                                this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                                while (crossline != null)
                                {
                                    passtmptr = crossline;
                                    crossline = crossline->next;
                                    Module1.free(passtmptr);
                                    
                                }
                                this.m_pointcount = 0;

                                if (this.m_DoNotUseAlertWindow == 1)
                                {
                                    if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                    {
                                        this.m_flagRetry = true;
                                        return;
                                    }
                                    else
                                    {
                                        this.m_flagDrawCancel = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    Module1.Sleep(2000);
                                    this.m_flagRetry = true;
                                    return;

                                }
                            }
                        }
                        else
                        {
                            // Without the straightness test, the stroke is reported as passed with
                            // the same two flags.
                            this.m_CrossPass = true;
                            this.m_flagNext = true;
                        }

                        // On a pass the list is emptied and m_DrawTestLineCnt raised, but
                        // m_DrawTestStage is not changed. The result goes out only through
                        // m_CrossPass and m_flagNext.
                        while (crossline != null) //free data after done
                        {
                            passtmptr = crossline;
                            crossline = crossline->next;
                            Module1.free(passtmptr);
                            
                        }
                        this.m_pointcount = 0;
                        this.m_DrawTestLineCnt = this.m_DrawTestLineCnt + 1;
                    }
                    else //left-down
                    {
                        // A positive slope leads here. boundary_sl is H/W and boundary_y is -H, so
                        // the line y = H/W x - H runs parallel to the diagonal through (0, 0) and
                        // (W, H). boundary_R_sl is -W/H and boundary_R_y is 0, which gives a
                        // perpendicular through the origin.
                        int XLength = 0 - touchWindowWidth; // for slope calculate
                        int YLength = 0 - touchWindowHeight;// for slope calculate
                        double boundary_sl = (double)YLength / (double)XLength;
                        double boundary_y = 0.0 - boundary_sl * (double)touchWindowWidth;
                        double boundary_R_sl = 0.0 - 1.0 / boundary_sl;
                        double boundary_R_y = 0.0 - boundary_R_sl * 0.0;
                        passtmptr = crossline;
                        while (passtmptr != null)
                        {
                            this_x = passtmptr->x;
                            this_y = passtmptr->y;
                            point_sl = boundary_sl;
                            point_y = (double)this_y - point_sl * (double)this_x;
                            // Worked on a 1000 by 1000 window, where the slopes are 1 and -1:
                            // point (500, 500) gives point_y 0 and lands at (0, 0), while point
                            // (500, 510) gives point_y 10 and lands at (-5, 5). That is 7.07 away,
                            // the perpendicular distance of the 10-pixel offset.
                            double crouse_down_x = (double)(-(boundary_R_y - point_y) / (boundary_R_sl - point_sl));
                            double crouse_down_y = point_sl * crouse_down_x + point_y;
                            if (crouse_down_x > maxCross_x)
                            {
                                maxPoint_x = crouse_down_x;
                                maxPoint_y = crouse_down_y;
                                maxCross_x = crouse_down_x;
                            }
                            if (crouse_down_x < minCross_x)
                            {
                                minPoint_x = crouse_down_x;
                                minPoint_y = crouse_down_y;
                                minCross_x = crouse_down_x;
                            }
                            passtmptr = passtmptr->next;
                        }
                        // As in the other branch, crouse_d is the distance between the extreme
                        // landing points, so a stroke lying on one parallel to the diagonal gives
                        // 0.
                        double crouse_d = Module1.sqrt(Module1.pow(maxPoint_x - minPoint_x, 2) + Module1.pow(maxPoint_y - minPoint_y, 2));

                        passtmptr = crossline;
                        while (passtmptr != null)
                        {
                            this_x = passtmptr->x;
                            this_y = passtmptr->y;
                            point_sl = boundary_R_sl;
                            point_y = (double)this_y - point_sl * (double)this_x;
                            // On the same window, points (0, 0) and (1000, 1000) have point_y 0
                            // and 2000. They land at (500, -500) and (1500, 500) on the boundary
                            // line, 1414 apart, the full diagonal length.
                            double crouse_up_x = (double)(-(boundary_y - point_y) / (boundary_sl - point_sl));
                            double crouse_up_y = point_sl * crouse_up_x + point_y;
                            if (crouse_up_y > maxCross_y)
                            {
                                maxPoint_x = crouse_up_x;
                                maxPoint_y = crouse_up_y;
                                maxCross_y = crouse_up_y;
                            }
                            if (crouse_up_y < minCross_y)
                            {
                                minPoint_x = crouse_up_x;
                                minPoint_y = crouse_up_y;
                                minCross_y = crouse_up_y;
                            }
                            passtmptr = passtmptr->next;
                        }
                        double crouse_u = Module1.sqrt(Module1.pow(maxPoint_x - minPoint_x, 2) + Module1.pow(maxPoint_y - minPoint_y, 2));
                        // With the 7.07 and 1414 above, the ratio is 0.005, within the 0.015
                        // limit.
                        double deviationRatio = crouse_d / crouse_u;
                        if (this.m_enableTarget != 0)
                        {
                            // !(NaN <= x) is true, so a NaN ratio fails in this branch too, as
                            // an infinite ratio does.
                            if (!(deviationRatio <= lineRemainRatio))
                            {
                                // A failed stroke leaves m_DrawTestStage unchanged for the retry,
                                // and only crossline is freed.
                                this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                                while (crossline != null)
                                {
                                    passtmptr = crossline;
                                    crossline = crossline->next;
                                    Module1.free(passtmptr);
                                    
                                }
                                this.m_pointcount = 0;
                                if (this.m_DoNotUseAlertWindow == 1)
                                {
                                    if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                    {
                                        this.m_flagRetry = true;
                                        return;
                                    }
                                    else
                                    {
                                        this.m_flagDrawCancel = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    Module1.Sleep(2000);
                                    this.m_flagRetry = true;
                                    return;

                                }
                            }
                        }
                        while (crossline != null) //free data after done
                        {
                            passtmptr = crossline;
                            crossline = crossline->next;
                            Module1.free(passtmptr);
                            
                        }
                        this.m_pointcount = 0;
                        // On a pass the test moves to stage 1 and the next stroke is shown. Unlike
                        // the negative-slope branch, m_CrossPass and m_flagNext are not set here.
                        this.m_DrawTestStage = 1;
                        this.m_DrawTestLineCnt = this.m_DrawTestLineCnt + 1;
                        show_graph_of_frame_or_cross_test(this.m_TestType, this.m_DrawTestStage, true);
                    }
                }
                // Type 2 applies the frame stage-0 check once, under the same completion
                // condition: every finger up, a peak of at least m_NbOfFingerTest and more than
                // one stored point.
                if (m_TestType==2)
                {
                    if(realcount==0&&this.m_MaxTouches >= this.m_NbOfFingerTest&&this.m_pointcount>1)
                    {
                        
                        for (int i = 0; i < this.m_NbOfFingerTest; i++)
                        { //first point and last point cannot in the middle area, so not need to draw again.
                            if (CheckFirstPointLastPoint((int)this.m_SubType, this.m_TestType, i, this.m_DrawTestStage) == false)
                            {
                                this.m_CheckLineInArea = false;
                            }

                        }
                        if (this.m_CheckLineInArea == false) //redraw
                        {
                            for (int i = 0; i < this.m_NbOfFingerTest; i++)
                            {
                                while (line_head[i] != null)
                                {
                                    coordinate* temp_p = line_head[i];
                                    line_head[i] = line_head[i]->next;
                                    Module1.free(temp_p);
                                    
                                }

                            }
                            this.m_pointcount = 0;
                            this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                            this.m_MaxTouches = 0;
                            this.m_CheckLineInArea = true;
                            if (this.m_DoNotUseAlertWindow == 1)
                            {
                                if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                                {
                                    this.m_flagRetry = true;
                                    return;
                                }
                                else
                                {
                                    this.m_flagDrawCancel = true;
                                    return;
                                }
                            }
                            else
                            {
                                Module1.Sleep(2000);
                                this.m_flagRetry = true;
                                return;

                            }

                        }

                        // A pass does not return, so this frame is still copied into m_prevTouches
                        // below.
                        for (int i = 0; i < this.m_NbOfFingerTest; i++)
                        {
                           
                            while (line_head[i] != null)
                            {
                                coordinate* temp_p = line_head[i];
                                line_head[i] = line_head[i]->next;
                                Module1.free(temp_p);
                                
                            }

                        }
                        this.m_pointcount = 0;
                        // m_DrawTestStage stays as it was, and show_graph_of_frame_or_cross_test
                        // is not called; completion is reported only through m_flagNext and
                        // m_CrossPass.
                        this.m_flagNext = true;
                        this.m_CrossPass = true;
                        this.m_CheckLineInArea = true;
                        this.m_MaxTouches = 0;

                    }
                    else if (realcount == 0 && this.m_MaxTouches < this.m_NbOfFingerTest && this.m_pointcount > 1)
                    {//tips not correct, reset all variable
                        // As with the frame type, this is reached only with m_MaxTouches at 0 or
                        // less, since any lift from a lower nonzero peak has already returned
                        // above.
                        for (int i = 0; i < this.m_NbOfFingerTest; i++)
                        {
                            while (line_head[i] != null)
                            {
                                coordinate* temp_p = line_head[i];
                                line_head[i] = line_head[i]->next;
                                Module1.free(temp_p);
                                
                            }
                        }
                        this.m_pointcount = 0;
                        this.m_SimpleDrawStageFailCnt = this.m_SimpleDrawStageFailCnt + 1;
                        this.m_MaxTouches = 0;
                        this.m_CheckLineInArea = true;
                        if (this.m_DoNotUseAlertWindow == 1)
                        {
                            if (ShowDialog(() => MessageBox.Show(m_CooltouchDevice.m_FullScreen, "Do you want to try again ?", "Test Fail", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) == DialogResult.Yes)
                            {
                                this.m_flagRetry = true;
                                return;
                            }
                            else
                            {
                                this.m_flagDrawCancel = true;
                                return;
                            }
                        }
                        else
                        {
                            Module1.Sleep(2000);
                            this.m_flagRetry = true;
                            return;

                        }

                    }
                }
                // Only calls that reach this point save the current frame for the next call's line
                // joining; every earlier return leaves the older frame in m_prevTouches.
                this.m_prevTouches.Assign(this.m_Touches);
                // m_FingerCount keeps the largest realcount seen and is never lowered in this
                // method.
                if (realcount > this.m_FingerCount)
                {
                    this.m_FingerCount = realcount;

                }
            }


        }//update function
    }
}
