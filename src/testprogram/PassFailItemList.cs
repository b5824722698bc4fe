using System;
using System.Drawing;
using System.Windows.Forms;

namespace testprogram
{
    /// <summary>
    /// Result window of a run: one row per test item with its verdict.
    /// </summary>
    public class PassFailItemList : Form
    {
        private ListView listView_result;

        public PassFailItemList()
        {
            listView_result = new ListView();
            listView_result.View = View.Details;
            listView_result.FullRowSelect = true;
            listView_result.Dock = DockStyle.Fill;
            listView_result.Columns.Add("Test Item", 300, HorizontalAlignment.Left);
            listView_result.Columns.Add("Result", 80, HorizontalAlignment.Center);
            this.Controls.Add(listView_result);
            this.ClientSize = new Size(400, 300);
            this.Text = "P-Tool - Test Result";
        }

        /// <summary>
        /// Adds a row; a passed item is shown green and any other red.
        /// </summary>
        public void SetTestItem(string p_TestName, string p_State)
        {
            ListViewItem item = new ListViewItem(p_TestName);
            item.SubItems.Add(p_State);
            item.BackColor = (p_State == "PASS") ? Color.LightGreen : Color.LightCoral;
            listView_result.Items.Add(item);
        }
    }
}
