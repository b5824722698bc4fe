/*
 * Draws the on-screen guide for a touch frame test or cross test onto the trackedTouchesGfxCopy
 * surface, with sizes converted from physical units to window pixels. One method does all the
 * work. It turns the path and frame widths into pixel sizes per axis, then derives corner points,
 * four diagonal lines and their crossings that the branches share. It then picks a layout by
 * TestType: 0 draws a ring of bars with numbered arrows and marks progress by Stage and Pass, 1
 * draws an X of two diagonal bands with corner circles and arrows, and 2 draws the ring with all
 * four corner cells numbered. Any other TestType draws nothing, and the two ring layouts also set
 * m_OppositeCnt back to 0.
 */
namespace testprogram.testitem {
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;

    public partial class DrawBar : TestItem {
        /// <summary>
        /// Pass is marshaled as a single byte. TestType 0 and 2 first cover the whole window with
        /// blue. TestType 1 fills only the four triangles between its bands, so the bands keep
        /// whatever the surface already held. Stage and Pass matter only for TestType 0 and 1, and
        /// with Pass false only the base picture is drawn.
        /// </summary>
        public unsafe void show_graph_of_frame_or_cross_test(int TestType, int Stage, [MarshalAs(UnmanagedType.U1)] bool Pass) {
            // Scales m_PathWidth from physical units to pixels separately per axis, using the
            // window size divided by the physical size read through the m_physicalWidth and
            // m_physicalHeight pointers. For example, m_PathWidth 10 on a window 1920 pixels wide
            // with physical width 300 gives 10 * 6.4 = 64 pixels, and the int cast truncates any
            // fraction.
            int pathWidth = (int) (this.m_PathWidth * ((double) touchWindowWidth / (double) (*this.m_physicalWidth)));
            int pathHeight = (int) (this.m_PathWidth * ((double) touchWindowHeight / (double) (*this.m_physicalHeight)));
            // Scales the frame margin the same way. It is the gap between the window edge and the
            // ring of bars, and also the size of each corner cell in the cross layout.
            int frameWidth = (int) (this.m_FrameWidth * ((double) touchWindowWidth / (double) (*this.m_physicalWidth)));
            int frameHeight = (int) (this.m_FrameWidth * ((double) touchWindowHeight / (double) (*this.m_physicalHeight)));

            // Inner corners of the frame margin. The bars of both ring layouts are built from
            // these.
            Point outerTopLeft = new Point(frameWidth, frameHeight);
            Point outerTopRight = new Point(touchWindowWidth - frameWidth, frameHeight);
            Point outerBottomLeft = new Point(frameWidth, touchWindowHeight - frameHeight);
            Point outerBottomRight = new Point(touchWindowWidth - frameWidth, touchWindowHeight - frameHeight);

            // Points where the frame margin lines meet the window edges. Each opposite pair
            // defines one edge of a diagonal band in the cross layout.
            Point leftTop = new Point(0, frameHeight);
            Point topLeft = new Point(frameWidth, 0);
            Point rightTop = new Point(touchWindowWidth, frameHeight);
            Point topRight = new Point(touchWindowWidth - frameWidth, 0);
            Point leftBottom = new Point(0, touchWindowHeight - frameHeight);
            Point bottomLeft = new Point(frameWidth, touchWindowHeight);
            Point bottomRight = new Point(touchWindowWidth - frameWidth, touchWindowHeight);
            Point rightBottom = new Point(touchWindowWidth, touchWindowHeight - frameHeight);

            double slope1 = (double) (leftTop.Y - bottomRight.Y) / (double) (leftTop.X - bottomRight.X);
            double offset1 = leftTop.Y - slope1 * leftTop.X;
            double slope2 = (double) (topLeft.Y - rightBottom.Y) / (double) (topLeft.X - rightBottom.X);
            double offset2 = topLeft.Y - slope2 * topLeft.X;
            double slope3 = (double) (topRight.Y - leftBottom.Y) / (double) (topRight.X - leftBottom.X);
            double offset3 = topRight.Y - slope3 * topRight.X;
            double slope4 = (double) (rightTop.Y - bottomLeft.Y) / (double) (rightTop.X - bottomLeft.X);
            double offset4 = rightTop.Y - slope4 * rightTop.X;

            // Each crossing solves slopeA*x + offsetA = slopeB*x + offsetB, giving x = -(offsetA -
            // offsetB)/(slopeA - slopeB), and takes y from the first line. Each crossing pairs one
            // edge of each band. With the example above, topCross is x = 600/1.2 = 500 and y =
            // 0.6*500 - 60 = 240; leftCross is (400,300), bottomCross (500,360) and rightCross
            // (600,300). These are the inner corners of the four triangles that lie between the
            // bands.
            int topCrossX = (int) (-(offset2 - offset3) / (slope2 - slope3));
            Point topCross = new Point(topCrossX, (int) (slope2 * topCrossX + offset2));
            int leftCrossX = (int) (-(offset1 - offset3) / (slope1 - slope3));
            Point leftCross = new Point(leftCrossX, (int) (slope1 * leftCrossX + offset1));
            int bottomCrossX = (int) (-(offset1 - offset4) / (slope1 - slope4));
            Point bottomCross = new Point(bottomCrossX, (int) (slope1 * bottomCrossX + offset1));
            int rightCrossX = (int) (-(offset2 - offset4) / (slope2 - slope4));
            Point rightCross = new Point(rightCrossX, (int) (slope2 * rightCrossX + offset2));

            // White pens of width 3. DashPattern values are multiples of the pen width, so 4 and 2
            // give dashes about 12 wide with gaps about 6 wide.
            Pen pen = new Pen(Color.White, 3f);
            Pen dashPen = new Pen(Color.White, 3f);
            dashPen.DashPattern = new float[] { 4f, 2f };
            // Taken from the shared Brushes set rather than created here, so it is not disposed at
            // the end, unlike the pens and text brushes.
            Brush background = Brushes.Blue;

            // Frame layout with progress. Four bars form a ring, arrows show the stroke order 1 to
            // 4, and Stage decides which bars are shown as done.
            if (TestType == 0) {
                // Covering the whole window in blue clears earlier drawing before the bars go on.
                Point[] screen = new Point[] { new Point(0, 0), new Point(touchWindowWidth, 0), new Point(touchWindowWidth, touchWindowHeight), new Point(0, touchWindowHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(background, screen);
                // Each bar is pathWidth or pathHeight thick and sits just inside the frame margin.
                // The corner squares overlap: the top bar and the right bar share the top-right
                // square, the right and bottom bars share the bottom-right square, and the left
                // and bottom bars share the bottom-left square. The left bar starts below the top
                // bar.
                Point[] topBar = new Point[] { outerTopLeft, outerTopRight, new Point(touchWindowWidth - frameWidth, frameHeight + pathHeight), new Point(frameWidth, frameHeight + pathHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, topBar);
                // m_OppositeCnt is set back to 0 every time this layout is drawn. TestType 2 does
                // the same.
                this.m_OppositeCnt = 0;
                Point[] rightBar = new Point[] { outerTopRight, outerBottomRight, new Point(touchWindowWidth - frameWidth - pathWidth, touchWindowHeight - frameHeight), new Point(touchWindowWidth - frameWidth - pathWidth, frameHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, rightBar);
                Point[] bottomBar = new Point[] { new Point(touchWindowWidth - frameWidth, touchWindowHeight - frameHeight - pathHeight), outerBottomRight, outerBottomLeft, new Point(frameWidth, touchWindowHeight - frameHeight - pathHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, bottomBar);
                Point[] leftBar = new Point[] { new Point(frameWidth + pathWidth, frameHeight + pathHeight), new Point(frameWidth + pathWidth, touchWindowHeight - frameHeight), outerBottomLeft, new Point(frameWidth, frameHeight + pathHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, leftBar);

                // Font(string, float) measures emSize in points. The size is two thirds of
                // pathWidth in integer math, so 64 gives 42. Centering on both axes places each
                // digit in the middle of its label rectangle.
                Font font = new Font("Arial", (float) (pathWidth * 2 / 3));
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                Brush textBrush = new SolidBrush(Color.White);
                // The arrows along each side cover its middle third. For a 1000-pixel width, the
                // top arrow runs from 333 to 666.
                int thirdWidth = touchWindowWidth / 3;
                int thirdHeight = touchWindowHeight / 3;

                // The top arrow lies half a bar height below the top bar and points right. Its tip
                // is at two thirds of the width. The wings go back to nine tenths of the third and
                // reach half a bar height above and below the shaft. The label "1" sits just below
                // the arrow, centered on the window width.
                int topArrowY = (int) (frameHeight + pathHeight * 1.5);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth / 3, topArrowY, touchWindowWidth / 3 + thirdWidth, topArrowY);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth / 3 + thirdWidth, topArrowY, touchWindowWidth / 3 + thirdWidth * 9 / 10, frameHeight + pathHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth / 3 + thirdWidth, topArrowY, touchWindowWidth / 3 + thirdWidth * 9 / 10, frameHeight + pathHeight * 2);
                RectangleF topLabel = new RectangleF((float) (touchWindowWidth / 2 - pathWidth / 2), (float) (frameHeight + pathHeight * 5 / 3), (float) pathWidth, (float) pathHeight);
                this.trackedTouchesGfxCopy.DrawString("1", font, textBrush, topLabel, format);

                // The right arrow stands 1.5 bar widths in from the right margin and points down
                // over the middle third of the height. Label "2" sits one bar width further in.
                double rightArrowX = touchWindowWidth - (1.5 * pathWidth + frameWidth);
                this.trackedTouchesGfxCopy.DrawLine(pen, (int) rightArrowX, touchWindowHeight / 3, (int) rightArrowX, touchWindowHeight / 3 + thirdHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, (int) rightArrowX, touchWindowHeight / 3 + thirdHeight, (int) (rightArrowX + pathWidth * 0.5), touchWindowHeight / 3 + thirdHeight * 9 / 10);
                this.trackedTouchesGfxCopy.DrawLine(pen, (int) rightArrowX, touchWindowHeight / 3 + thirdHeight, (int) (rightArrowX - pathWidth * 0.5), touchWindowHeight / 3 + thirdHeight * 9 / 10);
                RectangleF rightLabel = new RectangleF((float) (touchWindowWidth - (pathWidth * 2.5 + frameWidth)), (float) (touchWindowHeight / 2 - pathHeight / 2), (float) pathWidth, (float) pathHeight);
                this.trackedTouchesGfxCopy.DrawString("2", font, textBrush, rightLabel, format);

                // The left arrow mirrors the right arrow's position and also points down. Label
                // "3" is placed on its inner side.
                int leftArrowX = (int) (pathWidth * 1.5 + frameWidth);
                this.trackedTouchesGfxCopy.DrawLine(pen, leftArrowX, touchWindowHeight / 3, leftArrowX, touchWindowHeight / 3 + thirdHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, leftArrowX, touchWindowHeight / 3 + thirdHeight, pathWidth + frameWidth, touchWindowHeight / 3 + thirdHeight * 9 / 10);
                this.trackedTouchesGfxCopy.DrawLine(pen, leftArrowX, touchWindowHeight / 3 + thirdHeight, pathWidth * 2 + frameWidth, touchWindowHeight / 3 + thirdHeight * 9 / 10);
                RectangleF leftLabel = new RectangleF((float) (pathWidth * 5 / 3 + frameWidth), (float) (touchWindowHeight / 2 - pathHeight / 2), (float) pathWidth, (float) pathHeight);
                this.trackedTouchesGfxCopy.DrawString("3", font, textBrush, leftLabel, format);

                // The bottom arrow mirrors the top arrow just above the bottom bar and, like it,
                // points right. Label "4" sits above it.
                int bottomArrowY = (int) (touchWindowHeight - (frameHeight + pathHeight * 1.5));
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth / 3, bottomArrowY, touchWindowWidth / 3 + thirdWidth, bottomArrowY);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth / 3 + thirdWidth, bottomArrowY, touchWindowWidth / 3 + thirdWidth * 9 / 10, touchWindowHeight - frameHeight - pathHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth / 3 + thirdWidth, bottomArrowY, touchWindowWidth / 3 + thirdWidth * 9 / 10, touchWindowHeight - (frameHeight + pathHeight * 2));
                RectangleF bottomLabel = new RectangleF((float) (touchWindowWidth / 2 - pathWidth / 2), (float) (touchWindowHeight - (pathHeight * 2.5 + frameHeight)), (float) pathWidth, (float) pathHeight);
                this.trackedTouchesGfxCopy.DrawString("4", font, textBrush, bottomLabel, format);
                // Frees the font, format and text brush made for this layout. The pens stay alive
                // because the stage marks below still draw with them.
                font.Dispose();
                format.Dispose();
                textBrush.Dispose();

                // Square cells one bar wide at the top-right, top-left and bottom-left corners.
                // Each is blanked and outlined to show where the next stroke starts.
                Point[] topRightBox = new Point[] { new Point(touchWindowWidth - pathWidth - frameWidth, frameHeight), new Point(touchWindowWidth - frameWidth, frameHeight), new Point(touchWindowWidth - frameWidth, frameHeight + pathHeight), new Point(touchWindowWidth - pathWidth - frameWidth, frameHeight + pathHeight) };
                Point[] topLeftBox = new Point[] { new Point(frameWidth, frameHeight), new Point(pathWidth + frameWidth, frameHeight), new Point(pathWidth + frameWidth, frameHeight + pathHeight), new Point(frameWidth, frameHeight + pathHeight) };
                Point[] bottomLeftBox = new Point[] { new Point(frameWidth, touchWindowHeight - frameHeight - pathHeight), new Point(pathWidth + frameWidth, touchWindowHeight - frameHeight - pathHeight), new Point(pathWidth + frameWidth, touchWindowHeight - frameHeight), new Point(frameWidth, touchWindowHeight - frameHeight) };

                // Stage is the number of strokes already done. With Pass, each case paints the
                // finished bars GreenYellow over their arrows and labels, outlines the corner cell
                // where the next stroke starts, and draws a dashed guide along the middle of the
                // bar for that stroke. Other Stage values, or Pass false, leave only the base
                // picture.
                switch (Stage) {
                    case 0:
                        if (Pass) {
                            // Nothing is done yet. This outlines the top-left cell and runs the
                            // dashed guide from its centre to the centre of the top-right cell,
                            // along the top bar.
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, frameHeight, frameWidth + pathWidth, frameHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, frameHeight, frameWidth + pathWidth, frameHeight + pathHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, frameHeight + pathHeight, frameWidth, frameHeight + pathHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, frameHeight + pathHeight, frameWidth, frameHeight);
                            this.trackedTouchesGfxCopy.DrawLine(dashPen, frameWidth + pathWidth / 2, frameHeight + pathHeight / 2, touchWindowWidth - frameWidth - pathWidth / 2, frameHeight + pathHeight / 2);
                        }
                        break;

                    case 1:
                        if (Pass) {
                            // The top bar is done. Filling the top-right cell black again keeps
                            // the next start cell separate from the green, and the guide runs down
                            // the middle of the right bar.
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.GreenYellow, topBar);
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, topRightBox);
                            this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth - pathWidth, frameHeight, touchWindowWidth - frameWidth, frameHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth, frameHeight, touchWindowWidth - frameWidth, frameHeight + pathHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth, frameHeight + pathHeight, touchWindowWidth - frameWidth - pathWidth, frameHeight + pathHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth - pathWidth, frameHeight + pathHeight, touchWindowWidth - frameWidth - pathWidth, frameHeight);
                            this.trackedTouchesGfxCopy.DrawLine(dashPen, touchWindowWidth - frameWidth - pathWidth / 2, frameHeight + pathHeight / 2, touchWindowWidth - frameWidth - pathWidth / 2, touchWindowHeight - frameHeight - pathHeight / 2);
                        }
                        break;

                    case 2:
                        if (Pass) {
                            // The top and right bars are done. The next start is the top-left
                            // cell, which the top bar's green had covered, and the guide runs down
                            // the left bar, matching arrow 3.
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.GreenYellow, topBar);
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.GreenYellow, rightBar);
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, topLeftBox);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, frameHeight, frameWidth + pathWidth, frameHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, frameHeight, frameWidth + pathWidth, frameHeight + pathHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, frameHeight + pathHeight, frameWidth, frameHeight + pathHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, frameHeight + pathHeight, frameWidth, frameHeight);
                            this.trackedTouchesGfxCopy.DrawLine(dashPen, frameWidth + pathWidth / 2, frameHeight + pathHeight / 2, frameWidth + pathWidth / 2, touchWindowHeight - frameHeight - pathHeight / 2);
                        }
                        break;

                    case 3:
                        if (Pass) {
                            // Three bars are done. The next start is the bottom-left cell, and the
                            // guide runs along the bottom bar to the centre of the bottom-right
                            // cell.
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.GreenYellow, topBar);
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.GreenYellow, rightBar);
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.GreenYellow, leftBar);
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, bottomLeftBox);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, touchWindowHeight - frameHeight - pathHeight, frameWidth + pathWidth, touchWindowHeight - frameHeight - pathHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, touchWindowHeight - frameHeight - pathHeight, frameWidth + pathWidth, touchWindowHeight - frameHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, touchWindowHeight - frameHeight, frameWidth, touchWindowHeight - frameHeight);
                            this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, touchWindowHeight - frameHeight, frameWidth, touchWindowHeight - frameHeight - pathHeight);
                            this.trackedTouchesGfxCopy.DrawLine(dashPen, frameWidth + pathWidth / 2, touchWindowHeight - frameHeight - pathHeight / 2, touchWindowWidth - frameWidth - pathWidth / 2, touchWindowHeight - frameHeight - pathHeight / 2);
                        }
                        break;

                    default:
                        break;
                }
            } else if (TestType == 1) {
                // Cross layout: each triangle joins two window-edge points with one crossing
                // point, so only the areas between the bands turn blue. In the 1000x600 example
                // the top triangle is (100,0), (900,0), (500,240).
                Point[] points = new Point[] { topLeft, topRight, topCross };
                this.trackedTouchesGfxCopy.FillPolygon(background, points);
                points = new Point[] { rightTop, rightBottom, rightCross };
                this.trackedTouchesGfxCopy.FillPolygon(background, points);
                points = new Point[] { bottomRight, bottomLeft, bottomCross };
                this.trackedTouchesGfxCopy.FillPolygon(background, points);
                points = new Point[] { leftBottom, leftTop, leftCross };
                this.trackedTouchesGfxCopy.FillPolygon(background, points);

                // Corner cells of frameWidth by frameHeight. A dashed ellipse inside each one
                // marks the four ends of the two diagonals.
                Rectangle topLeftCircle = new Rectangle(0, 0, frameWidth, frameHeight);
                Rectangle bottomRightCircle = new Rectangle(touchWindowWidth - frameWidth, touchWindowHeight - frameHeight, frameWidth, frameHeight);
                Rectangle topRightCircle = new Rectangle(touchWindowWidth - frameWidth, 0, frameWidth, frameHeight);
                Rectangle bottomLeftCircle = new Rectangle(0, touchWindowHeight - frameHeight, frameWidth, frameHeight);
                this.trackedTouchesGfxCopy.DrawEllipse(dashPen, topLeftCircle);
                this.trackedTouchesGfxCopy.DrawEllipse(dashPen, bottomRightCircle);
                this.trackedTouchesGfxCopy.DrawEllipse(dashPen, topRightCircle);
                this.trackedTouchesGfxCopy.DrawEllipse(dashPen, bottomLeftCircle);

                // The labels pair opposite corners. "1" goes at the top-left and bottom-right, the
                // ends of one band, and "2" goes at the top-right and bottom-left. Text size is
                // two thirds of frameWidth in integer math.
                Font font = new Font("Arial", (float) (frameWidth * 2 / 3));
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                Brush textBrush = new SolidBrush(Color.White);
                RectangleF topLeftLabel = new RectangleF(0f, 0f, (float) frameWidth, (float) frameHeight);
                this.trackedTouchesGfxCopy.DrawString("1", font, textBrush, topLeftLabel, format);
                RectangleF topRightLabel = new RectangleF((float) (touchWindowWidth - frameWidth), 0f, (float) frameWidth, (float) frameHeight);
                this.trackedTouchesGfxCopy.DrawString("2", font, textBrush, topRightLabel, format);
                RectangleF bottomRightLabel = new RectangleF((float) (touchWindowWidth - frameWidth), (float) (touchWindowHeight - frameHeight), (float) frameWidth, (float) frameHeight);
                this.trackedTouchesGfxCopy.DrawString("1", font, textBrush, bottomRightLabel, format);
                RectangleF bottomLeftLabel = new RectangleF(0f, (float) (touchWindowHeight - frameHeight), (float) frameWidth, (float) frameHeight);
                this.trackedTouchesGfxCopy.DrawString("2", font, textBrush, bottomLeftLabel, format);
                font.Dispose();
                format.Dispose();
                textBrush.Dispose();

                // Each arrow is one sixth of the width inside the frame. Its wing points sit
                // headBack along the shaft and headSide to either side. In the 1000x600 example
                // with a 100-pixel frame, arrowLength is 800/6 = 133, headBack is 133 - 33 = 100
                // and headSide is 15.
                int arrowLength = (touchWindowWidth - frameWidth * 2) / 6;
                int headBack = arrowLength - touchWindowWidth / 30;
                int headSide = touchWindowHeight / 40;

                // The first arrow starts at the centre of the top-left cell. Since
                // Math.Sqrt(Math.Pow(a, 2)) is the absolute value of a, arrowLength cancels and
                // cos is targetX divided by the length of the vector from the window origin to
                // (targetX, targetY), not from the start point. Example: start (50,30) and target
                // (950,570) give a length of about 1107.9, cos about 0.857 and sin about 0.514.
                int startX = frameWidth / 2;
                int startY = frameHeight / 2;
                int targetX = touchWindowWidth - startX;
                int targetY = touchWindowHeight - startY;
                double cos = (arrowLength * targetX) / (Math.Sqrt(Math.Pow(arrowLength, 2.0)) * Math.Sqrt(Math.Pow(targetX, 2.0) + Math.Pow(targetY, 2.0)));
                double angle = Math.Acos(cos);
                double sin = Math.Sin(angle);
                // The tip is the start moved arrowLength along the angle, here (114+50, 68+30) =
                // (164,98). Each wing point is (headBack, plus or minus headSide) rotated by the
                // angle with x*cos - y*sin and x*sin + y*cos, then shifted to the start, so the
                // wings sit on both sides of the shaft.
                int tipX = (int) (arrowLength * cos) + startX;
                int tipY = (int) (arrowLength * sin) + startY;
                int head1X = (int) (headBack * cos - headSide * sin) + startX;
                int head1Y = (int) (headBack * sin + headSide * cos) + startY;
                int head2X = (int) (headBack * cos + headSide * sin) + startX;
                int head2Y = (int) (headBack * sin - headSide * cos) + startY;
                this.trackedTouchesGfxCopy.DrawLine(pen, startX, startY, tipX, tipY);
                this.trackedTouchesGfxCopy.DrawLine(pen, head1X, head1Y, tipX, tipY);
                this.trackedTouchesGfxCopy.DrawLine(pen, head2X, head2Y, tipX, tipY);

                // The second arrow starts at the centre of the top-right cell. targetX is
                // negative, so -arrowLength * targetX is positive and cos is startX divided by the
                // vector length, about 0.857 in the example.
                startX = touchWindowWidth - frameWidth / 2;
                startY = frameHeight / 2;
                targetX = 0 - startX;
                targetY = touchWindowHeight - startY;
                cos = (-arrowLength * targetX) / (Math.Sqrt(Math.Pow(-arrowLength, 2.0)) * Math.Sqrt(Math.Pow(targetX, 2.0) + Math.Pow(targetY, 2.0)));
                angle = Math.Acos(cos);
                // Using the negated angle makes sin negative while cos keeps its value.
                // Subtracting arrowLength times (cos, sin) from the start then moves the tip left
                // and down, to (950-114, 30+68) = (836,98) in the example, which mirrors the first
                // arrow.
                sin = Math.Sin(-angle);
                cos = Math.Cos(-angle);
                tipX = (int) (-arrowLength * cos) + startX;
                tipY = (int) (-arrowLength * sin) + startY;
                // These wing points are (-headBack, -headSide) and (-headBack, +headSide) rotated
                // by the negated angle and shifted to the start. This mirrors the first arrow's
                // head.
                head1X = (int) (-headBack * cos + headSide * sin) + startX;
                head1Y = (int) (-headBack * sin - headSide * cos) + startY;
                head2X = (int) (-headBack * cos - headSide * sin) + startX;
                head2Y = (int) (-headBack * sin + headSide * cos) + startY;
                this.trackedTouchesGfxCopy.DrawLine(pen, startX, startY, tipX, tipY);
                this.trackedTouchesGfxCopy.DrawLine(pen, head1X, head1Y, tipX, tipY);
                this.trackedTouchesGfxCopy.DrawLine(pen, head2X, head2Y, tipX, tipY);

                // Stage 0 leaves the cross plain. Stage 1 with Pass marks the top-left to
                // bottom-right band as done. There is no default case, so other stages add
                // nothing.
                switch (Stage) {
                    case 0:
                        break;

                    case 1:
                        if (Pass) {
                            Point[] diagonalBar = new Point[] { new Point(0, 0), new Point(frameWidth, 0), new Point(touchWindowWidth, touchWindowHeight - frameHeight), new Point(touchWindowWidth, touchWindowHeight), new Point(touchWindowWidth - frameWidth, touchWindowHeight), new Point(0, frameHeight) };
                            this.trackedTouchesGfxCopy.FillPolygon(Brushes.GreenYellow, diagonalBar);
                        }
                        break;
                }
            } else if (TestType == 2) {
                // Frame layout with every corner numbered. Stage and Pass are not used here. step
                // is one sixth of the width inside the frame, like arrowLength in the cross
                // layout, and it also sets the length of the vertical arrows.
                int step = (touchWindowWidth - frameWidth * 2) / 6;
                Point[] screen = new Point[] { new Point(0, 0), new Point(touchWindowWidth, 0), new Point(touchWindowWidth, touchWindowHeight), new Point(0, touchWindowHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(background, screen);
                Point[] topBar = new Point[] { outerTopLeft, outerTopRight, new Point(touchWindowWidth - frameWidth, frameHeight + pathHeight), new Point(frameWidth, frameHeight + pathHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, topBar);
                // The top arrow runs along the middle of the top bar from the right edge of the
                // top-left cell to x = 2*frameWidth + step and points right. Its wings start
                // step/4 back from the tip and reach both edges of the bar.
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, frameHeight + pathHeight / 2, frameWidth * 2 + step, frameHeight + pathHeight / 2);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth * 2 + step - step / 4, frameHeight + pathHeight / 2 + pathHeight / 2, frameWidth * 2 + step, frameHeight + pathHeight / 2);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth * 2 + step - step / 4, frameHeight + pathHeight / 2 - pathHeight / 2, frameWidth * 2 + step, frameHeight + pathHeight / 2);
                this.m_OppositeCnt = 0;

                Point[] rightBar = new Point[] { outerTopRight, outerBottomRight, new Point(touchWindowWidth - frameWidth - pathWidth, touchWindowHeight - frameHeight), new Point(touchWindowWidth - frameWidth - pathWidth, frameHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, rightBar);
                // The right arrow runs down the middle of the right bar from below the top bar to
                // y = 2*frameHeight + step. Its wings reach both edges of the bar.
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth - pathWidth / 2, frameHeight + pathHeight, touchWindowWidth - frameWidth - pathWidth / 2, frameHeight * 2 + step);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth, frameHeight * 2 + step - step / 4, touchWindowWidth - frameWidth - pathWidth / 2, frameHeight * 2 + step);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth - pathWidth, frameHeight * 2 + step - step / 4, touchWindowWidth - frameWidth - pathWidth / 2, frameHeight * 2 + step);

                Point[] bottomBar = new Point[] { new Point(touchWindowWidth - frameWidth, touchWindowHeight - frameHeight - pathHeight), outerBottomRight, outerBottomLeft, new Point(frameWidth, touchWindowHeight - frameHeight - pathHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, bottomBar);
                // The bottom arrow points left from the left edge of the bottom-right cell to x =
                // width - 2*frameWidth - step.
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth - pathWidth, touchWindowHeight - frameHeight - pathHeight / 2, touchWindowWidth - frameWidth * 2 - step, touchWindowHeight - frameHeight - pathHeight / 2);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth * 2 - step + step / 4, touchWindowHeight - frameHeight, touchWindowWidth - frameWidth * 2 - step, touchWindowHeight - frameHeight - pathHeight / 2);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth * 2 - step + step / 4, touchWindowHeight - frameHeight - pathHeight, touchWindowWidth - frameWidth * 2 - step, touchWindowHeight - frameHeight - pathHeight / 2);

                Point[] leftBar = new Point[] { new Point(frameWidth + pathWidth, frameHeight + pathHeight), new Point(frameWidth + pathWidth, touchWindowHeight - frameHeight), outerBottomLeft, new Point(frameWidth, frameHeight + pathHeight) };
                this.trackedTouchesGfxCopy.FillPolygon(Brushes.Black, leftBar);
                // The left arrow points up from the top of the bottom-left cell to y = height -
                // 2*frameHeight - step. Together the four arrows trace the ring clockwise, from
                // the top-left corner round to the bottom-left.
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth / 2, touchWindowHeight - frameHeight - pathHeight, frameWidth + pathWidth / 2, touchWindowHeight - frameHeight * 2 - step);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, touchWindowHeight - frameHeight * 2 - step + step / 4, frameWidth + pathWidth / 2, touchWindowHeight - frameHeight * 2 - step);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, touchWindowHeight - frameHeight * 2 - step + step / 4, frameWidth + pathWidth / 2, touchWindowHeight - frameHeight * 2 - step);

                Font font = new Font("Arial", (float) (pathWidth * 2 / 3));
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                Brush textBrush = new SolidBrush(Color.White);
                // Every corner cell is outlined and numbered in the same clockwise order: 1
                // top-left, 2 top-right, 3 bottom-right, 4 bottom-left.
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, frameHeight, frameWidth + pathWidth, frameHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, frameHeight, frameWidth + pathWidth, frameHeight + pathHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, frameHeight + pathHeight, frameWidth, frameHeight + pathHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, frameHeight + pathHeight, frameWidth, frameHeight);
                RectangleF topLeftLabel = new RectangleF((float) frameWidth, (float) frameHeight, (float) pathWidth, (float) pathHeight);
                this.trackedTouchesGfxCopy.DrawString("1", font, textBrush, topLeftLabel, format);
                this.trackedTouchesGfxCopy.DrawLine(pen, (touchWindowWidth - frameWidth) - pathWidth, frameHeight, touchWindowWidth - frameWidth, frameHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth, frameHeight, touchWindowWidth - frameWidth, frameHeight + pathHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth, frameHeight + pathHeight, (touchWindowWidth - frameWidth) - pathWidth, frameHeight + pathHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, (touchWindowWidth - frameWidth) - pathWidth, frameHeight + pathHeight, (touchWindowWidth - frameWidth) - pathWidth, frameHeight);
                RectangleF topRightLabel = new RectangleF((float) ((touchWindowWidth - frameWidth) - pathWidth), (float) frameHeight, (float) pathWidth, (float) pathHeight);
                this.trackedTouchesGfxCopy.DrawString("2", font, textBrush, topRightLabel, format);
                this.trackedTouchesGfxCopy.DrawLine(pen, (touchWindowWidth - frameWidth) - pathWidth, (touchWindowHeight - frameHeight) - pathHeight, touchWindowWidth - frameWidth, (touchWindowHeight - frameHeight) - pathHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth, (touchWindowHeight - frameHeight) - pathHeight, touchWindowWidth - frameWidth, touchWindowHeight - frameHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, touchWindowWidth - frameWidth, touchWindowHeight - frameHeight, (touchWindowWidth - frameWidth) - pathWidth, touchWindowHeight - frameHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, (touchWindowWidth - frameWidth) - pathWidth, touchWindowHeight - frameHeight, (touchWindowWidth - frameWidth) - pathWidth, (touchWindowHeight - frameHeight) - pathHeight);
                RectangleF bottomRightLabel = new RectangleF((float) ((touchWindowWidth - frameWidth) - pathWidth), (float) ((touchWindowHeight - frameHeight) - pathHeight), (float) pathWidth, (float) pathHeight);
                this.trackedTouchesGfxCopy.DrawString("3", font, textBrush, bottomRightLabel, format);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, (touchWindowHeight - frameHeight) - pathHeight, frameWidth + pathWidth, (touchWindowHeight - frameHeight) - pathHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, (touchWindowHeight - frameHeight) - pathHeight, frameWidth + pathWidth, touchWindowHeight - frameHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth + pathWidth, touchWindowHeight - frameHeight, frameWidth, touchWindowHeight - frameHeight);
                this.trackedTouchesGfxCopy.DrawLine(pen, frameWidth, touchWindowHeight - frameHeight, frameWidth, (touchWindowHeight - frameHeight) - pathHeight);
                RectangleF bottomLeftLabel = new RectangleF((float) frameWidth, (float) ((touchWindowHeight - frameHeight) - pathHeight), (float) pathWidth, (float) pathHeight);
                this.trackedTouchesGfxCopy.DrawString("4", font, textBrush, bottomLeftLabel, format);
                // Frees this layout's font, format and text brush. The pens are freed after the
                // branches.
                font.Dispose();
                format.Dispose();
                textBrush.Dispose();
            }
            // Runs after every branch, including TestType values that draw nothing, so both pens
            // are always disposed.
            pen.Dispose();
            dashPen.Dispose();
        }
    }
}
