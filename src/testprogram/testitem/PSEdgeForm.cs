using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace testprogram.testitem
{
    /// <summary>
    /// Dialog of the panel shift edge measure: the shift of each corner in mm, X and Y, in reading
    /// order (DX0/DY0 top left, DX1/DY1 top right, DX2/DY2 bottom left, DX3/DY3 bottom right),
    /// filled from the point file of the item. OK takes them only when all are numbers; Cancel or
    /// Escape sets m_PressEsc.
    /// </summary>
    public class PSEdgeForm : Form
    {
        public bool m_PressEsc;
        public float DX0, DY0, DX1, DY1, DX2, DY2, DX3, DY3;
        private TextBox[] m_Boxes = new TextBox[8];

        /// <param name="p_PointTxtFile">Eight numbers in the order above, any of blank , ; or a
        /// new line between them; relative to the program folder. A missing file gives zeros.</param>
        public PSEdgeForm(string p_PointTxtFile)
        {
            Module1.ConsoleShow("PSEdgeForm::PSEdgeForm()");
            string[] corners = { "Top left", "Top right", "Bottom left", "Bottom right" };
            string[] values = { "0", "0", "0", "0", "0", "0", "0", "0" };
            string file = Module1.AppendCurrentPath(p_PointTxtFile);
            if (File.Exists(file))
            {
                string[] numbers = File.ReadAllText(file).Split(new char[] { ' ', '\t', ',', ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Array.Copy(numbers, values, Math.Min(numbers.Length, values.Length));
            }

            this.Controls.Add(new Label { Text = "X (mm)", Location = new Point(110, 12), AutoSize = true });
            this.Controls.Add(new Label { Text = "Y (mm)", Location = new Point(200, 12), AutoSize = true });
            for (int i = 0; i < m_Boxes.Length; i++)
            {
                if (i % 2 == 0)
                    this.Controls.Add(new Label { Text = corners[i / 2], Location = new Point(12, 39 + 28 * (i / 2)), AutoSize = true });
                m_Boxes[i] = new TextBox { Text = values[i], Location = new Point(110 + 90 * (i % 2), 36 + 28 * (i / 2)), Width = 80 };
                this.Controls.Add(m_Boxes[i]);
            }
            Button button_ok = new Button { Text = "OK", Location = new Point(110, 152) };
            button_ok.Click += new EventHandler(button_ok_Click);
            Button button_cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(200, 152) };
            this.Controls.Add(button_ok);
            this.Controls.Add(button_cancel);
            this.AcceptButton = button_ok;
            this.CancelButton = button_cancel;
            this.Text = "Edge Corner";
            this.ClientSize = new Size(292, 188);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormClosing += delegate { m_PressEsc = this.DialogResult != DialogResult.OK; };
        }

        /// <summary>
        /// Takes the values when all are numbers; else marks the boxes that are not and stays open.
        /// </summary>
        private void button_ok_Click(object sender, EventArgs e)
        {
            Module1.ConsoleShow("PSEdgeForm::button_ok_Click()");
            float[] values = new float[m_Boxes.Length];
            bool valid = true;
            for (int i = m_Boxes.Length - 1; i >= 0; i--)
            {
                m_Boxes[i].BackColor = SystemColors.Window;
                if (!float.TryParse(m_Boxes[i].Text, out values[i]))
                {
                    m_Boxes[i].BackColor = Color.Red;
                    m_Boxes[i].Focus();
                    valid = false;
                }
            }
            if (!valid)
                return;
            DX0 = values[0]; DY0 = values[1]; DX1 = values[2]; DY1 = values[3];
            DX2 = values[4]; DY2 = values[5]; DX3 = values[6]; DY3 = values[7];
            this.DialogResult = DialogResult.OK;
        }
    }
}
