/*
 * Drives the main window end to end: each test builds a PTool_Main, appends items to its
 * m_TestProgram with addAfterTestItem(-1, ...), and presses Run through ClickRun. It then reads
 * the results in four places: the program's counters, the newest result list form, the console
 * text and the datalog file. ClickRun is also used by the other test classes here, so their runs
 * all go through the same Run button.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriteFen;
using testprogram;
using testprogram.datalog;
using testprogram.testitem;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Runs the main window's test program with its Run button, as the operator does; the run
    /// thread touches the window, which Main allows.
    /// </summary>
    internal static void ClickRun(PTool_Main p_Main)
    {
        // This is a static, process-wide switch that is never turned back on, so it also covers
        // every later run in the test process.
        Control.CheckForIllegalCrossThreadCalls = false;
        MainWindowTests.Click(p_Main, "Run");
    }

    [Fact]
    public void RunCountsPassesAndFailuresAndWritesTheLog()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // The two items are built so that one passes and one fails, which lets the counters,
            // the result list and the log each show both verdicts.
            main.m_TestProgram.addAfterTestItem(-1, new DeviceInfo(300, 0, "Check Disable HID"));
            main.m_TestProgram.addAfterTestItem(-1, new DeviceInfo(400, 1, "Check Vendor Code"));
            ClickRun(main);
            Assert.Equal(2, main.m_TestProgram.Tested);
            Assert.Equal(1, main.m_TestProgram.Passed);
            Assert.Equal(1, main.m_TestProgram.Failed);
            Assert.Contains("Passed: 1", main.label_counts.Text);
            // Last picks the most recently opened PassFailItemList in case earlier ones are still
            // open. Its single ListView holds one row per item, with the name in the row text and
            // the verdict in sub-item 1.
            ListView result = Application.OpenForms.OfType<PassFailItemList>().Last().Controls.OfType<ListView>().Single();
            Assert.Equal(new[] { "Check Disable HID PASS", "Check Vendor Code FAIL" }, result.Items.Cast<ListViewItem>().Select(row => row.Text + " " + row.SubItems[1].Text));
            // Datalog lines are comma separated: index, name, verdict, a numeric field, then the
            // error message, which is empty on a pass.
            string log = File.ReadAllText(main.m_TestProgram.getDatalogName());
            Assert.Contains("0,Check Disable HID,PASS,0,", log);
            Assert.Contains("1,Check Vendor Code,FAIL,0,Vendor Code Incorrect", log);
        }
    }

    [Fact]
    public void DatalogDisposedInAUsingBlockKeepsItsLines()
    {
        // Nothing is flushed or closed by hand; the assertion shows that disposing the Datalog at
        // the end of the using block writes out the buffered line.
        string file = Path.GetTempFileName();
        using (Datalog datalog = new Datalog(file))
        {
            datalog.Open();
            datalog.Writer.WriteLine("0,Check Disable HID,PASS,0,");
        }
        Assert.Equal("0,Check Disable HID,PASS,0," + Environment.NewLine, File.ReadAllText(file));
    }

    [Fact]
    public void PauseStopsTheRunBeforeTheNextItem()
    {
        using (PTool_Main main = new PTool_Main())
        {
            ConnepelreVan connect = new ConnepelreVan(1, 0, "Customer PID/VID");
            // The VID and PID settings are parsed as hexadecimal and go in as this item's high and
            // low limits, so it can pass against the connected device.
            connect.setHighLimit(Convert.ToInt32(DeviceTests.Setting("VID"), 16));
            connect.setLowLimit(Convert.ToInt32(DeviceTests.Setting("PID"), 16));
            main.m_TestProgram.addAfterTestItem(-1, connect);
            main.m_TestProgram.addAfterTestItem(-1, new DeviceInfo(300, 1, "Check Disable HID"));
            // Pausing from the EventStartRun handler lets the first item run and stops the program
            // before the second, so only one item is tested.
            main.m_TestProgram.EventStartRun += (sender, e) => main.m_TestProgram.Pause();
            ClickRun(main);
            Assert.Equal(1, main.m_TestProgram.Tested);
            Assert.Equal(1, main.m_TestProgram.Passed);
        }
    }

    [Fact]
    public void PreTestCalibratesBeforeTheRunAndStopsItWithoutPanel()
    {
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, new DeviceInfo(300, 0, "Check Disable HID"));
            // m_DoPreTest is static, so it is switched back off in finally to keep it from
            // reaching the tests that follow.
            TestProgram.m_DoPreTest = true;
            try
            {
                ClickRun(main);
                Assert.Contains("Start Calibration", main.richTextBox_main.Text);
                Assert.Equal(1, main.m_TestProgram.Passed);
                // With the controller detached, the second run prints the no-TP message and tests
                // no item, showing that a failing pre-test stops the whole run.
                main.m_CooltouchDevice.ControllerDetach();
                ClickRun(main);
                Assert.Contains("There is no TP", main.m_TestProgram.getConsole());
                Assert.Equal(0, main.m_TestProgram.Tested);
            }
            finally
            {
                TestProgram.m_DoPreTest = false;
            }
        }
    }
}
