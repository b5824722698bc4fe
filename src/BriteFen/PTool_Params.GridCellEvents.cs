/*
 * Handles cell events for the parameter grids of PTool_Params, where arrayDGV holds one
 * DataGridView per tab and tabControl1.SelectedIndex picks the one in use. A double-click on a
 * file row opens a file picker and writes the chosen path into the Value cell, shortened when it
 * lies inside the application folder. Ending an edit rewrites the typed value according to the row
 * kind, which the Min and Max texts determine, while validation refuses an empty cell. Each branch
 * that accepts or rewrites a value enables button_Update, and b_UpdatingTestParameter guards the
 * double-click handler against re-entry.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Media;


namespace BriteFen
{
	public partial class PTool_Params : Form
	{
		/// <summary>
		/// Lets the user pick a file for a file row; the xml, bin, wif and txt branches differ only
		/// in dialog title, filter and local variable names.
		/// </summary>
		private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			OpenFileDialog dlg_File = null;
			string selectFile, dir, fileDir, loadFile;
			string curParam = null, loadFileOrg = null;
			int idx;
			DialogResult result;
			loadFileOrg = null;
			loadFile = null;
			fileDir = null;
			dir = null;
			selectFile = null;
			// The flag stops a second double-click from opening another picker while this one is
			// open, since Application.DoEvents below can process queued clicks. It is cleared at
			// the end of the handler.
			// A header (row -1) is no row of the grid and has no marker.
			if (!b_UpdatingTestParameter && e.RowIndex >= 0)
			{
				b_UpdatingTestParameter = true;
				// The Min column holds the file-type marker for file rows ("xml", "bin", "wif" or
				// "txt"). Any other value, or none, falls through every branch and leaves the cell
				// unchanged.
				curParam = Convert.ToString(arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Min"].Value);
				if (curParam == "xml")
				{
					// The Update button is enabled before the dialog opens, so it stays enabled
					// even when the user cancels.
					this.button_Update.Enabled = true;
					dlg_File = new OpenFileDialog();
					dlg_File.InitialDirectory = Module1.GetCurrentPath();
					dlg_File.Title = "Load Configuration file";
					dlg_File.Filter = "XMLS files (*.xmls)|*.xmls|XML files (*.xml)|*.xml";
					// ShowDialog is modal; BringToFront then returns this form to the front once
					// the dialog closes.
					result = dlg_File.ShowDialog();
					this.BringToFront();
					Application.DoEvents();
					if (result == DialogResult.OK)
					{
						// Takes the directory part of the chosen path, everything before the last
						// separator.
						idx = dlg_File.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
						loadFileOrg = dlg_File.FileName.Substring(0, idx);
						// A directory shorter than the application path cannot lie inside it, so
						// the full path is stored; this check also guarantees that the Substring
						// and the index read below stay within the file name.
						if (loadFileOrg.Length < Module1.GetCurrentPath().Length)
							arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.FileName;
						else
						{
							// This cuts the file path to the length of the application path and
							// compares the two without regard to case, so a different drive-letter
							// case still counts as inside the application folder; a separator must
							// follow, so a sibling folder such as C:\App2 does not.
							fileDir = dlg_File.FileName.Substring(0, Module1.GetCurrentPath().Length);
							if (string.Compare(fileDir.ToLower(), Module1.GetCurrentPath().ToLower()) == 0 && dlg_File.FileName[Module1.GetCurrentPath().Length] == System.IO.Path.DirectorySeparatorChar)
							{
								idx = dlg_File.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
								fileDir = dlg_File.FileName.Substring(0, idx);
								// A file directly in the application folder is stored as its bare
								// name.
								if (fileDir.Length == Module1.GetCurrentPath().Length)
									arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.SafeFileName;
								else
								{
									dir = dlg_File.FileName;
									// Stores the part after the application path, keeping the
									// leading separator: with an application path of C:\App, the
									// file C:\App\cfg\a.xml has directory C:\App\cfg, longer than
									// C:\App, so the cell gets \cfg\a.xml.
									dir = dlg_File.FileName.Substring(Module1.GetCurrentPath().Length, dir.Length - Module1.GetCurrentPath().Length);
									arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dir;
								}
							}
							else
								arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.FileName;
						}
						// Redraws the current cell so the new value is visible while the grid is
						// still in edit mode.
						arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
					}
					// The dialog is disposed whether or not a file was chosen.
					if (dlg_File != null) dlg_File.Dispose();
				}
				else if (curParam == "bin")
				{
					// Same steps as the xml branch, for firmware files.
					this.button_Update.Enabled = true;
					dlg_File = new OpenFileDialog();
					dlg_File.InitialDirectory = Module1.GetCurrentPath();
					dlg_File.Title = "Load Firmware file";
					dlg_File.Filter = "BIN files (*.bin)|*.bin";
					result = dlg_File.ShowDialog();
					this.BringToFront();
					Application.DoEvents();
					if (result == DialogResult.OK)
					{
						idx = dlg_File.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
						loadFile = dlg_File.FileName.Substring(0, idx);
						if (loadFile.Length < Module1.GetCurrentPath().Length)
							arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.FileName;
						else
						{
							fileDir = dlg_File.FileName.Substring(0, Module1.GetCurrentPath().Length);
							if (string.Compare(fileDir.ToLower(), Module1.GetCurrentPath().ToLower()) == 0 && dlg_File.FileName[Module1.GetCurrentPath().Length] == System.IO.Path.DirectorySeparatorChar)
							{
								idx = dlg_File.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
								fileDir = dlg_File.FileName.Substring(0, idx);
								if (fileDir.Length == Module1.GetCurrentPath().Length)
									arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.SafeFileName;
								else
								{
									dir = dlg_File.FileName;
									dir = dlg_File.FileName.Substring(Module1.GetCurrentPath().Length, dir.Length - Module1.GetCurrentPath().Length);
									arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dir;
								}
							}
							else
								arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.FileName;
						}
						arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
					}
					if (dlg_File != null) dlg_File.Dispose();
				}
				else if (curParam == "wif")
				{
					// Same steps as the xml branch, for WIF files.
					this.button_Update.Enabled = true;
					dlg_File = new OpenFileDialog();
					dlg_File.InitialDirectory = Module1.GetCurrentPath();
					dlg_File.Title = "Load WIF file";
					dlg_File.Filter = "WIF files (*.wif)|*.wif";
					result = dlg_File.ShowDialog();
					this.BringToFront();
					Application.DoEvents();
					if (result == DialogResult.OK)
					{
						idx = dlg_File.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
						selectFile = dlg_File.FileName.Substring(0, idx);
						if (selectFile.Length < Module1.GetCurrentPath().Length)
							arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.FileName;
						else
						{
							dir = dlg_File.FileName.Substring(0, Module1.GetCurrentPath().Length);
							if (string.Compare(dir.ToLower(), Module1.GetCurrentPath().ToLower()) == 0 && dlg_File.FileName[Module1.GetCurrentPath().Length] == System.IO.Path.DirectorySeparatorChar)
							{
								idx = dlg_File.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
								dir = dlg_File.FileName.Substring(0, idx);
								if (dir.Length == Module1.GetCurrentPath().Length)
									arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.SafeFileName;
								else
								{
									dir = dlg_File.FileName;
									dir = dlg_File.FileName.Substring(Module1.GetCurrentPath().Length, dir.Length - Module1.GetCurrentPath().Length);
									arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dir;
								}
							}
							else
								arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.FileName;
						}
						arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
					}
					if (dlg_File != null) dlg_File.Dispose();
				}
				else if (curParam == "txt")
				{
					// Same steps as the xml branch, for text input files.
					this.button_Update.Enabled = true;
					dlg_File = new OpenFileDialog();
					dlg_File.InitialDirectory = Module1.GetCurrentPath();
					dlg_File.Title = "Load PanelShift input file";
					dlg_File.Filter = "TXT files (*.txt)|*.txt";
					result = dlg_File.ShowDialog();
					this.BringToFront();
					Application.DoEvents();
					if (result == DialogResult.OK)
					{
						idx = dlg_File.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
						selectFile = dlg_File.FileName.Substring(0, idx);
						if (selectFile.Length < Module1.GetCurrentPath().Length)
							arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.FileName;
						else
						{
							dir = dlg_File.FileName.Substring(0, Module1.GetCurrentPath().Length);
							if (string.Compare(dir.ToLower(), Module1.GetCurrentPath().ToLower()) == 0 && dlg_File.FileName[Module1.GetCurrentPath().Length] == System.IO.Path.DirectorySeparatorChar)
							{
								idx = dlg_File.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
								dir = dlg_File.FileName.Substring(0, idx);
								if (dir.Length == Module1.GetCurrentPath().Length)
									arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.SafeFileName;
								else
								{
									dir = dlg_File.FileName;
									dir = dlg_File.FileName.Substring(Module1.GetCurrentPath().Length, dir.Length - Module1.GetCurrentPath().Length);
									arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dir;
								}
							}
							else
								arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = dlg_File.FileName;
						}
						arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
					}
					if (dlg_File != null) dlg_File.Dispose();
				}
				b_UpdatingTestParameter = false;
			}
		}

		/// <summary>
		/// Normalises the Value cell after an edit, choosing the row kind from the Min and Max
		/// texts; the conditions are tested in order and the first match wins.
		/// </summary>
		private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			string curMaxStr, curMinStr;
			string curValStr = null;
			curMinStr = null;
			curMaxStr = null;
			string newValStr = null;
			// All three cells are read as strings, because the kind of each row is encoded in the
			// text of its Min and Max cells.
			curValStr = arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value.ToString();
			curMinStr = arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Min"].Value.ToString();
			curMaxStr = arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Max"].Value.ToString();
			// Boolean rows have Min "False" or Max "True".
			if ((curMinStr == "False") || (curMaxStr == "True"))
			{
				this.button_Update.Enabled = true;
				// Input is matched without case, so "T", "true" and "1" become "True"; anything
				// unrecognised, such as "yes", becomes "False".
				if ((curValStr.ToLower() == "false") || (curValStr.ToLower() == "f") || (curValStr == "0"))
					arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = "False";
				else if ((curValStr.ToLower() == "true") || (curValStr.ToLower() == "t") || (curValStr == "1"))
					arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = "True";
				else
					arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = "False";
				arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
			}
			else if ((curMaxStr == "FFFF") || (curMaxStr == "FFFFFFFF"))
			{
				// Hex rows are identified by a Max of "FFFF" or "FFFFFFFF", and all three strings
				// are converted with Module1.HexStr0x2Int.
				this.button_Update.Enabled = true;
				uint mMin, mMax;
				mMin = Module1.HexStr0x2Int(curMinStr);
				mMax = Module1.HexStr0x2Int(curMaxStr);
				uint mIn = Module1.HexStr0x2Int(curValStr);
				// Clamps to the range; only one bound can be exceeded, so one comparison settles
				// it.
				if (mIn > mMax) mIn = mMax;
				else if (mIn < mMin) mIn = mMin;
				// The width follows Max, giving four hex digits for FFFF and eight otherwise; a
				// clamped value of 0x1F is written as 001F or 0000001F.
				if (curMaxStr == "FFFF")
					newValStr = mIn.ToString("X4").ToUpper();
				else
					newValStr = mIn.ToString("X8").ToUpper();
				arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = newValStr;
				arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
			}
			else if ((curMinStr.LastIndexOf(".00") >= 0) || (curMaxStr.LastIndexOf(".00") >= 0))
			{
				// Decimal rows are detected by ".00" appearing in either Min or Max.
				this.button_Update.Enabled = true;
				double curValDouble, minValDouble, maxValDouble;
				// Unparseable input becomes 0 and is then clamped.
				if (Module1.IsDouble(curValStr))
					curValDouble = Convert.ToDouble(curValStr);
				else
					curValDouble = 0;
				minValDouble = Convert.ToDouble(curMinStr);
				maxValDouble = Convert.ToDouble(curMaxStr);
				// With Min 0.00 and Max 10.00, an input of 12.5 is clamped to 10 and written back
				// as "10.00".
				if (curValDouble < minValDouble)
					curValDouble = minValDouble;
				else if (curValDouble > maxValDouble)
					curValDouble = maxValDouble;
				// F2 always writes two decimals, so an input of 3 is stored as "3.00".
				newValStr = curValDouble.ToString("F2");
				arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = newValStr;
				arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
			}
			else if ((curMaxStr == "N/A") || (curMinStr == "N/A"))
			{
				// N/A rows keep the typed text unchanged; only the Update button is enabled.
				this.button_Update.Enabled = true;
			}

			else if ((curMaxStr != "xmls") && (curMaxStr != "ZZZZZZZZ") && (curMaxStr != "-") &&
				(curMaxStr != "FFFF") && (curMaxStr != "FFFFFFFF") && (curMaxStr.LastIndexOf(".00") < 0))
			{
				// Integer rows are all remaining rows whose Max is none of the markers; the
				// exclusions keep file and marker rows (Max "xmls", "ZZZZZZZZ" or "-") out of the
				// Convert.ToInt32 parsing of Min and Max.
				this.button_Update.Enabled = true;
				int curValInt, minValInt, maxValInt;
				// Input that Module1.IsDigital rejects becomes 0 and is then clamped, so with Min
				// 1 and Max 100 the input "abc" becomes "1".
				if (Module1.IsDigital(curValStr))
					curValInt = Convert.ToInt32(curValStr);
				else
					curValInt = 0;
				minValInt = Convert.ToInt32(curMinStr);
				maxValInt = Convert.ToInt32(curMaxStr);
				if (curValInt < minValInt)
					curValInt = minValInt;
				else if (curValInt > maxValInt)
					curValInt = maxValInt;
				newValStr = curValInt.ToString();
				arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].Cells["Value"].Value = newValStr;
				arrayDGV[tabControl1.SelectedIndex].RefreshEdit();
			}
			else if ((curMinStr == "xml") || (curMinStr == "bin") || (curMinStr == "txt") ||
				(curMinStr == "00000000") || (curMinStr == "-"))
			{
				// File and marker rows that reach this point keep the typed text as it stands; the
				// Update button is enabled so the change can be saved.
				this.button_Update.Enabled = true;
			}
		}

		/// <summary>
		/// Rejects an empty cell before the edit is committed.
		/// </summary>
		private void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// FormattedValue is the text as typed, so even a cell left blank is caught here.
			if (string.IsNullOrEmpty(e.FormattedValue.ToString()))
			{
				arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].ErrorText = "Value must not be empty";
				// Cancelling keeps the cell in edit mode, and the row shows the error text until a
				// value is entered.
				e.Cancel = true;
			}
			else
			{
				// Clears any earlier error on the row once the cell is non-empty.
				arrayDGV[tabControl1.SelectedIndex].Rows[e.RowIndex].ErrorText = "";
				e.Cancel = false;
			}
		}
	}
}
