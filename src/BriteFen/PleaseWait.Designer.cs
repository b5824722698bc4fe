using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Runtime.Versioning;
namespace BriteFen;

public class PleaseWait : System.Windows.Forms.Form
{
	public System.Windows.Forms.Label label1;

	public System.Windows.Forms.ProgressBar progressBar1;

	private System.ComponentModel.Container components;

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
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

	public PleaseWait()
	{
		Boolean initialized = false;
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
		System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(PleaseWait));
		label1 = new System.Windows.Forms.Label();
		progressBar1 = new System.Windows.Forms.ProgressBar();
		SuspendLayout();
		label1.AutoSize = true;
		label1.Location = new System.Drawing.Point(12, 9);
		label1.Name = "label1";
		label1.Size = new System.Drawing.Size(70, 13);
		label1.TabIndex = 3;
		label1.Text = "Please wait...";
		progressBar1.Location = new System.Drawing.Point(15, 36);
		progressBar1.Name = "progressBar1";
		progressBar1.Size = new System.Drawing.Size(145, 23);
		progressBar1.TabIndex = 2;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(177, 74);
		Controls.Add(label1);
		Controls.Add(progressBar1);
		Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
		Name = "PleaseWait";
		Text = "Please Wait";
		ResumeLayout(false);
		PerformLayout();
	}
}
