/*
 * Checks the device object that each new main window opens: its identity, touch reads, debug
 * interface, receive threads, reboot, command replies, parameter words and bridge lookup. Expected
 * values come from controller.ini in the test binaries' folder. Setting reads one key from that
 * file, and WithSetting rewrites one key while an action runs, then restores the original lines.
 * XDoTool runs the external xdotool program and blocks until it exits, so pointer and key input is
 * in place before a test reads touches.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriteFen;
using pelrevan;
using testprogram.testitem;
using Xunit;

public class DeviceTests
{
    /// <summary>
    /// A setting of the stand-in device (stubs/controller.ini).
    /// </summary>
    internal static string Setting(string p_Name)
    {
        // The file is read again on every call, so a change made by WithSetting shows at once. The
        // '=' is part of the match, so a key such as PID does not match a line for PIDX. First
        // throws InvalidOperationException when no line matches.
        string line = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.ini")).First(l => l.StartsWith(p_Name + "="));
        // Returns everything after the first '=' unchanged: for the line PID=1A2B and the name
        // PID, the substring starts at index 4 and gives 1A2B.
        return line.Substring(p_Name.Length + 1);
    }

    /// <summary>
    /// Runs p_Act with the stand-in's setting p_Name at p_Value in the program folder's
    /// controller.ini, then puts the file back.
    /// </summary>
    internal static void WithSetting(string p_Name, string p_Value, Action p_Act)
    {
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.ini");
        string[] saved = File.ReadAllLines(file);
        // Every line for the key is dropped and one new line is added at the end, so the key
        // appears exactly once while p_Act runs, even if it was missing or repeated before.
        File.WriteAllLines(file, saved.Where(l => !l.StartsWith(p_Name + "=")).Concat(new[] { p_Name + "=" + p_Value }));
        try
        {
            p_Act();
        }
        finally
        {
            // The lines captured before the rewrite are written back in finally, so a failing
            // assertion inside p_Act still leaves the file as it was.
            File.WriteAllLines(file, saved);
        }
    }

    internal static void XDoTool(string p_Arguments)
    {
        // With UseShellExecute false, xdotool starts directly with the argument string.
        // WaitForExit holds the caller until all the listed steps are done, including any sleep
        // steps.
        using (Process process = Process.Start(new ProcessStartInfo("xdotool", p_Arguments) { UseShellExecute = false }))
            process.WaitForExit();
    }

    [Fact]
    public void IdentityIsReadAtStart()
    {
        using (PTool_Main main = new PTool_Main())
        {
            CooltouchDevice device = main.m_CooltouchDevice;
            // The settings hold hexadecimal text, so a base-16 conversion gives the numbers the
            // device reports.
            Assert.Equal(Convert.ToUInt32(Setting("FirmwareId"), 16), device.firmwareId);
            Assert.Equal(Convert.ToUInt32(Setting("SerialNo"), 16), device.serialNo);
            // The password bytes held by the device object are compared with the setting as ASCII
            // text.
            Assert.Equal(Setting("Password"), System.Text.Encoding.ASCII.GetString(device.m_DefinedPSW));
            Assert.Equal("U", device.ControllerType);
            Assert.Equal(2, device.ProtocolVersion);
            // The firmware version must also appear in the main window's device label.
            Assert.Contains(device.FWVersion, main.label_device.Text);
        }
    }

    [Fact]
    public void HeldMouseButtonIsReadAsTouchAtPointer()
    {
        using (PTool_Main main = new PTool_Main())
        {
            TouchesContainer touches = new TouchesContainer();
            System.Drawing.Rectangle screen = Screen.PrimaryScreen.Bounds;
            // The pointer goes to a quarter of the screen's width and half its height before
            // button 1 is pressed; on a screen 1280 wide that is x 320.
            XDoTool("mousemove " + screen.Width / 4 + " " + screen.Height / 2 + " mousedown 1");
            try
            {
                Stopwatch wait = Stopwatch.StartNew();
                // Polls every 10 ms until a touch report arrives or 2 s pass. If nothing arrives,
                // touches stays empty and First below throws.
                while (!main.m_CooltouchDevice.ControllerGetTouches(touches) && wait.ElapsedMilliseconds < 2000)
                    Thread.Sleep(10);
            }
            finally
            {
                // The button is released in finally, so a held button does not carry over into
                // later tests.
                XDoTool("mouseup 1");
            }
            // A slot with ID 0 is unused, so the first nonzero ID is the contact.
            OneTouch touch = touches.touches.First(t => t.ID != 0);
            Assert.True(touch.tipsw);
            Assert.Equal(1, touches.nTotal);
            // Coordinates are fractions of the screen, so the point at a quarter of the width must
            // read between 0.24 and 0.26.
            Assert.InRange(touch.x, 0.24, 0.26);
            Assert.InRange(touch.y, 0.49, 0.51);
        }
    }

    [Fact]
    public void DebugInterfaceStartsAndStops()
    {
        using (PTool_Main main = new PTool_Main())
        {
            main.m_CooltouchDevice.ControllerStartDebugInterface();
            Assert.True(main.m_CooltouchDevice.DebugInterfaceOpen);
            main.m_CooltouchDevice.ControllerStopDebugInterface();
            Assert.False(main.m_CooltouchDevice.DebugInterfaceOpen);
        }
    }

    [Fact]
    public void ReadThreadStartsWhetherStreamingOrNot()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // Both the custom and the touch interface's receive threads are started on a device
            // the constructor has already opened, and each must then report that it is running.
            main.m_CooltouchDevice.m_HidCustom.startRxThread();
            Assert.True(main.m_CooltouchDevice.m_HidCustom.threadRunning);
            main.m_CooltouchDevice.m_HidTouch.startRxThread();
            Assert.True(main.m_CooltouchDevice.m_HidTouch.threadRunning);
        }
    }

    [Fact]
    public void DeviceDisposedTwiceOpensAgain()
    {
        // The device is disposed explicitly before its main window is disposed. A second main
        // window must still find the touch interface attached.
        using (PTool_Main main = new PTool_Main())
            main.m_CooltouchDevice.Dispose();
        using (PTool_Main main = new PTool_Main())
            Assert.True(main.m_CooltouchDevice.m_HidTouch.isDeviceAttached());
    }

    [Fact]
    public void DeviceIsBackAfterSoftReset()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // The flash item joins the program and gets a Result of 100 before RebootDevice runs.
            ProgFlash item = new ProgFlash(0, 0, "Program Firmware", main.m_CooltouchDevice);
            main.m_TestProgram.addAfterTestItem(0, item);
            item.Result = 100;
            item.RebootDevice();
            Assert.Equal(22, main.m_CooltouchDevice.RebootDevice);
            Assert.NotEqual(1909, item.Errorcode);
            Assert.True(main.m_CooltouchDevice.m_HidTouch.isDeviceAttached());
            // The status must update successfully before Status_SoftReset is read. Because &&
            // stops at a failed update, a stale flag cannot make this pass.
            Assert.True(main.m_CooltouchDevice.ControllerUpdateStatus() && main.m_CooltouchDevice.Status_SoftReset);
        }
    }

    [Fact]
    public void RefusedCommandFailsAndKnownOneSucceeds()
    {
        using (PTool_Main main = new PTool_Main())
        {
            CooltouchDevice device = main.m_CooltouchDevice;
            // The device refuses 0x77, so that send returns false, while the touch command with
            // argument 1 must succeed.
            Assert.False(device.ControllerSendCommand(device.m_HidTouch, 0x77, 0));
            Assert.True(device.ControllerSendCommand(device.m_HidTouch, CooltouchDevice.CMD_TOUCH, 1));
        }
    }

    [Fact]
    public void ParameterWordWrittenIsReadBack()
    {
        using (PTool_Main main = new PTool_Main())
        {
            DeviceInfo item = new DeviceInfo(300, 0, "Check Disable HID", main.m_CooltouchDevice);
            // Check_Disable_HID writes the parameter word and reads it back; 100 is the result
            // when the two match.
            Assert.Equal(100, item.Check_Disable_HID());
        }
    }

    [Fact]
    public void DisableHidCheckPutsBackTheWordReadFromTheDevice()
    {
        using (PTool_Main main = new PTool_Main())
        {
            CooltouchDevice device = main.m_CooltouchDevice;
            // Parameters are fetched first, so the device's current GEN_CONF value can be restored
            // in finally.
            device.ControllerGetParams();
            string saved = device.m_RandomAccessParameters[(int)XMLS.GEN_CONF].Value;
            try
            {
                device.m_RandomAccessParameters[(int)XMLS.GEN_CONF].Value = "37";
                // 37 is written to the device, and then only the local copy is set to 5. The check
                // must therefore work from the device's word and not from the program's copy.
                device.ControllerSendParams();
                // The copy held by the program is older than the device's word.
                device.m_RandomAccessParameters[(int)XMLS.GEN_CONF].Value = "5";
                DeviceInfo item = new DeviceInfo(300, 0, "Check Disable HID");
                main.m_TestProgram.addAfterTestItem(-1, item);
                RunTests.ClickRun(main);
                Assert.Equal("PASS", item.sState);
                device.ControllerGetParams();
                // Reading the parameters again shows that the check put back 37, the device's
                // word, and not the stale 5.
                Assert.Equal("37", device.m_RandomAccessParameters[(int)XMLS.GEN_CONF].Value);
            }
            finally
            {
                device.m_RandomAccessParameters[(int)XMLS.GEN_CONF].Value = saved;
                // The original value is sent back even if an assertion failed.
                device.ControllerSendParams();
            }
        }
    }

    [Fact]
    public void BridgeIsFoundByItsExactIds()
    {
        using (PTool_Main main = new PTool_Main())
        {
            ushort vid = Convert.ToUInt16(Setting("VID"), 16);
            ushort pid = Convert.ToUInt16(Setting("PID"), 16);
            // The lookup must match both IDs exactly: the PID plus one fails, and so does a PID of
            // zero.
            Assert.True(main.m_CooltouchDevice.m_HidTouch.findDeviceBridge(vid, pid));
            Assert.False(main.m_CooltouchDevice.m_HidTouch.findDeviceBridge(vid, (ushort)(pid + 1)));
            Assert.False(main.m_CooltouchDevice.m_HidTouch.findDeviceBridge(vid, 0));
        }
    }
}
