/*
 * A small fixed-size dialog with a masked text box, whose OK and Cancel buttons close it with
 * their DialogResult, also bound to Enter and Escape. setTitle sets the caption, which a
 * TextChanged handler copies into the label, and caps the input length. getPasswordText returns
 * the entered text after ShowDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriteFen
{
    /// <summary>
    /// Asks for a password in a masked field, OK or Cancel. The caption shows above the field too.
    /// </summary>
    public class PasswordForm : Form
    {
        private Label label_title;
        private TextBox textBox_password;
        private Button button_ok;
        private Button button_cancel;

        public PasswordForm()
        {
            label_title = new Label();
            label_title.Location = new Point(12, 9);
            label_title.Size = new Size(200, 16);
            textBox_password = new TextBox();
            // Every typed character shows as an asterisk, while Text keeps the real characters.
            textBox_password.PasswordChar = '*';
            textBox_password.Location = new Point(12, 30);
            textBox_password.Size = new Size(200, 20);
            button_ok = new Button();
            button_ok.Text = "OK";
            // Because the button has a DialogResult, clicking it sets the form's result and closes
            // a modal dialog with no click handler.
            button_ok.DialogResult = DialogResult.OK;
            button_ok.Location = new Point(12, 62);
            button_cancel = new Button();
            button_cancel.Text = "Cancel";
            button_cancel.DialogResult = DialogResult.Cancel;
            button_cancel.Location = new Point(137, 62);
            this.Controls.Add(label_title);
            this.Controls.Add(textBox_password);
            this.Controls.Add(button_ok);
            this.Controls.Add(button_cancel);
            this.AcceptButton = button_ok;
            this.CancelButton = button_cancel;
            this.ClientSize = new Size(224, 98);
            // The label stays empty until Text is set, then follows every later caption change.
            this.TextChanged += delegate { label_title.Text = this.Text; };
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Sets the caption and the most characters the field takes.
        /// </summary>
        public void setTitle(string p_Title, int p_Length)
        {
            this.Text = p_Title;
            // A length of 0 lifts the limit to the text box's maximum, and the limit applies only
            // to typing, not to text set in code.
            textBox_password.MaxLength = p_Length;
        }

        public string getPasswordText()
        {
            return textBox_password.Text;
        }
    }
}
