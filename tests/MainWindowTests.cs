/*
 * Tests the main window's buttons on a freshly built PTool_Main in each test. Click finds each
 * button by its caption, and the tests check what the button leaves on the device and in the test
 * program.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriteFen;
using testprogram;
using testprogram.testitem;
using Xunit;

public class MainWindowTests
{
    /// <summary>
    /// Show makes the window create its controls. The button is looked for only in the first
    /// FlowLayoutPanel, and First throws if no button there has the caption.
    /// </summary>
    internal static void Click(PTool_Main p_Main, string p_Button)
    {
        p_Main.Show();
        p_Main.Controls.OfType<FlowLayoutPanel>().First().Controls.OfType<Button>().First(b => b.Text == p_Button).PerformClick();
    }

    [Fact]
    public void StartCreatesDeviceAndTestProgram()
    {
        using (PTool_Main main = new PTool_Main())
        {
            main.Show();
            Assert.NotNull(main.m_CooltouchDevice);
            Assert.NotNull(main.m_TestProgram);
            // The test program works on the same device object the window holds.
            Assert.Same(main.m_CooltouchDevice, main.m_TestProgram.CooltouchDevice);
        }
    }

    [Fact]
    public void ChangePasswordReplacesTheDevicePassword()
    {
        using (PTool_Main main = new PTool_Main())
        {
            // The dialog handler is set up before the click that opens the dialog. In tab order,
            // the boxes are the current password, the new one and its repeat.
            EditorTests.WhenOpen(form => form is PasswordEntry, dialog =>
            {
                TextBox[] boxes = dialog.Controls.OfType<TextBox>().OrderBy(box => box.TabIndex).ToArray();
                boxes[0].Text = DeviceTests.Setting("Password");
                boxes[1].Text = boxes[2].Text = "87654321";
                dialog.Controls.OfType<Button>().First(button => button.Text == "Ok").PerformClick();
            });
            Click(main, "Change password");
            Assert.Equal("87654321", System.Text.Encoding.ASCII.GetString(main.m_CooltouchDevice.m_DefinedPSW));
        }
    }

    [Fact]
    public void ResetClearsTheRunAndTheVerdicts()
    {
        using (PTool_Main main = new PTool_Main())
        {
            DeviceInfo item = new DeviceInfo(300, 0, "Check Disable HID");
            main.m_TestProgram.addAfterTestItem(-1, item);
            RunTests.ClickRun(main);
            Assert.Equal("PASS", item.sState);
            // Reset takes a passed item back to FAIL, and the program back to offline with an
            // empty console.
            Click(main, "Reset");
            Assert.Equal(tPState.PSTATE_OFFLINE, main.m_TestProgram.getState());
            Assert.Equal("", main.m_TestProgram.getConsole());
            Assert.Equal("FAIL", item.sState);
        }
    }

    [Fact]
    public void GoldenFileIsNotMadeWithoutDevice()
    {
        using (PTool_Main main = new PTool_Main())
        {
            string golden = Module1Path("ptool_golden_limit.ini");
            // With the controller detached no golden file is written. The File.Exists check holds
            // only if no earlier test left the file behind; the OpenShortTests delete it after
            // each use.
            main.m_CooltouchDevice.ControllerDetach();
            Click(main, "Golden file");
            Assert.Contains("Golden file not saved", main.richTextBox_main.Text);
            Assert.False(File.Exists(golden));
        }
    }

    private static string Module1Path(string p_FileName)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p_FileName);
    }
}
