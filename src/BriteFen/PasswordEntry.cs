/*
 * Collects a password change. The caller supplies the current password with setOldPassword, shows
 * the dialog, and on OK reads the new value from getPasswordText. The Ok handler checks the old
 * password first and only then compares the new and confirmation entries. On any mismatch it keeps
 * the dialog open and clears the boxes involved. Cancel leaves the result empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BriteFen
{
	public class PasswordEntry : Form
	{
		private Button button_ok;

		private Button button_cancel;

		private Label label1;

		private TextBox textBox1;

		private TextBox textBox2;

		private Label label2;

		private TextBox textBox3;

		private Label label3;

		private Container components;

		private string m_EnteredPassword;

		private Label label4;

		private string m_OldPassword;

		public PasswordEntry()
		{
			// If InitializeComponent throws, the partly built form is disposed before the
			// exception leaves the constructor.
			bool initialized = false;
			try
			{
				InitializeComponent();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PasswordEntry));
			button_ok = new Button();
			button_cancel = new Button();
			label1 = new Label();
			textBox1 = new TextBox();
			textBox2 = new TextBox();
			label2 = new Label();
			textBox3 = new TextBox();
			label3 = new Label();
			label4 = new Label();
			SuspendLayout();
			button_ok.Location = new Point(155, 146);
			button_ok.Name = "button_ok";
			button_ok.Size = new Size(75, 23);
			button_ok.TabIndex = 3;
			button_ok.Text = "Ok";
			button_ok.UseVisualStyleBackColor = true;
			button_ok.Click += button_ok_Click;
			button_cancel.DialogResult = DialogResult.Cancel;
			button_cancel.Location = new Point(54, 146);
			button_cancel.Name = "button_cancel";
			button_cancel.Size = new Size(75, 23);
			button_cancel.TabIndex = 4;
			button_cancel.Text = "Cancel";
			button_cancel.UseVisualStyleBackColor = true;
			button_cancel.Click += button_cancel_Click;
			label1.AutoSize = true;
			label1.Location = new Point(18, 32);
			label1.Name = "label1";
			label1.Size = new Size(78, 13);
			label1.TabIndex = 6;
			label1.Text = "Old Password :";
			textBox1.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBox1.Location = new Point(149, 29);
			textBox1.MaxLength = 8;
			textBox1.Name = "textBox1";
			textBox1.PasswordChar = '*';
			textBox1.Size = new Size(114, 22);
			textBox1.TabIndex = 0;
			textBox1.TextAlign = HorizontalAlignment.Center;
			textBox2.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBox2.Location = new Point(149, 64);
			textBox2.MaxLength = 8;
			textBox2.Name = "textBox2";
			textBox2.PasswordChar = '*';
			textBox2.Size = new Size(114, 22);
			textBox2.TabIndex = 1;
			textBox2.TextAlign = HorizontalAlignment.Center;
			label2.AutoSize = true;
			label2.Location = new Point(18, 67);
			label2.Name = "label2";
			label2.Size = new Size(84, 13);
			label2.TabIndex = 8;
			label2.Text = "New Password :";
			textBox3.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBox3.Location = new Point(149, 100);
			textBox3.MaxLength = 8;
			textBox3.Name = "textBox3";
			textBox3.PasswordChar = '*';
			textBox3.Size = new Size(114, 22);
			textBox3.TabIndex = 2;
			textBox3.TextAlign = HorizontalAlignment.Center;
			label3.AutoSize = true;
			label3.Location = new Point(18, 103);
			label3.Name = "label3";
			label3.Size = new Size(122, 13);
			label3.TabIndex = 10;
			label3.Text = "Confirm New Password :";
			label4.AutoSize = true;
			label4.ForeColor = Color.Red;
			label4.Location = new Point(150, 9);
			label4.Name = "label4";
			label4.Size = new Size(113, 13);
			label4.TabIndex = 11;
			label4.Text = "* Match 8 characters *";
			AcceptButton = button_ok;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = button_cancel;
			ClientSize = new Size(292, 197);
			Controls.Add(label4);
			Controls.Add(textBox3);
			Controls.Add(label3);
			Controls.Add(textBox2);
			Controls.Add(label2);
			Controls.Add(textBox1);
			Controls.Add(label1);
			Controls.Add(button_ok);
			Controls.Add(button_cancel);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PasswordEntry";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Change Password";
			ResumeLayout(false);
			PerformLayout();
		}

		private void button_ok_Click(object sender, EventArgs e)
		{
			string text4 = textBox1.Text.Trim();
			string text5 = textBox2.Text.Trim();
			string text6 = textBox3.Text.Trim();
			int num;
			int num2;
			int num3;
			// The trimmed input must be exactly 8 characters and equal the stored old password. If
			// none was set, the comparison with null fails.
			if (text4.Length == 8 && text4 == m_OldPassword)
			{
				num = text5.Length;
				num2 = text6.Length;
				num3 = num;
				// num3 copies num, so this only requires both new entries to be 8 characters and
				// identical.
				if (num3 == num2 && num == 8 && text5 == text6)
				{
					m_EnteredPassword = text6;
					DialogResult = DialogResult.OK;
					Close();
				}
				else
				{
					MessageBox.Show("Entry password is wrong !!", "FAIL", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					textBox2.Clear();
					textBox3.Clear();
					textBox2.Focus();
				}
			}
			else
			{
				MessageBox.Show("Old password is wrong !!", "FAIL", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				textBox1.Clear();
				textBox1.Focus();
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			m_EnteredPassword = "";
			DialogResult = DialogResult.Cancel;
			Close();
		}

		public string getPasswordText()
		{
			return m_EnteredPassword;
		}

		public void setOldPassword(string value)
		{
			m_OldPassword = value;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
