/*
 * Runs the touch-panel test screens on a shared drawing surface: a multi-finger trace-and-hold
 * check, the four-corner target display, title banners and a stylus-type countdown screen. The
 * check methods compare the time from Module1.time against m_IniTime and m_TestTime and redraw a
 * countdown only when the remaining value changes; when it reaches zero they restart m_IniTime and
 * raise m_flagRetry or m_flagDrawCancel. ten_touches_check polls touches from m_CooltouchDevice,
 * paints each contact in a colour chosen by its ID, and counts consecutive polls with the required
 * finger count before setting m_flagNext and m_CrossPass. All drawing goes through
 * trackedTouchesGfx, and Dispose runs ReleaseResources before base disposal.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
namespace testprogram.testitem {
    public partial class DrawBar : TestItem {

        /// <summary>
        /// Handles one snapshot of touches per call, so the hold counter and countdown only advance
        /// when the method is called repeatedly; all progress lives in fields such as
        /// m_TenFingerCountinuousCount and m_PreTimeStamp.
        /// </summary>
        public unsafe  void ten_touches_check(Panel BarTouches) {
            Module1.ConsoleShow("DrawBar::ten_touches_check()");

            Pen linepen = null;
            Font drawFonttemp = null;
            StringFormat format = null;
            Brush TEXT = null;
            Brush BG = null;
            Point[] ptsTemp = null;
            String ttstr = null;
            Exception exp = null;


            linepen = new Pen(Color.White, 3);
            drawFonttemp = new Font("Arial", 20);
            format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            TEXT = new SolidBrush(Color.White);
            BG = Brushes.Black;

            // Remaining count is m_TestTime minus the elapsed time since m_IniTime; for example
            // m_TestTime 30, m_IniTime 100 and a current time of 112 give 18.
            long touch_time_cur = Module1.time(0);
            var tscTemp = Convert.ToInt32(touch_time_cur - m_IniTime);
            var countdLeftTemp = m_TestTime - tscTemp;
            // m_tempCountDownTime holds the last value drawn, so the square is repainted only when
            // the number changes, not on every poll.
            if (countdLeftTemp != m_tempCountDownTime) {
                 // A 160 by 160 square centred in the window is filled black to erase the previous
                 // number; on a 1920 by 1080 window it spans (880,460) to (1040,620).
                 ptsTemp = new Point[] {
                new Point( touchWindowWidth / 2 - 80 , touchWindowHeight/2 - 80),
                new Point( touchWindowWidth / 2 - 80 + 160 , touchWindowHeight/2 - 80),
                new Point( touchWindowWidth / 2 - 80 + 160 , touchWindowHeight/2 - 80 + 160),
                new Point( touchWindowWidth / 2 - 80 , touchWindowHeight/2 - 80 + 160), 
                    };
                trackedTouchesGfx.FillPolygon(BG, ptsTemp);

                RectangleF TextRectangTemp = new RectangleF(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80, 160, 160);
                trackedTouchesGfx.DrawString(countdLeftTemp.ToString(), drawFonttemp, TEXT, TextRectangTemp, format);
                m_tempCountDownTime = countdLeftTemp;
                // At zero or below the timer restarts from now; with m_CountdownAndShowFail equal
                // to 1 the method returns before reading touches, otherwise it only sets
                // m_flagRetry and goes on handling this poll.
                if (m_tempCountDownTime <= 0)
                {
                    m_IniTime = Module1.time(0);
                    if (m_CountdownAndShowFail == 1)
                    {
                        ptsTemp= null;
                        m_flagDrawCancel = true;
                        return;
                    }
                    else
                    {
                        m_flagRetry = true;

                    }
                }
                ptsTemp = null;
                
            }
          
            // A failed read or an empty snapshot returns before the hold counter below, so neither
            // m_TenFingerCountinuousCount nor m_PreTimeStamp changes on such polls.
            if (!m_CooltouchDevice.ControllerGetTouches(m_Touches)) return;
            if (m_Touches.nTotal == 0) return;
            // Scans every slot up to nMax and filters by ID, so only contacts with IDs 1 to 60 are
            // drawn.
            for (idx = 0; idx < m_Touches.nMax; idx++)
            {
                if ((m_Touches.touches[idx].ID == 0) || (m_Touches.touches[idx].ID> 60)) continue;
        
                // A thickness of 1 becomes zimage 0, which selects the single-pixel path below;
                // any other value is used as the dot diameter.
                if (PaintThickness == 1)
                {
                    zimage = 0;
                }
                else
                {
                    zimage = PaintThickness;
                }
                // The x value is scaled by the window width, so 0.25 on a 1920 wide window gives
                // 480, and with m_PressF1 set it is mirrored to 1920 - 480 = 1440.
                if (m_CooltouchDevice.m_FullScreen.m_PressF1 == true ) {
             
                    ximage = touchWindowWidth -  (int)((float)m_Touches.touches[idx].x* (float)touchWindowWidth);
                }
                else
                {
                    ximage = (int) (m_Touches.touches[idx].x * (float)touchWindowWidth);
                }
                // Same scaling for y against the window height, mirrored top to bottom while
                // m_PressF2 is set.
                if (m_CooltouchDevice.m_FullScreen.m_PressF2 == true)
                {
                    yimage = touchWindowHeight -  (int)((float)m_Touches.touches[idx].y* (float)touchWindowHeight);
                }
                else
                {
                    yimage = (int)(m_Touches.touches[idx].y * (float)touchWindowHeight);
                }

                // Contacts whose tipsw is false are not painted, though their coordinates have
                // already been computed.
                if (m_Touches.touches[idx].tipsw == false) continue;
                // Stops the whole poll if the full-screen form is gone or the graphics surface is
                // null, which also skips the hold counting below.
                if (m_CooltouchDevice.m_FullScreen.IsDisposed || trackedTouchesGfx==null) 
                    return;

                if (zimage == 0)
                {
                    // The colour index (ID - 1) % 10 cycles through ten entries: ID 1 and ID 11
                    // both use entry 0, ID 60 uses entry 9.
                    trackedTouchesGfx.FillRectangle(myColors[(m_Touches.touches[idx].ID-1) % 10], ximage, yimage, 1, 1);
                }
                else
                {
                    try
                    {
                        // The rectangle is centred on the touch point: zimage 8 at (100,50) gives
                        // a square at (96,46) of size 8 by 8.
                        Rectangle rectTemp = new Rectangle((ximage - zimage / 2), (yimage - zimage / 2), zimage, zimage);
                        trackedTouchesGfx.FillEllipse(myColors[(m_Touches.touches[idx].ID-1) % 10], rectTemp);
                    }
                    catch (Exception except)
                    {
                        // A drawing failure is kept in exp and ttstr and the loop moves on, so the
                        // other contacts in this snapshot are still painted.
                        exp = except;
                        ttstr = exp.Message;
                        continue;
                    }

                }           
            }

            // check if the tested number of fingers stays down continuously

            realcount = 0;

            // Counts contacts with tipsw set among the first nTotal slots, capped at nMax, which
            // is a narrower range than the drawing loop above scans.
            for (idx = 0; idx < m_Touches.nTotal; idx++)
            {
                if (idx >= m_Touches.nMax)
                    break;
                if (m_Touches.touches[idx].tipsw == true)
                    realcount++;
            }


            // Only polls with exactly m_NbOfFingerTest contacts count; a gap of more than 500 in
            // the device TimeStamp since the last such poll restarts the count, so stamps 1000
            // then 1020 add one but a next stamp of 1600 resets it to 0.
            if (realcount == m_NbOfFingerTest)
            {
                if (m_Touches.TimeStamp - m_PreTimeStamp > 500) 
                {
                    m_TenFingerCountinuousCount = 0;
                }
                else
                {
                    m_TenFingerCountinuousCount++;
                }
                m_PreTimeStamp = m_Touches.TimeStamp;
            }

            // The test passes only when the count is strictly greater than m_CountinuousCount;
            // with a limit of 5 that takes six consecutive increments, after which the counter is
            // cleared for the next use.
            if (m_TenFingerCountinuousCount>m_CountinuousCount)
            {
                m_TenFingerCountinuousCount = 0;
                m_flagNext = true;
                m_CrossPass = true;
            }

            // The snapshot is copied into m_prevTouches and m_FingerCount keeps the highest
            // contact count seen across polls.
            m_prevTouches.Assign(m_Touches);
            if (realcount > m_FingerCount)
            {
                m_FingerCount = realcount;
            }
        }
        /// <summary>
        /// Stage is the index of the target just judged, 0..3 in order: top-left, top-right,
        /// bottom-right, bottom-left. Green fills mark passed targets and red marks the failing
        /// one. The untested targets keep a white outline and number. Stage 0 Pass only redraws all
        /// four blank targets. TestType is not used. Any other Stage draws nothing.
        /// </summary>
        public void update_drawing_four_points_check(Int32 TestType,Int32 Stage, [MarshalAs(UnmanagedType.U1)]  Boolean Pass)
        {

            int ty, tx;

            StringFormat format = null;
            Brush TEXT = null;
            Font drawFont = null;
            Pen linepen = null;

            Brush BG1 = null;
            Brush BG2 = null;
            Brush BG3 = null;

            // Target size is m_PathWidth times 3.779527559055, scaled by the window to maximum
            // resolution ratio; m_PathWidth 20 on a window as wide as m_MaxResolutionWidth gives
            // 75.59, truncated to 75.
            tx = (int)((double)m_PathWidth * 3.779527559055 * ((double)touchWindowWidth / (double)m_MaxResolutionWidth));
            ty = (int)((double)m_PathWidth * 3.779527559055 * ((double)touchWindowHeight / (double)m_MaxResolutionHeight));


   
            linepen = new Pen(Color.White, 3);
            // Font size uses integer division, so tx 75 gives 150 / 3 = 50; a tx of 1 gives size
            // 0.
            drawFont = new Font("Arial", (float)(tx * 2 / 3));
            format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            TEXT = new SolidBrush(Color.White);

            BG1 = new SolidBrush(Color.GreenYellow);
            BG2 = new SolidBrush(Color.Red);
            BG3 = new SolidBrush(Color.Black);
            // Each target is a tx by ty box flush with one window corner, and the same boxes are
            // reused as text rectangles for the numbers.
            Rectangle circletopleft = new Rectangle(0,0,tx,ty);
            Rectangle circlebottomright = new Rectangle(touchWindowWidth - tx, touchWindowHeight - ty, tx, ty);
            Rectangle circletopright = new Rectangle(touchWindowWidth - tx, 0, tx, ty);
            Rectangle circlebottomleft = new Rectangle(0, touchWindowHeight - ty, tx, ty);

            // After drawing, each branch pauses through Module1.Sleep, 300 after a pass and 1000
            // after a failure, so the result stays visible before the caller continues.
            switch (Stage)
            {
                case 0:
                    if (Pass)
                    {
                        // Black fills erase any earlier green or red marks before the four
                        // outlines and numbers 1 to 4 are drawn again.
                        trackedTouchesGfx.FillEllipse(BG3, circletopleft);
                        trackedTouchesGfx.FillEllipse(BG3, circlebottomright);
                        trackedTouchesGfx.FillEllipse(BG3, circletopright);
                        trackedTouchesGfx.FillEllipse(BG3, circlebottomleft);

                        trackedTouchesGfx.DrawEllipse(linepen, circletopleft);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomright);
                        trackedTouchesGfx.DrawEllipse(linepen, circletopright);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomleft);

                        RectangleF TextRect1 = new RectangleF(0, 0, tx, ty);
                        trackedTouchesGfx.DrawString("1",drawFont, TEXT, TextRect1, format);
                        RectangleF TextRect2 = new RectangleF(touchWindowWidth - tx, 0, tx, ty);
                        trackedTouchesGfx.DrawString("2",drawFont, TEXT, TextRect2, format);
                        RectangleF TextRect3 = new RectangleF(touchWindowWidth - tx, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("3",drawFont, TEXT, TextRect3, format);
                        RectangleF TextRect4 = new RectangleF(0, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("4",drawFont, TEXT, TextRect4, format);

                        Module1.Sleep(300);
                    }
                    else
                    {
                        trackedTouchesGfx.FillEllipse(BG2, circletopleft);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomright);
                        trackedTouchesGfx.DrawEllipse(linepen, circletopright);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomleft);

                        RectangleF TextRect2 = new RectangleF(touchWindowWidth - tx, 0, tx, ty);
                        trackedTouchesGfx.DrawString("2",drawFont, TEXT, TextRect2, format);
                        RectangleF TextRect3 = new RectangleF(touchWindowWidth - tx, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("3",drawFont, TEXT, TextRect3, format);
                        RectangleF TextRect4 = new RectangleF(0, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("4",drawFont, TEXT, TextRect4, format);

                        Module1.Sleep(1000);
                    }
                    break;
                case 1:
                    if (Pass)
                    {
                        trackedTouchesGfx.FillEllipse(BG1, circletopleft);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomright);
                        trackedTouchesGfx.DrawEllipse(linepen, circletopright);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomleft);

                        RectangleF TextRect2 = new RectangleF(touchWindowWidth - tx, 0, tx, ty);
                        trackedTouchesGfx.DrawString("2",drawFont, TEXT, TextRect2, format);
                        RectangleF TextRect3 = new RectangleF(touchWindowWidth - tx, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("3",drawFont, TEXT, TextRect3, format);
                        RectangleF TextRect4 = new RectangleF(0, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("4",drawFont, TEXT, TextRect4, format);

                        Module1.Sleep(300);
                    }
                    else
                    {
                        trackedTouchesGfx.FillEllipse(BG1, circletopleft);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomright);
                        trackedTouchesGfx.FillEllipse(BG2, circletopright);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomleft);

                        RectangleF TextRect3 = new RectangleF(touchWindowWidth - tx, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("3",drawFont, TEXT, TextRect3, format);
                        RectangleF TextRect4 = new RectangleF(0, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("4",drawFont, TEXT, TextRect4, format);

                        Module1.Sleep(1000);
                    }
                    break;
                case 2:

                    if (Pass)
                    {
                        trackedTouchesGfx.FillEllipse(BG1, circletopleft);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomright);
                        trackedTouchesGfx.FillEllipse(BG1, circletopright);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomleft);

                        RectangleF TextRect3 = new RectangleF(touchWindowWidth - tx, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("3",drawFont, TEXT, TextRect3, format);
                        RectangleF TextRect4 = new RectangleF(0, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("4",drawFont, TEXT, TextRect4, format);

                        Module1.Sleep(300);
                    }
                    else
                    {
                        trackedTouchesGfx.FillEllipse(BG1, circletopleft);
                        trackedTouchesGfx.FillEllipse(BG2, circlebottomright);
                        trackedTouchesGfx.FillEllipse(BG1, circletopright);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomleft);

                        RectangleF TextRect4 = new RectangleF(0, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("4",drawFont, TEXT, TextRect4, format);

                        Module1.Sleep(1000);
                    }
                    break;
                case 3:
                    if (Pass)
                    {
                        trackedTouchesGfx.FillEllipse(BG1, circletopleft);
                        trackedTouchesGfx.FillEllipse(BG1, circlebottomright);
                        trackedTouchesGfx.FillEllipse(BG1, circletopright);
                        trackedTouchesGfx.DrawEllipse(linepen, circlebottomleft);

                        RectangleF TextRect4 = new RectangleF(0, touchWindowHeight - ty, tx, ty);
                        trackedTouchesGfx.DrawString("4",drawFont, TEXT, TextRect4, format);

                        Module1.Sleep(300);
                    }
                    else
                    {
                        trackedTouchesGfx.FillEllipse(BG1, circletopleft);
                        trackedTouchesGfx.FillEllipse(BG1, circlebottomright);
                        trackedTouchesGfx.FillEllipse(BG1, circletopright);
                        trackedTouchesGfx.FillEllipse(BG2, circlebottomleft);

                        Module1.Sleep(1000);
                    }
                    break;

            }
            // Disposal runs for every Stage value, including values outside 0 to 3 where nothing
            // was drawn.
            linepen.Dispose();
            drawFont.Dispose();
            format.Dispose();
            TEXT.Dispose();
            BG1.Dispose();
            BG2.Dispose();
            BG3.Dispose();
         }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean CheckPointsInCircle(int ox, int oy, int x, int y, int radius)
        {

            // Compares squared distance with the squared radius, so no square root is taken and
            // the boundary counts as inside: centre (0,0), point (3,4), radius 5 gives 25 <= 25
            // and returns true.
            if (Math.Pow((double)(ox - x), 2) + Math.Pow((double)(oy - y), 2) <= Math.Pow((double)radius, 2))
            {

                return true;
            }

            else
            {

                return false;
            }


        }

        /// <summary>
        /// Draws the title over whatever is already on the surface without erasing first, in a 500
        /// by 100 band whose top is at y 100.
        /// </summary>
        public void update_drawing_ten_fingers_check()
        {
            StringFormat format = null;
            Brush TEXT = null;
            Font drawFont = null;
            Pen linepen = null;

            linepen = new Pen(Color.White, 3);
            drawFont = new Font("Arial", 30);
            format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            TEXT = new SolidBrush(Color.White);

            // The band is centred horizontally; a 1920 wide window puts its left edge at 960 - 250
            // = 710.
            RectangleF TextRect1 = new RectangleF(touchWindowWidth / 2 - 250, 100, 500, 100);
            trackedTouchesGfx.DrawString("Ten Fingers Test", drawFont, TEXT, TextRect1, format);
           
        }

        public void update_drawing_stylus_check()
        {
            StringFormat format = null;
            Brush TEXT = null;
            Font drawFont = null;
            Pen linepen = null;

            linepen = new Pen(Color.White, 3);
            drawFont = new Font("Arial", 30);
            format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            TEXT = new SolidBrush(Color.White);

            // Uses the same band and font as the ten-finger title so the two titles occupy the
            // same area.
            RectangleF TextRect1 = new RectangleF(touchWindowWidth / 2 - 250, 100, 500, 100);
            trackedTouchesGfx.DrawString("Stylus(Pen) Test", drawFont, TEXT, TextRect1, format);
        }

        /// <summary>
        /// Each call draws the pen name, then repaints the countdown and button prompts only when
        /// the remaining count has changed since the last drawn value.
        /// </summary>
        public unsafe void stylus_test_check(ushort type)
        {
            Module1.ConsoleShow("DrawBar::stylus_test_check()");
            uint t;                

            Pen linepen = null;
            Font drawFont = null;
            StringFormat format = null;
            Brush TEXT = null;


            linepen = new Pen(Color.White, 3);
            drawFont = new Font("Arial", 24);
            format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            TEXT = new SolidBrush(Color.White);
            RectangleF TextRect1 = new RectangleF(touchWindowWidth / 2 - 250, 200, 500, 100);

            string str = "No Select Pen";
            // Finds the lowest set bit among bits 0 to 4 of type; if none is set, t ends at 5 and
            // the default branch is taken. For example, type 0x0C has bit 2 as its lowest set bit
            // and selects PassivePen 10mm.
            for (t = 0; t < 5; t++)
            {
                if (((type >> (int)t) & 0x01) == 0) continue;
                break;
            }
            switch (t)
            {
                case 0:
                    str = "Active Stylus";
                    break;
                case 1:
                    str = "Active Eraser";
                    break;
                case 2:
                    str = "PassivePen 10mm";
                    break;
                case 3:
                    str = "PassivePen 6mm";
                    break;
                case 4:
                    str = "PassivePen 3mm";
                    break;
                default:
                    str = "Active Stylus";
                    break;
            }

            trackedTouchesGfx.DrawString(str, drawFont, TEXT, TextRect1, format);                        
            drawFont = new Font("Arial", 20);
            Brush BG = Brushes.Black;

            long touch_time_cur = Module1.time(0);
            var tscTemp = Convert.ToInt32(touch_time_cur - m_IniTime);
            var countdLeftTemp = m_TestTime - tscTemp;

            // The countdown is computed as in ten_touches_check, from m_IniTime and m_TestTime,
            // and nothing below runs while the value is unchanged.
            if (countdLeftTemp != m_tempCountDownTime)
            {
                // Button prompts appear only for the active stylus, which also covers the fallback
                // when no bit 0 to 4 is set.
                if (str == "Active Stylus")
                {
                    // Integer bounds: with m_TestTime 30 the push prompt is drawn while the
                    // remaining count is strictly between 20 and 15, that is 19 down to 16.
                    if (countdLeftTemp < m_TestTime * 2 / 3 && countdLeftTemp > m_TestTime / 2)
                    {
                        TextRect1 = new RectangleF(touchWindowWidth / 2 - 250, 280, 500, 100);
                        drawFont = new Font("Arial", 20);
                        TEXT = new SolidBrush(Color.Purple);
                        Brush BG3 = Brushes.Black;
                        trackedTouchesGfx.DrawString("Please Push the button on the Stylus", drawFont, TEXT, TextRect1, format);
                    }
                    // Below one third, 9 and under when m_TestTime is 30, the 500 by 100 prompt
                    // area is filled black to erase the push prompt before the release prompt is
                    // drawn in lime.
                    if (countdLeftTemp < m_TestTime / 3)
                    {
                        drawFont = new Font("Arial", 20);
                        Brush BG4 = Brushes.Black;
                        TEXT = new SolidBrush(Color.Lime);
                        Point[] pts = new Point[] {
       new Point(touchWindowWidth / 2 - 250 , 280),
       new Point(touchWindowWidth / 2 + 250 , 280),
       new Point(touchWindowWidth / 2 + 250 , 380),
       new Point(touchWindowWidth / 2 - 250 , 380),
};
                        trackedTouchesGfx.FillPolygon(BG4, pts);
                        TextRect1 = new RectangleF(touchWindowWidth / 2 - 250, 280, 500, 100);
                        trackedTouchesGfx.DrawString("Please Release the button on the Stylus", drawFont, TEXT, TextRect1, format);
                    }
                }

                // Countdown colour goes green, then yellow below one third and red below one
                // sixth; with m_TestTime 30 that is yellow for 9 to 5 and red for 4 and below.
                TEXT = new SolidBrush(Color.Green);
                if (countdLeftTemp < m_TestTime / 3)
                {
                    TEXT = new SolidBrush(Color.Yellow);
                }
                if (countdLeftTemp < m_TestTime / 6)
                {
                    TEXT = new SolidBrush(Color.Red);
                }

                // A 160 by 100 black box centred in the window erases the previous number before
                // the new one is drawn.
                Point[] ptsTemp = new Point[] {
 new Point(touchWindowWidth / 2 - 80 , touchWindowHeight/2 - 50),
 new Point(touchWindowWidth / 2 - 80 + 160 , touchWindowHeight/2 - 50),
 new Point(touchWindowWidth / 2 - 80 + 160 , touchWindowHeight/2 - 50 + 100),
 new Point(touchWindowWidth / 2 - 80 , touchWindowHeight/2 - 50 + 100), 
            };
                trackedTouchesGfx.FillPolygon(BG, ptsTemp);

                TextRect1 = new RectangleF(touchWindowWidth / 2 - 80, touchWindowHeight / 2 - 80, 160, 100);
                trackedTouchesGfx.DrawString(countdLeftTemp.ToString(), drawFont, TEXT, TextRect1, format);
                m_tempCountDownTime = countdLeftTemp;

                // On expiry this screen only restarts the timer and sets m_flagRetry; unlike
                // ten_touches_check it has no cancel branch.
                if (m_tempCountDownTime <= 0)
                {
                    m_IniTime = Module1.time(0);
                    m_flagRetry = true;
                }
                ptsTemp = null;
            }


        }

        /// <summary>
        /// Plain accessor over m_WindowHandle with no checks on get or set.
        /// </summary>
        public IntPtr WindowHandle
        {
            get
            {
                return m_WindowHandle;
            }
            set
            {

                m_WindowHandle = value;
            }
        } 
        /// <summary>
        /// The attribute lets the base disposal still run, through finally, even if
        /// ReleaseResources raises a process-corrupting native fault.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]  bool disposing)
        {
            // On the finalizer path, where disposing is false, ReleaseResources is not called and
            // only base.Dispose(false) runs.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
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
    }
}
