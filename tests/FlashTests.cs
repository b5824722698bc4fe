/*
 * Tests programming and comparing firmware images in the device's flash through ProgFlash and
 * ProgBridgeFlash items. Flash and Bridge build the items, and Run runs them alone in a fresh main
 * window. Changed makes altered or cut copies of the sample images in temporary files, so that a
 * compare against what an earlier step wrote can be made to fail at a chosen byte. The tests share
 * the device's flash: a compare passes only on what a previous program step left there, so the
 * order of items within a test matters. Verdict and InOrder read the outcome from the item and
 * from the window text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BriteFen;
using pelrevan;
using testprogram.testitem;
using Xunit;

/// <summary>
/// Flash and bridge programming on the stand-in, whose flash holds what earlier tests wrote.
/// The sample files (tests/*.bin, *.wif) are in the program's folder; in firmware.bin the bytes of
/// section 3 start at 168, those of section 1 at 16.
/// </summary>
public class FlashTests
{
    /// <summary>
    /// Expected m_ErrorMsg of a program step that did write the image; the compares run after it
    /// still pass, so the write itself went through.
    /// </summary>
    const string SecurityKeyError = "Security Key Feedback Error";

    /// <summary>
    /// In these tests sub-types 0 and 2 program and 1 and 3 compare, and p_Value names the image
    /// file. A p_LowLimit of 1 makes the program step erase the configuration too, as
    /// ConfigurationIsErasedWhenTheOptionAsks shows.
    /// </summary>
    static ProgFlash Flash(uint p_SubType, string p_Value, int p_LowLimit = 0)
    {
        ProgFlash item = new ProgFlash(p_SubType, 0, "Flash " + p_SubType);
        item.setStrValue(p_Value);
        item.setLowLimit(p_LowLimit);
        return item;
    }

    /// <summary>
    /// In these tests sub-type 0 writes the image, 1 compares with a file, 2 reports the version
    /// and 3 checks the CRC given in p_Value.
    /// </summary>
    static ProgBridgeFlash Bridge(uint p_SubType, string p_Value)
    {
        ProgBridgeFlash item = new ProgBridgeFlash(p_SubType, 0, "Bridge " + p_SubType);
        item.setStrValue(p_Value);
        return item;
    }

    /// <summary>
    /// Runs p_Items alone with the Run button, the window's text cleared first.
    /// </summary>
    static void Run(PTool_Main p_Main, params TestItem[] p_Items)
    {
        // Clearing the list first keeps items from an earlier Run in the same window from running
        // again.
        p_Main.m_TestProgram.clearTestList();
        p_Main.richTextBox_main.Clear();
        foreach (TestItem item in p_Items)
        {
            // Any item that is not a ProgFlash is cast to ProgBridgeFlash, so any other item type
            // throws InvalidCastException here.
            if (item is ProgFlash)
                p_Main.m_TestProgram.addAfterTestItem(-1, (ProgFlash)item);
            else
                p_Main.m_TestProgram.addAfterTestItem(-1, (ProgBridgeFlash)item);
        }
        RunTests.ClickRun(p_Main);
    }

    /// <summary>
    /// A copy of the sample p_File with p_Bytes at p_Offset, cut to p_Length bytes if given.
    /// </summary>
    static string Changed(string p_File, int p_Offset, byte[] p_Bytes, int p_Length = -1)
    {
        byte[] bytes = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p_File));
        // p_Offset plus the length of p_Bytes must fit within the file, or CopyTo throws. An empty
        // p_Bytes changes nothing, which lets a caller only cut the file.
        p_Bytes.CopyTo(bytes, p_Offset);
        string file = Path.GetTempFileName();
        // A negative p_Length keeps every byte; with 300 the copy keeps bytes 0 to 299.
        File.WriteAllBytes(file, bytes.Take(p_Length < 0 ? bytes.Length : p_Length).ToArray());
        return file;
    }

    static void InOrder(string p_Text, params string[] p_Parts)
    {
        int at = 0;
        foreach (string part in p_Parts)
        {
            // Each search starts where the previous part was found. For the text "Erasing ...
            // Programming ...", the parts Programming then Erasing fail, because the search for
            // Erasing starts after it.
            at = p_Text.IndexOf(part, at);
            Assert.True(at >= 0, part + " (in order) in: " + p_Text);
        }
    }

    static void Verdict(TestItem p_Item, string p_State, uint p_ErrorCode)
    {
        // State and code are compared as one string, so a failing assert shows both actual values
        // together, e.g. "FAIL 1908".
        Assert.Equal(p_State + " " + p_ErrorCode, p_Item.sState + " " + p_Item.m_ErrorCode);
    }

    [Fact]
    public void ProgramFirmwareResetsAndFailsOnTheKeyThenCompareFindsIt()
    {
        using (PTool_Main main = new PTool_Main())
        {
            ProgFlash program = Flash(0, "firmware.bin");
            ProgFlash same = Flash(1, "firmware.bin");
            // Offset 178 lies 10 bytes into section 3, which starts at 168, so this copy differs
            // from the written image in one byte.
            ProgFlash changed = Flash(1, Changed("firmware.bin", 178, new byte[] { 0x55 }));
            // No sample file is named 0. The error message ends in the separator and 0, showing
            // that the name was joined to a folder.
            ProgFlash none = Flash(1, "0");
            Run(main, program, same, changed, none);
            string text = main.richTextBox_main.Text;
            // Plain programming erases, writes and then resets the device. There is no
            // configuration erase, because p_LowLimit is 0.
            InOrder(text, "Erasing ...", "Programming ...", "Please wait while device reset ...");
            Assert.DoesNotContain("Erasing Config", text);
            Assert.Equal(SecurityKeyError, program.m_ErrorMsg);
            Assert.Equal("PASS", same.sState);
            Verdict(changed, "FAIL", 1908);
            Verdict(none, "FAIL", 1901);
            Assert.EndsWith(Path.DirectorySeparatorChar + "0", none.m_ErrorMsg);
        }
    }

    [Fact]
    public void ProgramAndCompareWifCoverEverySection()
    {
        using (PTool_Main main = new PTool_Main())
        {
            ProgFlash program = Flash(2, "firmware.wif");
            ProgFlash same = Flash(3, "firmware.wif");
            ProgFlash changed = Flash(3, Changed("firmware.wif", 20, new byte[] { 0x55 }));
            // BitConverter.GetBytes gives the four little-endian bytes 00 00 04 00, which replace
            // the first four bytes of the copy; programming it fails with 1916.
            ProgFlash small = Flash(2, Changed("firmware.wif", 0, BitConverter.GetBytes(0x40000)));
            // Nothing is overwritten; the copy is only cut to its first 300 bytes, and comparing
            // it fails with 1901.
            ProgFlash cut = Flash(3, Changed("firmware.wif", 0, new byte[0], 300));
            Run(main, program, same, changed, small, cut);
            Assert.Equal(SecurityKeyError, program.m_ErrorMsg);
            Assert.Equal("PASS", same.sState);
            Verdict(changed, "FAIL", 1908);
            Verdict(small, "FAIL", 1916);
            Verdict(cut, "FAIL", 1901);
        }
    }

    [Fact]
    public void BridgeImageIsWrittenComparedAndReported()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // The items run in this order: write bridge.bin, compare it (PASS), compare
            // firmware.bin (FAIL 1923), report the version with an empty value (PASS), then check
            // the CRC with a matching and a non-matching value.
            ProgBridgeFlash[] items = { Bridge(0, "bridge.bin"), Bridge(1, "bridge.bin"), Bridge(1, "firmware.bin"), Bridge(2, ""),
                Bridge(3, "0xAFA720B3"), Bridge(3, "0xAFA720B4") };
            Run(main, items);
            Assert.Equal("PASS PASS FAIL PASS PASS FAIL", string.Join(" ", items.Select(item => item.sState)));
            Assert.Equal(1923u, items[2].m_ErrorCode);
            Assert.Contains("Bridge Firmware Version : 1.2", main.richTextBox_main.Text);
            // The failing CRC item's console gives the CRC the device reported, which is the value
            // the fifth item matched.
            Assert.Contains("Bridge Firmware CRC : 0xAFA720B3", items[5].getConsole());
        }
    }

    [Fact]
    public void SectionAtAnotherAddressIsWrittenOnlyWhenForced()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // A Guid's 16 random bytes at 168 make section 3 of this copy differ from what flash
            // holds, so only a real write can make a later compare pass.
            string file = Changed("firmware.bin", 168, Guid.NewGuid().ToByteArray());
            ProgFlash program = Flash(0, file);
            // With FlashSection3 at 12000 and no force flag, nothing is erased and the item fails
            // with 1912. The compare after it shows flash unchanged.
            DeviceTests.WithSetting("FlashSection3", "12000", () => Run(main, program));
            Verdict(program, "FAIL", 1912);
            Assert.DoesNotContain("Erasing", main.richTextBox_main.Text);
            ProgFlash compare = Flash(1, file);
            Run(main, compare);
            Verdict(compare, "FAIL", 1908);

            // The suffix ;1 after the file name forces the write; the compare below then passes.
            ProgFlash forced = Flash(0, file + ";1");
            DeviceTests.WithSetting("FlashSection3", "12000", () => Run(main, forced));
            Assert.Equal(SecurityKeyError, forced.m_ErrorMsg);
            compare = Flash(1, file);
            Run(main, compare);
            Assert.Equal("PASS", compare.sState);
        }
    }

    [Fact]
    public void TwoMegabitRulesApplyToATwoMegabitFirmwareId()
    {
        using (PTool_Main main = new PTool_Main())
        {
            CooltouchDevice device = main.m_CooltouchDevice;
            uint id = device.firmwareId;
            // With its first four bytes set to 00 00 04 00, this copy programs under the id set
            // below, while the unchanged image fails there with 1916.
            string small = Changed("firmware.bin", 0, BitConverter.GetBytes(0x40000));
            ProgFlash large = Flash(0, "firmware.bin"), forced = Flash(0, small + ";1"), program = Flash(0, small);
            try
            {
                // Build 0x2600 at revision 0x500: the 2M layout, which has no forced write.
                device.firmwareId = 0x26003500;
                Run(main, large);
                // Fails with 1912 even though the item has ;1.
                DeviceTests.WithSetting("FlashSection3", "12000", () => Run(main, forced));
                // Set again so that the last run starts from the same id as the first, whatever
                // the runs between left in firmwareId.
                device.firmwareId = 0x26003500;
                Run(main, program);
            }
            finally
            {
                // Restored in finally so that a throwing run cannot leave later tests under the
                // changed id; the verdicts are checked only afterwards.
                device.firmwareId = id;
            }
            Verdict(large, "FAIL", 1916);
            Verdict(forced, "FAIL", 1912);
            Assert.Equal(SecurityKeyError, program.m_ErrorMsg);
        }
    }

    [Fact]
    public void FlashIsProtectedAroundProgramFromRevision2600()
    {
        using (PTool_Main main = new PTool_Main())
        {
            CooltouchDevice device = main.m_CooltouchDevice;
            uint id = device.firmwareId;
            ProgFlash program = Flash(0, "firmware.bin"), again = Flash(0, "firmware.bin");
            try
            {
                // Keeps the upper 20 bits of the id and puts 2608 (0xA30) in the lower 12; for id
                // 0x12345678 this gives 0x12345A30.
                device.firmwareId = (id & 0xFFFFF000) | 2608;
                Run(main, program);
                InOrder(main.richTextBox_main.Text, "Unprotect Flash ...", "Erasing ...", "Programming ...", "Protect Flash ...");
                Assert.Equal(SecurityKeyError, program.m_ErrorMsg);
                // Under the original id the next program fails with 1904, with flash still
                // protected by the run before.
                device.firmwareId = id;
                Run(main, again);
                Verdict(again, "FAIL", 1904);
            }
            finally
            {
                device.firmwareId = id;
                // Unprotecting is done between MOD_EnableFlash and MOD_DisableFlash, so that later
                // tests can erase and write flash again.
                ProgFlash unprotect = new ProgFlash(0, 0, "Unprotect", device);
                unprotect.MOD_EnableFlash();
                device.m_Flash.UnprotectFlash(device.m_HidCustom, device.m_HidTouch, device.ControllerType, device.ProtocolVersion);
                unprotect.MOD_DisableFlash();
            }
        }
    }

    [Fact]
    public void ConfigurationIsErasedWhenTheOptionAsks()
    {
        // Reads the device's live parameter words by reflection: Device is a static field,
        // m_StoredParameters a private instance field.
        Type controller = typeof(PTool_Main).Assembly.GetType("stubs.TouchController");
        object device = controller.GetField("Device").GetValue(null);
        ushort[] stored = (ushort[])controller.GetField("m_StoredParameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device);
        // Flattens the words into byte offset and value pairs before the run erases them. For
        // example, the words 0x1234 and 0xFFFF become 0, 0x1234, 2, 0xFFFF.
        int[] saved = stored.SelectMany((word, i) => new[] { 2 * i, (int)word }).ToArray();
        using (PTool_Main main = new PTool_Main())
        {
            try
            {
                ProgFlash program = Flash(0, "firmware.bin", 1);
                Run(main, program);
                Assert.Contains("Erasing Config ...", main.richTextBox_main.Text);
                Assert.Equal(SecurityKeyError, program.m_ErrorMsg);
                // stored is the same array that was read before the run, so this checks that the
                // erase set every word in it to 0xFFFF.
                Assert.All(stored, word => Assert.Equal(0xFFFF, word));
            }
            finally
            {
                // The device came back under the erased block's ids; Program Flash (XMLS) puts the block back.
                SetupConfig restore = new SetupConfig(0, 0, "Program Flash (XMLS)");
                // Writes the saved pairs to a temporary XMLS file, which the restore item programs
                // back.
                restore.setStrValue(ConfigTests.Xmls(Path.GetTempFileName(), saved));
                main.m_TestProgram.clearTestList();
                main.m_TestProgram.addAfterTestItem(-1, restore);
                RunTests.ClickRun(main);
                Assert.Equal("PASS", restore.sState);
            }
        }
    }
}
