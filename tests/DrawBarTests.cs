/*
 * Runs DrawBar items alone through the main window's Run button while a background thread feeds
 * pointer and key input through xdotool, then checks each item's state and counters. Stroke builds
 * xdotool steps for pointer paths, and Close clicks Close in the full screen's context menu. Run
 * hooks the input thread to the program's start-of-run event, so input begins only once a run is
 * going. A one-minute timer closes the full screen, so a drawing that never finishes still ends
 * the run. ScreenAt samples single pixels to check what was painted.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using BriteFen;
using pelrevan;
using testprogram.testitem;
using Xunit;

public class DrawBarTests
{
    /// <summary>
    /// xdotool steps drawing a stroke through the points p_Points (x, y, x, y ...) with button
    /// p_Button, in steps under 30 px; the pointer rests at both ends, so that the first move and
    /// the last point are seen.
    /// </summary>
    static string Stroke(int p_Button, int[] p_Points)
    {
        // The first point is pressed and held for half a second before any move.
        StringBuilder steps = new StringBuilder($" mousemove {p_Points[0]} {p_Points[1]} mousedown {p_Button} sleep 0.5");
        // Points come in x, y pairs, so p steps by 2 and each segment runs from the previous pair
        // to the pair at p. The array must hold whole pairs.
        for (int p = 2; p < p_Points.Length; p += 2)
        {
            int x0 = p_Points[p - 2], y0 = p_Points[p - 1], x1 = p_Points[p], y1 = p_Points[p + 1];
            // Each segment is cut into n steps of at most 25 px. For 400,500 to 600,500 the length
            // is 200, so n is 8 and the steps are 25 px apart. A zero-length segment gives n 0 and
            // no moves.
            int n = (int)Math.Ceiling(Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) / 25);
            // Each step multiplies the offset by i before the integer division by n, so the last
            // step lands exactly on the end point. The first move of the whole stroke waits 0.5 s
            // and every other move waits 0.04 s.
            for (int i = 1; i <= n; i++)
                steps.Append($" mousemove {x0 + (x1 - x0) * i / n} {y0 + (y1 - y0) * i / n} sleep {(p == 2 && i == 1 ? 0.5 : 0.04)}");
        }
        return steps.Append($" sleep 0.5 mouseup {p_Button} sleep 0.5").ToString();
    }

    /// <summary>
    /// xdotool steps closing the full screen with its menu's Close.
    /// </summary>
    const string Close = " mousemove 640 400 click 3 sleep 0.5 mousemove 680 412 click 1";

    static string Stroke(params int[] p_Points)
    {
        return Stroke(1, p_Points);
    }

    /// <summary>
    /// Runs a DrawBar item of p_SubType and value p_Value alone with the Run button, while
    /// p_User acts from the start of the run; p_User is awaited after the run.
    /// </summary>
    static DrawBar Run(uint p_SubType, string p_Value, Action p_User)
    {
        DrawBar item = new DrawBar(p_SubType, 0, "Draw");
        item.setStrValue(p_Value);
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, item);
            Thread user = null;
            // The handler starts the input thread when the run begins and keeps it so it can be
            // joined. If the run never starts, user stays null and the Join below is skipped.
            main.m_TestProgram.EventStartRun += (sender, e) => (user = new Thread(() => p_User())).Start();
            // A run still going after a minute has its screen closed, so that a test fails and goes on.
            using (new Timer(state => main.m_CooltouchDevice.m_FullScreen.Close(), null, 60000, Timeout.Infinite))
                RunTests.ClickRun(main);
            // Joining after ClickRun returns makes sure the whole script, including any closing
            // clicks, has finished before the item is checked and the main window is disposed.
            user?.Join();
        }
        return item;
    }

    static DrawBar Run(uint p_SubType, string p_Value, string p_Script)
    {
        // The script starts 1.5 s after the run begins.
        return Run(p_SubType, p_Value, () => DeviceTests.XDoTool("sleep 1.5" + p_Script));
    }

    static Color ScreenAt(int x, int y)
    {
        // A 1x1 bitmap receives a copy of the single screen pixel at x, y, and that pixel's colour
        // is read back.
        using (Bitmap pixel = new Bitmap(1, 1))
        {
            using (Graphics copy = Graphics.FromImage(pixel))
                copy.CopyFromScreen(x, y, 0, 0, new Size(1, 1));
            return pixel.GetPixel(0, 0);
        }
    }

    [Fact]
    public void DrawTestWithFiveFingersPasses()
    {
        // With key 5 held during the stroke, the item counts 5 contacts and passes. The same
        // stroke with no key held, in the next test, counts 1 and fails.
        DrawBar item = Run(0, "0;3;1;0", " keydown 5" + Stroke(400, 500, 600, 500) + " keyup 5" + Close);
        Assert.Equal("PASS", item.sState);
        Assert.Equal(5, item.m_Result);
    }

    [Fact]
    public void DrawTestOneFingerFails()
    {
        DrawBar item = Run(0, "0;3;1;0", Stroke(400, 500, 600, 500) + Close);
        Assert.Equal("FAIL", item.sState);
        Assert.Equal(1, item.m_Result);
    }

    [Fact]
    public void AdvancedFramePasses()
    {
        // The four strokes trace the top, right, left and bottom sides of the frame.
        DrawBar item = Run(1, "20;10;0;0;0;480;270;1;1;30;1", Stroke(50, 75, 1225, 75) + Stroke(1227, 75, 1227, 950) + Stroke(52, 75, 52, 950) + Stroke(52, 950, 1227, 950));
        Assert.Equal("PASS", item.sState);
    }

    [Fact]
    public void OffPathFailsAtTolerance()
    {
        // Drawing the same off-path stroke twice, 2.5 s apart, gives a fail count of 2 and a FAIL.
        // In the next test, one off-path stroke followed by the full frame passes with a count of
        // 1.
        DrawBar item = Run(1, "20;10;0;0;0;480;270;1;0;60;2", Stroke(50, 75, 300, 300) + " sleep 2.5" + Stroke(50, 75, 300, 300));
        Assert.Equal("FAIL", item.sState);
        Assert.Equal(2, item.m_SimpleDrawStageFailCnt);
        // m_TestNum is static, so it is read from the class and not from the item.
        Assert.Equal(1, DrawBar.m_TestNum);
    }

    [Fact]
    public void OffPathCountsOnceThenFramePasses()
    {
        DrawBar item = Run(1, "20;10;0;0;0;480;270;1;0;60;2", Stroke(50, 75, 300, 300) + " sleep 2.5" + Stroke(50, 75, 1225, 75)
            + Stroke(1227, 75, 1227, 950) + Stroke(52, 75, 52, 950) + Stroke(52, 950, 1227, 950));
        Assert.Equal("PASS", item.sState);
        Assert.Equal(1, item.m_SimpleDrawStageFailCnt);
    }

    [Fact]
    public void StrokeOverTheTimeOutStartsAnewAndPasses()
    {
        // The stroke starts mid-top, rests at the top-left corner past the 15 s, then goes round.
        DrawBar item = Run(1, "20;10;2;0;0;480;270;1;1;15;2", " mousemove 640 75 mousedown 1 sleep 0.5 mousemove 350 75 sleep 0.3 mousemove 60 75 sleep 14"
            + Stroke(60, 75, 50, 75, 1227, 75, 1227, 950, 52, 950, 52, 75).Replace(" mousemove 60 75 mousedown 1", ""));
        // Replace strips the press from the start of the built stroke, because the button is
        // already down from the hand-written opening. One continuous press therefore covers the
        // whole path.
        Assert.Equal("PASS", item.sState);
        Assert.Equal(1, item.m_SimpleDrawStageFailCnt);
    }

    [Fact]
    public void NoToTryAgainFailsAndTheRunGoesOn()
    {
        DrawBar item = new DrawBar(1, 0, "Draw");
        // A second item follows the drawing, so the test can show that the run goes on after the
        // drawing fails.
        item.setStrValue("20;10;0;1;0;480;270;1;0;60;3");
        DeviceInfo next = new DeviceInfo(300, 0, "Check Disable HID");
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, item);
            main.m_TestProgram.addAfterTestItem(-1, next);
            // The top bar drawn the wrong way asks the question.
            Thread user = new Thread(() => DeviceTests.XDoTool("sleep 1.5" + Stroke(1225, 75, 50, 75)));
            // The input thread starts only once the run begins.
            main.m_TestProgram.EventStartRun += (sender, e) => user.Start();
            // Under Mono a question of the run thread can take the main window down with it.
            bool onMainThread = false;
            EditorTests.WhenOpen(f => f.Text == "Test Fail", f =>
            {
                // WhenOpen runs this on the dialog's own thread. InvokeRequired being false for
                // the main window there shows that the question came up on the main window's
                // thread.
                onMainThread = !main.InvokeRequired;
                // A point 10 px inside the No button is turned into screen coordinates, so xdotool
                // can click it the way a user would.
                Point no = f.Controls.OfType<System.Windows.Forms.Button>().First(b => b.Text == "No").PointToScreen(new Point(10, 10));
                // The click runs on its own thread after 0.5 s, so this handler returns at once
                // and does not block the dialog's thread while xdotool runs.
                new Thread(() => DeviceTests.XDoTool($"sleep 0.5 mousemove {no.X} {no.Y} click 1")).Start();
            });
            using (new Timer(state => main.m_CooltouchDevice.m_FullScreen.Close(), null, 60000, Timeout.Infinite))
                RunTests.ClickRun(main);
            user.Join();
            Assert.True(onMainThread);
            // After the question closes, the main window must still have its handle and must not
            // be disposed.
            Assert.True(main.IsHandleCreated && !main.IsDisposed);
        }
        Assert.Equal("FAIL", item.sState);
        Assert.True(item.m_flagDrawCancel);
        Assert.Equal("PASS", next.sState);
    }

    [Fact]
    public void CrookedCrossFails()
    {
        // Both diagonals bend away from a straight line, the second one through 400,300. The item
        // fails with its stage still at 1.
        DrawBar item = Run(1, "20;10;1;0;1;480;270;1;0;60;1", Stroke(5, 5, 20, 20, 1270, 1010) + Stroke(1275, 5, 1260, 20, 400, 300, 10, 1010));
        Assert.Equal("FAIL", item.sState);
        Assert.Equal(1, item.m_DrawTestStage);
    }

    [Fact]
    public void TouchAfterCrookedCrossThenCrossPasses()
    {
        // A finger set down again where the failed stroke ended, and lifted, draws no stroke.
        DrawBar item = Run(1, "20;10;1;0;1;480;270;1;0;60;2", Stroke(5, 5, 20, 20, 1270, 1010) + Stroke(1275, 5, 1260, 20, 400, 300, 10, 1010)
            + " sleep 2.5 mousedown 1 sleep 0.3 mouseup 1 sleep 0.5" + Stroke(1275, 5, 1260, 20, 10, 1010));
        // After the tap, the third stroke is a straight diagonal, so the item passes after one
        // counted failure.
        Assert.Equal("PASS", item.sState);
        Assert.Equal(1, item.m_SimpleDrawStageFailCnt);
    }

    [Fact]
    public void SimpleFrameAndDiagonalsPass()
    {
        DrawBar item = Run(2, "20;0;1;1;40;1;1;1;0;300", Stroke(37, 37, 1242, 37) + Stroke(1242, 37, 1242, 986) + Stroke(37, 37, 37, 986)
            + Stroke(37, 986, 1242, 986) + Stroke(37, 37, 1242, 986) + Stroke(1242, 37, 37, 986));
        // The six strokes are the four sides, 37 px in from the screen edges, followed by the two
        // diagonals.
        Assert.Equal("PASS", item.sState);
    }

    [Fact]
    public void CrossOnlyPasses()
    {
        DrawBar item = Run(2, "20;20;1;1;30;1;1;1;2;300", Stroke(37, 37, 1242, 986) + Stroke(1242, 37, 37, 986));
        Assert.Equal("PASS", item.sState);
    }

    [Fact]
    public void CrossOnlyOffPathOverTheTimeOutStartsAnewAndPasses()
    {
        // The stroke strays along the top, rests at the top-left corner past the 12 s, then goes on.
        DrawBar item = Run(2, "20;20;1;1;12;1;1;0;2;300", " mousemove 37 37 mousedown 1 sleep 0.5 mousemove 170 37 sleep 0.3 mousemove 300 37 sleep 0.3 mousemove 37 37 sleep 11"
            + Stroke(37, 37, 1242, 986).Replace(" mousemove 37 37 mousedown 1", "") + Stroke(1242, 37, 37, 986));
        Assert.Equal("PASS", item.sState);
    }

    [Fact]
    public void TouchAfterFailedStrokeJoinsNoLineToIt()
    {
        // The pixel is sampled at 640,36, on the top edge between the failed stroke's end and the
        // new touch, while the new touch's button is still down.
        Color top = Color.Empty;
        DrawBar item = Run(2, "20;20;1;1;30;1;3;0;2;300", () =>
        {
            // A stroke from the wrong corner ends at the top right; the next starts at the top left.
            DeviceTests.XDoTool("sleep 1.5" + Stroke(640, 100, 1242, 37) + " sleep 2.5 mousemove 37 37 mousedown 1 sleep 0.5");
            top = ScreenAt(640, 36);
            DeviceTests.XDoTool(Stroke(37, 37, 1242, 986).Replace(" mousemove 37 37 mousedown 1", "") + Stroke(1242, 37, 37, 986));
        });
        // A line joining the failed stroke's end at 1242,37 to the new touch at 37,37 would cross
        // this point. Blue there, and not the white of a drawn stroke (see ClearImageDuringRun),
        // shows no such line was drawn.
        Assert.Equal(Color.Blue.ToArgb(), top.ToArgb());
        Assert.Equal("PASS", item.sState);
    }

    [Fact]
    public void FourPointsPass()
    {
        // Each of the four short strokes touches near one corner of the screen.
        DrawBar item = Run(3, "10;30;1;1;1", Stroke(14, 18, 24, 18) + Stroke(1256, 18, 1266, 18) + Stroke(1256, 1006, 1266, 1006) + Stroke(14, 1006, 24, 1006));
        Assert.Equal("PASS", item.sState);
    }

    [Fact]
    public void FourPointsTimesOut()
    {
        // An empty script gives no touches, so the item fails by timing out and sets its cancel
        // flag.
        DrawBar item = Run(3, "10;2;1;1;1", "");
        Assert.Equal("FAIL", item.sState);
        Assert.True(item.m_flagDrawCancel);
    }

    [Fact]
    public void TenFingersPass()
    {
        DrawBar item = Run(4, "10;10;1;10", " keydown 0 mousemove 100 500 mousedown 1 sleep 3 mouseup 1 keyup 0");
        Assert.Equal("PASS", item.sState);
    }

    [Fact]
    public void StylusPasses()
    {
        // The stroke uses button 2 instead of button 1 and passes with a result of 1. The same
        // stroke with button 1, in the next test, fails with 0.
        DrawBar item = Run(5, "5;3;0;1;0;0;1", Stroke(2, new[] { 600, 500, 650, 500 }));
        Assert.Equal("PASS", item.sState);
        Assert.Equal(1, item.m_Result);
    }

    [Fact]
    public void StylusWithoutPenFails()
    {
        DrawBar item = Run(5, "5;3;0;1;0;0;1", Stroke(600, 500, 650, 500));
        Assert.Equal("FAIL", item.sState);
        Assert.Equal(0, item.m_Result);
    }

    [Fact]
    public void ClosedScreenIsUserCancel()
    {
        // Closing the screen from its menu with nothing drawn counts as a user cancel.
        DrawBar item = Run(3, "10;30;1;1;1", Close);
        Assert.Equal("FAIL", item.sState);
        Assert.Equal(1100u, item.m_ErrorCode);
        Assert.Equal("User Cancel Action", item.m_ErrorMsg);
    }

    [Fact]
    public void ContactsFillSlotsFromZero()
    {
        using (PTool_Main main = new PTool_Main())
        {
            TouchesContainer touches = new TouchesContainer();
            // Key 3 held together with button 1 gives three contacts.
            DeviceTests.XDoTool("keydown 3 mousemove 320 512 mousedown 1");
            try
            {
                Stopwatch wait = Stopwatch.StartNew();
                while (!main.m_CooltouchDevice.ControllerGetTouches(touches) && wait.ElapsedMilliseconds < 2000)
                    Thread.Sleep(10);
            }
            finally
            {
                // The button and the key are released in finally, even if no report arrived.
                DeviceTests.XDoTool("mouseup 1 keyup 3");
            }
            Assert.Equal(3, touches.nTotal);
            Assert.Equal(new byte[] { 1, 2, 3 }, touches.touches.Take(3).Select(t => t.ID));
            Assert.All(touches.touches.Take(3), t => Assert.True(t.tipsw));
            // x is a fraction of the width, so 40 px on a width of 1280 is 0.03125, with half a
            // pixel allowed either way.
            Assert.InRange(touches.touches[2].x - touches.touches[0].x, 39.5 / 1280, 40.5 / 1280);
        }
    }

    [Fact]
    public void ClearImageDuringRun()
    {
        Color drawn = Color.Empty, cleared = Color.Empty;
        Run(0, "0;3;1;1", () =>
        {
            DeviceTests.XDoTool("sleep 1.5" + Stroke(900, 800, 1200, 800));
            // The pixel one row above the stroke's midpoint is read once after drawing, and again
            // after the clear entry in the context menu is clicked.
            drawn = ScreenAt(1050, 799);
            DeviceTests.XDoTool("mousemove 600 600 click 3 sleep 0.5 mousemove 640 635 click 1 sleep 0.5");
            cleared = ScreenAt(1050, 799);
            DeviceTests.XDoTool(Close);
        });
        // A drawn line reads white, and the cleared screen reads black.
        Assert.Equal(Color.White.ToArgb(), drawn.ToArgb());
        Assert.Equal(Color.Black.ToArgb(), cleared.ToArgb());
    }
}
