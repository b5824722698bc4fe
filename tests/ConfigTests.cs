/*
 * xUnit tests that drive the main window's test program against a connected device and check the
 * PASS/FAIL state of each item and the text each run appends to the datalog. Each test builds a
 * PTool_Main, appends items with addAfterTestItem(-1, ...), runs them through Run, and then reads
 * States and the returned log slice. XMLS files are written on the fly from address/value pairs.
 * Word reads device parameters directly, so tests can compare flash and running values before and
 * after a run. Tests that change the device, such as its PID, put the change back or only touch
 * running state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriteFen;
using pelrevan;
using testprogram;
using testprogram.testitem;
using Xunit;

public class ConfigTests
{
    /// <summary>
    /// Vendor and product ids come from the shared settings as hex strings. They are fed to connect
    /// and PID/VID items as their high and low limits.
    /// </summary>
    static readonly int VID = Convert.ToInt32(DeviceTests.Setting("VID"), 16);
    static readonly int PID = Convert.ToInt32(DeviceTests.Setting("PID"), 16);

    /// <summary>
    /// Runs the main window's program with its Run button and returns what the run added to
    /// the datalog.
    /// </summary>
    static string Run(PTool_Main p_Main)
    {
        // Measures the log length before the run so that only this run's lines are returned.
        // Without it, text from earlier runs could satisfy the Contains checks. A missing file
        // counts as length 0.
        int before = File.Exists("ptool_testlog.txt") ? File.ReadAllText("ptool_testlog.txt").Length : 0;
        RunTests.ClickRun(p_Main);
        // The new text is found by skipping the first 'before' characters of the datalog file.
        return File.ReadAllText(p_Main.m_TestProgram.getDatalogName()).Substring(before);
    }

    static string[] States(PTool_Main p_Main)
    {
        // States are listed in test-list order, which is the order the items were appended.
        return p_Main.m_TestProgram.getTestList().Select(i => i.sState).ToArray();
    }

    /// <summary>
    /// An XMLS file of the words at the byte addresses and values given in pairs.
    /// </summary>
    internal static string Xmls(string p_File, params int[] p_AddressValue)
    {
        string entries = "";
        // Steps by two, so the entries are named W0, W2, W4 and so on. The name is W0 for the
        // first pair, as the flash test expects. An odd number of arguments would read past the
        // end of the array. No arguments gives an empty <XMLS></XMLS> file.
        for (int i = 0; i < p_AddressValue.Length; i += 2)
            entries += "<RandomAccessParameter Name=\"W" + i + "\" Address=\"" + p_AddressValue[i] + "\" Value=\"" + p_AddressValue[i + 1] + "\" />";
        File.WriteAllText(p_File, "<XMLS>" + entries + "</XMLS>");
        return p_File;
    }

    static string TempXmls(params int[] p_AddressValue)
    {
        // A GUID name keeps files from parallel or repeated runs apart. These files are not
        // deleted here.
        return Xmls(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xmls"), p_AddressValue);
    }

    /// <summary>
    /// The parameter word p_Index of the device, in flash or running.
    /// </summary>
    static int Word(CooltouchDevice p_Device, int p_Index, bool p_InFlash)
    {
        // Flash mode 1 makes the parameter read return the stored block, and 0 returns the running
        // block.
        p_Device.ControllerSendCommand(p_Device.m_HidTouch, CooltouchDevice.CMD_FLASH_MODE, (ushort)(p_InFlash ? 1 : 0));
        Assert.True(p_Device.ControllerGetParams());
        // Mode is set back to 0 after each read, so later runs do not see the device left in flash
        // mode.
        p_Device.ControllerSendCommand(p_Device.m_HidTouch, CooltouchDevice.CMD_FLASH_MODE, 0);
        // The index is a word index into the read parameters. The tests pair word 2 with byte
        // address 4 and word 3 with byte address 6.
        return Convert.ToInt32(p_Device.m_RandomAccessParameters[p_Index].Value);
    }

    static T Item<T>(T p_Item, double p_High, double p_Low, string p_StrValue) where T : TestItem
    {
        p_Item.setHighLimit(p_High);
        p_Item.setLowLimit(p_Low);
        // A null string leaves the item's string value unset.
        if (p_StrValue != null)
            p_Item.setStrValue(p_StrValue);
        return p_Item;
    }

    [Fact]
    public void ConnectPassesOnTheDeviceIdsAndAFailedOneLogsNG()
    {
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, Item(new ConnepelreVan(0, 0, "Connect"), VID, PID, null));
            // Low limit PID+1 is not the device's id, so this second connect fails and writes NG
            // to the log.
            main.m_TestProgram.addAfterTestItem(-1, Item(new ConnepelreVan(0, 1, "Connect"), VID, PID + 1, null));
            string log = Run(main);
            Assert.Equal(new[] { "PASS", "FAIL" }, States(main));
            Assert.Contains("[ConnectDeivce]                  ,OK", log);
            Assert.Contains("[ConnectDeivce]                  ,NG", log);
        }
    }

    [Fact]
    public void ProgrammedPidVidIsTheOneTheDeviceComesBackUnder()
    {
        using (PTool_Main main = new PTool_Main())
        {
            try
            {
                // Programs PID+1. The compare at the same ids passes, a connect under PID+1
                // succeeds, and a compare against the old PID then fails with a mismatch.
                main.m_TestProgram.addAfterTestItem(-1, Item(new SetupPIDVID(0, 0, "Program PID/VID"), VID, PID + 1, null));
                main.m_TestProgram.addAfterTestItem(-1, Item(new SetupPIDVID(1, 1, "Compare PID/VID"), VID, PID + 1, null));
                main.m_TestProgram.addAfterTestItem(-1, Item(new ConnepelreVan(0, 2, "Connect"), VID, PID + 1, null));
                main.m_TestProgram.addAfterTestItem(-1, Item(new SetupPIDVID(1, 3, "Compare PID/VID"), VID, PID, null));
                string log = Run(main);
                Assert.Equal(new[] { "PASS", "PASS", "PASS", "FAIL" }, States(main));
                Assert.Contains("PID/VID Mismatch", log);
                Assert.Equal(PID + 1, (int)main.m_CooltouchDevice.m_HidTouch.Real_PID);
                // The window's device label shows both ids as four hex digits, for example
                // 04D8:0001 for VID 0x04D8 and PID 1.
                Assert.Contains(VID.ToString("X4") + ":" + (PID + 1).ToString("X4"), main.label_device.Text);
            }
            finally
            {
                // Runs even when an assertion above fails, so the device is programmed back to the
                // configured PID for later tests.
                main.m_TestProgram.clearTestList();
                main.m_TestProgram.addAfterTestItem(-1, Item(new SetupPIDVID(0, 0, "Program PID/VID"), VID, PID, null));
                Run(main);
                Assert.Equal(PID, (int)main.m_CooltouchDevice.m_HidTouch.Real_PID);
            }
        }
    }

    [Fact]
    public void ProgramFlashLogsTheConfigurationIdAndCompareFlashNamesAChangedAddress()
    {
        // The third item names this file by bare name, so it is written into the test base
        // directory. It differs from the programmed file only at address 4 (4661 against 4660).
        string changed = Xmls(Module1Path("changed.xmls"), 4, 4661, 12, 298, 14, 0);
        try
        {
            using (PTool_Main main = new PTool_Main())
            {
                string file = TempXmls(4, 4660, 12, 298, 14, 0);
                main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(0, 0, "Program Flash (XMLS)"), 0, 0, file));
                main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(1, 1, "Compare Flash (XMLS)"), 0, 0, file));
                main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(1, 2, "Compare Flash (XMLS)"), 0, 0, "changed.xmls"));
                string log = Run(main);
                Assert.Equal(new[] { "PASS", "PASS", "FAIL" }, States(main));
                // 298 is the value at address 12, and 0x12A is 298 in hex, so the logged XMLS_ID
                // is the value programmed at that address.
                Assert.StartsWith("     XMLS_ID                   ,0x0000012A", log.Split('\n').First(l => l.Contains("XMLS_ID")));
                // The failing compare names address 4, entry W0 and both values.
                Assert.Contains("Address 4 W0=4660 (4661)", log);
            }
        }
        finally
        {
            File.Delete(changed);
        }
    }

    static string Module1Path(string p_FileName)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p_FileName);
    }

    [Fact]
    public void XmlsFileThatCannotBeUsedFailsAndLeavesTheDeviceUntouched()
    {
        using (PTool_Main main = new PTool_Main())
        {
            CooltouchDevice device = main.m_CooltouchDevice;
            // Word 2 is read from both flash and running, along with the reset counter, to show
            // afterwards that no failed item wrote or reset anything.
            int stored = Word(device, 2, true);
            int running = Word(device, 2, false);
            Assert.True(device.ControllerUpdateStatus());
            byte resets = device.Status_ResetCounter;
            // Three unusable inputs: no file set, a file whose second pair uses address 256, and a
            // file with no entries. The second file also sets address 4 to stored+1, so a partial
            // write would show up in word 2.
            main.m_TestProgram.addAfterTestItem(-1, new SetupConfig(0, 0, "Program Flash (XMLS)"));
            main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(0, 1, "Program Flash (XMLS)"), 0, 0, TempXmls(4, stored + 1, 256, 1)));
            main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(0, 2, "Program Flash (XMLS)"), 0, 0, TempXmls()));
            Run(main);
            // Every item must end with the same state and error text, joined as "FAIL XMLS File
            // Error".
            Assert.All(main.m_TestProgram.getTestList(), i => Assert.Equal("FAIL XMLS File Error", i.sState + " " + i.m_ErrorMsg));
            Assert.Equal(stored, Word(device, 2, true));
            Assert.Equal(running, Word(device, 2, false));
            Assert.True(device.ControllerUpdateStatus());
            Assert.Equal(resets, device.Status_ResetCounter);
        }
    }

    [Fact]
    public void ProgramRamChangesTheRunningBlockAndNotTheFlash()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // Writing flash word 3 plus one at byte address 6 gives a running value that differs
            // from flash. So the following compare against flash must fail.
            int value = Word(main.m_CooltouchDevice, 3, true) + 1;
            string file = TempXmls(6, value);
            main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(6, 0, "Program RAM (XMLS)"), 0, 0, file));
            main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(1, 1, "Compare Flash (XMLS)"), 0, 0, file));
            Run(main);
            Assert.Equal(new[] { "PASS", "FAIL" }, States(main));
            // The running word now holds the written value, while the failed compare shows flash
            // kept the old one.
            Assert.Equal(value, Word(main.m_CooltouchDevice, 3, false));
        }
    }

    [Fact]
    public void ResetUndoesProgramRamAndNotProgramFlash()
    {
        using (PTool_Main main = new PTool_Main())
        {
            int flash = Word(main.m_CooltouchDevice, 3, true) + 1;
            // Flash gets flash-word+1 and RAM gets flash-word+2. After the reset the running word
            // must equal the flash value again.
            main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(0, 0, "Program Flash (XMLS)"), 0, 0, TempXmls(6, flash)));
            main.m_TestProgram.addAfterTestItem(-1, Item(new SetupConfig(6, 1, "Program RAM (XMLS)"), 0, 0, TempXmls(6, flash + 1)));
            main.m_TestProgram.addAfterTestItem(-1, new ConnepelreVan(2, 2, "Reset Device"));
            Run(main);
            // Only the two programming items are checked. The reset item's own state is not
            // asserted.
            Assert.Equal(new[] { "PASS", "PASS" }, States(main).Take(2));
            Assert.Equal(flash, Word(main.m_CooltouchDevice, 3, false));
        }
    }

    static string FirmwareText()
    {
        string id = DeviceTests.Setting("FirmwareId");
        // Builds the text form from the id's first four characters. For the id "1234" it is
        // "X1.2.34".
        return "X" + id[0] + "." + id[1] + "." + id.Substring(2, 2);
    }

    static int Revision()
    {
        // The revision is the low 12 bits of the hex id. For "1234", 0x1234 & 0xFFF = 0x234 = 564.
        return Convert.ToInt32(DeviceTests.Setting("FirmwareId"), 16) & 0xFFF;
    }

    [Fact]
    public void CheckFwidPassesOnTheFirmwareTextAndARangeHoldingItsRevision()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // The string value is the firmware text followed by the low and high revision bounds
            // as eight hex digits each. The first range, revision-1 to revision+1, holds the
            // revision. The second, revision+1 to revision+9, does not.
            main.m_TestProgram.addAfterTestItem(-1, Item(new DeviceInfo(15, 0, "Check FWID"), 0, 0, FirmwareText() + (Revision() - 1).ToString("X8") + (Revision() + 1).ToString("X8")));
            main.m_TestProgram.addAfterTestItem(-1, Item(new DeviceInfo(15, 1, "Check FWID"), 0, 0, FirmwareText() + (Revision() + 1).ToString("X8") + (Revision() + 9).ToString("X8")));
            string log = Run(main);
            Assert.Equal(new[] { "PASS", "FAIL" }, States(main));
            Assert.Contains("FWID Incorrect", log);
        }
    }

    [Fact]
    public void CheckFwidEditorRowsReachAPass()
    {
        TestProgram saved = new TestProgram();
        saved.addAfterTestItem(-1, new DeviceInfo(15, 0, "Check FWID"));
        // The saved one-item program is what the editor opens, so its grid rows are those of a
        // fresh Check FWID item.
        string file = Path.GetTempFileName();
        using (FileStream fl = new FileStream(file, FileMode.Create))
            saved.saveProgram(fl);
        string newFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        using (PTool_Main main = new PTool_Main())
        using (PTool_Params editor = new PTool_Params(main.m_CooltouchDevice, main.richTextBox_main, main.progressBar_main))
        {
            editor.Preset(file);
            editor.Show();
            ((ListView)editor.Controls.Find("listView1", true)[0]).Items[0].Selected = true;
            DataGridView grid = ((TabControl)editor.Controls.Find("tabControl1", true)[0]).SelectedTab.Controls.OfType<DataGridView>().Single();
            // Rows 2 to 5 get the leading "X", the rest of the firmware text, and decimal bounds
            // five below and five above the revision.
            string[] values = { FirmwareText().Substring(0, 1), FirmwareText().Substring(1), (Revision() - 5).ToString(), (Revision() + 5).ToString() };
            for (int row = 0; row < values.Length; row++)
            {
                grid.CurrentCell = grid.Rows[2 + row].Cells["Value"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = values[row];
                grid.EndEdit();
            }
            ((Button)editor.Controls.Find("button_Update", true)[0]).PerformClick();
            // The callback is set up before the Save As click, because that click opens the dialog
            // it fills. It types the new path into the editable combo box and presses Save.
            EditorTests.WhenOpen(f => f.Text == "Save Test Program", f =>
            {
                f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = newFile;
                f.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
            });
            ((Button)editor.Controls.Find("button_saveas", true)[0]).PerformClick();

            // Loads the file the editor reports as saved, so the run uses the edited rows rather
            // than the blank preset.
            main.LoadProgram(editor.getNewFileName());
            Run(main);
            Assert.Equal(new[] { "PASS" }, States(main));
        }
    }

    [Fact]
    public void GetHwSnFwLogsTheDeviceIdentity()
    {
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, new DeviceInfo(107, 0, "Get HW/SN/FW"));
            string log = Run(main);
            Assert.Equal(new[] { "PASS" }, States(main));
            Assert.Contains("HW_ID=" + DeviceTests.Setting("HardwareId"), log);
            Assert.Contains("SN=" + DeviceTests.Setting("SerialNo"), log);
            // The firmware id is logged as its text form with the decimal revision, for example
            // "X1.2.34 (r564)".
            Assert.Contains("FW_ID=" + FirmwareText() + " (r" + Revision() + ")", log);
        }
    }

    [Fact]
    public void CheckRefImgPassesOnTheStoredValueOnly()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // The stored value of the word at XMLS.AUTOCAL_GEN_CONF becomes the low limit. Only an
            // exact match passes, so stored+1 fails.
            int stored = Word(main.m_CooltouchDevice, (int)XMLS.AUTOCAL_GEN_CONF, true);
            main.m_TestProgram.addAfterTestItem(-1, Item(new DeviceInfo(200, 0, "Check RefImg Status"), 0, stored, null));
            main.m_TestProgram.addAfterTestItem(-1, Item(new DeviceInfo(200, 1, "Check RefImg Status"), 0, stored + 1, null));
            Run(main);
            Assert.Equal(new[] { "PASS", "FAIL" }, States(main));
        }
    }

    [Fact]
    public void LinkTestsPassWhileTheLinksWork()
    {
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, new SelfTest(0, 0, "Test UART connection"));
            main.m_TestProgram.addAfterTestItem(-1, new SelfTest(1, 1, "Test Bridge connection"));
            Run(main);
            Assert.Equal(new[] { "PASS", "PASS" }, States(main));
            // The UART link setting is 0 only inside the callback. There the UART item fails with
            // its message while the bridge item still passes.
            DeviceTests.WithSetting("UartLink", "0", () =>
            {
                string log = Run(main);
                Assert.Equal(new[] { "FAIL", "PASS" }, States(main));
                Assert.Contains("UART Connection Fail", log);
            });
        }
    }
}
