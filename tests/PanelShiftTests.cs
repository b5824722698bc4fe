/*
 * Tests panel shift calibration, bar code entry and the full-screen cross window. Items run with
 * the window's Run button while helpers act for the operator. Press and the Escape thread drive
 * the real pointer and keyboard through DeviceTests.XDoTool. They read the item's m_TargetedXY,
 * m_SpotIndex and m_TouchesReceived to know when a cross waits, so each thread is started before
 * RunTests.ClickRun and joined after it. EditorTests.WhenOpen answers the corner and bar code
 * dialogs, so its handlers are registered before the run that opens them.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriteFen;
using pelrevan;
using testprogram.testitem;
using Xunit;

public class PanelShiftTests
{
    /// <summary>
    /// Polls every 10 ms and returns after 60 s even if p_Done never holds, without failing;
    /// callers check the outcome afterwards.
    /// </summary>
    internal static void Wait(Func<bool> p_Done)
    {
        Stopwatch wait = Stopwatch.StartNew();
        while (!p_Done() && wait.ElapsedMilliseconds < 60000)
            Thread.Sleep(10);
    }

    /// <summary>
    /// Holds the button p_Dx, p_Dy px off each of the first p_Spots crosses of p_Item, each while
    /// its cross waits, until the spot has its touches.
    /// </summary>
    static Thread Press(PanelShift p_Item, int p_Spots, int p_Dx, int p_Dy)
    {
        // Targets are on the 0..32767 scale. Multiplying before dividing keeps the integer result
        // close: X 16384 on a 1920 px wide screen gives 16384 * 1920 / 32767 = 960, plus p_Dx.
        Rectangle screen = Screen.PrimaryScreen.Bounds;
        Thread thread = new Thread(() =>
        {
            for (int i = 0; i < p_Spots; i++)
            {
                // Presses only once the item shows spot i with no touches yet, so a press never
                // lands on the previous cross.
                Wait(() => p_Item.m_TargetedXY != null && p_Item.m_SpotIndex == i && p_Item.m_TouchesReceived == 0);
                Point target = p_Item.m_TargetedXY[i];
                DeviceTests.XDoTool("mousemove " + (target.X * screen.Width / 32767 + p_Dx) + " " + (target.Y * screen.Height / 32767 + p_Dy) + " mousedown 1");
                // Holds the button until the spot has its touches, or until the item has moved on
                // without them.
                Wait(() => p_Item.m_TouchesReceived >= p_Item.m_NbOfTouchPerSpot || p_Item.m_SpotIndex != i);
                DeviceTests.XDoTool("mouseup 1");
                // Touches that never come end the item rather than the run.
                if (p_Item.m_TouchesReceived < p_Item.m_NbOfTouchPerSpot && p_Item.m_SpotIndex == i)
                    DeviceTests.XDoTool("key Escape");
            }
        });
        thread.Start();
        return thread;
    }

    /// <summary>
    /// The low limit of 100 and high limit of 60 act as panel width and height in mm:
    /// ExpandMovesTheCornersTwoMillimetresInward expects A00 = 100/96 and A11 = 60/56.
    /// </summary>
    static PanelShift Item(uint p_SubType, int p_Position, string p_Value)
    {
        PanelShift item = new PanelShift(p_SubType, p_Position, "Panel Shift " + p_SubType);
        item.setLowLimit(100);
        item.setHighLimit(60);
        item.setStrValue(p_Value);
        return item;
    }

    static void Click(Form p_Form, string p_Text)
    {
        p_Form.Controls.OfType<Button>().First(b => b.Text == p_Text).PerformClick();
    }

    static void ClearCoefficients(CooltouchDevice p_Device)
    {
        p_Device.ControllerGetParams();
        // Zeroes each parameter from CALIBRATION_A up to CALIBRATION_B + 1, both ends included,
        // between reading and sending the parameters.
        for (int i = (int)XMLS.CALIBRATION_A; i < (int)XMLS.CALIBRATION_B + 2; i++)
            p_Device.m_RandomAccessParameters[i].Value = "0";
        p_Device.ControllerSendParams();
    }

    [Fact]
    public void MeasureSpotsGivesMinusTheShiftOfThePresses()
    {
        using (PTool_Main main = new PTool_Main())
        {
            PanelShift item = Item(0, 0, "0;10;1");
            main.m_TestProgram.addAfterTestItem(-1, item);
            // Started before Run so that it can press while the crosses wait; Join makes sure
            // every press has ended before the asserts.
            Thread presses = Press(item, 3, 20, 10);
            RunTests.ClickRun(main);
            presses.Join();
            Assert.True(item.sState == "PASS", item.m_ErrorMsg + " at " + item.m_SpotIndex + ", " + item.m_TouchesReceived + " touches");
            // The crosses are drawn at whole pixels, up to one pixel short of their targets.
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            // The presses sit 20 px right and 10 px down, so B0 comes out near -20 px on the
            // scale; on a 1920 px wide screen the range is -358 to -324.
            Assert.InRange(item.m_B0, -21 * 32767 / screen.Width, -19 * 32767 / screen.Width);
            Assert.InRange(item.m_B1, -11 * 32767 / screen.Height, -9 * 32767 / screen.Height);
            // An offset alone leaves the scale at 1 and the cross term at 0.
            Assert.InRange(item.m_A00, 0.99, 1.01);
            Assert.InRange(item.m_A01, -0.01, 0.01);
            Assert.Contains("B0=" + item.m_B0, main.richTextBox_main.Text);
            Assert.Contains("B1=" + item.m_B1 + Environment.NewLine, File.ReadAllText(main.m_TestProgram.getDatalogName()));
        }
    }

    [Fact]
    public void InverseOfTheEdgeCornersGivesThePointFileBack()
    {
        // Spaces, commas, semicolons, tabs and both line endings all separate values, so the file
        // yields the eight numbers the dialog shows.
        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ps_corners.txt"), "1 2\n-1, 2;1 -2\r\n-1\t-2");
        using (PTool_Main main = new PTool_Main())
        {
            PanelShift inverse = Item(2, 1, "0");
            // The corner item runs first, so that the inverse item after it has coefficients to
            // report.
            main.m_TestProgram.addAfterTestItem(-1, Item(1, 0, "ps_corners.txt;0"));
            main.m_TestProgram.addAfterTestItem(-1, inverse);
            string[] shown = null;
            EditorTests.WhenOpen(f => f is PSEdgeForm, f =>
            {
                shown = f.Controls.OfType<TextBox>().Select(b => b.Text).ToArray();
                Click(f, "OK");
            });
            RunTests.ClickRun(main);
            Assert.Equal(new[] { "1", "2", "-1", "2", "1", "-2", "-1", "-2" }, shown);
            Assert.Equal(2, main.m_TestProgram.Passed);
            // 1 mm of 100 and 2 mm of 60 on the 0..32767 scale.
            Assert.Equal("DX0=328|DY0=1092|DX1=-328|DY1=1092|DX2=328|DY2=-1092|DX3=-328|DY3=-1092|",
                inverse.m_LogContent.Replace(Environment.NewLine, "|"));
        }
    }

    [Fact]
    public void ExpandMovesTheCornersTwoMillimetresInward()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // No such file exists, yet the item passes after the dialog's OK. With ;1 each corner
            // moves 2 mm in on both sides: 100 - 4 = 96 wide and 60 - 4 = 56 high.
            PanelShift item = Item(1, 0, "no_such_file.txt;1");
            main.m_TestProgram.addAfterTestItem(-1, item);
            EditorTests.WhenOpen(f => f is PSEdgeForm, f => Click(f, "OK"));
            RunTests.ClickRun(main);
            Assert.Equal("PASS", item.sState);
            Assert.InRange(item.m_A00, 100 / 96.0 - 0.001, 100 / 96.0 + 0.001);
            Assert.InRange(item.m_A11, 60 / 56.0 - 0.001, 60 / 56.0 + 0.001);
        }
    }

    [Fact]
    public void CornerDialogKeepsALetterAndCancelIsUserCancel()
    {
        using (PTool_Main main = new PTool_Main())
        {
            PanelShift corrected = Item(1, 0, "0;0");
            PanelShift cancelled = Item(1, 1, "0;0");
            main.m_TestProgram.addAfterTestItem(-1, corrected);
            main.m_TestProgram.addAfterTestItem(-1, cancelled);
            bool openAfterLetter = false;
            Color marked = Color.Empty;
            Form first = null;
            EditorTests.WhenOpen(f => f is PSEdgeForm, f =>
            {
                first = f;
                // The fourth box gets a letter; OK must leave the dialog open and mark the box
                // red, and the number typed after it lets the dialog close.
                TextBox box = f.Controls.OfType<TextBox>().ElementAt(3);
                box.Text = "2x";
                Click(f, "OK");
                openAfterLetter = f.Visible && f.DialogResult != DialogResult.OK;
                marked = box.BackColor;
                box.Text = "2";
                Click(f, "OK");
            });
            // Matches only a dialog other than the first, so the first item's dialog is never
            // cancelled.
            EditorTests.WhenOpen(f => f is PSEdgeForm && first != null && f != first, f => Click(f, "Cancel"));
            RunTests.ClickRun(main);
            Assert.True(openAfterLetter);
            Assert.Equal(Color.Red, marked);
            Assert.Equal("PASS", corrected.sState);
            Assert.Equal("FAIL", cancelled.sState);
            Assert.Equal(1100u, cancelled.m_ErrorCode);
            Assert.Equal("User cancel action", cancelled.m_ErrorMsg);
        }
    }

    [Theory]
    [InlineData("0 0 -32767 0 0 0 -32767 0", 32768)]
    [InlineData("0 0 0 29.9982 0 -59.9982 0 -30", 100)]
    public void CornersOnOneLineGiveNoCoefficients(string p_Corners, int p_Width)
    {
        // Every corner is moved onto x = 0, or onto two points: no coefficients fit them.
        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ps_line.txt"), p_Corners);
        using (PTool_Main main = new PTool_Main())
        {
            PanelShift item = Item(1, 0, "ps_line.txt;0");
            // The low limit sets the width the corners are measured against, here 32768 or 100.
            item.setLowLimit(p_Width);
            main.m_TestProgram.addAfterTestItem(-1, item);
            EditorTests.WhenOpen(f => f is PSEdgeForm, f => Click(f, "OK"));
            RunTests.ClickRun(main);
            Assert.Equal("FAIL", item.sState);
            Assert.Equal("Coefficients can't be computed", item.m_ErrorMsg);
        }
    }

    [Fact]
    public void InverseWithNothingStoredFails()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // Zeroed first so that no earlier run's coefficients are left on the device.
            ClearCoefficients(main.m_CooltouchDevice);
            PanelShift item = Item(2, 0, "0");
            main.m_TestProgram.addAfterTestItem(-1, item);
            RunTests.ClickRun(main);
            Assert.Equal("FAIL", item.sState);
            Assert.Equal("No coefficients stored", item.m_ErrorMsg);
        }
    }

    [Fact]
    public void NoTouchWithinPrepareTimeFails()
    {
        using (PTool_Main main = new PTool_Main())
        {
            PanelShift item = Item(0, 0, "0;1;1");
            main.m_TestProgram.addAfterTestItem(-1, item);
            // Only the first spot gets a press, so the item fails waiting at the second.
            Thread presses = Press(item, 1, 0, 0);
            RunTests.ClickRun(main);
            presses.Join();
            Assert.Equal("FAIL", item.sState);
            Assert.Equal("No touch at spot 2", item.m_ErrorMsg);
        }
    }

    [Fact]
    public void EscapeOnTheCrossesIsUserCancel()
    {
        using (PTool_Main main = new PTool_Main())
        {
            PanelShift item = Item(0, 0, "0;0;1");
            main.m_TestProgram.addAfterTestItem(-1, item);
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            Thread escape = new Thread(() =>
            {
                // Waits until the crosses are up before moving the pointer and pressing Escape.
                Wait(() => item.m_TargetedXY != null);
                DeviceTests.XDoTool("mousemove " + screen.Width / 2 + " " + screen.Height / 2);
                Stopwatch wait = Stopwatch.StartNew();
                // Escape is sent every 500 ms until the item records an error code or 30 s have
                // passed.
                while (item.m_ErrorCode == 0 && wait.ElapsedMilliseconds < 30000)
                {
                    DeviceTests.XDoTool("key Escape");
                    Thread.Sleep(500);
                }
            });
            escape.Start();
            RunTests.ClickRun(main);
            escape.Join();
            Assert.Equal("FAIL", item.sState);
            Assert.Equal(1100u, item.m_ErrorCode);
        }
    }

    static BarCodeInfo BarCode(int p_Position, string p_Value)
    {
        BarCodeInfo item = new BarCodeInfo(0, p_Position, "Get BarCode");
        item.setStrValue(p_Value);
        return item;
    }

    static void TypeBarCode(string p_Code, Action<Form> p_Before = null, Func<Form, bool> p_Match = null)
    {
        // p_Match picks one dialog when several items open the same form; p_Before runs on the
        // form before the code is typed or Cancel is clicked.
        EditorTests.WhenOpen(f => f is PasswordForm && (p_Match == null || p_Match(f)), f =>
        {
            if (p_Before != null)
                p_Before(f);
            // A null code cancels the dialog.
            if (p_Code == null)
                Click(f, "Cancel");
            else
            {
                f.Controls.OfType<TextBox>().Single().Text = p_Code;
                Click(f, "OK");
            }
        });
    }

    [Fact]
    public void BarCodeIsStoredAsTouchSerialNumber()
    {
        using (PTool_Main main = new PTool_Main())
        {
            BarCodeInfo item = BarCode(0, "10;0;1;0;0");
            DeviceInfo identity = new DeviceInfo(107, 1, "Get HW/SN/FW");
            main.m_TestProgram.addAfterTestItem(-1, item);
            main.m_TestProgram.addAfterTestItem(-1, identity);
            TypeBarCode("0123456789");
            try
            {
                RunTests.ClickRun(main);
                Assert.Equal("PASS", item.sState);
                Assert.Contains("BarCode,0123456789" + Environment.NewLine, File.ReadAllText(main.m_TestProgram.getDatalogName()));
                Assert.Contains("TouchSN=0123456789" + Environment.NewLine, identity.m_LogContent);
            }
            finally
            {
                // Clears the touch serial number again so that later tests see none.
                main.m_CooltouchDevice.ControllerSendSerialNumber(CooltouchDevice.SN_TOUCH, "");
            }
        }
    }

    [Fact]
    public void BarCodeOfAnotherLengthOrCancelledFails()
    {
        using (PTool_Main main = new PTool_Main())
        {
            BarCodeInfo shorter = BarCode(0, "10;0;0;0;0");
            BarCodeInfo cancelled = BarCode(1, "10");
            main.m_TestProgram.addAfterTestItem(-1, shorter);
            main.m_TestProgram.addAfterTestItem(-1, cancelled);
            Form first = null;
            // Nine characters against a length of 10 fail with "BarCode Length Error". The handler
            // records the first dialog so that the cancel handler can skip it.
            TypeBarCode("012345678", f => first = f);
            TypeBarCode(null, null, f => first != null && f != first);
            RunTests.ClickRun(main);
            Assert.Equal("FAIL", shorter.sState);
            Assert.Equal("BarCode Length Error", shorter.m_ErrorMsg);
            Assert.Equal("FAIL", cancelled.sState);
            Assert.Equal(1100u, cancelled.m_ErrorCode);
        }
    }

    [Fact]
    public void CountdownShowsTheMissingCharactersAndAccepts()
    {
        using (PTool_Main main = new PTool_Main())
        {
            BarCodeInfo item = BarCode(0, "10;1");
            main.m_TestProgram.addAfterTestItem(-1, item);
            string shown = null;
            TypeBarCode("0123456789", f =>
            {
                // Seven of ten characters typed leave 3 missing, shown on the form's single label.
                f.Controls.OfType<TextBox>().Single().Text = "0123456";
                shown = f.Controls.OfType<Label>().Single().Text;
            });
            RunTests.ClickRun(main);
            Assert.Equal("3 characters missing", shown);
            Assert.Equal("PASS", item.sState);
        }
    }

    [Fact]
    public void SerialNumberWithoutDeviceFails()
    {
        using (PTool_Main main = new PTool_Main())
        {
            BarCodeInfo item = BarCode(0, "10;0;0;1;0");
            main.m_TestProgram.addAfterTestItem(-1, item);
            // Detached after the item is added, so the item fails with 1001.
            main.m_CooltouchDevice.ControllerDetach();
            TypeBarCode("0123456789");
            RunTests.ClickRun(main);
            Assert.Equal("FAIL", item.sState);
            Assert.Equal(1001u, item.m_ErrorCode);
        }
    }

    [Fact]
    public void ScreenDrawsACrossAtItsCornerAndWithoutCancelClosesOnEscape()
    {
        // Both constructions, the second with extra arguments, must draw and close the same way.
        foreach (FullScreen screen in new[] { new FullScreen(640, 480, false), new FullScreen(640, 480, false, true, 3) })
        {
            screen.Show();
            // A cross at (0, 0) must draw without error at the very corner.
            screen.drawCross(new Point(0, 0));
            // The menu's Close is Escape's path.
            screen.TrackedTouches.ContextMenuStrip.Items[0].PerformClick();
            Assert.True(screen.IsDisposed);
        }
    }
}
