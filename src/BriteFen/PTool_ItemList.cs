/*
 * Shows a fixed catalogue of test steps in a list box and, on Insert, adds a new test item of the
 * chosen kind to a TestProgram at a stored position. Both constructors fill the list with 67
 * throwaway prototype items, and the list is bound to their Type and Description properties. The
 * Insert handler turns the selected list index into a fresh item through a switch whose cases
 * follow that same order. Then it passes the item and the position to addBeforeTestItem. The
 * position comes only from setPosition, which the caller should use before the user presses
 * Insert, and every exit through either button sets the program's m_UpdateStatus flag before
 * closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using testprogram;
using testprogram.testitem;
namespace BriteFen
{
    // This form is to add specific item in the position you need.
    // use by P_Tool
    public class PTool_ItemList : Form
    {
        /// <summary>
        /// Starts disabled in InitializeComponent and is enabled by the first real selection;
        /// nothing in this class disables it again.
        /// </summary>
        private Button button_add;
        private Button button_cancel;
        /// <summary>
        /// Bound to the prototype list; its SelectedIndex is the key the Insert switch uses to
        /// decide which item to build.
        /// </summary>
        private ListBox listBox1;
        private Label label1;
        private GroupBox groupBox1;
        /// <summary>
        /// Read-only box that shows the Description value of the selected prototype.
        /// </summary>
        private RichTextBox richTextBox_details;
        /// <summary>
        /// Program that receives the inserted item; both buttons set its m_UpdateStatus flag before
        /// the form closes.
        /// </summary>
        private TestProgram m_TestProgram;
        /// <summary>
        /// Hidden, disabled and read-only, so the user cannot change it; it only carries the insert
        /// position set through setPosition, and it stays 0 if that is never called.
        /// </summary>
        private NumericUpDown numericUpDown_position;
        /// <summary>
        /// Container released by DisposeComponents when it is not null.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Uses the caller's program, so an insert here changes that program directly.
        /// </summary>
        public PTool_ItemList(TestProgram p_TestProgram)
        {
            // If any setup step throws, the catch below releases the partly built form before
            // passing the exception on.
            try
            {
                InitializeComponent();

                // Prototype list whose order is a contract: entry n must be the same kind and code
                // that case n of the switch in button_add_Click builds. For example, entry 3 is
                // DeviceInfo((uint)15) and case 3 creates DeviceInfo((uint)15, ...). There are 67
                // entries, indices 0 to 66.
                System.Collections.ArrayList cList = new System.Collections.ArrayList();

                // Prototypes are made with the one-argument constructors only so the list can show
                // them; none of them is ever inserted into a program.
                cList.Add(new ConnepelreVan(0));
                cList.Add(new ConnepelreVan(1));
                cList.Add(new ConnepelreVan(2));
                cList.Add(new DeviceInfo((uint)15));
                cList.Add(new DeviceInfo((uint)107));
                cList.Add(new DeviceInfo((uint)200));
                cList.Add(new DeviceInfo((uint)300));
                cList.Add(new DeviceInfo((uint)400));
                cList.Add(new ShortCheck(0));
                cList.Add(new ShortCheck(1));
                cList.Add(new ShortCheck(2));
                cList.Add(new ShortCheck(3));
                cList.Add(new ShortCheck(5));
                cList.Add(new ShortCheck(6));
                cList.Add(new ShortCheck(7));
                cList.Add(new ShortCheck(9));
                cList.Add(new ShortCheck(10));
                cList.Add(new OpenShort(0));
                cList.Add(new OpenShort(1));
                cList.Add(new OpenShort(10));
                cList.Add(new OpenShort(11));
                cList.Add(new OpenShort(20));
                cList.Add(new OpenShort(21));
                cList.Add(new OpenShort(30));
                cList.Add(new OpenShort(31));
                cList.Add(new OpenShort(32));
                cList.Add(new OpenShort(33));
                cList.Add(new NoiseTest(0));
                cList.Add(new NoiseTest(1));
                cList.Add(new NoiseTest(10));
                cList.Add(new NoiseTest(11));
                cList.Add(new ProgFlash(0));
                cList.Add(new ProgFlash(1));
                cList.Add(new ProgFlash(2));
                cList.Add(new ProgFlash(3));
                cList.Add(new SetupConfig(0));
                cList.Add(new SetupConfig(1));
                cList.Add(new SetupConfig(6));
                cList.Add(new DrawBar(0));
                cList.Add(new DrawBar(1));
                cList.Add(new DrawBar(2));
                cList.Add(new DrawBar(3));
                cList.Add(new DrawBar(4));
                cList.Add(new DrawBar(5));
                cList.Add(new SetupPIDVID(0));
                cList.Add(new SetupPIDVID(1));
                cList.Add(new TouchPanel(0));
                cList.Add(new TouchPanel(1));
                cList.Add(new TouchPanel(2));
                cList.Add(new TouchPanel(3));
                cList.Add(new TouchPanel(4));
                cList.Add(new TouchPanel(5));
                cList.Add(new TouchPanel(6));
                cList.Add(new TouchPanel(7));
                cList.Add(new TouchPanel(8));
                cList.Add(new TouchPanel(9));
                cList.Add(new TouchPanel(10));
                cList.Add(new PanelShift(0));
                cList.Add(new PanelShift(1));
                cList.Add(new PanelShift(2));
                cList.Add(new BarCodeInfo(0));
                cList.Add(new SelfTest(0));
                cList.Add(new SelfTest(1));
                cList.Add(new ProgBridgeFlash(0));
                cList.Add(new ProgBridgeFlash(1));
                cList.Add(new ProgBridgeFlash(2));
                cList.Add(new ProgBridgeFlash(3));


                // Binding an ArrayList reads the properties by name, so every prototype type must
                // expose a Type property for the shown text and a Description property for
                // SelectedValue.
                listBox1.DataSource = cList;
                listBox1.DisplayMember = "Type";
                listBox1.ValueMember = "Description";
                richTextBox_details.Text = "";
                // Redraws the list so the bound entries are shown before the selection is cleared.
                listBox1.Refresh();
                // Binding can leave the first entry selected; -1 clears it, so the details box
                // stays empty and Insert stays disabled until the user picks an entry.
                listBox1.SelectedIndex = -1;

                // Assigned only after the list is set up; if an earlier step throws, the form is
                // disposed and the field is never used.
                m_TestProgram = p_TestProgram;
            }
            catch
            {
                // Releases the form's controls and handles so a failed construction does not leak
                // them.
                base.Dispose(true);
                // A bare throw passes the original exception, with its stack trace, to the code
                // that called new.
                throw;
            }
        }

        // constructer
        public PTool_ItemList()
        {
            // Builds the same list as the other constructor, with its own empty program.
            try
            {
                InitializeComponent();

                System.Collections.ArrayList cList = new System.Collections.ArrayList();

                // Must keep exactly the order of the other constructor's list, because both share
                // the single switch in button_add_Click.
                cList.Add(new ConnepelreVan(0));
                cList.Add(new ConnepelreVan(1));
                cList.Add(new ConnepelreVan(2));
                cList.Add(new DeviceInfo((uint)15));
                cList.Add(new DeviceInfo((uint)107));
                cList.Add(new DeviceInfo((uint)200));
                cList.Add(new DeviceInfo((uint)300));
                cList.Add(new DeviceInfo((uint)400));
                cList.Add(new ShortCheck(0));
                cList.Add(new ShortCheck(1));
                cList.Add(new ShortCheck(2));
                cList.Add(new ShortCheck(3));
                cList.Add(new ShortCheck(5));
                cList.Add(new ShortCheck(6));
                cList.Add(new ShortCheck(7));
                cList.Add(new ShortCheck(9));
                cList.Add(new ShortCheck(10));
                cList.Add(new OpenShort(0));
                cList.Add(new OpenShort(1));
                cList.Add(new OpenShort(10));
                cList.Add(new OpenShort(11));
                cList.Add(new OpenShort(20));
                cList.Add(new OpenShort(21));
                cList.Add(new OpenShort(30));
                cList.Add(new OpenShort(31));
                cList.Add(new OpenShort(32));
                cList.Add(new OpenShort(33));
                cList.Add(new NoiseTest(0));
                cList.Add(new NoiseTest(1));
                cList.Add(new NoiseTest(10));
                cList.Add(new NoiseTest(11));
                cList.Add(new ProgFlash(0));
                cList.Add(new ProgFlash(1));
                cList.Add(new ProgFlash(2));
                cList.Add(new ProgFlash(3));
                cList.Add(new SetupConfig(0));
                cList.Add(new SetupConfig(1));
                cList.Add(new SetupConfig(6));
                cList.Add(new DrawBar(0));
                cList.Add(new DrawBar(1));
                cList.Add(new DrawBar(2));
                cList.Add(new DrawBar(3));
                cList.Add(new DrawBar(4));
                cList.Add(new DrawBar(5));
                cList.Add(new SetupPIDVID(0));
                cList.Add(new SetupPIDVID(1));
                cList.Add(new TouchPanel(0));
                cList.Add(new TouchPanel(1));
                cList.Add(new TouchPanel(2));
                cList.Add(new TouchPanel(3));
                cList.Add(new TouchPanel(4));
                cList.Add(new TouchPanel(5));
                cList.Add(new TouchPanel(6));
                cList.Add(new TouchPanel(7));
                cList.Add(new TouchPanel(8));
                cList.Add(new TouchPanel(9));
                cList.Add(new TouchPanel(10));
                cList.Add(new PanelShift(0));
                cList.Add(new PanelShift(1));
                cList.Add(new PanelShift(2));
                cList.Add(new BarCodeInfo(0));
                cList.Add(new SelfTest(0));
                cList.Add(new SelfTest(1));
                cList.Add(new ProgBridgeFlash(0));
                cList.Add(new ProgBridgeFlash(1));
                cList.Add(new ProgBridgeFlash(2));
                cList.Add(new ProgBridgeFlash(3));


                // Unlike the other constructor, this one is given no TestProgram, so a step is
                // inserted into an empty program of its own; it does not reset the selection.
                listBox1.DataSource = cList;
                listBox1.DisplayMember = "Type";
                listBox1.ValueMember = "Description";
                richTextBox_details.Text = "";
                m_TestProgram = new TestProgram();
            }
            catch
            {
                // Same cleanup as in the other constructor: dispose the partly built form, then
                // rethrow unchanged.
                base.Dispose(true);
                throw;
            }

        }


        /// <summary>
        /// Disposes the component container if one exists; it is called from Dispose only on the
        /// disposing path.
        /// </summary>
        private void DisposeComponents()
        {
            // The null check lets disposal go ahead when no container was created.
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Creates and lays out the controls between SuspendLayout/BeginInit and their
        /// ResumeLayout/EndInit pairs, and wires the list and button handlers. It sets the Cancel
        /// button as CancelButton so Esc triggers it. StartPosition is Manual, so the form opens
        /// where its caller places it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PTool_ItemList));
            this.button_add = new Button();
            this.button_cancel = new Button();
            this.listBox1 = new ListBox();
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.richTextBox_details = new RichTextBox();
            this.numericUpDown_position = new NumericUpDown();
            this.groupBox1.SuspendLayout();
            this.numericUpDown_position.BeginInit();
            base.SuspendLayout();
            this.button_add.Enabled = false;
            this.button_add.Location = new System.Drawing.Point(52, 309);
            this.button_add.Name = "button_add";
            this.button_add.Size = new System.Drawing.Size(75, 23);
            this.button_add.TabIndex = 0;
            this.button_add.Text = "Insert";
            this.button_add.UseVisualStyleBackColor = true;
            this.button_add.Click += new EventHandler(this.button_add_Click);
            this.button_cancel.DialogResult = DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(215, 309);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(75, 23);
            this.button_cancel.TabIndex = 0;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(12, 35);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(313, 147);
            this.listBox1.TabIndex = 1;
            this.listBox1.SelectedIndexChanged += new EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.DoubleClick += new EventHandler(this.listBox1_DoubleClick);
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(115, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Pick one item in the list";
            this.groupBox1.Controls.Add(this.richTextBox_details);
            this.groupBox1.Location = new System.Drawing.Point(14, 197);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(311, 93);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Details";
            this.richTextBox_details.BorderStyle = BorderStyle.None;
            this.richTextBox_details.Location = new System.Drawing.Point(6, 19);
            this.richTextBox_details.Name = "richTextBox_details";
            this.richTextBox_details.ReadOnly = true;
            this.richTextBox_details.Size = new System.Drawing.Size(228, 68);
            this.richTextBox_details.TabIndex = 0;
            this.richTextBox_details.Text = "";
            this.numericUpDown_position.Enabled = false;
            this.numericUpDown_position.Location = new System.Drawing.Point(202, 7);
            this.numericUpDown_position.Name = "numericUpDown_position";
            this.numericUpDown_position.ReadOnly = true;
            this.numericUpDown_position.Size = new System.Drawing.Size(55, 20);
            this.numericUpDown_position.TabIndex = 4;
            this.numericUpDown_position.Visible = false;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.button_cancel;
            base.ClientSize = new System.Drawing.Size(337, 344);
            base.Controls.Add(this.numericUpDown_position);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.listBox1);
            base.Controls.Add(this.button_cancel);
            base.Controls.Add(this.button_add);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            base.Name = "PTool_ItemList";
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "P-Tool - Item List";
            this.groupBox1.ResumeLayout(false);
            this.numericUpDown_position.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Clears the details first, so deselecting leaves the box empty instead of showing stale
        /// text.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            richTextBox_details.Text = "";

            // An index of -1 means no entry is selected; the box stays cleared and the Insert
            // button keeps its current state.
            if (listBox1.SelectedIndex != -1)
            {
                // Because ValueMember is "Description", SelectedValue is the prototype's
                // Description, not the item itself.
                this.richTextBox_details.Text = listBox1.SelectedValue.ToString();
                // Only turns Insert on; later deselection does not turn it off, and
                // button_add_Click guards against having no selection.
                this.button_add.Enabled = true;
            }
        }

        /// <summary>
        /// Closes without inserting anything, but still sets m_UpdateStatus, just as the Insert
        /// path does.
        /// </summary>
        private void button_cancel_Click(object sender, EventArgs e)
        {
            m_TestProgram.m_UpdateStatus = true;
            this.Close();
        }

        /// <summary>
        /// Reads the stored position and checks that an entry is selected. It then builds a new
        /// item from the selected index, inserts it, flags the program and closes the form.
        /// </summary>
        private void button_add_Click(object sender, EventArgs e)
        {
            // NumericUpDown holds a decimal; with the default zero decimal places, setPosition(4)
            // gives 4 here.
            int TestPosition = decimal.ToInt32(numericUpDown_position.Value);
            // A double-click on empty list space or with nothing selected ends here; the form
            // stays open and nothing is flagged.
            if (listBox1.SelectedItem == null)
            {
                return;
            }
            TestItem ptrTestItem;

            // Each case builds a new item with the same code as the prototype at that index, plus
            // the position and a fixed display name, and passes both to addBeforeTestItem.
            switch (listBox1.SelectedIndex)
            {
                // Cases 0 to 2: the ConnepelreVan index equals its code.
                case 0:
                    ptrTestItem = new ConnepelreVan(0, TestPosition, "Connect");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 1:
                    ptrTestItem = new ConnepelreVan(1, TestPosition, "Customer PID/VID");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 2:
                    ptrTestItem = new ConnepelreVan(2, TestPosition, "Reset Device");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // DeviceInfo codes are cast to uint, as in the prototype list, so both use the
                // same constructor overload.
                case 3:
                    ptrTestItem = new DeviceInfo((uint)15, TestPosition, "Check FWID");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 4:
                    ptrTestItem = new DeviceInfo((uint)107, TestPosition, "Get HW/SN/FW");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 5:
                    ptrTestItem = new DeviceInfo((uint)200, TestPosition, "Check RefImg Status");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 6:
                    ptrTestItem = new DeviceInfo((uint)300, TestPosition, "Check Disable HID");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 7:
                    ptrTestItem = new DeviceInfo((uint)400, TestPosition, "Check Vendor Code");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // From here on the list index and the code differ. The ShortCheck codes skip 4 and
                // 8, so index 12 builds ShortCheck(5) and index 16 builds ShortCheck(10).
                case 8:
                    ptrTestItem = new ShortCheck(0, TestPosition, "Short Check - Std");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 9:
                    ptrTestItem = new ShortCheck(1, TestPosition, "Short Check - CD");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 10:
                    ptrTestItem = new ShortCheck(2, TestPosition, "Short Check - Check Totem for TM2.1");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 11:
                    ptrTestItem = new ShortCheck(3, TestPosition, "Short Check - Check Totem for TM2.0");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 12:
                    ptrTestItem = new ShortCheck(5, TestPosition, "Short Check - Check Slash Totem");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 13:
                    ptrTestItem = new ShortCheck(6, TestPosition, "Short Check - CS and CD cross short");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 14:
                    ptrTestItem = new ShortCheck(7, TestPosition, "Short Check - Std Avg. Window");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 15:
                    ptrTestItem = new ShortCheck(9, TestPosition, "Short Check - CD use Disable Pin Merge");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 16:
                    ptrTestItem = new ShortCheck(10, TestPosition, "Short Check - CS use Disable Pin(Ratio)");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // The OpenShort codes go in pairs (0/1, 10/11, 20/21) and then 30 to 33, so index
                // 19 builds OpenShort(10).
                case 17:
                    ptrTestItem = new OpenShort(0, TestPosition, "Open Short - Avg");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 18:
                    ptrTestItem = new OpenShort(1, TestPosition, "Open Short - Std");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 19:
                    ptrTestItem = new OpenShort(10, TestPosition, "Open Short_Adv - Avg");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 20:
                    ptrTestItem = new OpenShort(11, TestPosition, "Open Short_Adv - Std");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 21:
                    ptrTestItem = new OpenShort(20, TestPosition, "Open Short_Cell - Avg");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 22:
                    ptrTestItem = new OpenShort(21, TestPosition, "Open Short_Cell - Std");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 23:
                    ptrTestItem = new OpenShort(30, TestPosition, "Open Short - Line2Line");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 24:
                    ptrTestItem = new OpenShort(31, TestPosition, "Open Short - Dot2Dot");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 25:
                    ptrTestItem = new OpenShort(32, TestPosition, "Open Short - Double Drive");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 26:
                    ptrTestItem = new OpenShort(33, TestPosition, "Open Short - Double Drive Multiple");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // NoiseTest uses codes 0, 1, 10 and 11 at indices 27 to 30.
                case 27:
                    ptrTestItem = new NoiseTest(0, TestPosition, "Noise Test - Min");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 28:
                    ptrTestItem = new NoiseTest(1, TestPosition, "Noise Test - Max");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 29:
                    ptrTestItem = new NoiseTest(10, TestPosition, "Noise Test - Noise Min");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 30:
                    ptrTestItem = new NoiseTest(11, TestPosition, "Noise Test - Noise Max");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // ProgFlash codes 0 to 3 follow in order at indices 31 to 34.
                case 31:
                    ptrTestItem = new ProgFlash(0, TestPosition, "Program Firmware");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 32:
                    ptrTestItem = new ProgFlash(1, TestPosition, "Compare Firmware");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 33:
                    ptrTestItem = new ProgFlash(2, TestPosition, "Program WIF");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 34:
                    ptrTestItem = new ProgFlash(3, TestPosition, "Compare WIF");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // SetupConfig skips from 1 to 6, so index 37 builds SetupConfig(6).
                case 35:
                    ptrTestItem = new SetupConfig(0, TestPosition, "Program Flash (XMLS)");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 36:
                    ptrTestItem = new SetupConfig(1, TestPosition, "Compare Flash (XMLS)");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 37:
                    ptrTestItem = new SetupConfig(6, TestPosition, "Program RAM (XMLS)");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // DrawBar codes 0 to 5 sit at indices 38 to 43, so the code is the index minus 38.
                case 38:
                    ptrTestItem = new DrawBar(0, TestPosition, "Draw Test");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 39:
                    ptrTestItem = new DrawBar(1, TestPosition, "Draw Frame/Cross Advanced Test");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 40:
                    ptrTestItem = new DrawBar(2, TestPosition, "Draw Frame/Cross Simple Test");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 41:
                    ptrTestItem = new DrawBar(3, TestPosition, "Four Points Test");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 42:
                    ptrTestItem = new DrawBar(4, TestPosition, "Ten Touches Test");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 43:
                    ptrTestItem = new DrawBar(5, TestPosition, "Stylus(Pen) Test");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // This case names SetupPIDVID with its namespace, while the prototype list names
                // the type without it.
                case 44:
                    ptrTestItem = new testprogram.testitem.SetupPIDVID(0, TestPosition, "Program PID/VID");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 45:
                    ptrTestItem = new testprogram.testitem.SetupPIDVID(1, TestPosition, "Compare PID/VID");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // For TouchPanel the index is 46 plus the code, so index 56 builds TouchPanel(10).
                case 46:
                    ptrTestItem = new TouchPanel(0, TestPosition, "Calibration");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 47:
                    ptrTestItem = new TouchPanel(1, TestPosition, "Show Touch Data");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 48:
                    ptrTestItem = new TouchPanel(2, TestPosition, "Get X/Y Value");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 49:
                    ptrTestItem = new TouchPanel(3, TestPosition, "Show Gaussian");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 50:
                    ptrTestItem = new TouchPanel(4, TestPosition, "DX/DY Manual");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 51:
                    ptrTestItem = new TouchPanel(5, TestPosition, "Show Ref Image");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 52:
                    ptrTestItem = new TouchPanel(6, TestPosition, "Save Raw Data");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 53:
                    ptrTestItem = new TouchPanel(7, TestPosition, "Local Min Check");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 54:
                    ptrTestItem = new TouchPanel(8, TestPosition, "Remove Mask");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 55:
                    ptrTestItem = new TouchPanel(9, TestPosition, "Set Mask");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // PanelShift codes 0 to 2 sit at indices 57 to 59.
                case 56:
                    ptrTestItem = new TouchPanel(10, TestPosition, "Use Global Reference Image");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 57:
                    ptrTestItem = new PanelShift(0, TestPosition, "Measure Spots");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 58:
                    ptrTestItem = new PanelShift(1, TestPosition, "Measure Edge Corner");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 59:
                    ptrTestItem = new PanelShift(2, TestPosition, "Inverse Edge Corner");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // BarCodeInfo has a single entry at index 60.
                case 60:
                    ptrTestItem = new BarCodeInfo(0, TestPosition, "Get BarCode");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // SelfTest codes 0 and 1 sit at indices 61 and 62.
                case 61:
                    ptrTestItem = new SelfTest(0, TestPosition, "Test UART connection");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 62:
                    ptrTestItem = new SelfTest(1, TestPosition, "Test Bridge connection");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // ProgBridgeFlash holds the last four indices, 63 to 66, and 66 is the highest
                // index the list can produce.
                case 63:
                    ptrTestItem = new ProgBridgeFlash(0, TestPosition, "Program Bridge Firmware");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 64:
                    ptrTestItem = new ProgBridgeFlash(1, TestPosition, "Compare Bridge Firmware");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 65:
                    ptrTestItem = new ProgBridgeFlash(2, TestPosition, "Get Bridge Firmware Version");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                case 66:
                    ptrTestItem = new ProgBridgeFlash(3, TestPosition, "Get Bridge Firmware CRC");
                    m_TestProgram.addBeforeTestItem(TestPosition, ptrTestItem);
                    break;
                // Reached only when the selected index has no case, for example when an entry is
                // added to both lists without a matching case here.
                default:
                    // Only shows the warning; execution then goes on to flag the program and close
                    // the form.
                    MessageBox.Show("Warning: The selected items can't be created.", "P-Tool: Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
            }
            // Set on every path past the selection check, including the default case where nothing
            // was inserted.
            m_TestProgram.m_UpdateStatus = true;
            this.Close();
        }

        /// <summary>
        /// Sets the insert position that button_add_Click reads. The control keeps NumericUpDown's
        /// default range of 0 to 100, so a value outside it makes the assignment throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void setPosition(int p_Position)
        {
            numericUpDown_position.Value = p_Position;
        }

        /// <summary>
        /// Double-clicking inserts through the same handler. This works even while the Insert
        /// button is still disabled, because the handler checks the selection itself.
        /// </summary>
        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            // Passes the list's sender and arguments along; button_add_Click does not read either
            // of them.
            button_add_Click(sender, e);
        }

        /// <summary>
        /// On the disposing path the component container is released first. On the finalizer path
        /// only the base class is called, because managed objects must not be touched there.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Runs inside try so that the finally below still disposes the base form if
                    // releasing the container throws.
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            // Finalizer path: the component container is left alone and only the base form cleans
            // up.
            base.Dispose(false);
        }
    }
}
