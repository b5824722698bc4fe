/*
 * Tests the program editor, the item list and program save and load by driving their controls
 * directly: clicks, selections and grid edits are raised in code. WhenOpen answers dialogs that
 * appear while a click is being handled. It polls the open forms from a WinForms timer, which
 * keeps ticking inside a modal dialog's loop, and a test must register it before the click that
 * opens the dialog. Save writes a program to a temp file, and ShowFirstItem loads that file into
 * the editor and returns the grid of its first item. Describe flattens an item's fields into one
 * string, so whole lists can be compared after a round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriteFen;
using testprogram;
using testprogram.testitem;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// Acts once on the first open form p_Match takes, as soon as it shows (a modal dialog
    /// included, whose loop runs the timer), on the form's own thread as a user's action is: a
    /// dialog of the run thread is touched from there only.
    /// </summary>
    internal static void WhenOpen(Func<Form, bool> p_Match, Action<Form> p_Act)
    {
        // A WinForms timer ticks through the message loop of the thread that created it, so p_Act
        // can touch that thread's forms directly.
        Timer timer = new Timer();
        timer.Interval = 50;
        timer.Tick += (s, e) =>
        {
            // Application.OpenForms lists the open forms of every thread, and the first one that
            // p_Match accepts is taken.
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(p_Match);
            if (form == null)
                return;
            // The timer is disposed before acting, so a dialog that stays open, or a second
            // matching form, is not handled again.
            timer.Dispose();
            // A form owned by another thread, such as a question from the run thread, is handled
            // through Invoke on that thread. Invoke blocks this tick until p_Act returns.
            if (form.InvokeRequired)
                form.Invoke(p_Act, form);
            else
                p_Act(form);
        };
        timer.Start();
    }

    static T Find<T>(Control p_Parent, string p_Name) where T : Control
    {
        // Searches all nested controls and takes the first match. A missing name throws
        // IndexOutOfRangeException.
        return (T)p_Parent.Controls.Find(p_Name, true)[0];
    }

    static void Click(Form p_Form, string p_Text)
    {
        // First throws when no button has that text.
        p_Form.Controls.OfType<Button>().First(b => b.Text == p_Text).PerformClick();
    }

    static string Describe(TestItem i)
    {
        // Fields are joined with '|', so a change to any field in a save and load round trip
        // changes the string.
        return string.Join("|", i.GetType().Name, i.getXmlTestType(), i.getXmlTestName(), i.getTestName(), i.SubType,
            i.Position, i.enConsole, i.enLog, i.LowLimit, i.HighLimit, i.CSLimit, i.CDLimit, i.CSEdgeLimit, i.CDEdgeLimit,
            i.ICEdgeChannel0, i.ICEdgeChannel1, i.ICEdgeChannel2, i.ICEdgeLimit, i.Limit, i.DotNumLimit,
            i.DriveNumLimit, i.ICNode0, i.ICNode1, i.StrValue);
    }

    static string Save(TestProgram p_Program)
    {
        string file = Path.GetTempFileName();
        // FileMode.Create truncates the temp file that GetTempFileName created.
        using (FileStream fl = new FileStream(file, FileMode.Create))
            p_Program.saveProgram(fl);
        return file;
    }

    /// <summary>
    /// Shows p_Program in p_Editor with its first item selected, and returns that item's grid.
    /// </summary>
    static DataGridView ShowFirstItem(PTool_Params p_Editor, TestProgram p_Program)
    {
        p_Editor.Preset(Save(p_Program));
        p_Editor.Show();
        // Selecting the first list entry fills the selected tab. That tab must hold exactly one
        // grid, because Single throws otherwise.
        Find<ListView>(p_Editor, "listView1").Items[0].Selected = true;
        return Find<TabControl>(p_Editor, "tabControl1").SelectedTab.Controls.OfType<DataGridView>().Single();
    }

    [Fact]
    public void SaveThenLoadGivesSameItemsAndValues()
    {
        TestProgram saved = new TestProgram();
        saved.setProgramName("Line 7");
        int n = 0;
        foreach (TestItem item in new TestItem[] { new OpenShort(21, 0, "Open Short_Cell - Std"), new NoiseTest(1, 0, "Noise Test - Max"),
            new DrawBar(1, 0, "Draw Frame/Cross Advanced Test"), new ConnepelreVan(1, 0, "Customer PID/VID"), new BarCodeInfo(0, 0, "Get BarCode") })
        {
            // Each item gets values that depend on n, so fields swapped between items show up in
            // Describe.
            item.setEnLog(false);
            item.setLowLimit(1.5 + n);
            item.setCSLimit(7 + n);
            item.setICNode1(9 + n);
            // n++ inside the string advances the counter once per item, after the other setters
            // have used the old value. The first item gets 1.5, 7, 9 and "3;x0", and the second
            // gets 2.5, 8, 10 and "3;x1".
            item.setStrValue("3;x" + n++);
            saved.addAfterTestItem(-1, item);
        }

        using (PTool_Main main = new PTool_Main())
        {
            main.LoadProgram(Save(saved));
            Assert.Equal("Line 7", main.m_TestProgram.getProgramName());
            Assert.Equal(saved.getTestList().Select(Describe), main.m_TestProgram.getTestList().Select(Describe));
            // Every loaded item must be bound to the main window's device object, and the DrawBar
            // at index 2 must carry the program's window handle.
            Assert.All(main.m_TestProgram.getTestList(), i => Assert.Same(main.m_CooltouchDevice, i.m_CooltouchDevice));
            Assert.Equal(main.m_TestProgram.WindowHandle, ((DrawBar)main.m_TestProgram.getTestItem(2)).WindowHandle);
        }
    }

    [Fact]
    public void GridEditReachesItemOnUpdateAndSurvivesSaveAs()
    {
        TestProgram saved = new TestProgram();
        saved.addAfterTestItem(-1, new ShortCheck(0, 0, "Short Check - Std"));
        string newFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        using (PTool_Main main = new PTool_Main())
        using (PTool_Params editor = new PTool_Params(main.m_CooltouchDevice, main.richTextBox_main, main.progressBar_main))
        {
            DataGridView grid = ShowFirstItem(editor, saved);
            // Row 4 of this item's grid is the frame count.
            Assert.Equal("No. of Frames", grid.Rows[4].Cells["Name"].Value);
            grid.CurrentCell = grid.Rows[4].Cells["Value"];
            // Typing into the editing control and ending the edit stores the value in the grid.
            // Only the Update click passes it on to the item.
            grid.BeginEdit(true);
            grid.EditingControl.Text = "12";
            grid.EndEdit();
            Find<Button>(editor, "button_Update").PerformClick();

            // The save dialog's handler is registered before Save As is clicked, because the click
            // stays inside the modal dialog until the handler presses Save.
            WhenOpen(f => f.Text == "Save Test Program", f =>
            {
                // The file name box is the combo box whose style is not DropDownList.
                f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = newFile;
                Click(f, "Save");
            });
            Find<Button>(editor, "button_saveas").PerformClick();

            main.LoadProgram(editor.getNewFileName());
            // After reloading the saved file, 12 is the first semicolon-separated field of the
            // item's value string.
            Assert.Equal("12;0;0;90;0;0;0;10;10;10;10;1;0;0", main.m_TestProgram.getTestItem(0).getStrValue());
        }
    }

    [Fact]
    public void WrongPasswordInsertsNothingRightOneOpensItemList()
    {
        using (PTool_Main main = new PTool_Main())
        using (PTool_Params editor = new PTool_Params(main.m_CooltouchDevice, main.richTextBox_main, main.progressBar_main))
        {
            editor.Show();
            Find<Button>(editor, "button_new").PerformClick();
            // Each insert registers the password handler before clicking add, because the click
            // opens the password dialog modally.
            Action<string> insertWith = password =>
            {
                WhenOpen(f => f is PasswordForm, f =>
                {
                    f.Controls.OfType<TextBox>().Single().Text = password;
                    Click(f, "OK");
                });
                Find<Button>(editor, "button_addItem").PerformClick();
            };

            // Registered once, this handler closes the error shown after the wrong password.
            WhenOpen(f => f.Text == "Error Message", f => f.Close());
            insertWith("Wrong123");
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is PTool_ItemList);
            Assert.Empty(Find<ListView>(editor, "listView1").Items);

            insertWith(DeviceTests.Setting("Password"));
            // Single also fails if more than one item list is open.
            Form itemList = Application.OpenForms.Cast<Form>().Single(f => f is PTool_ItemList);
            itemList.Close();
        }
    }

    [Fact]
    public void ItemInsertedThroughTheItemListShowsInTheEditorsList()
    {
        TestProgram saved = new TestProgram();
        saved.addAfterTestItem(-1, new DeviceInfo(400, 0, "Check Vendor Code"));

        string[] rows = null;
        using (PTool_Main main = new PTool_Main())
        {
            main.LoadProgram(Save(saved));
            // Edit program shows the editor modally, so everything inside it runs from WhenOpen
            // while the editor's loop runs. The nested WhenOpen answers the password dialog in
            // turn.
            WhenOpen(f => f is PTool_Params, editor =>
            {
                ListView list = Find<ListView>(editor, "listView1");
                list.Items[0].Selected = true;
                WhenOpen(f => f is PasswordForm, f =>
                {
                    f.Controls.OfType<TextBox>().Single().Text = DeviceTests.Setting("Password");
                    Click(f, "OK");
                });
                Find<Button>(editor, "button_addItem").PerformClick();
                Form itemList = Application.OpenForms.Cast<Form>().Single(f => f is PTool_ItemList);
                Find<ListBox>(itemList, "listBox1").SelectedIndex = 0;
                Find<Button>(itemList, "button_add").PerformClick();
                // The rows are read as the position text plus the third column before the editor
                // closes.
                rows = list.Items.Cast<ListViewItem>().Select(r => r.Text + "|" + r.SubItems[2].Text).ToArray();
                editor.Close();
            });
            MainWindowTests.Click(main, "Edit program");
        }
        // The item inserted from the list's first entry appears as row 0, ahead of the selected
        // Check Vendor Code, which moves to row 1.
        Assert.Equal(new[] { "0|Connect", "1|Check Vendor Code" }, rows);
    }

    [Fact]
    public void ItemsAddedAfterARemovalGoWhereTheirPositionSays()
    {
        TestProgram program = new TestProgram();
        foreach (string name in new[] { "Check Disable HID", "Check Vendor Code", "Check Product ID" })
            program.addAfterTestItem(-1, new DeviceInfo(300, 0, name));
        // The list is HID, Vendor, Product. Removing index 1 leaves HID, Product. Adding after 1
        // gives HID, Product, Last, and adding before 2 gives the order asserted below.
        program.removeTestItem(1);
        program.addAfterTestItem(1, new DeviceInfo(300, 0, "Last"));
        program.addBeforeTestItem(2, new DeviceInfo(300, 0, "Before last"));
        Assert.Equal(new[] { "Check Disable HID", "Check Product ID", "Before last", "Last" }, program.getTestList().Select(i => i.getTestName()));
    }

    [Fact]
    public void FileThatCannotBeReadGivesEmptyProgram()
    {
        string notProgram = Path.GetTempFileName();
        File.WriteAllText(notProgram, "not a test program");
        // Both a file holding non-XML text and a path that does not exist must leave the list
        // empty and the name box at DefaultProgramName.
        foreach (string file in new string[] { notProgram, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml") })
        {
            using (PTool_Main main = new PTool_Main())
            using (PTool_Params editor = new PTool_Params(main.m_CooltouchDevice, main.richTextBox_main, main.progressBar_main))
            {
                editor.Preset(file);
                Assert.Empty(Find<ListView>(editor, "listView1").Items);
                Assert.Equal("DefaultProgramName", Find<TextBox>(editor, "textBox_FileName").Text);
            }
        }
    }

    [Fact]
    public void EditedProgramIsReloadedWhenTheEditorCloses()
    {
        TestProgram saved = new TestProgram();
        saved.addAfterTestItem(-1, new DeviceInfo(300, 0, "Check Disable HID"));
        saved.addAfterTestItem(-1, new DeviceInfo(400, 1, "Check Vendor Code"));
        string newFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        using (PTool_Main main = new PTool_Main())
        {
            main.LoadProgram(Save(saved));
            // Inside the modal editor, this handler deletes the first item, saves as a new file
            // and closes the editor. The main window must then have loaded that new file.
            WhenOpen(f => f is PTool_Params, editor =>
            {
                Find<ListView>(editor, "listView1").Items[0].Selected = true;
                Find<Button>(editor, "button_delItem").PerformClick();
                WhenOpen(f => f.Text == "Save Test Program", f =>
                {
                    f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = newFile;
                    Click(f, "Save");
                });
                Find<Button>(editor, "button_saveas").PerformClick();
                editor.Close();
            });
            MainWindowTests.Click(main, "Edit program");
            Assert.Equal(newFile, main.m_ProgramFile);
            Assert.Equal("Check Vendor Code", main.m_TestProgram.getTestItem(0).getTestName());
            Assert.Equal(1, main.m_TestProgram.getItemCount());
        }
    }

    /// <summary>
    /// Raises the grid's double-click on a cell.
    /// </summary>
    static void DoubleClick(DataGridView p_Grid, int p_Column, int p_Row)
    {
        // OnCellDoubleClick is protected, so reflection calls it to raise CellDoubleClick without
        // a real mouse event.
        typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p_Grid, new object[] { new DataGridViewCellEventArgs(p_Column, p_Row) });
    }

    [Fact]
    public void FileBesideTheProgramFolderKeepsItsFullPath()
    {
        TestProgram saved = new TestProgram();
        saved.addAfterTestItem(-1, new SetupConfig(0, 0, "Program Flash (XMLS)"));
        // The trailing '/' is trimmed and "x" is appended, so the sibling folder's path begins
        // with the program folder's path as text. The full path of a file there must still be kept
        // in the grid.
        string sibling = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "x";
        string xmls = Path.Combine(sibling, "a.xmls");
        Directory.CreateDirectory(sibling);
        File.WriteAllText(xmls, "<XMLS />");
        try
        {
            using (PTool_Main main = new PTool_Main())
            using (PTool_Params editor = new PTool_Params(main.m_CooltouchDevice, main.richTextBox_main, main.progressBar_main))
            {
                DataGridView grid = ShowFirstItem(editor, saved);
                WhenOpen(f => f.Text == "Load Configuration file", f =>
                {
                    f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = xmls;
                    Click(f, "Open");
                });
                // Double-clicking the value cell of the last row opens the file dialog, which the
                // handler above fills in.
                DoubleClick(grid, 1, grid.RowCount - 1);
                Assert.Equal(xmls, grid.Rows[grid.RowCount - 1].Cells["Value"].Value);
            }
        }
        finally
        {
            // The sibling folder and its file are removed even if an assertion failed.
            Directory.Delete(sibling, true);
        }
    }

    [Fact]
    public void KeepingEditsOnceStillAsksAtTheNextStepChange()
    {
        TestProgram saved = new TestProgram();
        saved.addAfterTestItem(-1, new ShortCheck(0, 0, "Short Check - Std"));
        saved.addAfterTestItem(-1, new DeviceInfo(400, 1, "Check Vendor Code"));
        int questions = 0;
        // Each answer registers a handler for one message box, counts it, and presses the given
        // button.
        Action<string> answer = button => WhenOpen(f => f.Text == "SelsaTia GUI - Message", f => { questions++; Click(f, button); });

        using (PTool_Main main = new PTool_Main())
        using (PTool_Params editor = new PTool_Params(main.m_CooltouchDevice, main.richTextBox_main, main.progressBar_main))
        {
            DataGridView grid = ShowFirstItem(editor, saved);
            ListView list = Find<ListView>(editor, "listView1");
            grid.CurrentCell = grid.Rows[4].Cells["Value"];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "12";
            grid.EndEdit();

            // Yes to the first question keeps the edits and leaves item 0 selected. The next
            // change of step asks again, and No lets item 1 be selected with Update disabled.
            answer("Yes");
            list.Items[1].Selected = true;
            Assert.True(list.Items[0].Selected);
            answer("No");
            list.Items[1].Selected = true;
            Assert.Equal(2, questions);
            Assert.True(list.Items[1].Selected);
            Assert.False(Find<Button>(editor, "button_Update").Enabled);
        }
    }

    [Fact]
    public void ProgramThatFailsToLoadLeavesNoDecryptedCopy()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<TestProgram name=\"x\"><TestItem><TestName>a</TestName></TestItem></TestProgram>");
        using (PTool_Main main = new PTool_Main())
        using (PTool_Params editor = new PTool_Params(main.m_CooltouchDevice, main.richTextBox_main, main.progressBar_main))
        {
            // Record.Exception swallows any load error, because only the absence of a .dec file
            // next to the program is checked, for both the editor and the main window.
            Record.Exception(() => editor.Preset(file));
            Assert.False(File.Exists(file + ".dec"));
            Record.Exception(() => main.LoadProgram(file));
            Assert.False(File.Exists(file + ".dec"));
        }
    }

    [Fact]
    public void ItemListWithoutAProgramInsertsAndCloses()
    {
        using (PTool_ItemList itemList = new PTool_ItemList())
        {
            itemList.Show();
            // Adding entry 15 from an item list with no program attached must still close the
            // list, which leaves it disposed.
            Find<ListBox>(itemList, "listBox1").SelectedIndex = 15;
            Find<Button>(itemList, "button_add").PerformClick();
            Assert.True(itemList.IsDisposed);
        }
    }
}
