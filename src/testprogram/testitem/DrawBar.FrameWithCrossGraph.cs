/*
 * Draws one of two touch-test target shapes onto trackedTouchesGfx, sized from m_PathWidth and the
 * touch window. A margin is derived for each axis, and twelve points are laid out one or two
 * margins in from the window edges. Four diagonal lines through pairs of those points are
 * intersected to find the inner corners of an X. TestType 0 fills the four blue triangles between
 * the frame and the X, and TestType 1 fills the inner rectangle; both then outline a small white
 * square in the top-left margin corner. Any other TestType draws nothing.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace testprogram.testitem
{
    public partial class DrawBar : TestItem
    {
        public void show_graph_of_frame_with_cross_test(int TestType)
        {
            // The path width is scaled by the fixed factor and by the ratio of the window size to
            // the maximum resolution, then truncated. For example, width 5, window 960 and maximum
            // 1920 give 5 * 3.7795 * 0.5 = 9.45, so the margin is 9.
            int margin_width = (int)(m_PathWidth * 3.779527559055 * ((double)touchWindowWidth / (double)m_MaxResolutionWidth));
            int margin_height = (int)(m_PathWidth * 3.779527559055 * ((double)touchWindowHeight / (double)m_MaxResolutionHeight));

            // p1 to p4 are the window corners moved in by one margin. p5 to p12 sit on the sides
            // of that inner rectangle, one further margin away from each corner.
            Point p1 = new Point(margin_width, margin_height);
            Point p2 = new Point(touchWindowWidth - margin_width, margin_height);
            Point p3 = new Point(margin_width, touchWindowHeight - margin_height);
            Point p4 = new Point(touchWindowWidth - margin_width, touchWindowHeight - margin_height);
            Point p5 = new Point(margin_width, margin_height * 2);
            Point p6 = new Point(margin_width * 2, margin_height);
            Point p7 = new Point(touchWindowWidth - margin_width, margin_height * 2);
            Point p8 = new Point(touchWindowWidth - margin_width * 2, margin_height);
            Point p9 = new Point(margin_width, touchWindowHeight - margin_height * 2);
            Point p10 = new Point(margin_width * 2, touchWindowHeight - margin_height);
            Point p11 = new Point(touchWindowWidth - margin_width * 2, touchWindowHeight - margin_height);
            Point p12 = new Point(touchWindowWidth - margin_width, touchWindowHeight - margin_height * 2);

            //Slope
            double slope_main_lower = (double)(p5.Y - p11.Y) / (double)(p5.X - p11.X);
            // Each diagonal is kept as y = slope * x + intercept. The main lines fall from the
            // left or top side to the bottom or right side, and the anti lines run the opposite
            // way. Each pair of parallel lines bounds one arm of the X.
            double intercept_main_lower = p5.Y - slope_main_lower * p5.X;

            double slope_main_upper = (double)(p6.Y - p12.Y) / (double)(p6.X - p12.X);
            double intercept_main_upper = p6.Y - slope_main_upper * p6.X;

            double slope_anti_upper = (double)(p8.Y - p9.Y) / (double)(p8.X - p9.X);
            double intercept_anti_upper = p8.Y - slope_anti_upper * p8.X;

            double slope_anti_lower = (double)(p7.Y - p10.Y) / (double)(p7.X - p10.X);
            double intercept_anti_lower = p7.Y - slope_anti_lower * p7.X;


            int intersect_x, intersect_y;
            // Setting the two line equations equal gives x = (b2 - b1) / (m1 - m2). For a 1000 by
            // 1000 window with margins of 50, main_upper has slope 1 and intercept -50, and
            // anti_upper has slope -1 and intercept 950. This gives x = 1000 / 2 = 500 and y =
            // 450.
            intersect_x = (int)(-(intercept_main_upper - intercept_anti_upper) / (slope_main_upper - slope_anti_upper));
            intersect_y = (int)(slope_main_upper * intersect_x + intercept_main_upper);
            Point p13 = new Point(intersect_x, intersect_y); //top
            intersect_x = (int)(-(intercept_main_lower - intercept_anti_upper) / (slope_main_lower - slope_anti_upper));
            intersect_y = (int)(slope_main_lower * intersect_x + intercept_main_lower);
            Point p14 = new Point(intersect_x, intersect_y); //left

            intersect_x = (int)(-(intercept_main_lower - intercept_anti_lower) / (slope_main_lower - slope_anti_lower));
            intersect_y = (int)(slope_main_lower * intersect_x + intercept_main_lower);
            Point p15 = new Point(intersect_x, intersect_y); //bottom
            intersect_x = (int)(-(intercept_main_upper - intercept_anti_lower) / (slope_main_upper - slope_anti_lower));
            intersect_y = (int)(slope_main_lower * intersect_x + intercept_main_upper);
            Point p16 = new Point(intersect_x, intersect_y); //right


            Pen bluePen = new Pen(Color.RoyalBlue, 3.0F);
            Pen whitePen = new Pen(Color.White, 3.0F);
            Brush myBrush = Brushes.Blue;
            // The size uses integer arithmetic, so a margin of 10 gives a size of 6, and a margin
            // below 2 gives a size of 0.
            Font drawFont = new Font("Arial",(float)(margin_width*2/3));
            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;
            Brush fontBrush = new SolidBrush(Color.White);

            // Each triangle joins two neighbouring side points to the X crossing point between
            // them. The unfilled bands that remain form the frame and the X to be traced.
            if (TestType == 0)
            {
                Point[] curvePts ={
                                      p6,
                                      p8,
                                      p13
                                  };

                trackedTouchesGfx.FillPolygon(myBrush, curvePts);

                curvePts = new Point[]{
                                      p7,
                                      p12,
                                      p16
                                  };

                trackedTouchesGfx.FillPolygon(myBrush, curvePts);

                curvePts = new Point[]{
                                      p11,
                                      p10,
                                      p15
                                  };

                trackedTouchesGfx.FillPolygon(myBrush, curvePts);


                curvePts = new Point[]{
                                      p9,
                                      p5,
                                      p14
                                  };

                trackedTouchesGfx.FillPolygon(myBrush, curvePts);

                // The square runs from 5 to margin - 5 on each axis. With margins of 40 and 30, it
                // is 30 by 20 pixels inside the top-left margin cell.
                trackedTouchesGfx.DrawLine(whitePen, 5, 5, margin_width - 5, 5);
                trackedTouchesGfx.DrawLine(whitePen, margin_width - 5, 5, margin_width - 5, margin_height - 5);
                trackedTouchesGfx.DrawLine(whitePen, margin_width - 5, margin_height - 5, 5, margin_height - 5);
                trackedTouchesGfx.DrawLine(whitePen, 5, margin_height - 5, 5, 5);

                
            }
            else if (TestType == 1)
            {
                Point[] rectPts ={
                                      p1,
                                      p2,
                                      p4,
                                      p3
                                  };
                
                // Only the margin strip around the window edge stays unfilled.
                trackedTouchesGfx.FillPolygon(myBrush, rectPts);


                trackedTouchesGfx.DrawLine(whitePen, 5, 5, margin_width - 5, 5);
                trackedTouchesGfx.DrawLine(whitePen, margin_width - 5, 5, margin_width - 5, margin_height - 5);
                trackedTouchesGfx.DrawLine(whitePen, margin_width - 5, margin_height - 5, 5, margin_height - 5);
                trackedTouchesGfx.DrawLine(whitePen, 5, margin_height - 5, 5, 5);
            }
            // myBrush is the shared Brushes.Blue instance, so it is not disposed here, unlike the
            // objects created above.
            bluePen.Dispose();
            whitePen.Dispose();
            drawFont.Dispose();
            drawFormat.Dispose();
            fontBrush.Dispose();

        }

    }
}
