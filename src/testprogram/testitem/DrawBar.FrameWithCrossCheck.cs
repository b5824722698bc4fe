/*
 * Runs one polling pass of a touch drawing test in which fingers trace strokes along a frame
 * inside the touch window and, for test type 0, along its two diagonals as well. Each call may
 * redraw a countdown, then reads the controller's touches, plots them and sets m_OutOfPathFlag for
 * any contact outside the allowed path. Each moved finger's position is appended to a per-finger
 * linked list of coordinate nodes taken from Module1.malloc. When every finger has lifted, the
 * stage is judged with CheckFirstPointLastPoint and the flags: a pass frees the lists and advances
 * m_DrawTestStage, and a failure frees them, counts toward the failure tolerance and then either
 * sets m_flagRetry or m_flagDrawCancel. All progress lives in fields across calls, and each normal
 * exit saves the current touches into m_prevTouches so the next call can join segments.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace testprogram.testitem
{
    public partial class DrawBar : TestItem
    {
        /// <summary>
        /// Meant to be called repeatedly, once per touch poll. It reports results only through
        /// fields: m_flagDrawCancel (test aborted), m_flagRetry (stage failed but may be redrawn),
        /// and m_flagNext with m_CrossPass (all strokes passed). Several branches return early, and
        /// those returns skip the m_prevTouches update at the end.
        /// </summary>
        unsafe public void update_touches_frame_with_cross_check(Panel BarTouches)
        {
            // Cursor for walking and freeing the unmanaged lists. Their nodes come from
            // Module1.malloc, so each one has to be released with Module1.free; the garbage
            // collector never reclaims them.
            coordinate* tmp;
            int path_width_size, path_width_size_height, frame_width_size, frame_width_size_height;
            double dx;
            Point[] diamond = null, countdownBox = null;
            coordinate* new_point;
            double angle;
            Point[] passMark = null;

            double dy;
            int i;
            Pen touchPen = new Pen(System.Drawing.Color.White, 3f);

            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;
            Brush drawBrush = new SolidBrush(System.Drawing.Color.White);
            Brush drawBrushBlue = System.Drawing.Brushes.Blue;
            Brush drawBrushBlack = System.Drawing.Brushes.Black;
            Brush drawBrushgreen = System.Drawing.Brushes.GreenYellow;
            Module1.ConsoleShow("DrawBar::update_touches_frame_with_cross_check()");
            // Converts the configured path and frame widths to window pixels, separately for each
            // axis, then truncates toward zero. Example: m_PathWidth 10, touchWindowWidth 960,
            // m_MaxResolutionWidth 1920 gives 10 * 3.779527559055 * 0.5 = 18.9, so path_width_size
            // is 18.
            path_width_size = (int)(m_PathWidth * 3.779527559055 * ((double)touchWindowWidth / (double)m_MaxResolutionWidth));
            path_width_size_height = (int)(m_PathWidth * 3.779527559055 * ((double)touchWindowHeight / (double)m_MaxResolutionHeight));
            frame_width_size = (int)(m_FrameWidth * 3.779527559055 * ((double)touchWindowWidth / (double)m_MaxResolutionWidth));
            frame_width_size_height = (int)(m_FrameWidth * 3.779527559055 * ((double)touchWindowHeight / (double)m_MaxResolutionHeight));
            // The countdown font size is a quarter of the horizontal path width, using integer
            // division. A path_width_size of 18 gives a size of 4.
            Font drawFont = new Font("Arial", path_width_size / 4);

            // The countdown applies only when m_UseTestTime is exactly 1. Any other value leaves
            // the test without a time limit in this method.
            if (m_UseTestTime == 1)
            {
                // m_IniTime is the start mark taken from the same Module1.time(0) source, so
                // Countdown is m_TestTime minus the time elapsed since the stage timer last
                // restarted.
                int elapsed_time = Convert.ToInt32(Module1.time(0) - m_IniTime);
                // The value can be negative once the time has run out, which the <= 0 test below
                // handles.
                int Countdown = m_TestTime - elapsed_time;
                // m_tempCountDownTime holds the last value drawn, so the box is repainted only
                // when the number changes and not on every poll.
                if (Countdown != m_tempCountDownTime)
                {
                    countdownBox = new Point[4];
                    // The box is a 160-pixel square centred in the window. For a 1000 x 600 window
                    // its corners are (420, 220) and (580, 380). The same rectangle is passed to
                    // DrawString below.
                    countdownBox[0] = new Point(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80);
                    countdownBox[1] = new Point(touchWindowWidth / 2 - 80 + 160, touchWindowHeight / 2 - 80);
                    countdownBox[2] = new Point(touchWindowWidth / 2 - 80 + 160, touchWindowHeight / 2 - 80 + 160);
                    countdownBox[3] = new Point(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80 + 160);
                    // The box colour follows the test state. Type 0 uses green-yellow once
                    // m_DrawTestStage is above 4 (stages 5 and 6) and black before that. Every
                    // other test type uses blue.
                    if (m_TestType == 0)
                    {
                        if (m_DrawTestStage > 4)
                        {
                            trackedTouchesGfx.FillPolygon(drawBrushgreen, countdownBox);
                        }
                        else
                        {
                            trackedTouchesGfx.FillPolygon(drawBrushBlack, countdownBox);
                        }
                    }
                    else
                    {
                        trackedTouchesGfx.FillPolygon(drawBrushBlue, countdownBox);
                    }
                    // drawFormat centres the number horizontally and vertically inside the box, in
                    // white over the fill just painted.
                    trackedTouchesGfx.DrawString(Countdown.ToString(), drawFont, drawBrush, new RectangleF(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80, 160, 160), drawFormat);
                    m_tempCountDownTime = Countdown;
                    // On timeout the whole test goes back to stage 0 and every stroke flag and
                    // counter is cleared. This happens whatever the value of
                    // m_CountdownAndShowFail.
                    if (m_tempCountDownTime <= 0)
                    {
                        int j;
                        m_DrawTestStage = 0;
                        m_CheckLineInArea = true;
                        m_pointcount = 0;
                        m_MaxTouches = 0;
                        m_OutOfPathFlag = false;
                        m_AnyFingerRemoveFlag = false;
                        m_SimpleDrawStageFailCnt = 0;
                        // Stage 0 is redrawn with true here, the same argument used when a stage
                        // is passed.
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                        // Restarting m_IniTime makes the next call count down from the full
                        // m_TestTime again.
                        m_IniTime = Module1.time(0);
                        for (j = 0; j < m_NbOfFingerTest; j++)
                        {
                            {
                                // The head is moved to tmp->next before tmp is freed, so the next
                                // pointer is read while the node is still valid. The loop ends
                                // with line_head[j] null, the empty state the append code checks
                                // for.
                                while (line_head[j] != null)
                                {
                                    tmp = line_head[j];
                                    line_head[j] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
                        }
                        // When m_CountdownAndShowFail is 1, a timeout cancels the test. Otherwise
                        // this call goes on to read touches against the freshly reset stage 0.
                        if(m_CountdownAndShowFail==1)
                        {
                            countdownBox = null;
                            m_flagDrawCancel = true;
                            return;
                        }
                    }
                    countdownBox = null;
                }
            }

            // ControllerGetTouches fills m_Touches. If it returns false, the method exits before
            // lift detection and before m_prevTouches is updated, so the previous poll's touches
            // stay as the reference.
            if (!m_CooltouchDevice.ControllerGetTouches(m_Touches))
            {
                return;
            }
            // With no reported touches, plotting is skipped, but the lift evaluation below still
            // runs. That evaluation is how a finished stroke gets judged once realcount drops to
            // 0.
            if (m_Touches.nTotal == 0)
            {
            }
            else
            {
                double eq_a_small;
                double eq_b_big;
                double eq_a_big;
                double eq_b_small;
                double eq_a_small_left;
                double eq_b_big_left;
                double eq_a_big_left;
                double eq_b_small_left;

                int x1, y1, x2, y2, x3, y3, x4, y4;

                // Each (a, b) pair describes a line y = a·x + b in window pixels, where y grows
                // downward. The two lines with positive slope bound the band from the top-left
                // corner to the bottom-right corner, and the two with negative slope bound the
                // opposite diagonal. The slopes in each pair are computed by the same formula, so
                // the lines are parallel.
                eq_a_small = (double)(touchWindowHeight - (frame_width_size_height + path_width_size_height) - frame_width_size_height) / (double)(touchWindowWidth - (frame_width_size + path_width_size) - frame_width_size);
                // Puts this line through (f, fh + ph), where f and fh are the frame widths and p
                // and ph the path widths. Example: with a 1000 x 600 window and f = fh = 20, p =
                // ph = 50, the slope is 510 / 910 ≈ 0.560 and the intercept is 70 - 0.560 * 20 ≈
                // 58.8. At x = W - f - p = 930 the line reaches y = H - fh = 580.
                eq_b_big = (double)frame_width_size_height + path_width_size_height - eq_a_small * frame_width_size;

                eq_a_big = (double)(touchWindowHeight - (frame_width_size_height + path_width_size_height) - frame_width_size_height) / (double)(touchWindowWidth - (frame_width_size + path_width_size) - frame_width_size);
                // Puts the upper edge of the same band through (f + p, fh). With the numbers
                // above: 20 - 0.560 * 70 ≈ -19.2.
                eq_b_small = (double)frame_width_size_height - eq_a_big * (frame_width_size + path_width_size);

                // The negative slope runs from (f, H - fh - ph) up to (W - f - p, fh). The
                // intercept is fixed by the second of those points, so this line is the upper edge
                // of the opposite diagonal band.
                eq_a_small_left = (double)(frame_width_size_height - (touchWindowHeight - (frame_width_size_height + path_width_size_height))) / (double)(touchWindowWidth - (frame_width_size + path_width_size) - frame_width_size);
                eq_b_big_left = (double)frame_width_size_height - eq_a_small_left * (touchWindowWidth - (frame_width_size + path_width_size));

                eq_a_big_left = (double)(frame_width_size_height + path_width_size_height - (touchWindowHeight - frame_width_size_height)) / (double)(touchWindowWidth - frame_width_size - (frame_width_size + path_width_size));
                // Puts the lower edge of the opposite band through (W - f, fh + ph). It also
                // passes through (f + p, H - fh).
                eq_b_small_left = (double)frame_width_size_height + path_width_size_height - eq_a_big_left * (touchWindowWidth - frame_width_size);

                y1 = (int)(eq_a_small * (frame_width_size + path_width_size) + eq_b_big);
                x1 = (int)((frame_width_size_height + path_width_size_height - eq_b_small) / eq_a_big);
                y2 = (int)(eq_a_big_left * (touchWindowWidth - (frame_width_size + path_width_size)) + eq_b_small_left);
                x2 = (int)((frame_width_size_height + path_width_size_height - eq_b_big_left) / eq_a_small_left);
                y3 = (int)(eq_a_small_left * (frame_width_size + path_width_size) + eq_b_big_left);
                x3 = (int)((touchWindowHeight - (frame_width_size_height + path_width_size_height) - eq_b_small_left) / eq_a_big_left);
                x4 = (int)((touchWindowHeight - (frame_width_size_height + path_width_size_height) - eq_b_big) / eq_a_small);
                y4 = (int)(eq_a_big * (touchWindowWidth - (frame_width_size + path_width_size)) + eq_b_small);
                diamond = new Point[4];
                diamond[0] = new Point((int)(-(eq_b_small - eq_b_big_left) / (eq_a_big - eq_a_small_left)), (int)(eq_a_big * (int)(-(eq_b_small - eq_b_big_left) / (eq_a_big - eq_a_small_left)) + eq_b_small));
                diamond[1] = new Point((int)(-(eq_b_big - eq_b_big_left) / (eq_a_small - eq_a_small_left)), (int)(eq_a_small * (int)(-(eq_b_big - eq_b_big_left) / (eq_a_small - eq_a_small_left)) + eq_b_big));
                diamond[2] = new Point((int)(-(eq_b_big - eq_b_small_left) / (eq_a_small - eq_a_big_left)), (int)(eq_a_small * (int)(-(eq_b_big - eq_b_small_left) / (eq_a_small - eq_a_big_left)) + eq_b_big));
                diamond[3] = new Point((int)(-(eq_b_small - eq_b_small_left) / (eq_a_big - eq_a_big_left)), (int)(eq_a_small * (int)(-(eq_b_small - eq_b_small_left) / (eq_a_big - eq_a_big_left)) + eq_b_small));
                Pen blue = new Pen(System.Drawing.Color.RoyalBlue, 3f);
                Pen whitePen = new Pen(System.Drawing.Color.White, 3f);
                Brush myBrushBlue = System.Drawing.Brushes.Blue;
                Brush myBrushGreen = System.Drawing.Brushes.Green;
                Brush myBrushRed = System.Drawing.Brushes.Red;
                // idx is a field, not a local. Only the first m_NbOfFingerTest slots of the touch
                // report are examined.
                for (idx = 0; idx < m_NbOfFingerTest; ++idx)
                {
                    // Only IDs 1 to 60 are accepted. This also keeps ID - 1 non-negative in the
                    // colour index below.
                    if (m_Touches.touches[idx].ID == 0 || m_Touches.touches[idx].ID > 60) // invalid ID number
                        continue;
                    // A thickness of 1 is turned into 0, which selects single-pixel plotting. Any
                    // other value is used as the dot's diameter.
                    if (PaintThickness == 1)
                        zimage = 0;
                    else
                        zimage = PaintThickness;
                    // Touch coordinates are scaled by the window size and optionally mirrored.
                    // Example: x = 0.25 on a 1000-pixel window gives 250, or 750 when m_PressF1 is
                    // set. m_PressF2 mirrors y the same way.
                    if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                        ximage = touchWindowWidth - (int)((double)m_Touches.touches[idx].x * (float)touchWindowWidth);
                    else
                        ximage = (int)((double)m_Touches.touches[idx].x * (float)touchWindowWidth);
                    if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                        yimage = touchWindowHeight - (int)((double)m_Touches.touches[idx].y * (float)touchWindowHeight);
                    else
                        yimage = (int)((double)m_Touches.touches[idx].y * (float)touchWindowHeight);
                    // Coordinates are computed first, but a contact whose tip switch is off is
                    // neither checked nor drawn.
                    if (m_Touches.touches[idx].tipsw == false)
                        continue; // skip if inactive touch
                    // Type 0 accepts a point inside any of four strips: the left or right vertical
                    // strip, the top or bottom horizontal strip, or either diagonal band. Each
                    // strip is kept within the inner rectangle that the frame width leaves.
                    // Anything else marks the stroke as out of path.
                    if (m_TestType == 0)
                    {
                        if ((((ximage <= frame_width_size + path_width_size && ximage >= frame_width_size) || (ximage >= touchWindowWidth - (frame_width_size + path_width_size) && ximage <= touchWindowWidth - frame_width_size)) && (yimage <= touchWindowHeight - frame_width_size_height && yimage >= frame_width_size_height))
                                    || (((yimage <= frame_width_size_height + path_width_size_height && yimage >= frame_width_size_height) || (yimage >= touchWindowHeight - (frame_width_size_height + path_width_size_height) && yimage <= touchWindowHeight - frame_width_size_height)) && (ximage <= touchWindowWidth - frame_width_size && ximage >= frame_width_size))
                                    || (yimage <= get_y_value_in_equation(eq_a_small, eq_b_big, ximage) && yimage >= get_y_value_in_equation(eq_a_big, eq_b_small, ximage) && ximage >= frame_width_size && ximage <= touchWindowWidth - frame_width_size && yimage >= frame_width_size_height && yimage <= touchWindowHeight - frame_width_size_height)
                                    || (yimage <= get_y_value_in_equation(eq_a_big_left, eq_b_small_left, ximage) && yimage >= get_y_value_in_equation(eq_a_small_left, eq_b_big_left, ximage) && ximage >= frame_width_size && ximage <= touchWindowWidth - frame_width_size && yimage >= frame_width_size_height && yimage <= touchWindowHeight - frame_width_size_height))
                        {

                        }
                        else // out of red frame
                        {
                            // The flag is not cleared here. It stays set until the stage is judged
                            // after all fingers lift, so a single stray sample fails the whole
                            // stroke.
                            m_OutOfPathFlag = true;
                        }
                    }
                    else if (m_TestType == 1)
                    {
                        // Type 1 checks only the four frame strips, with no diagonals. A point is
                        // out of path only when it misses both vertical strips (or is outside
                        // their y range) and also misses both horizontal strips (or is outside
                        // their x range).
                        if (((ximage > frame_width_size + path_width_size || ximage < frame_width_size) && (ximage < touchWindowWidth - (frame_width_size + path_width_size) || ximage > touchWindowWidth - frame_width_size)) || (yimage > touchWindowHeight - frame_width_size_height || yimage < frame_width_size_height))
                        {
                            if (((yimage > frame_width_size_height + path_width_size_height || yimage < frame_width_size_height) && (yimage < touchWindowHeight - (frame_width_size_height + path_width_size_height) || yimage > touchWindowHeight - frame_width_size_height)) || (ximage > touchWindowWidth - frame_width_size || ximage < frame_width_size))
                            {
                                m_OutOfPathFlag = true;
                            }
                        }
                    }

                    // Stops the whole call once the full-screen form is disposed or the graphics
                    // object is gone. Stroke lists and flags are left as they are.
                    if (m_CooltouchDevice.m_FullScreen.IsDisposed == true || null == trackedTouchesGfx)
                        return;
                    if (zimage == 0)
                    {

                        // Dots and trail lines take their colour from myColors using (ID - 1) %
                        // 10. IDs 1 to 60 cycle through ten colours, so ID 13 uses index 2.
                        trackedTouchesGfx.FillRectangle(myColors[(m_Touches.touches[idx].ID - 1) % 10], ximage, yimage, 1, 1);
                    }
                    else
                        try
                        {
                            // The ellipse is centred on the touch point, with zimage as both its
                            // width and height.
                            trackedTouchesGfx.FillEllipse(myColors[(m_Touches.touches[idx].ID - 1) % 10], new Rectangle(ximage - zimage / 2, yimage - zimage / 2, zimage, zimage));

                        }
                    catch (System.Exception ex)
                    {
                        // If the ellipse cannot be drawn, this touch's trail step is skipped. The
                        // loop moves on to the next touch.
                        string ss = ex.Message;
                        continue;
                    }
                    // Strokes are recorded and joined only when m_DrawType is positive. Otherwise
                    // touches are plotted and path-checked but never stored, so m_pointcount stays
                    // 0 and no stage is ever judged.
                    if (m_DrawType > 0)
                    {
                        // Looks for the slot in the previous poll with the same contact ID. The
                        // list filled is line_head[i], indexed by that previous slot, not by idx.
                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                           
                            // Requiring the previous contact to be active means a fresh touch-down
                            // draws no connecting line and adds no point from a stale position.
                            if ((m_prevTouches.touches[i].ID == m_Touches.touches[idx].ID) && (m_prevTouches.touches[i].tipsw == true))
                            {
                                int prev_xx, prev_yy;
                                float PW;
                                prev_xx = 0;
                                prev_yy = 0;
                                if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true)
                                    prev_xx = touchWindowWidth - (int)((double)(m_prevTouches.touches[i].x) * (float)touchWindowWidth);
                                else
                                    prev_xx = (int)((double)(m_prevTouches.touches[i].x) * (float)touchWindowWidth);
                                if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                                    prev_yy = touchWindowHeight - (int)((double)(m_prevTouches.touches[i].y) * (float)touchWindowHeight);
                                else
                                    prev_yy = (int)((double)(m_prevTouches.touches[i].y) * (float)touchWindowHeight);
                               
                                PW = zimage;
                                // A point is stored only when the finger moved since the last
                                // poll, so a finger held still adds nothing.
                                if ((ximage != prev_xx) || (yimage != prev_yy))
                                {
                                    // Each node is one coordinate record from the unmanaged heap.
                                    // Its x, y and next fields are all set before it is linked in.
                                    new_point = (coordinate*)Module1.malloc((uint)sizeof(coordinate));
                                    if (new_point == null)
                                    {
                                        // m_Console accumulates messages, while m_LogContent is
                                        // replaced with just this message.
                                        m_Console = m_Console + "Can not allocate a space for new point." + Environment.NewLine;
                                        m_LogContent = "Can not allocate a space for new point." + Environment.NewLine;
                                        // On allocation failure, the lists the current test type
                                        // uses are released: the per-finger line_head lists for
                                        // type 0, the single crossline list for type 1. The test
                                        // is then cancelled.
                                        if (m_TestType == 0)
                                        {
                                            for (i = 0; i < m_NbOfFingerTest; i++)
                                            {
                                                while (line_head[i] != null)
                                                {
                                                    tmp = line_head[i];
                                                    line_head[i] = tmp->next;
                                                    Module1.free(tmp);
                                                }
                                            }

                                        }
                                        else if (m_TestType == 1)
                                        {
                                            while (crossline != null)
                                            {
                                                tmp = crossline;
                                                crossline = tmp->next;
                                                Module1.free(tmp);
                                            }
                                        }
                                        m_flagDrawCancel = true;
                                        return;
                                    }
                                    new_point->x = ximage;
                                    new_point->y = yimage;
                                    new_point->next = null;
                                    // The node is appended at the tail, found by walking from the
                                    // head. Points therefore stay in drawing order, so the first
                                    // node is where the stroke started and the last is where it
                                    // ended.
                                    tmp = line_head[i];
                                    if (line_head[i] == null)
                                        line_head[i] = new_point;
                                    else
                                    {
                                        while (tmp->next != null)
                                        {
                                            tmp = tmp->next;
                                        }
                                        tmp->next = new_point;
                                    }
                                    // m_pointcount counts stored points over all fingers together.
                                    // The lift checks below need more than one point before a
                                    // stroke is judged at all.
                                    m_pointcount++;
                                }
                               
                                dy = yimage - prev_yy;
                                dx = ximage - prev_xx;
                                if (dx == 0)
                                    dx = 1;
                                angle = Math.Atan(dy / dx);
                                if (dx < 0)
                                    angle = angle + Math.PI;
                                PointF p1 = new PointF(Convert.ToSingle(prev_xx) + Convert.ToSingle(PW) / 2 * Convert.ToSingle(Math.Sin(angle)), Convert.ToSingle(prev_yy) - Convert.ToSingle(PW) / 2 * Convert.ToSingle(Math.Cos(angle)));
                                PointF p2 = new PointF(Convert.ToSingle(ximage) + Convert.ToSingle(zimage) / 2 * Convert.ToSingle(Math.Sin(angle)), Convert.ToSingle(yimage) - Convert.ToSingle(zimage) / 2 * Convert.ToSingle(Math.Cos(angle)));
                                PointF p3 = new PointF(Convert.ToSingle(ximage) - Convert.ToSingle(zimage) / 2 * Convert.ToSingle(Math.Sin(angle)), Convert.ToSingle(yimage) + Convert.ToSingle(zimage) / 2 * Convert.ToSingle(Math.Cos(angle)));
                                PointF p4 = new PointF(Convert.ToSingle(prev_xx) - Convert.ToSingle(PW) / 2 * Convert.ToSingle(Math.Sin(angle)), Convert.ToSingle(prev_yy) + Convert.ToSingle(PW) / 2 * Convert.ToSingle(Math.Cos(angle)));
                                PointF[] points =
                                    {
                                            new PointF((float)p1.X,(float)p1.Y),
                                            new PointF((float)p2.X,(float)p2.Y),
                                            new PointF(p3.X,p3.Y),
                                            new PointF(p4.X,p4.Y)
                                        };
                                if (m_CooltouchDevice.m_FullScreen.IsDisposed == true || null == trackedTouchesGfx)
                                    return;
                                // Setting PaintThickness to 1 makes the zimage step above choose
                                // single-pixel dots for every touch handled afterwards.
                                PaintThickness = 1;
                                trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                                // The trail segment is a one-pixel line in the contact's colour,
                                // drawn with antialiasing off. The using block disposes the pen
                                // after each segment.
                                using (Pen pen = new Pen(myColors[(m_Touches.touches[idx].ID - 1) % 10], Convert.ToSingle(PaintThickness)))
                                    trackedTouchesGfx.DrawLine(pen, Convert.ToSingle(prev_xx) + 0.5F, Convert.ToSingle(prev_yy) + 0.5F, Convert.ToSingle(ximage) + 0.5F, Convert.ToSingle(yimage) + 0.5F);
                            }
                        }
                    }
                }
            }


            // Counts contacts that are down in the first m_NbOfFingerTest slots. Those with an
            // invalid ID are included.
            realcount = 0;
            for (i = 0; i < m_NbOfFingerTest; i++)
            {
                if (m_Touches.touches[i].tipsw == true)
                    realcount++;
            }

            // m_MaxTouches keeps the largest simultaneous count seen in the current attempt. It is
            // reset to 0 whenever a stage ends or is retried.
            if (realcount > m_MaxTouches)
                m_MaxTouches = realcount;

            // Some fingers have lifted while others are still down. Each finger's stroke is
            // checked at that moment, and any false result marks a premature removal. The flag
            // test makes this check run at most once per attempt.
            if (realcount < m_MaxTouches && m_AnyFingerRemoveFlag == false)
            {
                for (i = 0; i < m_NbOfFingerTest; i++)
                {
                    if (CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage) == false)
                    {
                        m_AnyFingerRemoveFlag = true;
                    }
                }
            }
            // A stroke is judged only when every finger is up, the required number of fingers was
            // down together at some point, and at least two points were stored. With one point or
            // fewer, nothing here fires, and the attempt simply continues.
            if ((realcount == 0) && (m_MaxTouches >= m_NbOfFingerTest) && (m_pointcount > 1))
            {
                // The first finger's list may be empty when only another finger moved.
                tmp = line_head[0];
                double xq_first = tmp == null ? 0 : tmp->x;
                double yq_first = tmp == null ? 0 : tmp->y;
                while (tmp != null && tmp->next != null)
                {
                    tmp = tmp->next;
                }
                double xq_last = tmp == null ? 0 : tmp->x;
                double yq_last = tmp == null ? 0 : tmp->y;
                // Stages are handled one per lift. Type 0 passes through stages 0 to 5 and ends at
                // stage 6. Type 1 ends after stage 3.
                if (m_DrawTestStage == 0)
                {
                    // Every finger is checked without stopping early. Any single false result
                    // clears m_CheckLineInArea for the stage.
                    for (i = 0; i < m_NbOfFingerTest; i++)
                    {
                        if (CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage) == false)
                        {
                            m_CheckLineInArea = false;
                        }
                    }
                    // A stage fails if any finger left the path, lifted too early, or failed its
                    // first/last point check.
                    if ((m_OutOfPathFlag == true || m_AnyFingerRemoveFlag == true || m_CheckLineInArea == false))
                    {
                        // On failure the current stage is redrawn with false and its stroke lists
                        // are freed. The stage number itself does not change.
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);

                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
                        }
                        m_pointcount = 0;

                        // Failures are counted only when m_UseFailureTolerance is non-zero.
                        // Example: with m_FailureTolerance 3, the third failed attempt in a row
                        // cancels the test.
                        if (m_UseFailureTolerance != 0){
                            m_SimpleDrawStageFailCnt++;
                        }

                        // If counting is off, the count stays at its current value. With
                        // m_FailureTolerance at 0 or below, even the first failure cancels,
                        // because 0 >= 0.
                        if (m_SimpleDrawStageFailCnt >= m_FailureTolerance)
                        {
                            m_flagDrawCancel = true;
                            return;
                        }
                        // A retry clears the stroke flags and m_MaxTouches, so the next attempt at
                        // the same stage starts clean.
                        m_flagRetry = true;
                        m_MaxTouches = 0;
                        m_CheckLineInArea = true;
                        m_OutOfPathFlag = false;
                        m_AnyFingerRemoveFlag = false;
                        return;
                    }
                    else
                    {
                        // A pass needs no reset of m_OutOfPathFlag or m_AnyFingerRemoveFlag,
                        // because reaching this branch means both are already false.
                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
                        }
                        m_pointcount = 0;
                        // The failure count is per stage: a pass sets it back to 0 before the next
                        // stroke.
                        m_SimpleDrawStageFailCnt = 0;
                        // The stage advances before update_drawing_frame_with_cross_check is
                        // called, so the redraw with true uses the new stage.
                        m_DrawTestStage = 1;
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                        // m_DrawTestLineCnt counts passed strokes and is incremented on every
                        // advance.
                        m_DrawTestLineCnt++;

                        m_passRelay = false;
                        m_CheckLineInArea = true;
                        m_MaxTouches = 0;
                    }
                }
                else if (m_DrawTestStage == 1)
                {

                    // Stage 1 is judged exactly like stage 0. Only the next stage differs.
                    for (i = 0; i < m_NbOfFingerTest; i++)
                    {
                        if (CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage) == false)
                        {
                            m_CheckLineInArea = false;
                        }
                    }
                    if ((m_OutOfPathFlag == true || m_AnyFingerRemoveFlag == true || m_CheckLineInArea == false))
                    {
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);

                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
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
                        m_MaxTouches = 0;
                        m_CheckLineInArea = true;
                        m_OutOfPathFlag = false;
                        m_AnyFingerRemoveFlag = false;
                        return;
                    }
                    else
                    {
                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
                        }
                        m_pointcount = 0;
                        m_SimpleDrawStageFailCnt = 0;
                        // A pass here advances to stage 2, which is judged the same way.
                        m_DrawTestStage = 2;
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                        m_DrawTestLineCnt++;

                        m_passRelay = false;
                        m_CheckLineInArea = true;
                        m_MaxTouches = 0;
                    }
                }
                else if (m_DrawTestStage == 2)
                {
                    // Unlike stages 0 and 1, a pass at stage 2 does not clear m_passRelay.
                    for (i = 0; i < m_NbOfFingerTest; i++)
                    {
                        if (CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage) == false)
                        {
                            m_CheckLineInArea = false;
                        }
                    }

                    if ((m_OutOfPathFlag == true || m_AnyFingerRemoveFlag == true || m_CheckLineInArea == false))
                    {
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);

                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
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

                        m_MaxTouches = 0;
                        m_CheckLineInArea = true;
                        m_OutOfPathFlag = false;
                        m_AnyFingerRemoveFlag = false;
                        return;
                    }
                    else
                    {
                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
                        }
                        m_pointcount = 0;
                        m_SimpleDrawStageFailCnt = 0;
                        m_DrawTestStage = 3;
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                        m_DrawTestLineCnt++;
                        m_CheckLineInArea = true;
                        m_MaxTouches = 0;
                    }
                }
                else if (m_DrawTestStage == 3)
                {
                    for (i = 0; i < m_NbOfFingerTest; i++)
                    {
                        if (CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage) == false)
                        {
                            m_CheckLineInArea = false;
                        }
                    }

                    // Stage 3 fails under the same rules. What it does on success depends on the
                    // test type.
                    if ((m_OutOfPathFlag == true || m_AnyFingerRemoveFlag == true || m_CheckLineInArea == false))
                    {
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);

                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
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
                        m_MaxTouches = 0;
                        m_CheckLineInArea = true;
                        m_OutOfPathFlag = false;
                        m_AnyFingerRemoveFlag = false;
                        return;
                    }
                    else
                    {
                        // Type 0 still has its remaining strokes, so it goes on to stage 4.
                        if (m_TestType == 0)
                        {
                            for (i = 0; i < m_NbOfFingerTest; i++)
                            {
                                {
                                    while (line_head[i] != null)
                                    {
                                        tmp = line_head[i];
                                        line_head[i] = tmp->next;
                                        Module1.free(tmp);
                                    }
                                }
                            }
                            m_pointcount = 0;
                            m_SimpleDrawStageFailCnt = 0;
                            m_DrawTestStage = 4;
                            update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                            m_DrawTestLineCnt++;
                            m_CheckLineInArea = true;
                            m_MaxTouches = 0;
                        }
                        else if (m_TestType == 1)
                        {
                            // Type 1 finishes after its fourth stroke. It sets the completion
                            // flags and returns without advancing the stage or redrawing the
                            // frame.
                            for (i = 0; i < m_NbOfFingerTest; i++)
                            {
                                {
                                    while (line_head[i] != null)
                                    {
                                        tmp = line_head[i];
                                        line_head[i] = tmp->next;
                                        Module1.free(tmp);
                                    }
                                }
                            }
                            m_pointcount = 0;
                            m_SimpleDrawStageFailCnt = 0;
                            m_flagNext = true;
                            m_CrossPass = true;
                            m_CheckLineInArea = true;
                            m_MaxTouches = 0;
                            return;
                        }
                    }
                }
                else if (m_DrawTestStage == 4)
                {
                    // Stages 4 and 5 exist only for type 0, since type 1 never advances past stage
                    // 3.
                    for (i = 0; i < m_NbOfFingerTest; i++)
                    {
                        if (CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage) == false)
                        {
                            m_CheckLineInArea = false;
                        }
                    }
                    if ((m_OutOfPathFlag == true || m_AnyFingerRemoveFlag == true || m_CheckLineInArea == false))
                    {
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);

                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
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
                        m_MaxTouches = 0;
                        m_CheckLineInArea = true;
                        m_OutOfPathFlag = false;
                        m_AnyFingerRemoveFlag = false;
                        return;
                    }
                    else
                    {
                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
                        }
                        m_pointcount = 0;
                        m_SimpleDrawStageFailCnt = 0;
                        // Advances to stage 5, which turns the countdown box green-yellow on later
                        // redraws.
                        m_DrawTestStage = 5;
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, true);
                        m_DrawTestLineCnt++;
                        m_CheckLineInArea = true;
                        m_MaxTouches = 0;
                    }
                }
                else if (m_DrawTestStage == 5)
                {
                    for (i = 0; i < m_NbOfFingerTest; i++)
                    {
                        if (CheckFirstPointLastPoint((int)m_SubType, m_TestType, i, m_DrawTestStage) == false)
                        {
                            m_CheckLineInArea = false;
                        }
                    }
                    if ((m_OutOfPathFlag == true || m_AnyFingerRemoveFlag == true || m_CheckLineInArea == false))
                    {
                        update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);

                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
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
                        m_MaxTouches = 0;
                        m_CheckLineInArea = true;
                        m_OutOfPathFlag = false;
                        m_AnyFingerRemoveFlag = false;
                        return;
                    }
                    else
                    {
                        // Passing stage 5 finishes the type 0 test. A six-point green-yellow
                        // polygon is painted from the top-right corner region to the bottom-left
                        // one, sized from the path widths.
                        passMark = new Point[6];
                        passMark[0] = new Point(touchWindowWidth - path_width_size * 2, path_width_size_height);
                        passMark[1] = new Point(touchWindowWidth - path_width_size, path_width_size_height);
                        passMark[2] = new Point(touchWindowWidth - path_width_size, path_width_size_height * 2);
                        passMark[3] = new Point(path_width_size * 2, touchWindowHeight - path_width_size_height);
                        passMark[4] = new Point(path_width_size, touchWindowHeight - path_width_size_height);
                        passMark[5] = new Point(path_width_size, touchWindowHeight - path_width_size_height * 2);
                        trackedTouchesGfx.FillPolygon(System.Drawing.Brushes.GreenYellow, passMark);
                        passMark = null;

                        for (i = 0; i < m_NbOfFingerTest; i++)
                        {
                            {
                                while (line_head[i] != null)
                                {
                                    tmp = line_head[i];
                                    line_head[i] = tmp->next;
                                    Module1.free(tmp);
                                }
                            }
                        }
                        m_pointcount = 0;
                        m_SimpleDrawStageFailCnt = 0;
                        // Stage 6 has no handler here, so any further lifts are not judged. The
                        // frame is not redrawn for it.
                        m_DrawTestStage = 6;

                        m_DrawTestLineCnt++;
                        // The completion flags are the same as type 1's. This return also skips
                        // the m_prevTouches update.
                        m_flagNext = true;
                        m_CrossPass = true;
                        m_CheckLineInArea = true;
                        m_MaxTouches = 0;
                        return;
                    }
                }

            }
            else if (realcount == 0 && m_MaxTouches < m_NbOfFingerTest && (m_pointcount > 1))  // clear drawing
            {
                // All fingers lifted, but fewer than m_NbOfFingerTest were ever down at once. This
                // counts as a failed attempt, with the same tolerance and retry handling as a
                // failed stage.
                update_drawing_frame_with_cross_check(m_TestType, m_DrawTestStage, false);
                for (i = 0; i < m_NbOfFingerTest; i++)
                {
                    {
                        while (line_head[i] != null)
                        {
                            tmp = line_head[i];
                            line_head[i] = tmp->next;
                            Module1.free(tmp);
                        }
                    }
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
                m_MaxTouches = 0;
                m_CheckLineInArea = true;
                m_OutOfPathFlag = false;
                m_AnyFingerRemoveFlag = false;
                return;
            }
            // The current report becomes the reference for joining trail segments on the next
            // call.
            m_prevTouches.Assign(m_Touches);
            // m_FingerCount keeps the largest simultaneous finger count ever seen. Unlike
            // m_MaxTouches, this method never resets it.
            if (realcount > m_FingerCount)
                m_FingerCount = realcount;

        }

    }
    
}
