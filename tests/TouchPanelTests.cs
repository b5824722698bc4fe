/*
 * Runs TouchPanel items of each sub-type through the main window and checks their verdicts, error
 * messages, console and log text. Pointer and key input come from DeviceTests.XDoTool commands.
 * Held keeps the left button down at a fixed point during a run, and a separate thread presses
 * Escape on the calibration screen. Dialogs the items open are answered by callbacks registered
 * with EditorTests.WhenOpen before the run, which fill text boxes by name and press buttons by
 * caption.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriteFen;
using testprogram.testitem;
using Xunit;

public class TouchPanelTests
{
    static TouchPanel Item(uint p_SubType, double p_Low, double p_High, string p_Value)
    {
        TouchPanel item = new TouchPanel(p_SubType, 0, "TouchPanel " + p_SubType);
        item.setLowLimit(p_Low);
        item.setHighLimit(p_High);
        item.setStrValue(p_Value);
        return item;
    }

    /// <summary>
    /// Runs p_Items as the main window's program with its Run button.
    /// </summary>
    static void Run(params TouchPanel[] p_Items)
    {
        using (PTool_Main main = new PTool_Main())
        {
            foreach (TouchPanel item in p_Items)
                main.m_TestProgram.addAfterTestItem(-1, item);
            RunTests.ClickRun(main);
        }
    }

    /// <summary>
    /// Runs p_Act with the left mouse button held down at a quarter of the screen's width and
    /// half its height.
    /// </summary>
    static void Held(Action p_Act)
    {
        Rectangle screen = Screen.PrimaryScreen.Bounds;
        // On a 1920 by 1080 screen the pointer goes to 480, 540 before the button goes down.
        DeviceTests.XDoTool("mousemove " + screen.Width / 4 + " " + screen.Height / 2 + " mousedown 1");
        try
        {
            p_Act();
        }
        finally
        {
            // The button is released in finally so a failing run does not leave it held for later
            // tests.
            DeviceTests.XDoTool("mouseup 1");
        }
    }

    static void Passed(TouchPanel p_Item)
    {
        // The item's error message becomes the assertion's failure text, shown only when the item
        // did not pass.
        Assert.True(p_Item.sState == "PASS", p_Item.m_ErrorMsg);
    }

    static void Failed(TouchPanel p_Item, string p_Message)
    {
        Assert.Equal("FAIL", p_Item.sState);
        Assert.Contains(p_Message, p_Item.m_ErrorMsg);
    }

    static void Type(Form p_Form, string p_Box, string p_Text)
    {
        // Find searches nested controls too, and the text goes into the first control whose name
        // matches.
        p_Form.Controls.Find(p_Box, true)[0].Text = p_Text;
    }

    static void Click(Form p_Form, string p_Text)
    {
        // Only the form's direct child buttons are searched, matched by caption.
        p_Form.Controls.OfType<Button>().First(b => b.Text == p_Text).PerformClick();
    }

    [Fact]
    public void CalibrationKeepsTheReferenceAndIsRefusedWhileTouched()
    {
        // The two items differ only in their limits, 1 and 0 swapped, and both pass on an
        // untouched panel.
        TouchPanel auto = Item(0, 1, 0, ""), only = Item(0, 0, 1, "");
        Run(auto, only);
        Passed(auto);
        Assert.Contains("Calibration (mode 0) done", auto.getConsole());
        Passed(only);

        TouchPanel touched = Item(0, 1, 0, "");
        // The same calibration fails while the pointer is held down.
        Held(() => Run(touched));
        Failed(touched, "Calibration Error");
    }

    [Fact]
    public void EscapeCancelsCalibrationAndALaterOneCalibrates()
    {
        TouchPanel cancelled = Item(0, 1, 0, ""), later = Item(0, 1, 0, "");
        // Escape once the screen shows, with the keyboard's focus on it. Its handle is read once
        // made: read before, it would be made on this thread, which takes no keys.
        Thread escape = new Thread(() =>
        {
            // Polls from its own thread until the full-screen form is visible and its handle
            // exists; the null-conditional chain covers a device or form not made yet.
            PanelShiftTests.Wait(() => (cancelled.m_CooltouchDevice?.m_FullScreen?.Visible ?? false) && cancelled.m_CooltouchDevice.m_FullScreen.IsHandleCreated);
            // The window id passed to windowfocus is the form's handle, and sleep 1 waits one
            // second before Escape is sent.
            DeviceTests.XDoTool("sleep 1 windowfocus " + cancelled.m_CooltouchDevice.m_FullScreen.Handle + " key Escape");
        });
        escape.Start();
        Run(cancelled, later);
        // Joined after the run so the thread cannot outlive the test.
        escape.Join();
        Assert.Equal(1100u, cancelled.m_ErrorCode);
        Failed(cancelled, "User Cancel Action");
        // The cancel fails only the first item; the second calibrates normally.
        Passed(later);
    }

    [Fact]
    public void ShowTouchDataShowsTheHeldPointerUntilClosed()
    {
        TouchPanel item = Item(1, 1, 1, "1");
        // Closed once the window has the touch, without holding up its thread, which polls.
        Stopwatch wait = Stopwatch.StartNew();
        // The window is closed once the first X end position is non-zero, or after 20 seconds, so
        // a touch that never arrives cannot keep the test waiting forever.
        EditorTests.WhenOpen(f => f is ShowTouchData && (((ShowTouchData)f).m_finger_X_End[0] != 0 || wait.ElapsedMilliseconds > 20000), f => f.Close());
        Held(() => Run(item));
        Passed(item);
        // Positions read back on a 0 to 32767 scale: a quarter of the width and half the height,
        // each within 200, match the point where Held pressed.
        Assert.InRange(item.ShowTouchData_wnd.m_finger_X_End[0], 32767 / 4 - 200, 32767 / 4 + 200);
        Assert.InRange(item.ShowTouchData_wnd.m_finger_Y_End[0], 32767 / 2 - 200, 32767 / 2 + 200);
        Assert.True(item.ShowTouchData_wnd.m_reg_max > 0);
    }

    [Fact]
    public void GetXYValueLogsTheCalibrationWords()
    {
        TouchPanel item = Item(2, 0, 0, "");
        Run(item);
        Passed(item);
        Assert.Contains("Xn=32767", item.m_LogContent);
        Assert.Contains("CALIBRATION_B[1]=", item.m_LogContent);
    }

    [Fact]
    public void ShowGaussianJudgesTheNoiseAgainstItsMax()
    {
        // The two items differ only in the second field, 20 against 2; with limits 15 and 2, only
        // the second reports noise over range.
        TouchPanel quiet = Item(3, 15, 2, "1500;20"), noisy = Item(3, 15, 2, "1500;2");
        Run(quiet, noisy);
        Passed(quiet);
        Failed(noisy, "Noise is over range");
    }

    [Fact]
    public void DxDyManualRefusesOutOfRangeAndWritesAValueInRange()
    {
        // With limits 100 and 100, DX 150 is refused, while DX 50 and DY -25 are logged as 16384
        // and -8192.
        TouchPanel item = Item(4, 100, 100, "");
        bool refused = false;
        EditorTests.WhenOpen(f => f is DxDyEntry, f =>
        {
            Type(f, "textBox_DX", "150");
            Type(f, "textBox_DY", "-25");
            Click(f, "OK");
            // The dialog counts as refused if it stayed open without an OK result after the first
            // click.
            refused = f.Visible && f.DialogResult != DialogResult.OK;
            Type(f, "textBox_DX", "50");
            Click(f, "OK");
        });
        Run(item);
        Assert.True(refused);
        Passed(item);
        Assert.Contains("DX=16384", item.m_LogContent);
        Assert.Contains("DY=-8192", item.m_LogContent);
    }

    [Fact]
    public void DxDyManualKeepsAWholeOffsetOfTheDefaultDivisorInRange()
    {
        TouchPanel item = Item(4, 1, 1, "");
        EditorTests.WhenOpen(f => f is DxDyEntry, f =>
        {
            Type(f, "textBox_DX", "1");
            Type(f, "textBox_DY", "-2");
            Click(f, "OK");
        });
        Run(item);
        Passed(item);
        // With limits 1 and 1, DX 1 and DY -2 are logged at the two ends of the 16-bit range,
        // 32767 and -32768.
        Assert.Contains("DX=32767", item.m_LogContent);
        Assert.Contains("DY=-32768", item.m_LogContent);
    }

    [Fact]
    public void DxDyManualFailsOnCancelAndOnAModelWithoutIt()
    {
        TouchPanel cancelled = Item(4, 100, 100, "");
        // Pressing Cancel instead of entering values fails the item.
        EditorTests.WhenOpen(f => f is DxDyEntry, f => Click(f, "Cancel"));
        Run(cancelled);
        Failed(cancelled, "User cancel entry data");

        TouchPanel refused = Item(4, 100, 100, "");
        EditorTests.WhenOpen(f => f is DxDyEntry, f =>
        {
            Type(f, "textBox_DX", "1");
            Type(f, "textBox_DY", "1");
            Click(f, "OK");
        });
        using (PTool_Main main = new PTool_Main())
        {
            // Model 1330 needs version 194 (0xC2) or later.
            uint firmwareId = main.m_CooltouchDevice.firmwareId;
            // The id is set one version below the required one and restored in finally, so later
            // tests see the device's real id.
            main.m_CooltouchDevice.firmwareId = 0x133000C1;
            try
            {
                main.m_TestProgram.addAfterTestItem(-1, refused);
                RunTests.ClickRun(main);
            }
            finally
            {
                main.m_CooltouchDevice.firmwareId = firmwareId;
            }
        }
        Failed(refused, "Not support this model");
    }

    [Fact]
    public void ShowRefImageJudgesTheReference()
    {
        // The two items differ only in the middle field, 1050 against 1100, and only the 1100 item
        // fails.
        TouchPanel around = Item(5, 15, 1, "500;1050;990"), high = Item(5, 15, 1, "500;1100;990");
        Run(around, high);
        Passed(around);
        Failed(high, "Max Ref Image is too low");
    }

    [Fact]
    public void SaveRawDataWritesTheFramesAndFailsOnAMissingFolder()
    {
        string file = Path.GetTempFileName();
        // A fresh GUID in the folder name keeps the path from matching any existing folder.
        string missing = Path.Combine(Path.GetTempPath(), "no-such-folder-" + Guid.NewGuid(), "raw.csv");
        TouchPanel saved = Item(6, 3, 0, file), unsaved = Item(6, 3, 0, missing);
        Run(saved, unsaved);
        Passed(saved);
        string[] lines = File.ReadAllLines(file);
        File.Delete(file);
        int cs = Convert.ToInt32(DeviceTests.Setting("CS"), 16), cd = Convert.ToInt32(DeviceTests.Setting("CD"), 16);
        Assert.Equal(new[] { "Frame 1", "Frame 2", "Frame 3" }, lines.Where(l => l.StartsWith("Frame")));
        // Each frame takes cd + 1 lines, its header among them; a CD setting of 10, read as
        // hexadecimal 16, gives 51 lines.
        Assert.Equal(3 * (cd + 1), lines.Length);
        // A data line holds cs comma-separated values.
        Assert.Equal(cs, lines[1].Split(',').Length);
        // The failure message names the path that could not be written.
        Failed(unsaved, missing);
    }

    [Fact]
    public void LocalMinCheckFailsOnAMinimumDeeperThanItsLimit()
    {
        TouchPanel shallow = Item(7, 0, 0, "8"), deep = Item(7, 0, 0, "1");
        Run(shallow, deep);
        Passed(shallow);
        int cs = Convert.ToInt32(DeviceTests.Setting("CS"), 16), cd = Convert.ToInt32(DeviceTests.Setting("CD"), 16);
        // The deep minimum is reported at half the CS and CD settings; with CS 0x20 and CD 0x10
        // that is CS=16, CD=8.
        Failed(deep, "CS=" + cs / 2 + ", CD=" + cd / 2 + ", depth 2");
    }

    [Fact]
    public void MaskIsSetAndRemovedInFlashModeOnly()
    {
        // Sub-type 9 sets the mask and 8 removes it; both pass within a run.
        TouchPanel set = Item(9, 0, 0, ""), remove = Item(8, 0, 0, "");
        Run(set, remove);
        Passed(set);
        Passed(remove);

        using (PTool_Main main = new PTool_Main())
        {
            TouchPanel item = new TouchPanel(9, 0, "Set Mask", main.m_CooltouchDevice);
            // Called directly, outside a run, SetPOPMaskCommand returns -1.
            Assert.Equal(-1, item.SetPOPMaskCommand(main.m_CooltouchDevice.m_HidTouch, main.m_CooltouchDevice.ControllerType, FLASH_REQ_POPMASK_GROUP.SET));
        }
    }

    [Fact]
    public void UseGlobalReferenceImageCalibratesUnlessTouched()
    {
        TouchPanel item = Item(10, 0, 0, "");
        Run(item);
        Passed(item);
        // An untouched run logs a Reference_Min of 1000; the held run after it fails to calibrate.
        Assert.Contains("Reference_Min=1000", item.m_LogContent);

        TouchPanel touched = Item(10, 0, 0, "");
        Held(() => Run(touched));
        Failed(touched, "Calibration Error");
    }
}
