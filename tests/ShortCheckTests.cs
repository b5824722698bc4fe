/*
 * Exercises the ShortCheck item's sub-types against a good panel and a faulted one, along with its
 * edge cases: totem files, double-layer limits, recalibration and a missing device. Faults are
 * injected by passing a setting name and value to DeviceTests.WithSetting together with the code
 * to run under it. OpenShortTests.GoodAndFaulty returns verdict strings, the first for the good
 * panel and the second for the faulted one. Totem turns a .totem file next to the test binary into
 * the Totem setting's value, and Item and Run build and run items the way the main window does.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BriteFen;
using testprogram.testitem;
using Xunit;

public class ShortCheckTests
{
    /// <summary>
    /// The stand-in's Totem setting that presses the cells of the program's totem file p_Name.
    /// </summary>
    private static string Totem(string p_Name)
    {
        XDocument file = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p_Name + ".totem"));
        // Each Cell becomes one CD:CS pair, for example CD_Index 3 and CS_Index 1 give "3:1"; the
        // pairs are joined with single spaces.
        return string.Join(" ", file.Descendants("Cell").Select(cell => cell.Element("CD_Index").Value + ":" + cell.Element("CS_Index").Value));
    }

    private static ShortCheck Item(uint p_SubType, double p_Low, double p_High, string p_StrValue)
    {
        ShortCheck item = new ShortCheck(p_SubType, 0, "Short Check");
        item.setLowLimit(p_Low);
        item.setHighLimit(p_High);
        item.setStrValue(p_StrValue);
        return item;
    }

    private static void Run(params TestItem[] p_Items)
    {
        using (PTool_Main main = new PTool_Main())
        {
            foreach (TestItem item in p_Items)
                main.m_TestProgram.addAfterTestItem(-1, item);
            RunTests.ClickRun(main);
        }
    }

    /// <summary>
    /// Each row gives the sub-type, the low and high limits, the semicolon-separated parameter
    /// string, and the totem file or null. It then gives the setting and value that fault the
    /// panel, and the channel text the failure must name.
    /// </summary>
    [Theory]
    [InlineData(0, 10.0, 10.0, "8;0;0;90;0;0;0;2;30;2;30;0;0;0", null, "OpenCS", "5", "CS 5")]
    [InlineData(1, 0.0, 10.0, "8;0;0;0;0;0;0;0;25;10;0;0", null, "ShortCD", "3", "CD 3")]
    [InlineData(2, 0.0, 0.0, "4;0;0;800;0", "Check_Totem_TM2D1_FullChannel", "ShortCD", "3", "CS 3 CD 3")]
    [InlineData(3, 0.0, 0.0, "4;0;0;800", "Check_Totem_TM2D0_FullChannel", "ShortCD", "3", "CS 0 CD 3")]
    [InlineData(5, 0.0, 0.0, "4;0;0;800", "Check_Totem_Slash", "ShortCD", "3", "CS 12 CD 3")]
    [InlineData(6, 60000.0, 0.0, "4;0", null, "ShortCSCD", "4,2", "CS 4 CD 2")]
    [InlineData(7, 90.0, 110.0, "4;0;0;0;16;50", null, "ShortCS", "7", "CS 7")]
    [InlineData(9, 0.0, 0.0, "4;0;50;0;0", null, "ShortCD", "3", "CS 0 CD 3")]
    [InlineData(10, 1.5, 130.0, "0;4;0;0;0", null, "ShortCS", "7", "CS 7")]
    public void ShortCheckPassesOnTheGoodPanelAndNamesTheFault(uint p_SubType, double p_Low, double p_High, string p_StrValue, string p_Totem, string p_Setting, string p_Value, string p_Channel)
    {
        string[] verdicts = null;
        ShortCheck item = Item(p_SubType, p_Low, p_High, p_StrValue);
        // Both the good run and the faulty run happen under the Totem setting, so a totem sub-type
        // sees its pressed cells in either case.
        DeviceTests.WithSetting("Totem", p_Totem == null ? "" : Totem(p_Totem), () => verdicts = OpenShortTests.GoodAndFaulty(false, p_Setting, p_Value, item));
        Assert.Equal("PASS ", verdicts[0]);
        // Only the prefix is compared; the text in parentheses after the channel is left
        // unchecked.
        Assert.StartsWith("FAIL Short Check fail at " + p_Channel + " (", verdicts[1]);
    }

    [Fact]
    public void SmallTotemComparesItsCellsFromTheFirstChannel()
    {
        // The two items differ only in the last parameter, 1 against 0, which the assertions tie
        // to the small and the full comparison.
        ShortCheck small = Item(2, 0, 0, "4;0;0;800;1");
        ShortCheck full = Item(2, 0, 0, "4;0;0;800;0");
        // A cell pressed past the small totem's CD lines is not compared.
        DeviceTests.WithSetting("Totem", Totem("Check_Totem_TM2D1_SmallerScale") + " 20:1", () => Run(small, full));
        // sState and m_ErrorMsg are joined with a space, so a pass with no message reads "PASS ".
        Assert.Equal("PASS ", small.sState + " " + small.m_ErrorMsg);
        Assert.StartsWith("Short Check fail at CS 0 CD 12 (", full.m_ErrorMsg);
    }

    [Fact]
    public void CdShortMarksBothItsLines()
    {
        ShortCheck item = Item(2, 0, 0, "4;0;0;800;0");
        DeviceTests.WithSetting("Totem", Totem("Check_Totem_TM2D1_FullChannel"), () => DeviceTests.WithSetting("ShortCD", "6", () => Run(item)));
        Assert.EndsWith("; CD short at CD 6, CD 7", item.m_ErrorMsg);
    }

    [Fact]
    public void TotemCheckWithoutItsFileFailsNamingIt()
    {
        // The totem file is moved aside rather than deleted, and moved back in finally, so the
        // other totem tests still find it.
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Check_Totem_Slash.totem");
        ShortCheck item = Item(5, 0, 0, "4;0;0;800");
        File.Move(file, file + ".away");
        try
        {
            Run(item);
        }
        finally
        {
            File.Move(file + ".away", file);
        }
        // The failure message carries the file's full path.
        Assert.Equal("FAIL Totem file " + file + ": File Not Found", item.sState + " " + item.m_ErrorMsg);
    }

    [Fact]
    public void DoubleLayerTakesTheSecondLimitsAndTheFirstLeavesTheWordsAsTheyWere()
    {
        // The panel's columns spread within the limits 1, not within the limits 2.
        ShortCheck item = Item(0, 10, 10, "8;0;0;90;0;0;0;2;30;100;200;0;0;0");
        // The checked words are the two configuration words plus the 104 words from 24 through
        // 127; they are saved first and restored in finally.
        int[] words = new[] { (int)XMLS.AUTOCAL_GEN_CONF, (int)XMLS.GEN_CONF }.Concat(Enumerable.Range(24, 104)).ToArray();
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, item);
            // Called with null before values are read with MOD_GetUInt16, and with a callback when
            // values are set with MOD_SetUInt16.
            item.MOD_AccessParameters(false, null);
            ushort[] saved = words.Select(word => item.MOD_GetUInt16(word)).ToArray();
            // Every word is set to 1000 plus its index, for example word 24 to 1024, so the check
            // after the run can tell they were left as written.
            item.MOD_AccessParameters(false, () => Array.ForEach(words, word => item.MOD_SetUInt16(word, (ushort)(1000 + word))));
            try
            {
                RunTests.ClickRun(main);
                Assert.Equal("PASS", item.sState);
                item.MOD_AccessParameters(false, null);
                Assert.Equal(words.Select(word => (ushort)(1000 + word)), words.Select(word => item.MOD_GetUInt16(word)));
                // Changing only the last field from 0 to 1 makes the same panel fail at CS 0.
                item.setStrValue("8;0;0;90;0;0;0;2;30;100;200;0;0;1");
                RunTests.ClickRun(main);
                Assert.StartsWith("FAIL Short Check fail at CS 0 (", item.sState + " " + item.m_ErrorMsg);
            }
            finally
            {
                item.MOD_AccessParameters(false, () => { for (int i = 0; i < words.Length; i++) item.MOD_SetUInt16(words[i], saved[i]); });
            }
        }
    }

    [Fact]
    public void DoCalibrationTakesTheReferenceAgain()
    {
        ShortCheck item = Item(7, 90, 110, "1;0;0;1;16;50");
        int[] reference = null, window = null;
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, item);
            try
            {
                // The first run, under the OpenCS fault, takes a reference at CS 5 near zero (0 to
                // 200). The run in finally, without the fault, takes it again in the 900 to 1200
                // range.
                DeviceTests.WithSetting("OpenCS", "5", () => RunTests.ClickRun(main));
                main.m_TestProgram.GetInitRefImage(ref reference, ref window, item);
                Assert.InRange(reference[5], 0, 200);
            }
            finally
            {
                // Run again in finally so the reference is retaken without the fault even if an
                // assertion above fails.
                RunTests.ClickRun(main);
            }
            main.m_TestProgram.GetInitRefImage(ref reference, ref window, item);
            Assert.InRange(reference[5], 900, 1200);
        }
    }

    [Fact]
    public void NoDeviceGivesOpenDeviceError()
    {
        // One item for each sub-type used above, with no limits or parameters set.
        ShortCheck[] items = new uint[] { 0, 1, 2, 3, 5, 6, 7, 9, 10 }.Select(type => new ShortCheck(type, 0, "Short Check")).ToArray();
        using (PTool_Main main = new PTool_Main())
        {
            foreach (ShortCheck item in items)
                main.m_TestProgram.addAfterTestItem(-1, item);
            // With the controller detached, every item is expected to fail with code 1001.
            main.m_CooltouchDevice.ControllerDetach();
            RunTests.ClickRun(main);
        }
        Assert.All(items, item => Assert.Equal("1001 Open Device Error", item.m_ErrorCode + " " + item.m_ErrorMsg));
    }
}
