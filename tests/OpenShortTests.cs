/*
 * Tests the open/short and noise items by running each one on the good panel and then with one
 * fault set through DeviceTests.WithSetting. The first verdict must be a PASS, and the second must
 * name the failing channel. GoodAndFaulty does both runs in one window. It makes the golden file
 * first for the items that compare against it and deletes the file afterwards, so these tests
 * leave none behind. Item builds an OpenShort with the same channel and edge limits each time;
 * only the sub-type, the low and high limits and the string value vary.
 */
using System;
using System.IO;
using System.Linq;
using BriteFen;
using testprogram.testitem;
using Xunit;

public class OpenShortTests
{
    /// <summary>
    /// Golden file path in the program's folder, shared with MainWindowTests.
    /// </summary>
    private static readonly string Golden = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ptool_golden_limit.ini");

    /// <summary>
    /// Runs p_Items in a new main window's program with Run, on the good panel and then with the
    /// stand-in's p_Setting at p_Value; with p_Golden the golden file is made first. The golden
    /// file is removed after. Gives the first item's verdicts with their messages.
    /// </summary>
    internal static string[] GoodAndFaulty(bool p_Golden, string p_Setting, string p_Value, params TestItem[] p_Items)
    {
        using (PTool_Main main = new PTool_Main())
        {
            try
            {
                // Made before the items run, since the golden-based items fail without the file.
                if (p_Golden)
                    MainWindowTests.Click(main, "Golden file");
                foreach (TestItem item in p_Items)
                    main.m_TestProgram.addAfterTestItem(-1, item);
                RunTests.ClickRun(main);
                // A passed item has an empty message, which gives "PASS ".
                string good = p_Items[0].sState + " " + p_Items[0].m_ErrorMsg;
                // The same items run again in the same window with only the fault setting changed,
                // so the second verdict overwrites the first on each item.
                DeviceTests.WithSetting(p_Setting, p_Value, () => RunTests.ClickRun(main));
                return new[] { good, p_Items[0].sState + " " + p_Items[0].m_ErrorMsg };
            }
            finally
            {
                // File.Delete does nothing when the file is absent, so this also works when no
                // golden file was made.
                File.Delete(Golden);
            }
        }
    }

    /// <summary>
    /// The CS and CD limits stay at 100, and the edge limits and the general limit at 300.
    /// </summary>
    private static OpenShort Item(uint p_SubType, int p_Low, int p_High, string p_StrValue)
    {
        OpenShort item = new OpenShort(p_SubType, 0, "Open Short");
        item.setLowLimit(p_Low);
        item.setHighLimit(p_High);
        item.setCSLimit(100);
        item.setCDLimit(100);
        item.setCSEdgeLimit(300);
        item.setCDEdgeLimit(300);
        item.setLimit(300);
        item.setStrValue(p_StrValue);
        return item;
    }

    [Theory]
    [InlineData(0, 500, 1400, "8;0;0;0", "OpenCS", "5", "CS 5")]
    [InlineData(1, 0, 100, "8;0;0;0", "ShortCD", "3", "CS 0")]
    [InlineData(10, 10, 10, "8;0;0;0", "OpenCS", "5", "CS 5")]
    [InlineData(11, 10, 10, "8;0;0;0", "ShortCD", "3", "CS 0")]
    [InlineData(20, 10, 10, "8;0;0;0", "OpenCS", "5", "CS 5 CD 0")]
    [InlineData(21, 10, 10, "32;0;0;0", "Noise", "40", "CS 0 CD 0")]
    [InlineData(30, 0, 0, "8;0;0;0", "OpenCS", "5", "CS 4-5")]
    [InlineData(31, 0, 0, "8;0;0;0", "OpenCS", "5", "CS 4-5 CD 0")]
    [InlineData(32, 0, 0, "8;0;0;0;2", "OpenCD", "3", "CD 3")]
    [InlineData(33, 0, 0, "8;0;0;0", "OpenCD", "3", "CD 3")]
    public void OpenShortPassesOnTheGoodPanelAndNamesTheFault(uint p_SubType, int p_Low, int p_High, string p_StrValue, string p_Setting, string p_Value, string p_Channel)
    {
        // The golden file is made only for sub-types 10 to 29, the ones that compare against it.
        string[] verdicts = GoodAndFaulty(p_SubType >= 10 && p_SubType < 30, p_Setting, p_Value, Item(p_SubType, p_Low, p_High, p_StrValue));
        Assert.Equal("PASS ", verdicts[0]);
        // Only the start is checked, because the part in parentheses varies with the sub-type,
        // e.g. "(48 over the limits)" for sub-type 31.
        Assert.StartsWith("FAIL Open Short fail at " + p_Channel + " (", verdicts[1]);
    }

    [Theory]
    [InlineData(0, 900, 0, "OpenCS", "5", "CS 5")]
    [InlineData(1, 0, 1300, "ShortCS", "7", "CS 7")]
    [InlineData(10, 10, 0, "Noise", "40", "CS 0")]
    [InlineData(11, 0, 10, "Noise", "40", "CS 0")]
    public void NoiseTestPassesOnTheGoodPanelAndNamesTheFault(uint p_SubType, int p_Low, int p_High, string p_Setting, string p_Value, string p_Channel)
    {
        NoiseTest item = new NoiseTest(p_SubType, 0, "Noise Test");
        item.setLowLimit(p_Low);
        item.setHighLimit(p_High);
        // A noise failure names only the channel, with nothing after it.
        Assert.Equal(new[] { "PASS ", "FAIL Noise is over range at " + p_Channel }, GoodAndFaulty(false, p_Setting, p_Value, item));
        Assert.Equal((uint)ERROR_CODES.ERR_NOISE_OVER_RANGE, item.m_ErrorCode);
    }

    [Fact]
    public void GoldenFileHoldsTheLevelsAndReadsBackAsWritten()
    {
        OpenShort adv = Item(10, 10, 10, "8;0;0;0");
        OpenShort cell = Item(21, 10, 10, "8;0;0;0");
        using (PTool_Main main = new PTool_Main())
        {
            try
            {
                MainWindowTests.Click(main, "Golden file");
                Assert.Contains("Golden file saved", main.richTextBox_main.Text);
                string[] lines = File.ReadAllLines(Golden);
                // The section headers must appear in this file order; any other line starting with
                // [ would break the match.
                Assert.Equal(new[] { "[OPEN_SHORT]", "[NOISE]", "[RAW_AVG]", "[RAW_STD]" }, lines.Where(line => line.StartsWith("[")));
                main.m_TestProgram.addAfterTestItem(-1, adv);
                main.m_TestProgram.addAfterTestItem(-1, cell);
                int[] reference = null, window = null;
                main.m_TestProgram.GetInitRefImage(ref reference, ref window, adv);
                // The first value on the file's CD_0 line must lie within 3 of the reference
                // image's first entry: if that entry is 500, anything from 497 to 503 passes.
                Assert.InRange(int.Parse(lines.First(line => line.StartsWith("CD_0=")).Substring(5).Split(',')[0]), reference[0] - 3, reference[0] + 3);
                // After the run, the items' golden getters must give exactly the numbers on the
                // file's lines.
                RunTests.ClickRun(main);
                // Type 0 is the AVG line and type 1 the STD line of each row.
                for (int type = 0; type < 2; type++)
                {
                    string name = type == 0 ? "AVG=" : "STD=";
                    Assert.Contains("CS_" + name + string.Join(",", Enumerable.Range(0, 127).Select(cs => adv.get_CS_Golden(type, cs))), lines);
                    Assert.Contains("CD_" + name + string.Join(",", Enumerable.Range(0, 79).Select(cd => adv.get_CD_Golden(type, cd))), lines);
                    for (int cd = 0; cd < main.m_CooltouchDevice.FrameHeight; cd++)
                        Assert.Contains("CD_" + cd + "=" + string.Join(",", Enumerable.Range(0, 127).Select(cs => cell.get_Raw_Golden(type, cs, cd))), lines);
                }
            }
            finally
            {
                File.Delete(Golden);
            }
        }
    }

    [Fact]
    public void AdvAndCellItemsWithoutGoldenFileFailNamingIt()
    {
        // No golden file may exist, so both golden-based items fail with its path in their
        // message.
        File.Delete(Golden);
        OpenShort adv = Item(11, 10, 10, "8;0;0;0");
        OpenShort cell = Item(20, 10, 10, "8;0;0;0");
        using (PTool_Main main = new PTool_Main())
        {
            main.m_TestProgram.addAfterTestItem(-1, adv);
            main.m_TestProgram.addAfterTestItem(-1, cell);
            RunTests.ClickRun(main);
        }
        Assert.Equal(new[] { "FAIL", "FAIL" }, new[] { adv.sState, cell.sState });
        Assert.Contains(Golden, adv.m_ErrorMsg);
        Assert.Contains(Golden, cell.m_ErrorMsg);
    }

    [Fact]
    public void NoDeviceGivesOpenDeviceError()
    {
        using (PTool_Main main = new PTool_Main())
        {
            OpenShort openShort = Item(0, 0, 65535, "8;0;0;0");
            NoiseTest noise = new NoiseTest(0, 1, "Noise Test");
            main.m_TestProgram.addAfterTestItem(-1, openShort);
            main.m_TestProgram.addAfterTestItem(-1, noise);
            // Detached after the items are added; both items then fail with 1001.
            main.m_CooltouchDevice.ControllerDetach();
            RunTests.ClickRun(main);
            Assert.Equal(new uint[] { 1001, 1001 }, new[] { openShort.m_ErrorCode, noise.m_ErrorCode });
            Assert.Equal("Open Device Error", noise.m_ErrorMsg);
        }
    }

    [Fact]
    public void IcNodeColumnsAreLeftOut()
    {
        NoiseTest item = new NoiseTest(1, 0, "Noise Test");
        item.setHighLimit(1300);
        item.setICNode0(7);
        // With IC node 0 at 7, the short at CS 7 is reported at CS 8. Adding IC node 1 at 8 makes
        // the same fault pass.
        Assert.Equal("FAIL Noise is over range at CS 8", GoodAndFaulty(false, "ShortCS", "7", item)[1]);
        item.setICNode1(8);
        Assert.Equal("PASS ", GoodAndFaulty(false, "ShortCS", "7", item)[1]);
    }

    [Fact]
    public void Line2LineTakesTheEdgeLimitsAtTheOuterPairsAndTheIcEdges()
    {
        OpenShort item = Item(30, 0, 0, "8;0;0;0");
        item.setCSEdgeLimit(2000);
        // An open at CS 0 lies at the outer pair, so the CS edge limit applies: 2000 passes, and
        // 100 fails at pair 0-1.
        Assert.Equal("PASS ", GoodAndFaulty(false, "OpenCS", "0", item)[1]);
        item.setCSEdgeLimit(100);
        Assert.StartsWith("FAIL Open Short fail at CS 0-1 (", GoodAndFaulty(false, "OpenCS", "0", item)[1]);
        // IC edge channels 20 and 22 put the short at CS 20 under the IC edge limit: 1000 passes,
        // and 100 fails at pair 19-20.
        item.setICEdgeChannel0(20);
        item.setICEdgeChannel2(22);
        item.setICEdgeLimit(1000);
        Assert.Equal("PASS ", GoodAndFaulty(false, "ShortCS", "20", item)[1]);
        item.setICEdgeLimit(100);
        Assert.StartsWith("FAIL Open Short fail at CS 19-20 (", GoodAndFaulty(false, "ShortCS", "20", item)[1]);
    }

    [Fact]
    public void DotAndDriveNumberLimitsCountTheFailures()
    {
        OpenShort dot = Item(31, 0, 0, "8;0;0;0");
        dot.setDotNumLimit(48);
        // The fault gives 48 failing dots: a limit of 48 passes, and 47 fails with the count in
        // the message.
        Assert.Equal("PASS ", GoodAndFaulty(false, "OpenCS", "5", dot)[1]);
        dot.setDotNumLimit(47);
        Assert.Equal("FAIL Open Short fail at CS 4-5 CD 0 (48 over the limits)", GoodAndFaulty(false, "OpenCS", "5", dot)[1]);
        OpenShort drive = Item(33, 0, 0, "8;0;0;0");
        drive.setDriveNumLimit(1);
        // The failing drive lines of this fault stay within a limit of 1.
        Assert.Equal("PASS ", GoodAndFaulty(false, "OpenCD", "3", drive)[1]);
    }
}
