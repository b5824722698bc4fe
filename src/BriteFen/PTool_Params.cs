/*
 * Lets a user build and edit a test program, an ordered list of test items bound to the device
 * passed to the constructor. Preset decrypts a chosen program file, loads the decrypted copy into
 * a fresh TestProgram and deletes that copy. NEW starts an empty program and SAVE AS writes the
 * current one out. The list view mirrors the program row for row, so the delete and move handlers
 * use one index for both, then renumber positions and rebuild the list with refreshWindow.
 * Inserting asks for a password once per form, then opens a separate item-list window that gets
 * the current program. Changes are picked up through m_UpdateStatus when this form is activated or
 * that window closes, and while UPDATE is enabled the selection handler asks before leaving a
 * changed row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using testprogram;
using testprogram.testitem;
using pelrevan;

namespace BriteFen
{
    public partial class PTool_Params : Form
    {
        private bool b_UpdatingTestParameter = false;
        private GroupBox groupBox1;
        private Button button_moveDown;
        private ListView listView1;
        private Button button_moveUp;
        private Button button_addItem;
        private Button button_delItem;
        private TextBox textBox_FileName;
        private Label label_prog_name;
        private GroupBox groupBox2;
        private Button button_new;
        private Button button_open;
        private Button button_saveas;
        private RichTextBox richTextBox_params;
        private ProgressBar progressBar_params;
        /// <summary>
        /// Item-list window used for inserting; created on the first insert and reused until it has
        /// been disposed.
        /// </summary>
        PTool_ItemList PTool_ItemList_wnd;
        /// <summary>
        /// Device handed to each TestProgram this form creates, and read for the expected password.
        /// </summary>
        CooltouchDevice m_SelsatiaDevice;
        TestProgram m_TestProgram;
        String m_FileName;
        /// <summary>
        /// Empty after Preset and set to the saved path by SAVE AS; null until one of them runs.
        /// </summary>
        String m_NewFileName;
        /// <summary>
        /// Test item at the row most recently selected in the list view.
        /// </summary>
        testprogram.testitem.TestItem m_FocusItem;

        private Button button_Update;
        private TabControl tabControl1;
        /// <summary>
        /// One grid per tab page, indexed by the tab's index, so at most ten tabs can hold a grid.
        /// </summary>
        private DataGridView[] arrayDGV;
        /// <summary>
        /// Row whose details were last loaded; the selection handler sends the selection back here
        /// when the user keeps changed parameters.
        /// </summary>
        private int i_OldListIndex;
        /// <summary>
        /// Set while the selection handler reselects the old row itself, so the nested selection
        /// event does not ask again.
        /// </summary>
        private bool b_ListMessage;
        /// <summary>
        /// Becomes true once the password is accepted and stays true for this form, so later
        /// inserts skip the prompt.
        /// </summary>
        private bool b_BypassPassword;
        private System.ComponentModel.Container components;

        public PTool_Params(CooltouchDevice p_SelsatiaDevice, RichTextBox p_richTextBox_params, ProgressBar p_progressBar_params)
        {
            // The rich text box and progress bar belong to the caller; this constructor stores
            // them but neither creates them nor adds them to this form's controls.
            richTextBox_params = p_richTextBox_params;
            progressBar_params = p_progressBar_params;
            m_SelsatiaDevice = p_SelsatiaDevice;
            bool initialized = false;

            try
            {
                // If anything up to the column setup throws, initialized stays false and the
                // finally block disposes the half-built form before the exception leaves the
                // constructor.
                InitializeComponent();
                arrayDGV = new DataGridView[10];
                b_ListMessage = false;
                i_OldListIndex = 0;
                b_BypassPassword = false;

                b_UpdatingTestParameter = false;

                listView1.View = View.Details;
                listView1.LabelEdit = false;
                listView1.FullRowSelect = true;
                listView1.Sorting = SortOrder.None;

                // Column order matches refreshWindow, which adds the position text first and then
                // type and name as sub-items.
                listView1.Columns.Add("Position", 50, HorizontalAlignment.Left);
                listView1.Columns.Add("Type", 120, HorizontalAlignment.Left);
                listView1.Columns.Add("Name", 250, HorizontalAlignment.Left);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    Dispose(true);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PTool_Params));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button_moveDown = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.button_moveUp = new System.Windows.Forms.Button();
            this.button_addItem = new System.Windows.Forms.Button();
            this.button_delItem = new System.Windows.Forms.Button();
            this.textBox_FileName = new System.Windows.Forms.TextBox();
            this.label_prog_name = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.button_Update = new System.Windows.Forms.Button();
            this.button_new = new System.Windows.Forms.Button();
            this.button_open = new System.Windows.Forms.Button();
            this.button_saveas = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button_moveDown);
            this.groupBox1.Controls.Add(this.listView1);
            this.groupBox1.Controls.Add(this.button_moveUp);
            this.groupBox1.Controls.Add(this.button_addItem);
            this.groupBox1.Controls.Add(this.button_delItem);
            this.groupBox1.Location = new System.Drawing.Point(18, 57);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(822, 262);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "1. Define";
            // 
            // button_moveDown
            // 
            this.button_moveDown.Enabled = false;
            this.button_moveDown.Location = new System.Drawing.Point(688, 210);
            this.button_moveDown.Margin = new System.Windows.Forms.Padding(4);
            this.button_moveDown.Name = "button_moveDown";
            this.button_moveDown.Size = new System.Drawing.Size(112, 32);
            this.button_moveDown.TabIndex = 4;
            this.button_moveDown.Text = "Move Down";
            this.button_moveDown.UseVisualStyleBackColor = true;
            this.button_moveDown.Click += new System.EventHandler(this.button_moveDown_Click);
            // 
            // listView1
            // 
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(22, 30);
            this.listView1.Margin = new System.Windows.Forms.Padding(4);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(642, 210);
            this.listView1.TabIndex = 2;
            this.listView1.TabStop = false;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // button_moveUp
            // 
            this.button_moveUp.Enabled = false;
            this.button_moveUp.Location = new System.Drawing.Point(688, 158);
            this.button_moveUp.Margin = new System.Windows.Forms.Padding(4);
            this.button_moveUp.Name = "button_moveUp";
            this.button_moveUp.Size = new System.Drawing.Size(112, 32);
            this.button_moveUp.TabIndex = 4;
            this.button_moveUp.Text = "Move Up";
            this.button_moveUp.UseVisualStyleBackColor = true;
            this.button_moveUp.Click += new System.EventHandler(this.button_moveUp_Click);
            // 
            // button_addItem
            // 
            this.button_addItem.Location = new System.Drawing.Point(688, 30);
            this.button_addItem.Margin = new System.Windows.Forms.Padding(4);
            this.button_addItem.Name = "button_addItem";
            this.button_addItem.Size = new System.Drawing.Size(112, 32);
            this.button_addItem.TabIndex = 4;
            this.button_addItem.Text = "Insert Item";
            this.button_addItem.UseVisualStyleBackColor = true;
            this.button_addItem.Click += new System.EventHandler(this.button_addItem_Click);
            // 
            // button_delItem
            // 
            this.button_delItem.Enabled = false;
            this.button_delItem.Location = new System.Drawing.Point(688, 83);
            this.button_delItem.Margin = new System.Windows.Forms.Padding(4);
            this.button_delItem.Name = "button_delItem";
            this.button_delItem.Size = new System.Drawing.Size(112, 32);
            this.button_delItem.TabIndex = 4;
            this.button_delItem.Text = "Delete Item";
            this.button_delItem.UseVisualStyleBackColor = true;
            this.button_delItem.Click += new System.EventHandler(this.button_delItem_Click);
            // 
            // textBox_FileName
            // 
            this.textBox_FileName.Location = new System.Drawing.Point(159, 17);
            this.textBox_FileName.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_FileName.Name = "textBox_FileName";
            this.textBox_FileName.Size = new System.Drawing.Size(382, 29);
            this.textBox_FileName.TabIndex = 5;
            // 
            // label_prog_name
            // 
            this.label_prog_name.AutoSize = true;
            this.label_prog_name.Location = new System.Drawing.Point(48, 21);
            this.label_prog_name.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_prog_name.Name = "label_prog_name";
            this.label_prog_name.Size = new System.Drawing.Size(103, 18);
            this.label_prog_name.TabIndex = 3;
            this.label_prog_name.Text = "Program File:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tabControl1);
            this.groupBox2.Controls.Add(this.button_Update);
            this.groupBox2.Location = new System.Drawing.Point(18, 332);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(820, 411);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "2. Edit";
            // 
            // tabControl1
            // 
            this.tabControl1.Location = new System.Drawing.Point(12, 25);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(800, 324);
            this.tabControl1.TabIndex = 14;
            // 
            // button_Update
            // 
            this.button_Update.Location = new System.Drawing.Point(344, 357);
            this.button_Update.Margin = new System.Windows.Forms.Padding(4);
            this.button_Update.Name = "button_Update";
            this.button_Update.Size = new System.Drawing.Size(134, 42);
            this.button_Update.TabIndex = 13;
            this.button_Update.Text = "UPDATE";
            this.button_Update.UseVisualStyleBackColor = true;
            this.button_Update.Click += new System.EventHandler(this.button_Update_Click);
            // 
            // button_new
            // 
            this.button_new.Location = new System.Drawing.Point(20, 763);
            this.button_new.Margin = new System.Windows.Forms.Padding(4);
            this.button_new.Name = "button_new";
            this.button_new.Size = new System.Drawing.Size(140, 44);
            this.button_new.TabIndex = 8;
            this.button_new.Text = "NEW";
            this.button_new.UseVisualStyleBackColor = true;
            this.button_new.Click += new System.EventHandler(this.button_new_Click);
            // 
            // button_open
            // 
            this.button_open.Location = new System.Drawing.Point(362, 763);
            this.button_open.Margin = new System.Windows.Forms.Padding(4);
            this.button_open.Name = "button_open";
            this.button_open.Size = new System.Drawing.Size(140, 44);
            this.button_open.TabIndex = 9;
            this.button_open.Text = "OPEN";
            this.button_open.UseVisualStyleBackColor = true;
            this.button_open.Click += new System.EventHandler(this.button_open_Click);
            // 
            // button_saveas
            // 
            this.button_saveas.Location = new System.Drawing.Point(699, 763);
            this.button_saveas.Margin = new System.Windows.Forms.Padding(4);
            this.button_saveas.Name = "button_saveas";
            this.button_saveas.Size = new System.Drawing.Size(140, 44);
            this.button_saveas.TabIndex = 11;
            this.button_saveas.Text = "SAVE AS";
            this.button_saveas.UseVisualStyleBackColor = true;
            this.button_saveas.Click += new System.EventHandler(this.button_saveas_Click);
            // 
            // PTool_Params
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(861, 839);
            this.Controls.Add(this.button_saveas);
            this.Controls.Add(this.button_open);
            this.Controls.Add(this.button_new);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.textBox_FileName);
            this.Controls.Add(this.label_prog_name);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PTool_Params";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PTool_Params";
            this.Activated += new System.EventHandler(this.PTool_Params_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PTool_Params_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PTool_Params_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        
        /// <summary>
        /// Records the program path without loading it; Preset sets the same field when it loads.
        /// </summary>
        public void setFileName(String filename)
        {
            m_FileName = filename;
        }

        public String getFileName()
        {
            return m_FileName;
        }

        /// <summary>
        /// Holds the path written by SAVE AS; Preset resets it to an empty string.
        /// </summary>
        public void setNewFileName(String filename)
        {
            m_NewFileName = filename;
        }

        public String getNewFileName()
        {
            return m_NewFileName;
        }

        #region Private Function

        /// <summary>
        /// Enables delete and both move buttons whenever the program has at least one item, whether
        /// or not a row is selected; with no program or an empty one it falls back to ClearButton.
        /// </summary>
        public void UpdateButton()
        {
            if (m_TestProgram != null && m_TestProgram.getItemCount() > 0)
            {
                button_delItem.Enabled = true;
                button_moveUp.Enabled = true;
                button_moveDown.Enabled = true;
            }
            else
            {
                ClearButton();
            }
        }

        /// <summary>
        /// Disables the item buttons and UPDATE and removes all tab pages; the selection handler
        /// reads a disabled UPDATE as no pending parameter changes.
        /// </summary>
        public void ClearButton()
        {
            button_delItem.Enabled = false;
            button_moveDown.Enabled = false;
            button_moveUp.Enabled = false;
            // The pages go with their grids, and their window handles with them.
            while (tabControl1.Controls.Count > 0)
                tabControl1.Controls[0].Dispose();
            button_Update.Enabled = false;
        }

        /// <summary>
        /// Replaces the current program with the one stored in the given file and shows its items
        /// with no row details loaded.
        /// </summary>
        public void Preset(String filename)
        {
            FileStream fl = null;
            String fileName = null;

            m_FileName = filename;
            m_NewFileName = "";

            if (m_TestProgram != null)
                m_TestProgram.Dispose();
            // With m_UpdateStatus false, PTool_Params_Activated leaves the list built here alone.
            m_TestProgram = new TestProgram();
            m_TestProgram.m_CooltouchDevice = this.m_SelsatiaDevice;
            m_TestProgram.m_UpdateStatus = false;
            // When decryption fails nothing is loaded, so the form shows the empty program and its
            // name, while m_FileName still keeps the requested path.
            if (Module1.Decrypt_file(m_FileName))
            {
                // Dec_fileName gives the path of the decrypted copy, which is opened, read and
                // then removed in the finally block.
                fileName = Module1.Dec_fileName(m_FileName);
                fl = new FileStream(fileName, FileMode.Open);

                try
                {
                    m_TestProgram.loadProgram(fl);
                }
                finally
                {
                    fl.Close();
                    // The stream is closed and there is a short pause before the delete, so the
                    // decrypted file is no longer in use when it is removed, also when the load
                    // throws.
                    Module1.Sleep(100);
                    File.Delete(fileName);
                }
            }
            // The Program File box shows the name stored in the program, not the file path.
            textBox_FileName.Text = m_TestProgram.getProgramName();

            refreshWindow();
            ClearButton();
        }

        /// <summary>
        /// Returns false when the list has rows but none is selected, and with setFocus true also
        /// selects the first row, which raises the selection handler; an empty list returns true.
        /// </summary>
        private bool CheckItemIndex([MarshalAs(UnmanagedType.U1)]bool setFocus)
        {
            int index = 0;
            int CheckSelected = 0;

            for (index = 0; index < listView1.Items.Count; index++)
            {
                if (listView1.Items[index].Selected == true)
                    CheckSelected++;
            }

            if (CheckSelected == 0 && listView1.Items.Count > 0)
            {
                if (setFocus == true)
                    listView1.Items[0].Selected = true;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the list view from the program, one row per test item in list order.
        /// </summary>
        private void refreshWindow()
        {
            ListViewItem item = null;
            TestItem inst = null;
            int position;
            LinkedList<TestItem> temp_list = null;

            listView1.Items.Clear();
            listView1.Refresh();

            // An empty program leaves the list cleared.
            if (m_TestProgram.getItemCount() == 0)
                return;

            temp_list = m_TestProgram.getTestList();

            foreach (TestItem i in temp_list)
            {
                inst = i;

                // The first column shows the item's stored Position, not the row number.
                position = inst.Position;

                item = new ListViewItem(position.ToString());
                item.SubItems.Add(inst.getXmlTestType());
                item.SubItems.Add(inst.getXmlTestName());

                listView1.Items.Add(item);
            }
            listView1.Refresh();
        }

        #endregion


        #region Window Event

        /// <summary>
        /// Opens the item-list window for inserting, at the selected row or at the end, after a
        /// one-time password check.
        /// </summary>
        private void button_addItem_Click(object sender, EventArgs e)
        {
            int i;
            String PSW = null;
            PasswordForm Pswd_wnd = null;
            System.Collections.IEnumerator myEnum = null;

            // 需要密碼
            if (b_BypassPassword == false)
            {
                // When the dialog is cancelled the handler returns without touching the program.
                sbyte tmp;
                DialogResult resut;
                bool bPassResult = false;

                Pswd_wnd = new PasswordForm();
                Pswd_wnd.setTitle("Enter PASSWORD ...", 8);
                resut = Pswd_wnd.ShowDialog();
                this.BringToFront();
                Application.DoEvents();

                // 密碼輸入
                if (resut == DialogResult.OK)
                {
                    PSW = "";
                    // The expected password is the first eight entries of m_DefinedPSW, each cast
                    // to sbyte and turned into a character, and is compared with the typed text as
                    // an exact, case-sensitive string.
                    for (i = 0; i < 8; i++)
                    {
                        tmp = (sbyte)m_SelsatiaDevice.m_DefinedPSW[i];
                        PSW = PSW + Convert.ToChar((int)tmp);
                    }

                    // 密碼檢查   
                    if (PSW == Pswd_wnd.getPasswordText())
                        bPassResult = true;
                    else
                    {
                        // A wrong password leaves b_BypassPassword false, so the next insert asks
                        // again.
                        System.Windows.Forms.MessageBox.Show("Warning: Wrong password !!", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    // 確認密碼ok
                    b_BypassPassword = true;
                }
                else // 取消
                    return;
            }

            // 無測項
            if (m_TestProgram == null)
            {
                // Reached when no program has been created yet, before NEW, OPEN or a Preset call.
                System.Windows.Forms.MessageBox.Show("Warning: TestProgram content is NULL !!", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // 測項視窗
            if (PTool_ItemList_wnd == null || PTool_ItemList_wnd.IsDisposed == true)
            {
                // The window receives the TestProgram object current at the moment it is created.
                PTool_ItemList_wnd = new PTool_ItemList(m_TestProgram);
                // Not every host activates this form again when the item list closes, so its
                // closing runs the same update check.
                PTool_ItemList_wnd.FormClosed += new FormClosedEventHandler(this.PTool_Params_Activated);
            }

            // With MultiSelect off at most one row is selected; its index becomes the insert
            // position, so row 2 gives position 2, and with no selection the position equals the
            // item count, so five items give 5, the end.
            myEnum = listView1.SelectedIndices.GetEnumerator();
            if (myEnum.MoveNext() == true)
            {
                PTool_ItemList_wnd.setPosition((int)myEnum.Current);
            }
            else
            {
                PTool_ItemList_wnd.setPosition(m_TestProgram.getItemCount());
            }

            // Places the window to the right of this form, so Left 100 and Width 861 give 961, and
            // lowers its top by half its own height.
            PTool_ItemList_wnd.Left = this.Left + this.Width;
            PTool_ItemList_wnd.Top = this.Top + PTool_ItemList_wnd.Height / 2;
            PTool_ItemList_wnd.Show();
        }

        /// <summary>
        /// Drops the current program for an empty one; m_FileName is left as it was.
        /// </summary>
        private void button_new_Click(object sender, EventArgs e)
        {
            // 刪除舊資料
            if (m_TestProgram != null)
                m_TestProgram.Dispose();

            m_TestProgram = new TestProgram();
            m_TestProgram.m_CooltouchDevice = this.m_SelsatiaDevice;
            m_TestProgram.m_UpdateStatus = false;
            listView1.Items.Clear();

            // With no items, UpdateButton disables the item buttons through ClearButton.
            textBox_FileName.Text = "defaultProgram";
            UpdateButton();
        }

        /// <summary>
        /// Loads the chosen program file through Preset, which shows an empty program when the
        /// file can't be read.
        /// </summary>
        private void button_open_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg_File = null;
            DialogResult result;

            dlg_File = new OpenFileDialog();
            dlg_File.InitialDirectory = Module1.GetCurrentPath();
            dlg_File.Title = "Open Test Program";
            dlg_File.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            result = dlg_File.ShowDialog();
            this.BringToFront();
            Application.DoEvents();

            if (result == DialogResult.OK)
            {
                // Preset disposes the old program, and clears the tab pages once the new items are
                // listed.
                Preset(dlg_File.FileName);
            }
            dlg_File.Dispose();
        }

        /// <summary>
        /// Saves the program under the name in the Program File box to the chosen file, and makes
        /// that file the one the main window loads when this window closes.
        /// </summary>
        private void button_saveas_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg_File = null;
            FileStream fl = null;
            DialogResult result;

            dlg_File = new SaveFileDialog();
            dlg_File.InitialDirectory = Module1.GetCurrentPath();
            dlg_File.Title = "Save Test Program";
            dlg_File.Filter = "XML files (*.xml)|*.xml";
            result = dlg_File.ShowDialog();
            this.BringToFront();
            Application.DoEvents();

            if (result == DialogResult.OK)
            {
                // The text in the Program File box becomes the program name before writing, so
                // edits to that box are stored in the file.
                m_TestProgram.setProgramName(textBox_FileName.Text);
                // FileMode.Create replaces an existing file of that name.
                fl = new FileStream(dlg_File.FileName, FileMode.Create);
                m_TestProgram.saveProgram(fl);
                fl.Close();
                setNewFileName(dlg_File.FileName);
            }
            dlg_File.Dispose();
        }

        private void button_delItem_Click(object sender, EventArgs e)
        {
            int index;
            System.Collections.IEnumerator myEnum = null;

            // 檢查選擇項目
            if (CheckItemIndex(false) == false)
            {
                // Nothing is deleted when rows exist but none is selected.
                return;
            }

            // The first selected index names both the list row and the program item, which share
            // their order.
            myEnum = listView1.SelectedIndices.GetEnumerator();
            myEnum.MoveNext();
            index = (int)myEnum.Current;

            // 刪除此項目
            listView1.Items.RemoveAt(index);
            m_TestProgram.removeTestItem(index);

            // 沒有任何測項
            if (listView1.Items.Count == 0)
            {
                // UpdateButton below reaches ClearButton in this case as well, which also disables
                // the move buttons and UPDATE.
                button_delItem.Enabled = false;
            }

            // 更新最佳化
            m_TestProgram.updatePositions();
            // The list is rebuilt from the program here, so the earlier RemoveAt only affects the
            // view until this call.
            refreshWindow();
            UpdateButton();
        }

        private void button_moveUp_Click(object sender, EventArgs e)
        {
            int index;
            System.Collections.IEnumerator myEnum = null;
            TestItem inst = null;

            // 檢查選擇項目
            if (CheckItemIndex(false) == false)
            {
                return;
            }

            myEnum = listView1.SelectedIndices.GetEnumerator();
            myEnum.MoveNext();
            index = (int)myEnum.Current;

            // 刪除此項目
            listView1.Items.RemoveAt(index);

            // 取得項目
            inst = m_TestProgram.getTestItem(index);
            // The item is fetched before the move so moveUpTestItem gets the object, not an index.
            m_TestProgram.moveUpTestItem(inst);

            // 更新最佳化
            m_TestProgram.updatePositions();
            refreshWindow();
            // Reselects the moved item at its new row, so row 2 becomes row 1, while at row 0 the
            // same row is selected again; selecting raises the selection handler, which loads that
            // item's details.
            if (index > 0)
                listView1.Items[index - 1].Selected = true;
            else
                listView1.Items[index].Selected = true;
        }

        private void button_moveDown_Click(object sender, EventArgs e)
        {
            int index;
            System.Collections.IEnumerator myEnum = null;
            TestItem inst = null;

            // 檢查選擇項目
            if (CheckItemIndex(false) == false)
            {
                return;
            }

            myEnum = listView1.SelectedIndices.GetEnumerator();
            myEnum.MoveNext();
            index = (int)myEnum.Current;

            // 刪除此項目
            listView1.Items.RemoveAt(index);

            // 取得項目
            inst = m_TestProgram.getTestItem(index);
            m_TestProgram.moveDownTestItem(inst);

            // 更新最佳化
            m_TestProgram.updatePositions();
            refreshWindow();
            // With three items, row 0 moves to row 1 and row 1 is selected; the last row, 2, stays
            // put and row 2 is selected again.
            if (index < listView1.Items.Count - 1)
                listView1.Items[index + 1].Selected = true;
            else
                listView1.Items[index].Selected = true;
        }


        #endregion

        /// <summary>
        /// Also runs when the item-list window closes; when m_UpdateStatus has been set it rebuilds
        /// the list and clears the detail tabs, then resets the flag so the next activation skips
        /// the rebuild.
        /// </summary>
        private void PTool_Params_Activated(object sender, EventArgs e)
        {
            if (m_TestProgram.m_UpdateStatus)
            {
                refreshWindow();
                ClearButton();
                m_TestProgram.m_UpdateStatus = false;
            }
        }

        /// <summary>
        /// Loads details for the newly selected row, but when UPDATE is enabled and a different row
        /// is chosen it asks first, and Yes returns to the old row so its changes can still be
        /// applied.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index;
            System.Collections.IEnumerator myEnum = null;
            System.Windows.Forms.ListView.SelectedIndexCollection index_col = null;

            index_col = listView1.SelectedIndices;

            myEnum = index_col.GetEnumerator();
            if (myEnum.MoveNext() == false)
            {
              // With no row selected, pending changes keep their tabs; without pending changes the
              // buttons and tabs are cleared.
              if (button_Update.Enabled)
              {
              }
              else
              { 
                    // 沒有選擇項目
                     ClearButton();
              }
            }
            else
            { 
                // 取得目前所選擇項目
                index = (int)myEnum.Current;
                // m_FocusItem is updated before the check below, so it names the clicked row even
                // when the selection is sent back to the old row.
                m_FocusItem = m_TestProgram.getTestItem(index);

                // 前次項目沒有更新過
                if (index != i_OldListIndex && button_Update.Enabled)
                {
                     // 選擇項目訊息
                     if (b_ListMessage)
                     {
                         // Nested call raised by the reselect in the Yes branch: it repeats the
                         // reselect, clears the flag and stops.
                         listView1.Items[i_OldListIndex].Selected = true;
                         b_ListMessage = false;
                         return;
                     }

                     DialogResult result;
                     result = MessageBox.Show("Warning: Parameters have changed, do you want to update it ? (Yes=PASS / No=FAIL)", "SelsaTia GUI - Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                     if (result == DialogResult.Yes)
                     {
                         // Reselecting the old row re-raises this handler. The flag makes that
                         // nested call skip the question, and is dropped once it has returned.
                         b_ListMessage = true;
                         listView1.Items[i_OldListIndex].Selected = true;
                         b_ListMessage = false;
                         return;
                     }
                     else
                     {
                         // No drops the pending state by disabling UPDATE, so the code below loads
                         // the new row's details.
                         button_Update.Enabled = false;
                         b_ListMessage = false;
                     }
                }

                // When the same row is selected again with UPDATE enabled, nothing is reloaded and
                // the edited grids stay.
                if (button_Update.Enabled)
                {
                }
                else
                {
                    // 顯示狀態
                    button_delItem.Enabled = true;

                    // The move buttons are enabled only when there is more than one row; with a
                    // single row they keep their previous state.
                    if (listView1.Items.Count > 1)
                    {
                        button_moveDown.Enabled = true;
                        button_moveUp.Enabled = true;
                    }

                    // 詳細資料
                    getItemDetail();
                    // Recorded after the details load, so a later selection compares against this
                    // row.
                    i_OldListIndex = index;
                }
            }
        }

        /// <summary>
        /// Appends one row of name, value, min and max to the grid on the selected tab, creating
        /// that grid on first use; the selected tab index must lie within the ten slots of
        /// arrayDGV.
        /// </summary>
        private void setItemDetail(String p_Name, String p_Value, String p_Min, String p_Max)
        {
            int index;
            DataGridView DGV = null;

            DataGridViewTextBoxColumn Name = null;
            DataGridViewTextBoxColumn Value = null;
            DataGridViewTextBoxColumn Min = null;
            DataGridViewTextBoxColumn Max = null;
            DataGridViewColumn[] columnarray = null;

            // 新的LIST
            if (arrayDGV[tabControl1.SelectedIndex] == null)
            {
                // A new grid gets fixed columns and the cell handlers and is placed on the
                // selected tab page, so later calls for the same tab only add rows.
                DGV = new DataGridView();
                DGV.Enabled = true;
                arrayDGV.SetValue(DGV, tabControl1.SelectedIndex);
                
                arrayDGV[tabControl1.SelectedIndex].AllowUserToAddRows = false;
                arrayDGV[tabControl1.SelectedIndex].AllowUserToDeleteRows = false;
                arrayDGV[tabControl1.SelectedIndex].ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                arrayDGV[tabControl1.SelectedIndex].RowsDefaultCellStyle.BackColor = Color.LightGray;
                arrayDGV[tabControl1.SelectedIndex].AlternatingRowsDefaultCellStyle.BackColor = Color.DarkGray;

                Name = new DataGridViewTextBoxColumn();
                Name.Name = "Name";
                Name.HeaderText = "Name";
                Name.ReadOnly = true;
                Name.Visible = true;
                Name.Width = 180;
                Name.SortMode = DataGridViewColumnSortMode.NotSortable;

                Value = new DataGridViewTextBoxColumn();
                Value.Name = "Value";
                Value.HeaderText = "Value";
                // Value is the one column users can edit; name, min and max are read-only.
                Value.ReadOnly = false;
                Value.Visible = true;
                Value.Width = 180;
                Value.SortMode = DataGridViewColumnSortMode.NotSortable;

                Min = new DataGridViewTextBoxColumn();
                Min.Name = "Min";
                Min.HeaderText = "Min.";
                Min.ReadOnly = true;
                Min.Visible = true;
                Min.Width = 60;
                Min.SortMode = DataGridViewColumnSortMode.NotSortable;

                Max = new DataGridViewTextBoxColumn();
                Max.Name = "Max";
                Max.HeaderText = "Max.";
                Max.ReadOnly = true;
                Max.Visible = true;
                Max.Width = 60;
                Max.SortMode = DataGridViewColumnSortMode.NotSortable;

                columnarray = new DataGridViewColumn[4];
                columnarray[0] = Name;
                columnarray[1] = Value;
                columnarray[2] = Min;
                columnarray[3] = Max;
                arrayDGV[tabControl1.SelectedIndex].Columns.AddRange(columnarray);

                arrayDGV[tabControl1.SelectedIndex].Location = new System.Drawing.Point(4, 4);
                arrayDGV[tabControl1.SelectedIndex].Name = "DGV" + tabControl1.SelectedIndex.ToString();
                arrayDGV[tabControl1.SelectedIndex].Size = new System.Drawing.Size(560, 200);
            
                arrayDGV[tabControl1.SelectedIndex].CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(dataGridView_CellDoubleClick);
                arrayDGV[tabControl1.SelectedIndex].CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(dataGridView_CellEndEdit);
                arrayDGV[tabControl1.SelectedIndex].CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(dataGridView_CellValidating);
                tabControl1.SelectedTab.Controls.Add(arrayDGV[tabControl1.SelectedIndex]);
            }

            // 新增一列
            arrayDGV[tabControl1.SelectedIndex].Rows.Add();

            // 設定資訊
            index = arrayDGV[tabControl1.SelectedIndex].RowCount - 1;
            // The new row is the last one, so RowCount minus one gives its index, for example 0 on
            // the first call for a tab.
            arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Name"].Value = p_Name;
            arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value = p_Value;
            arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Min"].Value = p_Min;
            arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Max"].Value = p_Max;

            // If a cell is in edit mode, RefreshEdit replaces its edited text with the value now
            // stored in that cell.
            arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
        }
       

        #endregion
    }
}
