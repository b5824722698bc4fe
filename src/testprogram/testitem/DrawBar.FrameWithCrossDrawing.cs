/*
 * Paints one step of a path-tracing touch test onto the shared trackedTouchesGfx surface. TestType
 * picks the layout: 0 is a border ring plus two crossing diagonal bands, 1 is the ring alone, and
 * 2 is two bands running between the window corners. The single method first turns the configured
 * path and frame widths into pixels. It then derives line equations for the band edges and their
 * crossing points, and builds from them the polygons for bars, triangles, corner boxes and arrows.
 * Stage and Pass choose what to paint: finished paths in green plus the next start box and guide,
 * or the current path in red.
 */
using System;
using System.Linq;
using System.Drawing;
using Microsoft.Win32;

using System.Dynamic;

namespace testprogram.testitem
{
    public partial class DrawBar : TestItem {
        /* drawing frame and calculate coordinates of arrows */

        public void update_drawing_frame_with_cross_check(int TestType, int Stage, bool Pass)
        {
            // Path* is the thickness of each traced band and Frame* the margin left at the window
            // edge. Each has a Width form, scaled by the width ratio and used for horizontal
            // distances, and a Height form, scaled by the height ratio and used for vertical ones.
            // The layout therefore stretches on each axis on its own.
            int PathWidth, PathHeight, FrameWidth, FrameHeight;
            // All disposable drawing objects start as null and are created only inside the branch
            // that needs them. TestType 2 never creates font, stringFormat or brush, and a
            // TestType other than 0, 1 or 2 creates nothing. That is why the cleanup at the end
            // uses null-conditional Dispose calls.
            Pen whitePen = null;
            Brush blue = null;
            Font font = null;
            StringFormat stringFormat = null;
            Brush brush = null;
            Pen TransPen = null;
            // m_PathWidth is multiplied by 3.779527559055 and then by the window-to-maximum ratio,
            // which is taken in double so that 1920/1920 gives 1.0 rather than an integer
            // quotient; the int cast then truncates. Example: m_PathWidth 10 in a 1920-wide window
            // with a 1920 maximum gives 37.795, stored as 37, and in a 960-wide window gives 18.9,
            // stored as 18. A zero maximum throws nothing here, because double division yields
            // infinity or NaN instead.
            PathWidth = (int)(m_PathWidth * 3.779527559055 * ((double)touchWindowWidth / (double)m_MaxResolutionWidth));
            // The height counterpart uses the height ratio. For example, a 1920x540 window under a
            // 1920x1080 maximum with m_PathWidth 10 gives PathWidth 37 but PathHeight 18.
            PathHeight = (int)(m_PathWidth * 3.779527559055 * ((double)touchWindowHeight / (double)m_MaxResolutionHeight));

            // Same conversion for the outer margin. With m_FrameWidth 10 and a window equal to the
            // maximum resolution, FrameWidth and FrameHeight are both 37. The worked examples
            // below use these values with a 1920x1080 window and a 37-pixel path.
            FrameWidth = (int)(m_FrameWidth * 3.779527559055 * ((double)touchWindowWidth / (double)m_MaxResolutionWidth));
            FrameHeight = (int)(m_FrameWidth * 3.779527559055 * ((double)touchWindowHeight / (double)m_MaxResolutionHeight));

            // TestType 0 and 1 share the ring layout: a frame margin, then a ring one path thick,
            // then an inner rectangle. All geometry in this block is computed before TestType is
            // tested again. So TestType 1 also computes the band edges and arrows 5 and 6, even
            // though it draws only ring bars and arrows 1 to 4.
            if (TestType == 0 || TestType == 1)
            {
                // The inner rectangle starts after margin plus path on every side. For 1920x1080
                // with Frame and Path both 37, it spans x 74 to 1846 and y 74 to 1006. The ring
                // between it and the margin is where the top, right, left and bottom bars are
                // painted.
                int innerLeft = FrameWidth + PathWidth;
                int innerTop = FrameHeight + PathHeight;
                int innerRight = touchWindowWidth - (FrameWidth + PathWidth);
                int innerBottom = touchWindowHeight - (FrameHeight + PathHeight);

                // Corners are listed clockwise from top left. Only TestType 1 fills this polygon,
                // painting the whole inner rectangle blue. TestType 0 instead fills the rectangle
                // piecewise with four triangles, so that the two crossing bands stay unpainted.
                Point[] FrameCoordinate = new Point[4] { new Point(innerLeft, innerTop), new Point(innerRight, innerTop), new Point(innerRight, innerBottom), new Point(innerLeft, innerBottom) };

                // Each k/b pair describes one straight edge as y = k*x + b in screen coordinates,
                // where y grows downward. Diag edges run from the top-left area to the
                // bottom-right with positive k; Anti edges run from the top-right area to the
                // bottom-left with negative k. High is the upper edge of a band and Low the lower
                // one.
                double kDiagLow = 0;
                double bDiagLow = 0;
                double kDiagHigh = 0;
                double bDiagHigh = 0;
                double kAntiHigh = 0;
                double bAntiHigh = 0;
                double kAntiLow = 0;
                double bAntiLow = 0;

                // dx and dy are scratch values overwritten for each of the four edges. Every edge
                // is defined by two corners of ring cells, and dy/dx is its rise over run between
                // those two corners.
                int dy = 0;
                int dx = 0;
                double slope = 0;

                // lower edge of the path from top left to bottom right
                dy = FrameHeight + PathHeight - (touchWindowHeight - FrameHeight);
                // This edge runs through (FrameWidth, FrameHeight + PathHeight), the bottom-left
                // corner of the top-left ring cell, and (innerRight, touchWindowHeight -
                // FrameHeight), the bottom-left corner of the bottom-right ring cell. dy and dx
                // are both taken as first point minus second, so both are negative and their ratio
                // is positive.
                dx = FrameWidth - innerRight;
                // Both operands are cast to double first, so the slope is not cut to an integer.
                // For 1920x1080 with Frame 37 and Path 37 (heights 37 too), dy = 74 - 1043 =
                // -969 and dx = 37 - 1846 = -1809, giving k of about 0.5357.
                slope = (double)dy / (double)dx;
                kDiagLow = slope;
                // The intercept comes from solving y = k*x + b at the first point, x = FrameWidth.
                // With the slope of about 0.5357, b = 74 - 0.5357*37, about 54.18. At x = 1846 the
                // line then reaches about y 1043, which is the second point.
                bDiagLow = FrameHeight + PathHeight - slope * FrameWidth;

                // upper edge of the path from top left to bottom right
                dy = FrameHeight - innerBottom;
                // Upper edge of the same band, through (innerLeft, FrameHeight), the top-right
                // corner of the top-left cell, and (touchWindowWidth - FrameWidth, innerBottom),
                // the top-right corner of the bottom-right cell. Both dy and dx simplify to the
                // same expressions as for the lower edge (-969 and -1809 in the example), so the
                // two Diag edges are always parallel.
                dx = FrameWidth + PathWidth - (touchWindowWidth - FrameWidth);
                slope = (double)dy / (double)dx;
                kDiagHigh = slope;
                // The intercept is solved at x = innerLeft, where y = FrameHeight. In the example
                // b = 37 - 0.5357*74, about -2.64. A negative b only means the line crosses x = 0
                // just above the window top; b is used only inside the line formulas and never as
                // a drawn coordinate.
                bDiagHigh = FrameHeight - slope * innerLeft;

                // upper edge of the path from top right to bottom left
                dy = FrameHeight - innerBottom;
                // Upper edge of the band from top right to bottom left. It runs through
                // (innerRight, FrameHeight), the top-left corner of the top-right cell, and
                // (FrameWidth, innerBottom), the top-left corner of the bottom-left cell. In the
                // example dy = -969 and dx = 1846 - 37 = 1809.
                dx = innerRight - FrameWidth;
                // The anti-diagonal slopes are negative because dy is negative and dx
                // positive. The later crossing formulas rely on the slopes differing in sign, so
                // their denominators cannot be zero.
                slope = (double)dy / (double)dx;
                kAntiHigh = slope;
                // The intercept is solved at x = innerRight, y = FrameHeight: 37 + 0.5357*1846,
                // about 1025.9 in the example. At x = 37 the line then gives about 1006, which
                // matches innerBottom at the second point.
                bAntiHigh = FrameHeight - slope * innerRight;

                // lower edge of the path from top right to bottom left
                dy = FrameHeight + PathHeight - (touchWindowHeight - FrameHeight);
                // Lower edge of the anti-diagonal band, through (touchWindowWidth - FrameWidth,
                // FrameHeight + PathHeight) and (innerLeft, touchWindowHeight - FrameHeight). Its
                // dy and dx reduce to exactly the same values as for the upper Anti edge, so the
                // two Anti edges are always parallel too.
                dx = touchWindowWidth - FrameWidth - innerLeft;
                slope = (double)dy / (double)dx;
                kAntiLow = slope;
                // The intercept is solved at x = touchWindowWidth - FrameWidth: in the example 74
                // + 0.5357*1883, about 1082.7. This puts the line at about y 1043 when x = 74, the
                // second point.
                bAntiLow = FrameHeight + PathHeight - slope * (touchWindowWidth - FrameWidth);

                // where the diagonal paths meet the inner rectangle
                Point leftPoint1 = new Point(innerLeft, (int)(kDiagLow * innerLeft + bDiagLow));
                // These eight points are where the four band edges cross the sides of the inner
                // rectangle. Each is found either by evaluating y at a fixed x, or by solving x =
                // (y - b)/k at a fixed y; the int casts truncate. The divisions need the edges not
                // to be horizontal, which holds while 2*FrameHeight + PathHeight differs from
                // touchWindowHeight. Example: leftPoint1 (74, 93), topPoint1 (143, 74),
                // rightPoint1 (1846, 93), topPoint2 (1776, 74).
                Point topPoint1 = new Point((int)((innerTop - bDiagHigh) / kDiagHigh), innerTop);
                Point rightPoint1 = new Point(innerRight, (int)(kAntiLow * innerRight + bAntiLow));
                Point topPoint2 = new Point((int)((innerTop - bAntiHigh) / kAntiHigh), innerTop);
                Point leftPoint2 = new Point(innerLeft, (int)(kAntiHigh * innerLeft + bAntiHigh));
                // The remaining points in the example are leftPoint2 (74, 986) on the Anti upper
                // edge, bottomPoint1 (143, 1006) on the Anti lower edge, bottomPoint2 (1776, 1006)
                // on the Diag lower edge and rightPoint2 (1846, 986) on the Diag upper edge. The
                // polygons below pick these points up by name, so swapping one changes the shape
                // of a band or triangle.
                Point bottomPoint1 = new Point((int)((innerBottom - bAntiLow) / kAntiLow), innerBottom);
                Point bottomPoint2 = new Point((int)((innerBottom - bDiagLow) / kDiagLow), innerBottom);
                Point rightPoint2 = new Point(innerRight, (int)(kDiagHigh * innerRight + bDiagHigh));

                //CALCULATE THE CROSSING POINTS OF THE DIAGONAL PATHS
                int rotX1 = (int)(-(bDiagHigh - bAntiHigh) / (kDiagHigh - kAntiHigh));
                // Each crossing point solves k1*x + b1 = k2*x + b2, so x = -(b1 - b2)/(k1 - k2).
                // It truncates x to int and then evaluates y on the first line at that truncated
                // x. The two upper edges meet at the top apex of the small diamond where the bands
                // overlap. In the example x = 1028.5/1.0714, about 960, and y = 0.5357*960 - 2.64,
                // about 511.
                int rotY1 = (int)(kDiagHigh * rotX1 + bDiagHigh);

                // The Diag lower edge against the Anti upper edge gives the diamond's left vertex.
                // In the example x = 971.7/1.0714, about 906, and y is about 539.
                int rotX2 = (int)(-(bDiagLow - bAntiHigh) / (kDiagLow - kAntiHigh));
                int rotY2 = (int)(kDiagLow * rotX2 + bDiagLow);

                // Both lower edges meet at the diamond's bottom vertex. In the example x is about
                // 960 and y = 0.5357*960 + 54.18, about 568.
                int rotX3 = (int)(-(bDiagLow - bAntiLow) / (kDiagLow - kAntiLow));
                int rotY3 = (int)(kDiagLow * rotX3 + bDiagLow);

                // The Diag upper edge against the Anti lower edge gives the right vertex, about
                // (1013, 540) in the example. Together the four vertices outline the overlap of
                // the two bands around the window centre (960, 540).
                int rotX4 = (int)(-(bDiagHigh - bAntiLow) / (kDiagHigh - kAntiLow));
                int rotY4 = (int)(kDiagHigh * rotX4 + bDiagHigh);

                // All outlines and arrows on this screen are drawn with this pen.
                whitePen = new Pen(System.Drawing.Color.White, 3.0f);
                // blue is only an alias for the stock Brushes.Blue, used for every background fill
                // in this method.
                blue = Brushes.Blue;

                int ll, ww;
                // ll and ww are a quarter of the window width and height and set the lengths of
                // the horizontal and vertical arrows. Integer division gives 480 and 270 for a
                // 1920x1080 window.
                ll = touchWindowWidth / 4;
                ww = touchWindowHeight / 4;

                // Scratch variables for one arrow in local coordinates: a shaft from tail to tip,
                // plus two wing ends set back to nine tenths of the length. Arrow 5's values are
                // computed, rotated and copied into the tipX5-style locals. The same scratch
                // variables are then overwritten for arrow 6, so the order of the two blocks
                // matters.
                int tipX, tipY, tailX, tailY, wing1X, wing1Y, wing2X, wing2Y;
                int refX, refY, diagX, diagY, offsetX, offsetY;
                double cost, sint, angle;

                /* arrow 5, rotated along the diagonal from top left */
                offsetX = 0;
                // Arrow 5 is first laid out as a right-pointing horizontal arrow relative to the
                // window's top-left corner. Its shaft runs from x = 3*PathWidth to 3*PathWidth +
                // ll at y = 1.5*PathHeight. In the example that gives tail (111, 55) and tip (591,
                // 55), since the product 55.5 is truncated.
                offsetY = 0;
                tipX = PathWidth * 3 + ll;
                tipY = (int)(PathHeight * 1.5);
                tailX = PathWidth * 3;
                tailY = (int)(PathHeight * 1.5);
                // The wings sit at 90 percent of the shaft length, half a path above and below it.
                // With the example numbers both wings are at x = 111 + 432 = 543, at y = 37 and
                // 74.
                wing1X = PathWidth * 3 + ll * 9 / 10;
                wing1Y = (int)(PathHeight * 1.5 - PathHeight * 0.5);
                wing2X = PathWidth * 3 + ll * 9 / 10;
                wing2Y = (int)(PathHeight * 1.5 + PathHeight * 0.5);
                // refX/refY is the direction of the unrotated shaft. diagX/diagY is the direction
                // from the window's top-left corner to its bottom-right corner. The angle between
                // the two vectors is the rotation applied to every point of the arrow.
                refX = ll;
                refY = 0;
                diagX = touchWindowWidth;
                diagY = touchWindowHeight;

                // The cosine of that angle is the dot product divided by both vector lengths. The
                // products refX*diagX and refY*diagY are int arithmetic before the division
                // promotes to double, and they stay far inside int range for screen-sized values.
                // Example: 480*1920 / (480 * sqrt(1920^2 + 1080^2)) = 921600 / (480 * 2202.9),
                // about 0.8716.
                cost = (refX * diagX + refY * diagY) / (Math.Sqrt(Math.Pow((double)refX, 2) + Math.Pow((double)refY, 2)) * Math.Sqrt(Math.Pow((double)diagX, 2) + Math.Pow((double)diagY, 2)));
                // Math.Acos returns an angle between 0 and pi, so the Math.Sin result on the next
                // line is never negative. With the example cosine the angle is about 0.512 radians
                // and sint is about 0.4903. Because refY is 0, the angle follows the window's own
                // diagonal (H/W = 0.5625 in the example), not the band edges' slope of 0.5357.
                angle = Math.Acos(cost);
                sint = Math.Sin(angle);

                // Standard rotation about the origin: x' = x*cos - y*sin and y' = x*sin + y*cos.
                // With y pointing down, a positive angle turns the horizontal arrow clockwise on
                // screen, so it points down and to the right. In the example the tip (591, 55)
                // becomes (488, 337) and the tail (111, 55) becomes (69, 102). offsetX and offsetY
                // are 0 because the pivot is the top-left corner.
                int tipX5 = (int)(tipX * cost + tipY * -sint) + offsetX;
                int tipY5 = (int)(tipX * sint + tipY * cost) + offsetY;
                int tailX5 = (int)(tailX * cost + tailY * -sint) + offsetX;
                int tailY5 = (int)(tailX * sint + tailY * cost) + offsetY;
                // The wings get the same rotation, so the head stays attached to the shaft. In the
                // example wing (543, 37) maps to (455, 298) and wing (543, 74) to (436, 330), both
                // behind the tip at (488, 337).
                int wing1X5 = (int)(wing1X * cost + wing1Y * -sint) + offsetX;
                int wing1Y5 = (int)(wing1X * sint + wing1Y * cost) + offsetY;
                int wing2X5 = (int)(wing2X * cost + wing2Y * -sint) + offsetX;
                int wing2Y5 = (int)(wing2X * sint + wing2Y * cost) + offsetY;

                /* arrow 6, rotated along the diagonal from top right */
                offsetX = touchWindowWidth;
                // Arrow 6 mirrors arrow 5 about the vertical centre line. It is laid out pointing
                // left with negative local x and pivots on the top-right corner, so offsetX shifts
                // the rotated points right by touchWindowWidth.
                offsetY = 0;
                tipX = -(PathWidth * 3 + ll);
                tipY = (int)(PathHeight * 1.5);
                tailX = -(PathWidth * 3);
                tailY = (int)(PathHeight * 1.5);
                wing1X = -(PathWidth * 3 + ll * 9 / 10);
                // PathHeight*2 and PathHeight equal arrow 5's 1.5*PathHeight plus and minus
                // 0.5*PathHeight for any integer PathHeight. Both arrows therefore get the same
                // wing spread.
                wing1Y = PathHeight * 2;
                wing2X = -(PathWidth * 3 + ll * 9 / 10);
                wing2Y = PathHeight;
                // The reference vector points left along the shaft, and the diagonal runs from the
                // top-right corner to the bottom-left corner: (-1920, 1080) in the example. The
                // dot product gives the same cosine as for arrow 5, about 0.8716.
                refX = -ll;
                refY = 0;
                diagX = 0 - offsetX;
                diagY = touchWindowHeight - offsetY;

                cost = (refX * diagX + refY * diagY) / (Math.Sqrt(Math.Pow((double)refX, 2) + Math.Pow((double)refY, 2)) * Math.Sqrt(Math.Pow((double)diagX, 2) + Math.Pow((double)diagY, 2)));
                angle = Math.Acos(cost);
                // Negating the angle turns the left-pointing arrow counter-clockwise on screen, so
                // it heads down and to the left. In the example sin(-a) is -0.4903. cos(-a) equals
                // cos(a), so recomputing cost leaves its value unchanged.
                sint = Math.Sin(-angle);
                cost = Math.Cos(-angle);

                // Same rotation as for arrow 5, then offsetX is added. The int cast truncates
                // toward zero for negative values too, so every rotated x is the exact mirror of
                // arrow 5's. The tip (-591, 55) rotates to -488.1, is cut to -488 and lands at
                // 1920 - 488 = 1432, with y 337. The tail lands at (1851, 102).
                int tipX6 = (int)(tipX * cost + tipY * -sint) + offsetX;
                int tipY6 = (int)(tipX * sint + tipY * cost) + offsetY;
                int tailX6 = (int)(tailX * cost + tailY * -sint) + offsetX;
                int tailY6 = (int)(tailX * sint + tailY * cost) + offsetY;
                // The wings land at (1484, 330) and (1465, 298) in the example, mirrors of arrow
                // 5's wings, with wing1 here matching arrow 5's wing2.
                int wing1X6 = (int)(wing1X * cost + wing1Y * -sint) + offsetX;
                int wing1Y6 = (int)(wing1X * sint + wing1Y * cost) + offsetY;
                int wing2X6 = (int)(wing2X * cost + wing2Y * -sint) + offsetX;
                int wing2Y6 = (int)(wing2X * sint + wing2Y * cost) + offsetY;

                // The label size comes from integer division before the float cast: PathWidth 37
                // gives 37*2/3 = 24, which this Font constructor measures in points. A PathWidth
                // of 1 or less gives a size of 0 or below, which the Font constructor rejects with
                // an ArgumentException.
                font = new System.Drawing.Font("Arial", (float)(PathWidth * 2 / 3));
                // With both alignments centred, each DrawString below puts its digit in the middle
                // of the rectangle it is given. The rectangle positions therefore decide where
                // each label appears.
                stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                // DrawString fills glyphs with a Brush, so a white SolidBrush is created for the
                // labels. It is disposed at the end together with the font and the format.
                brush = new SolidBrush(System.Drawing.Color.White);

                // TransPen draws the dashed guide lines along the current path. Pen DashPattern
                // entries are multiples of the pen width, so { 4, 2 } with width 3 gives 12-pixel
                // dashes and 6-pixel gaps.
                TransPen = new Pen(System.Drawing.Color.White, 3.0f);
                float[] DashValues = new float[] { 4, 2 };
                TransPen.DashPattern = DashValues;

                // Together the four triangles cover the inner rectangle except for the X formed by
                // the two bands. Each triangle has two points on one side of the rectangle and its
                // apex at the diamond vertex facing that side. In the example the top triangle is
                // (143, 74), (1776, 74), (960, 511).
                Point[] topTriangle = new Point[3] { topPoint1, topPoint2, new Point(rotX1, rotY1) };
                Point[] rightTriangle = new Point[3] { rightPoint1, rightPoint2, new Point(rotX4, rotY4) };
                Point[] bottomTriangle = new Point[3] { bottomPoint2, bottomPoint1, new Point(rotX3, rotY3) };
                Point[] leftTriangle = new Point[3] { leftPoint2, leftPoint1, new Point(rotX2, rotY2) };

                // Each bar is one full straight side of the ring, including both corner cells, so
                // neighbouring bars overlap in the corners. In the example topBar covers x 37 to
                // 1883 and y 37 to 74, and rightBar covers x 1846 to 1883 and y 37 to 1043.
                Point[] topBar = new Point[4] { new Point(FrameWidth, FrameHeight), new Point(touchWindowWidth - FrameWidth, FrameHeight), new Point(touchWindowWidth - FrameWidth, innerTop), new Point(FrameWidth, innerTop) };
                Point[] rightBar = new Point[4] { new Point(innerRight, FrameHeight), new Point(touchWindowWidth - FrameWidth, FrameHeight), new Point(touchWindowWidth - FrameWidth, touchWindowHeight - FrameHeight), new Point(innerRight, touchWindowHeight - FrameHeight) };
                Point[] leftBar = new Point[4] { new Point(FrameWidth, FrameHeight), new Point(innerLeft, FrameHeight), new Point(innerLeft, touchWindowHeight - FrameHeight), new Point(FrameWidth, touchWindowHeight - FrameHeight) };
                Point[] bottomBar = new Point[4] { new Point(FrameWidth, innerBottom), new Point(touchWindowWidth - FrameWidth, innerBottom), new Point(touchWindowWidth - FrameWidth, touchWindowHeight - FrameHeight), new Point(FrameWidth, touchWindowHeight - FrameHeight) };
                // The diagonal band as a hexagon, walked around its outline. It goes from the
                // inner top-left corner along the upper edge's hits on the top and right sides, to
                // the inner bottom-right corner, then back along the lower edge's hits. In the
                // example: (74, 74), (143, 74), (1846, 986), (1846, 1006), (1776, 1006), (74, 93).
                // It spans only the inner rectangle; its end cells belong to the bars.
                Point[] diagonalBar = new Point[6] { new Point(innerLeft, innerTop), topPoint1, rightPoint2, new Point(innerRight, innerBottom), bottomPoint2, leftPoint1 };
                // Mirror image for the anti-diagonal band, from the inner top-right corner to the
                // inner bottom-left corner. In the example: (1776, 74), (1846, 74), (1846, 93),
                // (143, 1006), (74, 1006), (74, 986).
                Point[] antiDiagonalBar = new Point[6] { topPoint2, new Point(innerRight, innerTop), rightPoint1, bottomPoint1, new Point(innerLeft, innerBottom), leftPoint2 };

                // Each box is a ring corner cell shrunk by 5 pixels on every side; with a 37-pixel
                // path it is 27 pixels square. A PathWidth or PathHeight of 10 or less makes
                // opposite sides meet or cross. Only three corners get a box; the bottom-right
                // cell is never marked in this block.
                Point[] topRightBox = new Point[4] { new Point(innerRight + 5, FrameHeight + 5), new Point(touchWindowWidth - FrameWidth - 5, FrameHeight + 5), new Point(touchWindowWidth - FrameWidth - 5, innerTop - 5), new Point(innerRight + 5, innerTop - 5) };
                Point[] topLeftBox = new Point[4] { new Point(FrameWidth + 5, FrameHeight + 5), new Point(innerLeft - 5, FrameHeight + 5), new Point(innerLeft - 5, innerTop - 5), new Point(FrameWidth + 5, innerTop - 5) };
                Point[] bottomLeftBox = new Point[4] { new Point(FrameWidth + 5, innerBottom + 5), new Point(innerLeft - 5, innerBottom + 5), new Point(innerLeft - 5, touchWindowHeight - FrameHeight - 5), new Point(FrameWidth + 5, touchWindowHeight - FrameHeight - 5) };

                // The four margin strips. backgroundTop is a trapezoid whose lower-left corner is
                // at (FrameWidth, FrameHeight) rather than (0, FrameHeight). backgroundLeft covers
                // the missing triangle, so together the strips paint the whole margin.
                Point[] backgroundTop = new Point[4] { new Point(0, 0), new Point(touchWindowWidth, 0), new Point(touchWindowWidth, FrameHeight), new Point(FrameWidth, FrameHeight) }; // for background
                Point[] backgroundRight = new Point[4] { new Point(touchWindowWidth - FrameWidth, 0), new Point(touchWindowWidth, 0), new Point(touchWindowWidth, touchWindowHeight), new Point(touchWindowWidth - FrameWidth, touchWindowHeight) }; // for background
                Point[] backgroundLeft = new Point[4] { new Point(0, 0), new Point(FrameWidth, 0), new Point(FrameWidth, touchWindowHeight), new Point(0, touchWindowHeight) }; // for background
                Point[] backgroundBottom = new Point[4] { new Point(0, touchWindowHeight - FrameHeight), new Point(touchWindowWidth, touchWindowHeight - FrameHeight), new Point(touchWindowWidth, touchWindowHeight), new Point(0, touchWindowHeight) }; // for background

                // TestType 0 runs six paths in Stage order, as each stage's start box and guide
                // show. They are: 0 the top bar left to right, 1 the right bar downward, 2 the
                // left bar downward, 3 the bottom bar left to right, 4 the diagonal from top left,
                // 5 the anti-diagonal from top right. With Pass true, stage k repaints the layout
                // with paths 0 to k-1 green and marks path k; with Pass false, path k is painted
                // red.
                if (TestType == 0)
                {
                    // A Stage outside 0 to 5 matches no case, so nothing is drawn. Every object
                    // created above is still disposed at the end.
                    switch (Stage)
                    {
                        case 0:
                            if (Pass)
                            {
                                // Failure branches never call Clear. Here Color.Empty, whose ARGB
                                // value is zero, is written to every pixel before the whole layout
                                // is painted again.
                                trackedTouchesGfx.Clear(System.Drawing.Color.Empty);

                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                // The triangles go on after the margin strips. Only the ring and
                                // the two bands are left at the cleared colour.
                                trackedTouchesGfx.FillPolygon(blue, topTriangle);
                                trackedTouchesGfx.FillPolygon(blue, rightTriangle);
                                trackedTouchesGfx.FillPolygon(blue, bottomTriangle);
                                trackedTouchesGfx.FillPolygon(blue, leftTriangle);

                                // Four white lines outline the top-left start box, 5 pixels inside
                                // the corner cell. In this Pass branch the box is not filled black
                                // first, unlike in the failure branch and in stages 1 to 5.
                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);

                                // The dashed guide follows the middle of the top bar for one
                                // finger, and the lines at one third and two thirds of its height
                                // for two fingers. Any other m_NbOfFingerTest value draws no
                                // guide. In the example the line runs from the centre of the
                                // top-left cell, (55, 55), to the centre of the top-right cell,
                                // (1865, 55).
                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight / 2, touchWindowWidth - (FrameWidth + PathWidth / 2), FrameHeight + PathHeight / 2);
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight / 3, touchWindowWidth - (FrameWidth + PathWidth / 2), FrameHeight + PathHeight / 3);
                                    // These use integer thirds: with PathHeight 37 the two lines
                                    // sit at y = 37 + 12 = 49 and 37 + 24 = 61, 12 pixels apart.
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight * 2 / 3, touchWindowWidth - (FrameWidth + PathWidth / 2), FrameHeight + PathHeight * 2 / 3);
                                }

                                /* draw the arrows */
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                // Arrow 1 points right, half a path below the top bar. In the
                                // example its shaft runs from (640, 92) to (1120, 92), and its
                                // wings go back to x = 640 + 432 = 1072 at y 74 and 111, which are
                                // innerTop and one path further down.
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                // The label box is one path square, at x = 960 - 18 = 942 and y =
                                // 37 + 185/3 = 98. The centred digit therefore sits just below the
                                // shaft, near the horizontal centre of the window.
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                // Arrow 2 points down, half a path to the left of the right bar.
                                // It sits at x = 1920 - 92.5, truncated to 1827, and runs from y
                                // 360 to 630. Its wings reach half a path to either side, to x
                                // 1846 and 1809, at y = 360 + 243 = 603.
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                // Label 2 is placed one path further left of the shaft, at x =
                                // 1920 - 129.5 = 1790.5. It is centred vertically on the window at
                                // y = 540 - 18 = 522.
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                // Arrow 3 mirrors arrow 2 beside the left bar, at x = 37 + 55.5,
                                // truncated to 92, and also points down. Its wings end at
                                // FrameWidth + PathWidth and FrameWidth + 2*PathWidth, which are
                                // 74 and 111.
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                // Label 3 sits right of its shaft at x = 37 + 185/3 = 98. Like
                                // label 2, it is centred on the window's vertical middle.
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                // Arrow 4 points right along the inner side of the bottom bar, at
                                // y = 1080 - 92.5, truncated to 987. It has the same x span as
                                // arrow 1, and its wings go back to y 1006 and 969, which are
                                // innerBottom and one path higher.
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                // Label 4 sits one path above arrow 4's shaft, at y = 1080 - 129.5
                                // = 950.5.
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                // Arrows 5 and 6 were rotated in advance. Drawing one is just
                                // three lines, from the tail and from each wing to the shared tip.
                                trackedTouchesGfx.DrawLine(whitePen, tailX5, tailY5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X5, wing1Y5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X5, wing2Y5, tipX5, tipY5);
                                // Label 5 is placed at the shaft midpoint but shifted one path
                                // width to the left: (278 - 37, 219) = (241, 219) in the example.
                                // Label 6 below uses the midpoint without that shift.
                                rect = new RectangleF((tailX5 + tipX5) / 2 - PathWidth, (tailY5 + tipY5) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("5", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX6, tailY6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X6, wing1Y6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X6, wing2Y6, tipX6, tipY6);
                                // Label 6 sits at the midpoint of arrow 6: ((1851 + 1432) / 2,
                                // (102 + 337) / 2) = (1641, 219) in the example.
                                rect = new RectangleF((tailX6 + tipX6) / 2, (tailY6 + tipY6) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("6", font, brush, rect, stringFormat);

                                // Each Pass branch of TestType 0 and 1 ends by passing the fixed
                                // value 300 to Module1.Sleep, after all drawing for the step is
                                // done.
                                Module1.Sleep(300);
                            }
                            else
                            {
                                // The failure branch paints the top bar red over whatever the
                                // surface already holds. It then draws the black start box and its
                                // outline on top, because the red fill covers the top-left cell
                                // the box sits in.
                                trackedTouchesGfx.FillPolygon(Brushes.Red, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);
                                // The (uint) cast runs in the default unchecked context, so a
                                // negative m_RedBarDelayTime would wrap to a very large value.
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }
                            break;

                        case 1:
                            if (Pass)
                            {
                                // Stages 1 to 5 repeat the stage 0 layout. Unlike stage 0, they
                                // draw all arrows and labels before the green bars and leave the
                                // finger guide for last.
                                trackedTouchesGfx.Clear(System.Drawing.Color.Empty);
                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                trackedTouchesGfx.FillPolygon(blue, topTriangle);
                                trackedTouchesGfx.FillPolygon(blue, rightTriangle);
                                trackedTouchesGfx.FillPolygon(blue, bottomTriangle);
                                trackedTouchesGfx.FillPolygon(blue, leftTriangle);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX5, tailY5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X5, wing1Y5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X5, wing2Y5, tipX5, tipY5);
                                rect = new RectangleF((tailX5 + tipX5) / 2 - PathWidth, (tailY5 + tipY5) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("5", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX6, tailY6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X6, wing1Y6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X6, wing2Y6, tipX6, tipY6);
                                rect = new RectangleF((tailX6 + tipX6) / 2, (tailY6 + tipY6) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("6", font, brush, rect, stringFormat);

                                // Green goes on after the arrows, so any arrow or label pixels
                                // inside a finished bar are covered. The black box comes after the
                                // green because topRightBox lies inside the top bar's right corner
                                // cell and would otherwise be painted over.
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topRightBox);

                                // The outline traces the box edges exactly. In the example x runs
                                // from 1920 - 74 + 5 = 1851 to 1920 - 37 - 5 = 1878, and y from 42
                                // to 69.
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5);

                                // Guide for the right bar: a vertical line at the bar's centre, x
                                // = 1920 - 37 - 18 = 1865, from y 55 down to 1080 - 55 = 1025.
                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - FrameWidth - PathWidth / 2, FrameHeight + PathHeight / 2, touchWindowWidth - FrameWidth - PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - (FrameWidth + PathWidth / 3), FrameHeight + PathHeight / 2, touchWindowWidth - (FrameWidth + PathWidth / 3), touchWindowHeight - (FrameHeight + PathHeight / 2));
                                    // The two-finger lines sit PathWidth/3 and PathWidth*2/3 in
                                    // from the bar's outer side. In the example that is x = 1920 -
                                    // 49 = 1871 and 1920 - 61 = 1859.
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - (FrameWidth + PathWidth * 2 / 3), FrameHeight + PathHeight / 2, touchWindowWidth - (FrameWidth + PathWidth * 2 / 3), touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }

                                Module1.Sleep(300);
                            }
                            else
                            {
                                // A failure on stage 1 paints the right bar red without clearing.
                                // It then draws the top-right start box over it, since the right
                                // bar also contains that corner cell.
                                trackedTouchesGfx.FillPolygon(Brushes.Red, rightBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topRightBox);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }

                            break;

                        case 2:
                            if (Pass)
                            {
                                trackedTouchesGfx.Clear(System.Drawing.Color.Empty);

                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                trackedTouchesGfx.FillPolygon(blue, topTriangle);
                                trackedTouchesGfx.FillPolygon(blue, rightTriangle);
                                trackedTouchesGfx.FillPolygon(blue, bottomTriangle);
                                trackedTouchesGfx.FillPolygon(blue, leftTriangle);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX5, tailY5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X5, wing1Y5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X5, wing2Y5, tipX5, tipY5);
                                rect = new RectangleF((tailX5 + tipX5) / 2 - PathWidth, (tailY5 + tipY5) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("5", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX6, tailY6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X6, wing1Y6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X6, wing2Y6, tipX6, tipY6);
                                rect = new RectangleF((tailX6 + tipX6) / 2, (tailY6 + tipY6) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("6", font, brush, rect, stringFormat);

                                // By stage 2 the top and right bars are green. The start box
                                // returns to the top-left cell, which lies inside the green top
                                // bar, so it is drawn after the green fills.
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, rightBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);

                                // Left bar guide at x = 37 + 18 = 55, from y 55 to 1025. The
                                // two-finger pair sits at x = 49 and x = 61.
                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight / 2, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 3, FrameHeight + PathHeight / 2, FrameWidth + PathWidth / 3, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth * 2 / 3, FrameHeight + PathHeight / 2, FrameWidth + PathWidth * 2 / 3, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }

                                Module1.Sleep(300);
                            }
                            else
                            {
                                // A failure on stage 2 paints the left bar red. The top-left box
                                // is drawn afterwards because the left bar includes the top-left
                                // corner cell.
                                trackedTouchesGfx.FillPolygon(Brushes.Red, leftBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }

                            break;

                        case 3:
                            if (Pass)
                            {
                                trackedTouchesGfx.Clear(System.Drawing.Color.Empty);

                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                trackedTouchesGfx.FillPolygon(blue, topTriangle);
                                trackedTouchesGfx.FillPolygon(blue, rightTriangle);
                                trackedTouchesGfx.FillPolygon(blue, bottomTriangle);
                                trackedTouchesGfx.FillPolygon(blue, leftTriangle);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX5, tailY5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X5, wing1Y5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X5, wing2Y5, tipX5, tipY5);
                                rect = new RectangleF((tailX5 + tipX5) / 2 - PathWidth, (tailY5 + tipY5) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("5", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX6, tailY6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X6, wing1Y6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X6, wing2Y6, tipX6, tipY6);
                                rect = new RectangleF((tailX6 + tipX6) / 2, (tailY6 + tipY6) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("6", font, brush, rect, stringFormat);

                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, rightBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, leftBar);
                                // With three bars green, the start box moves to the bottom-left
                                // cell. That cell lies inside both the green left bar and the
                                // bottom bar, so the box is filled after the green bars.
                                trackedTouchesGfx.FillPolygon(Brushes.Black, bottomLeftBox);

                                // Box outline at the bottom-left cell. In the example x runs from
                                // 42 to 69 and y from 1080 - 74 + 5 = 1011 to 1080 - 37 - 5 =
                                // 1038.
                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, touchWindowHeight - (FrameHeight + PathHeight) + 5, FrameWidth + PathWidth - 5, touchWindowHeight - (FrameHeight + PathHeight) + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, touchWindowHeight - (FrameHeight + PathHeight) + 5, FrameWidth + PathWidth - 5, touchWindowHeight - FrameHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, touchWindowHeight - FrameHeight - 5, FrameWidth + 5, touchWindowHeight - FrameHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, touchWindowHeight - FrameHeight - 5, FrameWidth + 5, touchWindowHeight - (FrameHeight + PathHeight) + 5);

                                // Bottom bar guide along y = 1080 - 55 = 1025, from x 55 to 1865.
                                // The two-finger pair is at y = 1080 - 49 = 1031 and 1080 - 61 =
                                // 1019.
                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 2), touchWindowWidth - (FrameWidth + PathWidth / 2), touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 3), touchWindowWidth - (FrameWidth + PathWidth / 2), touchWindowHeight - (FrameHeight + PathHeight / 3));
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight * 2 / 3), touchWindowWidth - (FrameWidth + PathWidth / 2), touchWindowHeight - (FrameHeight + PathHeight * 2 / 3));
                                }

                                Module1.Sleep(300);
                            }
                            else
                            {
                                // A failure on stage 3 paints the bottom bar red and draws the
                                // bottom-left box on top of it.
                                trackedTouchesGfx.FillPolygon(Brushes.Red, bottomBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, bottomLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, touchWindowHeight - (FrameHeight + PathHeight) + 5, FrameWidth + PathWidth - 5, touchWindowHeight - (FrameHeight + PathHeight) + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, touchWindowHeight - (FrameHeight + PathHeight) + 5, FrameWidth + PathWidth - 5, touchWindowHeight - FrameHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, touchWindowHeight - FrameHeight - 5, FrameWidth + 5, touchWindowHeight - FrameHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, touchWindowHeight - FrameHeight - 5, FrameWidth + 5, touchWindowHeight - (FrameHeight + PathHeight) + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }

                            break;

                        case 4:
                            if (Pass)
                            {
                                trackedTouchesGfx.Clear(System.Drawing.Color.Empty);

                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                trackedTouchesGfx.FillPolygon(blue, topTriangle);
                                trackedTouchesGfx.FillPolygon(blue, rightTriangle);
                                trackedTouchesGfx.FillPolygon(blue, bottomTriangle);
                                trackedTouchesGfx.FillPolygon(blue, leftTriangle);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX5, tailY5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X5, wing1Y5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X5, wing2Y5, tipX5, tipY5);
                                rect = new RectangleF((tailX5 + tipX5) / 2 - PathWidth, (tailY5 + tipY5) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("5", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX6, tailY6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X6, wing1Y6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X6, wing2Y6, tipX6, tipY6);
                                rect = new RectangleF((tailX6 + tipX6) / 2, (tailY6 + tipY6) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("6", font, brush, rect, stringFormat);

                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, rightBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, leftBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, bottomBar);
                                // At stage 4 the whole ring is green, and the next path is the
                                // diagonal band, which begins at the top-left corner cell. The
                                // top-left box is therefore drawn on top of the green top bar.
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);

                                // The one-finger guide runs between the centres of the top-left
                                // and bottom-right corner cells: (55, 55) to (1865, 1025) in the
                                // example. At x 960 it passes y 540, midway between the two Diag
                                // edges.
                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight / 2, touchWindowWidth - (FrameWidth + PathWidth / 2), touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 3, FrameHeight + PathHeight * 2 / 3, touchWindowWidth - (FrameWidth + PathWidth * 2 / 3), touchWindowHeight - (FrameHeight + PathHeight / 3));
                                    // The two-finger guides are shifted about a third of a path to
                                    // either side of the centre line. In the example they run from
                                    // (49, 61) to (1859, 1031) and from (61, 49) to (1871, 1019).
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth * 2 / 3, FrameHeight + PathHeight / 3, touchWindowWidth - (FrameWidth + PathWidth / 3), touchWindowHeight - (FrameHeight + PathHeight * 2 / 3));
                                }

                                Module1.Sleep(300);
                            }
                            else
                            {
                                // A failure on stage 4 repaints the top bar green, fills the
                                // diagonal band red and draws the top-left box on top. The other
                                // bars are not repainted here.
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Red, diagonalBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }

                            break;

                        case 5:
                            if (Pass)
                            {
                                trackedTouchesGfx.Clear(System.Drawing.Color.Empty);

                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                trackedTouchesGfx.FillPolygon(blue, topTriangle);
                                trackedTouchesGfx.FillPolygon(blue, rightTriangle);
                                trackedTouchesGfx.FillPolygon(blue, bottomTriangle);
                                trackedTouchesGfx.FillPolygon(blue, leftTriangle);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX5, tailY5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X5, wing1Y5, tipX5, tipY5);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X5, wing2Y5, tipX5, tipY5);
                                rect = new RectangleF((tailX5 + tipX5) / 2 - PathWidth, (tailY5 + tipY5) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("5", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, tailX6, tailY6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing1X6, wing1Y6, tipX6, tipY6);
                                trackedTouchesGfx.DrawLine(whitePen, wing2X6, wing2Y6, tipX6, tipY6);
                                rect = new RectangleF((tailX6 + tipX6) / 2, (tailY6 + tipY6) / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("6", font, brush, rect, stringFormat);

                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, rightBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, leftBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, bottomBar);
                                // At stage 5 the ring and the diagonal band are green. Next is the
                                // anti-diagonal, which starts in the top-right cell.
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, diagonalBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, bottomBar);

                                // The top-right box is the last fill, because its corner cell
                                // belongs to both the green top bar and the green right bar.
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topRightBox);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5);

                                // One-finger guide from the top-right cell centre (1865, 55) to
                                // the bottom-left cell centre (55, 1025) in the example.
                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - FrameWidth - PathWidth / 2, FrameHeight + PathHeight / 2, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - (FrameWidth + PathWidth / 3), FrameHeight + PathHeight * 2 / 3, FrameWidth + PathWidth * 2 / 3, touchWindowHeight - (FrameHeight + PathHeight / 3));
                                    // Two-finger pair for the anti-diagonal: (1871, 61) to (61,
                                    // 1031), and (1859, 49) to (49, 1019), in the example.
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - (FrameWidth + PathWidth * 2 / 3), FrameHeight + PathHeight / 3, FrameWidth + PathWidth / 3, touchWindowHeight - (FrameHeight + PathHeight * 2 / 3));
                                }

                                Module1.Sleep(300);
                            }
                            else
                            {
                                // A failure on stage 5 repaints the top bar green, fills the
                                // anti-diagonal band red and draws the top-right box on top. The
                                // diagonal band is not repainted here.
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Red, antiDiagonalBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topRightBox);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }

                            break;
                    }
                }
                else if (TestType == 1)
                {
                    // TestType 1 has only the four ring paths: stages 0 to 3, in the same order as
                    // TestType 0. It never draws the bands, the triangles, or arrows 5 and 6. Only
                    // stage 0 clears on Pass; stages 1 to 3 paint the margin, the inner rectangle
                    // and the green bars directly over the existing content.
                    switch (Stage)
                    {
                        case 0:
                            if (Pass)
                            {
                                trackedTouchesGfx.Clear(System.Drawing.Color.Empty);

                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                // The whole inner rectangle is filled with one blue polygon, since
                                // there are no bands to leave unpainted.
                                trackedTouchesGfx.FillPolygon(blue, FrameCoordinate);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);

                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight / 2, touchWindowWidth - (FrameWidth + PathWidth / 2), FrameHeight + PathHeight / 2);
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight / 3, touchWindowWidth - (FrameWidth + PathWidth / 2), FrameHeight + PathHeight / 3);
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight * 2 / 3, touchWindowWidth - (FrameWidth + PathWidth / 2), FrameHeight + PathHeight * 2 / 3);
                                }

                                // In TestType 1 the four straight arrows and their labels come
                                // after the start box and guide, drawn over the blue inner
                                // rectangle.
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                Module1.Sleep(300);
                            }
                            else
                            {
                                // Failure handling matches TestType 0 stage 0: a red top bar, the
                                // black top-left box with its outline, and m_RedBarDelayTime
                                // passed to Module1.Sleep.
                                trackedTouchesGfx.FillPolygon(Brushes.Red, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }
                            break;

                        case 1:
                            // Unlike stage 0, there is no Clear here. The margin and inner
                            // rectangle are filled again over the existing content, and the green
                            // top bar and top-right box are painted before the guide and arrows.
                            if (Pass)
                            {
                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                trackedTouchesGfx.FillPolygon(blue, FrameCoordinate);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topRightBox);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5);

                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - FrameWidth - PathWidth / 2, FrameHeight + PathHeight / 2, touchWindowWidth - FrameWidth - PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - (FrameWidth + PathWidth / 3), FrameHeight + PathHeight / 2, touchWindowWidth - (FrameWidth + PathWidth / 3), touchWindowHeight - (FrameHeight + PathHeight / 2));
                                    trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - (FrameWidth + PathWidth * 2 / 3), FrameHeight + PathHeight / 2, touchWindowWidth - (FrameWidth + PathWidth * 2 / 3), touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                Module1.Sleep(300);
                            }
                            else
                            {
                                trackedTouchesGfx.FillPolygon(Brushes.Red, rightBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topRightBox);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + 5, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + PathHeight - 5, touchWindowWidth - FrameWidth - PathWidth + 5, FrameHeight + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }

                            break;

                        case 2:
                            // Stage 2 of TestType 1, again without clearing. The top and right
                            // bars are green, and the top-left box marks the start of the left
                            // bar.
                            if (Pass)
                            {
                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                trackedTouchesGfx.FillPolygon(blue, FrameCoordinate);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, rightBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);

                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, FrameHeight + PathHeight / 2, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 3, FrameHeight + PathHeight / 2, FrameWidth + PathWidth / 3, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth * 2 / 3, FrameHeight + PathHeight / 2, FrameWidth + PathWidth * 2 / 3, touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                Module1.Sleep(300);
                            }
                            else
                            {
                                trackedTouchesGfx.FillPolygon(Brushes.Red, leftBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + 5, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + PathHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, FrameHeight + PathHeight - 5, FrameWidth + 5, FrameHeight + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }

                            break;

                        case 3:
                            // Stage 3 of TestType 1: three bars are green, and the bottom-left box
                            // marks the start of the bottom bar, the last path of this test type.
                            if (Pass)
                            {
                                // draw background if it is current test
                                trackedTouchesGfx.FillPolygon(blue, backgroundTop);
                                trackedTouchesGfx.FillPolygon(blue, backgroundRight);
                                trackedTouchesGfx.FillPolygon(blue, backgroundBottom);
                                trackedTouchesGfx.FillPolygon(blue, backgroundLeft);
                                trackedTouchesGfx.FillPolygon(blue, FrameCoordinate);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, topBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, rightBar);
                                trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, leftBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, bottomLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, touchWindowHeight - (FrameHeight + PathHeight) + 5, FrameWidth + PathWidth - 5, touchWindowHeight - (FrameHeight + PathHeight) + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, touchWindowHeight - (FrameHeight + PathHeight) + 5, FrameWidth + PathWidth - 5, touchWindowHeight - FrameHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, touchWindowHeight - FrameHeight - 5, FrameWidth + 5, touchWindowHeight - FrameHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, touchWindowHeight - FrameHeight - 5, FrameWidth + 5, touchWindowHeight - (FrameHeight + PathHeight) + 5);

                                if (m_NbOfFingerTest == 1)
                                {
                                    /* single finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 2), touchWindowWidth - (FrameWidth + PathWidth / 2), touchWindowHeight - (FrameHeight + PathHeight / 2));
                                }
                                else if (m_NbOfFingerTest == 2)
                                {
                                    /* double finger test*/
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight / 3), touchWindowWidth - (FrameWidth + PathWidth / 2), touchWindowHeight - (FrameHeight + PathHeight / 3));
                                    trackedTouchesGfx.DrawLine(TransPen, FrameWidth + PathWidth / 2, touchWindowHeight - (FrameHeight + PathHeight * 2 / 3), touchWindowWidth - (FrameWidth + PathWidth / 2), touchWindowHeight - (FrameHeight + PathHeight * 2 / 3));
                                }

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight);
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(FrameHeight + PathHeight * 1.5), touchWindowWidth / 3 + ll * 9 / 10, FrameHeight + PathHeight * 2);
                                RectangleF rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, FrameHeight + PathHeight * (5) / 3, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("1", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) + PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth)), touchWindowHeight / 3 + ww, (int)(touchWindowWidth - (FrameWidth + 1.5 * PathWidth) - PathWidth * 0.5), touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF((float)(touchWindowWidth - (FrameWidth + PathWidth * 2.5)), touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("2", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth, touchWindowHeight / 3 + ww * 9 / 10);
                                trackedTouchesGfx.DrawLine(whitePen, (int)(FrameWidth + PathWidth * 1.5), touchWindowHeight / 3 + ww, FrameWidth + PathWidth * 2, touchWindowHeight / 3 + ww * 9 / 10);
                                rect = new RectangleF(FrameWidth + PathWidth * (5) / 3, touchWindowHeight / 2 - PathHeight / 2, PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("3", font, brush, rect, stringFormat);

                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight));
                                trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth / 3 + ll, (int)(touchWindowHeight - (FrameHeight + PathHeight * 1.5)), touchWindowWidth / 3 + ll * 9 / 10, touchWindowHeight - (FrameHeight + PathHeight * 2));
                                rect = new RectangleF(touchWindowWidth / 2 - PathWidth / 2, (float)(touchWindowHeight - (FrameHeight + PathHeight * 2.5)), PathWidth, PathHeight);
                                trackedTouchesGfx.DrawString("4", font, brush, rect, stringFormat);

                                Module1.Sleep(300);
                            }
                            else
                            {
                                // A failure on the bottom bar paints it red and draws the
                                // bottom-left box over it, as in TestType 0.
                                trackedTouchesGfx.FillPolygon(Brushes.Red, bottomBar);
                                trackedTouchesGfx.FillPolygon(Brushes.Black, bottomLeftBox);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, touchWindowHeight - (FrameHeight + PathHeight) + 5, FrameWidth + PathWidth - 5, touchWindowHeight - (FrameHeight + PathHeight) + 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, touchWindowHeight - (FrameHeight + PathHeight) + 5, FrameWidth + PathWidth - 5, touchWindowHeight - FrameHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + PathWidth - 5, touchWindowHeight - FrameHeight - 5, FrameWidth + 5, touchWindowHeight - FrameHeight - 5);

                                trackedTouchesGfx.DrawLine(whitePen, FrameWidth + 5, touchWindowHeight - FrameHeight - 5, FrameWidth + 5, touchWindowHeight - (FrameHeight + PathHeight) + 5);
                                Module1.Sleep((uint)m_RedBarDelayTime);
                            }

                            break;
                    }
                }
            }
            else if (TestType == 2)
            {
                // TestType 2 has no ring and no inner rectangle. Its two bands run between the
                // window corners and are as thick as the frame margin, so PathWidth and PathHeight
                // are not used here. The line parameters are recomputed from the window corners
                // and FrameWidth/FrameHeight alone.
                double kDiagLow = 0;
                double bDiagLow = 0;
                double kDiagHigh = 0;
                double bDiagHigh = 0;
                double kAntiHigh = 0;
                double bAntiHigh = 0;
                double kAntiLow = 0;
                double bAntiLow = 0;

                int dy = 0;
                int dx = 0;

                // lower edge of the path from top left corner to bottom right corner
                dy = FrameHeight - touchWindowHeight;
                // Lower Diag edge, through (0, FrameHeight) and (touchWindowWidth - FrameWidth,
                // touchWindowHeight), so the intercept is simply FrameHeight. With a 1920x1080
                // window and a 37 frame, dy = -1043 and dx = -1883, a slope of about 0.5539.
                dx = 0 - (touchWindowWidth - FrameWidth);
                kDiagLow = (double)dy / (double)dx;
                bDiagLow = FrameHeight;

                // upper edge of the path from top left corner to bottom right corner
                dy = 0 - (touchWindowHeight - FrameHeight);
                dx = FrameWidth - touchWindowWidth;
                kDiagHigh = (double)dy / (double)dx;
                // Upper Diag edge, through (FrameWidth, 0) and (touchWindowWidth,
                // touchWindowHeight - FrameHeight). Solving at y = 0 gives b = -k*FrameWidth,
                // about -20.5 in the example.
                bDiagHigh = 0 - kDiagHigh * FrameWidth;

                // upper edge of the path from top right corner to bottom left corner
                dy = 0 - (touchWindowHeight - FrameHeight);
                dx = touchWindowWidth - FrameWidth;
                kAntiHigh = (double)dy / (double)dx;
                // Upper Anti edge, through (touchWindowWidth - FrameWidth, 0) and (0,
                // touchWindowHeight - FrameHeight). Here b = -k*(touchWindowWidth - FrameWidth),
                // about 1043, which is the line's y at x = 0.
                bAntiHigh = 0 - kAntiHigh * (touchWindowWidth - FrameWidth);

                // lower edge of the path from top right corner to bottom left corner
                dy = FrameHeight - touchWindowHeight;
                dx = touchWindowWidth - FrameWidth;
                kAntiLow = (double)dy / (double)dx;
                // Lower Anti edge, through (touchWindowWidth, FrameHeight) and (FrameWidth,
                // touchWindowHeight). In the example b = 37 + 0.5539*1920, about 1100.5, so at x =
                // 37 the line gives 1080.
                bAntiLow = FrameHeight - kAntiLow * touchWindowWidth;

                //CALCULATE THE CROSSING POINTS OF THE DIAGONAL PATHS
                int rotX1 = (int)(-(bDiagHigh - bAntiHigh) / (kDiagHigh - kAntiHigh));
                // Same crossing formula as in the ring layout. In the example the top apex is near
                // (960, 511), the left vertex about (908, 539), the bottom vertex near (960, 568)
                // and the right vertex about (1011, 539).
                int rotY1 = (int)(kDiagHigh * rotX1 + bDiagHigh);

                int rotX2 = (int)(-(bDiagLow - bAntiHigh) / (kDiagLow - kAntiHigh));
                int rotY2 = (int)(kDiagLow * rotX2 + bDiagLow);

                int rotX3 = (int)(-(bDiagLow - bAntiLow) / (kDiagLow - kAntiLow));
                int rotY3 = (int)(kDiagLow * rotX3 + bDiagLow);

                int rotX4 = (int)(-(bDiagHigh - bAntiLow) / (kDiagHigh - kAntiLow));
                int rotY4 = (int)(kDiagHigh * rotX4 + bDiagHigh);

                // Only the two pens are created in this block. font, stringFormat and brush stay
                // null because no labels are drawn.
                whitePen = new Pen(System.Drawing.Color.White, 3.0f);
                blue = Brushes.Blue;

                TransPen = new Pen(System.Drawing.Color.White, 3.0f);
                float[] DashValues = new float[] { 4, 2 };
                TransPen.DashPattern = DashValues;

                // These triangles reach the window edges. Each has two corners where a band edge
                // meets a window side, at FrameWidth or FrameHeight from a window corner, and its
                // apex at the facing diamond vertex. No margin strips are painted in this test
                // type.
                Point[] topTriangle = new Point[3] { new Point(FrameWidth, 0), new Point(touchWindowWidth - FrameWidth, 0), new Point(rotX1, rotY1) };
                Point[] rightTriangle = new Point[3] { new Point(touchWindowWidth, FrameHeight), new Point(touchWindowWidth, touchWindowHeight - FrameHeight), new Point(rotX4, rotY4) };
                Point[] bottomTriangle = new Point[3] { new Point(touchWindowWidth - FrameWidth, touchWindowHeight), new Point(FrameWidth, touchWindowHeight), new Point(rotX3, rotY3) };
                Point[] leftTriangle = new Point[3] { new Point(0, touchWindowHeight - FrameHeight), new Point(0, FrameHeight), new Point(rotX2, rotY2) };

                // The start boxes sit in the FrameWidth by FrameHeight corner squares of the
                // window, inset 5 pixels. For a 37 frame the top-right box spans x 1888 to 1915
                // and y 5 to 32.
                Point[] topRightBox = new Point[4] { new Point(touchWindowWidth - FrameWidth + 5, 5), new Point(touchWindowWidth - 5, 5), new Point(touchWindowWidth - 5, FrameHeight - 5), new Point(touchWindowWidth - FrameWidth + 5, FrameHeight - 5) };
                Point[] topLeftBox = new Point[4] { new Point(5, 5), new Point(FrameWidth - 5, 5), new Point(FrameWidth - 5, FrameHeight - 5), new Point(5, FrameHeight - 5) };

                // Each band hexagon runs from one window corner to the opposite one. The diagonal
                // band goes from (0, 0) along the top to (FrameWidth, 0), down its upper edge to
                // the right side, around the bottom-right corner, and back along its lower edge to
                // (0, FrameHeight).
                Point[] diagonalBar = new Point[6] { new Point(0, 0), new Point(FrameWidth, 0), new Point(touchWindowWidth, touchWindowHeight - FrameHeight), new Point(touchWindowWidth, touchWindowHeight), new Point(touchWindowWidth - FrameWidth, touchWindowHeight), new Point(0, FrameHeight) };
                Point[] antiDiagonalBar = new Point[6] { new Point(touchWindowWidth - FrameWidth, 0), new Point(touchWindowWidth, 0), new Point(touchWindowWidth, FrameHeight), new Point(FrameWidth, touchWindowHeight), new Point(0, touchWindowHeight), new Point(0, touchWindowHeight - FrameHeight) };

                // Only stage 0 (the diagonal) and stage 1 (the anti-diagonal) are handled; any
                // other value draws nothing. Unlike TestType 0 and 1, the Pass branches here end
                // without calling Module1.Sleep.
                switch (Stage)
                {
                    case 0:
                        if (Pass)
                        {
                            trackedTouchesGfx.Clear(System.Drawing.Color.Empty);

                            // draw background if it is current test
                            trackedTouchesGfx.FillPolygon(blue, topTriangle);
                            trackedTouchesGfx.FillPolygon(blue, rightTriangle);
                            trackedTouchesGfx.FillPolygon(blue, bottomTriangle);
                            trackedTouchesGfx.FillPolygon(blue, leftTriangle);
                            // The Pass branch draws only the white outline of the top-left start
                            // box, with no black fill. The outline runs from 5 to FrameWidth - 5
                            // horizontally and from 5 to FrameHeight - 5 vertically.
                            trackedTouchesGfx.DrawLine(whitePen, 5, 5, FrameWidth - 5, 5);

                            trackedTouchesGfx.DrawLine(whitePen, FrameWidth - 5, 5, FrameWidth - 5, FrameHeight - 5);

                            trackedTouchesGfx.DrawLine(whitePen, FrameWidth - 5, FrameHeight - 5, 5, FrameHeight - 5);

                            trackedTouchesGfx.DrawLine(whitePen, 5, FrameHeight - 5, 5, 5);

                            // The one-finger guide joins the centres of the top-left and
                            // bottom-right corner squares: (18, 18) to (1902, 1062) in the
                            // example. Any other finger count draws no guide.
                            if (m_NbOfFingerTest == 1)
                            {
                                /* single finger test*/
                                trackedTouchesGfx.DrawLine(TransPen, FrameWidth / 2, FrameHeight / 2, touchWindowWidth - FrameWidth / 2, touchWindowHeight - FrameHeight / 2);
                            }
                            else if (m_NbOfFingerTest == 2)
                            {
                                /* double finger test*/
                                trackedTouchesGfx.DrawLine(TransPen, FrameWidth * 2 / 3, FrameHeight / 3, touchWindowWidth - FrameWidth / 3, touchWindowHeight - FrameHeight * 2 / 3);
                                // The two-finger lines are offset by thirds of the frame: (24, 12)
                                // to (1908, 1056) and (12, 24) to (1896, 1068) in the example.
                                trackedTouchesGfx.DrawLine(TransPen, FrameWidth / 3, FrameHeight * 2 / 3, touchWindowWidth - FrameWidth * 2 / 3, touchWindowHeight - FrameHeight / 3);
                            }
                        }
                        else
                        {
                            // A failure fills the diagonal band red and puts the black top-left
                            // box and its outline on top. It then passes m_RedBarDelayTime to
                            // Module1.Sleep.
                            trackedTouchesGfx.FillPolygon(Brushes.Red, diagonalBar);
                            trackedTouchesGfx.FillPolygon(Brushes.Black, topLeftBox);

                            trackedTouchesGfx.DrawLine(whitePen, 5, 5, FrameWidth - 5, 5);

                            trackedTouchesGfx.DrawLine(whitePen, FrameWidth - 5, 5, FrameWidth - 5, FrameHeight - 5);

                            trackedTouchesGfx.DrawLine(whitePen, FrameWidth - 5, FrameHeight - 5, 5, FrameHeight - 5);

                            trackedTouchesGfx.DrawLine(whitePen, 5, FrameHeight - 5, 5, 5);
                            Module1.Sleep((uint)m_RedBarDelayTime);
                        }

                        break;

                    case 1:
                        if (Pass)
                        {
                            trackedTouchesGfx.Clear(System.Drawing.Color.Empty);

                            // draw background if it is current test
                            trackedTouchesGfx.FillPolygon(blue, topTriangle);
                            trackedTouchesGfx.FillPolygon(blue, rightTriangle);
                            trackedTouchesGfx.FillPolygon(blue, bottomTriangle);
                            trackedTouchesGfx.FillPolygon(blue, leftTriangle);
                            // Stage 1 Pass clears the surface, repaints the blue triangles and
                            // marks the finished diagonal band green before outlining the
                            // top-right start box.
                            trackedTouchesGfx.FillPolygon(Brushes.GreenYellow, diagonalBar);

                            trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth + 5, 5, touchWindowWidth - 5, 5);

                            trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - 5, 5, touchWindowWidth - 5, FrameHeight - 5);

                            trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - 5, FrameHeight - 5, touchWindowWidth - FrameWidth + 5, FrameHeight - 5);

                            trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth + 5, FrameHeight - 5, touchWindowWidth - FrameWidth + 5, 5);

                            // Guide from the top-right square centre (1902, 18) to the bottom-left
                            // one (18, 1062) in the example. The two-finger pair runs from (1896,
                            // 12) to (12, 1056) and from (1908, 24) to (24, 1068).
                            if (m_NbOfFingerTest == 1)
                            {
                                /* single finger test*/
                                trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - FrameWidth / 2, FrameHeight / 2, FrameWidth / 2, touchWindowHeight - FrameHeight / 2);
                            }
                            else if (m_NbOfFingerTest == 2)
                            {
                                /* double finger test*/
                                trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - FrameWidth * 2 / 3, FrameHeight / 3, FrameWidth / 3, touchWindowHeight - FrameHeight * 2 / 3);
                                trackedTouchesGfx.DrawLine(TransPen, touchWindowWidth - FrameWidth / 3, FrameHeight * 2 / 3, FrameWidth * 2 / 3, touchWindowHeight - FrameHeight / 3);
                            }
                        }
                        else
                        {
                            // A failure on stage 1 fills the anti-diagonal band red and draws the
                            // black top-right box and outline over it. The diagonal band is not
                            // repainted here.
                            trackedTouchesGfx.FillPolygon(Brushes.Red, antiDiagonalBar);
                            trackedTouchesGfx.FillPolygon(Brushes.Black, topRightBox);

                            trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth + 5, 5, touchWindowWidth - 5, 5);

                            trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - 5, 5, touchWindowWidth - 5, FrameHeight - 5);

                            trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - 5, FrameHeight - 5, touchWindowWidth - FrameWidth + 5, FrameHeight - 5);

                            trackedTouchesGfx.DrawLine(whitePen, touchWindowWidth - FrameWidth + 5, FrameHeight - 5, touchWindowWidth - FrameWidth + 5, 5);
                            Module1.Sleep((uint)m_RedBarDelayTime);
                        }

                        break;
                }
            }
            // Cleanup for whichever branch ran; the null-conditional calls skip objects that a
            // branch never created. The blue, red, green and black fills come from stock Brushes
            // members and are not disposed here.
            whitePen?.Dispose();
            TransPen?.Dispose();
            font?.Dispose();
            stringFormat?.Dispose();
            brush?.Dispose();
        }
    }
}
