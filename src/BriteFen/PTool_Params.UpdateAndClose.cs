/*
 * Runs the parameters form's update button, which applies the item detail and then disables
 * itself. It keeps the form open while the save-as, new or open button is disabled, and sets the
 * shared g_UpdateConfig flag once the form has closed.
 */
using System;
using System.Windows.Forms;

namespace BriteFen
{
	public partial class PTool_Params : Form
	{
		private void button_Update_Click(object sender, EventArgs e)
		{
			UpdateItemDetail();
			button_Update.Enabled = false;
		}

		private void PTool_Params_FormClosed(object sender, FormClosedEventArgs e)
		{
			Module1.g_UpdateConfig = true;
		}

		private void PTool_Params_FormClosing(object sender, FormClosingEventArgs e)
		{
			// One disabled button is enough to cancel the close.
			if (!button_saveas.Enabled || !button_new.Enabled || !button_open.Enabled)
			{
				e.Cancel = true;
			}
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
