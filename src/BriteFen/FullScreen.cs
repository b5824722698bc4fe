/*
 * Shows a borderless black panel the size of the screen, on which touch points are drawn as
 * crosses labelled with their pixel coordinates, with an optional checkerboard grid behind them.
 * drawCross, DrawGrid and clearScreen all draw through the one Graphics that each constructor
 * creates on the panel. They share its SmoothingMode, and they cannot be used after that Graphics
 * is disposed. Escape, the Cancel button and the Close menu item all end in button_escape_Click.
 * That method either closes the form or raises EventCatchEsc, depending on how the chosen
 * constructor set m_CloseOnEsc. F1 and F2 only toggle public flags for the owner to read.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using pelrevan;
namespace BriteFen
{
	/// <summary>
	/// Summary description for FullScreen.
	/// </summary>
	public partial class FullScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button_reset;
		public System.Windows.Forms.Panel TrackedTouches;
		public System.Drawing.Graphics trackedTouchesGfx;
		private System.Windows.Forms.Button button_escape;
		/// <summary>
		/// When true, the Cancel button, and so Escape, closes the form. When false, it raises
		/// EventCatchEsc and the form stays open. Every constructor overwrites this default.
		/// </summary>
		public bool m_CloseOnEsc = false;    // Default : false
		/// <summary>
		/// Set only by button_escape_Click, right before it closes the form, so the owner can tell
		/// afterwards that the form was closed through Escape, Cancel or Close.
		/// </summary>
		public bool m_PressEsc = false;
		/// <summary>
		/// Flipped on each F1 press by FullScreen_KeyDown; m_PressF2 is flipped the same way by F2.
		/// </summary>
		public bool m_PressF1 = false;
		public bool m_PressF2 = false;
		/// <summary>
		/// Each constructor allocates these five tables at 255 by 159, so the first index runs
		/// 0..254 and the second 0..158.
		/// </summary>
		public string[,] m_MsgXY;
		public int[,] m_MsgPosX1;
		public int[,] m_MsgPosX2;
		public int[,] m_MsgPosY1;
		public int[,] m_MsgPosY2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Backing field for GridMode; while it is true, clearScreen paints the grid again after
		/// wiping.
		/// </summary>
		bool m_GridMode = false;
		/// <summary>
		/// Together with touchPanelWidth, this gives the size in pixels of the bitmap DrawGrid
		/// builds, one checker cell per pixel. Each constructor sets it to 48 wide by 96 high.
		/// </summary>
		public int touchPanelHeight;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem clearImageToolStripMenuItem;
		public int touchPanelWidth;
		/// <summary>
		/// Sizes the form and the panel to screen_W by screen_H and draws with antialiasing. With
		/// p_CancelVisible, the Cancel button sits visible at the top edge and Escape raises
		/// EventCatchEsc instead of closing.
		/// </summary>
		public FullScreen(int screen_W, int screen_H, bool p_CancelVisible, bool PaintLines, int PaintThickness)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Default Screen Size
			//
			this.Width = screen_W;
			this.Height =screen_H;
			TrackedTouches.Width = screen_W;
			TrackedTouches.Height = screen_H;
			// This Graphics draws straight onto the panel's window, and the panel does not keep
			// what it draws. A repaint of the panel, for example after it has been covered, paints
			// the black background over it.
			trackedTouchesGfx = TrackedTouches.CreateGraphics();
			// NearestNeighbor with PixelOffsetMode.Half keeps each grid bitmap pixel a sharp block
			// when DrawGrid stretches it, instead of blending neighbouring cells.
			trackedTouchesGfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			trackedTouchesGfx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
			trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// Top -50 moves the Cancel button off-screen. It is still the form's CancelButton, so
			// Escape keeps working and closes the form.
			m_CloseOnEsc = true;
			button_escape.Top = -50;
			if (p_CancelVisible == true){
				button_escape.Top = 0;
				m_CloseOnEsc = false;
			}
			m_GridMode = false;
			touchPanelWidth = 48; 
			touchPanelHeight = 96;
			this.m_PressF1 = false;
			this.m_PressF2 = false;
			m_MsgXY   = new string[255,159];
			m_MsgPosX1= new int[255,159];
			m_MsgPosX2= new int[255,159];
			m_MsgPosY1= new int[255,159];
			m_MsgPosY2= new int[255,159];
		}

		/// <summary>
		/// Same as the first constructor, but the Cancel button is always hidden, so Escape always
		/// closes the form.
		/// </summary>
		public FullScreen(int screen_W, int screen_H, bool PaintLines, int PaintThickness)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Default Screen Size
			//
			this.Width = screen_W;
			this.Height =screen_H;
			TrackedTouches.Width = screen_W;
			TrackedTouches.Height = screen_H;
			trackedTouchesGfx = TrackedTouches.CreateGraphics();
			trackedTouchesGfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			trackedTouchesGfx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
			trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			m_CloseOnEsc = true;
			button_escape.Top = -50;
			m_GridMode = false;
			touchPanelWidth = 48; 
			touchPanelHeight = 96;
			this.m_PressF1 = false;
			this.m_PressF2 = false;
			m_MsgXY   = new string[255,159];
			m_MsgPosX1= new int[255,159];
			m_MsgPosX2= new int[255,159];
			m_MsgPosY1= new int[255,159];
			m_MsgPosY2= new int[255,159];
		}

		/// <summary>
		/// Cancel is hidden and Escape closes the form. Lines start without smoothing. The
		/// antialiasing that other constructors set lasts only until the first drawCross or
		/// DrawGrid call, since both set SmoothingMode to None.
		/// </summary>
		public FullScreen(int screen_W, int screen_H)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Default Screen Size
			// 
			this.Width = screen_W;
			this.Height =screen_H;
			TrackedTouches.Width = screen_W;
			TrackedTouches.Height = screen_H;

			trackedTouchesGfx = TrackedTouches.CreateGraphics();
			trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None; 
			trackedTouchesGfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			trackedTouchesGfx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

			m_CloseOnEsc = true;
			button_escape.Top = -50;
			m_GridMode = false;
			touchPanelWidth = 48; 
			touchPanelHeight = 96;
			this.m_PressF1 = false;
			this.m_PressF2 = false;
			m_MsgXY   = new string[255,159];
			m_MsgPosX1= new int[255,159];
			m_MsgPosX2= new int[255,159];
			m_MsgPosY1= new int[255,159];
			m_MsgPosY2= new int[255,159];
		}

		/// <summary>
		/// Like the first constructor but without antialiasing, and the Cancel button is also
		/// centred horizontally.
		/// </summary>
		public FullScreen(int screen_W, int screen_H, bool p_CancelVisible)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Default Screen Size
			//
			this.Width = screen_W;
			this.Height =screen_H;
			TrackedTouches.Width = screen_W;
			TrackedTouches.Height = screen_H;
			trackedTouchesGfx = TrackedTouches.CreateGraphics();
			trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None; 
			trackedTouchesGfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			trackedTouchesGfx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
			// Centres the button. For a 1920-wide form and the 75-wide button: 960 - 37 = 923, as
			// integer division drops the half pixel.
			button_escape.Left = Convert.ToInt16(this.Width/2 - button_escape.Width/2);
			// A hidden Cancel button goes off-screen, and Escape closes the form, as above.
			m_CloseOnEsc = true;
			button_escape.Top = -50;
			if (p_CancelVisible == true){
				button_escape.Top = 0;
				m_CloseOnEsc = false;
			}
			m_GridMode = false;
			touchPanelWidth = 48; 
			touchPanelHeight = 96;
			this.m_PressF1 = false;
			this.m_PressF2 = false;
			m_MsgXY   = new string[255,159];
			m_MsgPosX1= new int[255,159];
			m_MsgPosX2= new int[255,159];
			m_MsgPosY1= new int[255,159];
			m_MsgPosY2= new int[255,159];
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions ]
		protected override void Dispose( bool disposing )
		{
			// disposing is false when this is called from the finalizer, where other managed
			// objects must not be touched, so only the base class cleans up.
			if( disposing )
			{
				// The finally makes base.Dispose run even if disposing the components or the
				// Graphics throws.
				try
				{
					if (components != null)
						components.Dispose();
					// However the form was closed, its drawing surface goes with it.
					if (trackedTouchesGfx != null)
						trackedTouchesGfx.Dispose();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
				base.Dispose( disposing );
		}



		/// <summary>
		/// Setting this draws nothing by itself; the grid appears or vanishes at the next
		/// clearScreen.
		/// </summary>
		public bool GridMode
		{
			set
			{
				m_GridMode = value;
			}
			get
			{
				return m_GridMode;
			}
		}			

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		public void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FullScreen));
			this.button_reset = new System.Windows.Forms.Button();
			this.button_escape = new System.Windows.Forms.Button();
			this.TrackedTouches = new System.Windows.Forms.Panel();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clearImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.TrackedTouches.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_reset
			// 
			this.button_reset.Location = new System.Drawing.Point(3, -38);
			this.button_reset.Name = "button_reset";
			this.button_reset.Size = new System.Drawing.Size(65, 23);
			this.button_reset.TabIndex = 0;
			this.button_reset.Text = "reset";
			this.button_reset.UseVisualStyleBackColor = true;
			this.button_reset.Click += new System.EventHandler(this.button_reset_Click);
			// 
			// button_escape
			// 
			this.button_escape.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_escape.Location = new System.Drawing.Point(396, 0);
			this.button_escape.Name = "button_escape";
			this.button_escape.Size = new System.Drawing.Size(75, 23);
			this.button_escape.TabIndex = 1;
			this.button_escape.Text = "Cancel";
			this.button_escape.UseVisualStyleBackColor = true;
			this.button_escape.Click += new System.EventHandler(this.button_escape_Click);
			// 
			// TrackedTouches
			// 
			this.TrackedTouches.BackColor = System.Drawing.Color.Black;
			this.TrackedTouches.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.TrackedTouches.ContextMenuStrip = this.contextMenuStrip1;
			this.TrackedTouches.Controls.Add(this.button_reset);
			this.TrackedTouches.Controls.Add(this.button_escape);
			this.TrackedTouches.Location = new System.Drawing.Point(0, 0);
			this.TrackedTouches.Name = "TrackedTouches";
			this.TrackedTouches.Size = new System.Drawing.Size(896, 504);
			this.TrackedTouches.TabIndex = 51;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem,
            this.clearImageToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(138, 48);
			// 
			// closeToolStripMenuItem
			// 
			this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			this.closeToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
			this.closeToolStripMenuItem.Text = "Close";
			this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
			// 
			// clearImageToolStripMenuItem
			// 
			this.clearImageToolStripMenuItem.Name = "clearImageToolStripMenuItem";
			this.clearImageToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
			this.clearImageToolStripMenuItem.Text = "Clear Image";
			this.clearImageToolStripMenuItem.Click += new System.EventHandler(this.clearImageToolStripMenuItem_Click);
			// 
			// FullScreen
			// 
			this.AcceptButton = this.button_reset;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button_escape;
			this.ClientSize = new System.Drawing.Size(906, 519);
			this.Controls.Add(this.TrackedTouches);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "FullScreen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FullScreen";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FullScreen_KeyDown);
			this.TrackedTouches.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// button_reset sits above the panel's top edge, so it can't be seen. As the form's
		/// AcceptButton it still fires on Enter, which wipes the drawing.
		/// </summary>
		private void button_reset_Click(object sender, System.EventArgs e)
		{
			// clear canvas
			clearScreen();
		}

		/// <summary>
		/// Shared end point for Escape, the Cancel button and the Close menu item. In close mode,
		/// the Graphics is disposed before Close. In the other mode, the form stays open and the
		/// subscribers to EventCatchEsc decide what Escape does.
		/// </summary>
		private void button_escape_Click(object sender, System.EventArgs e)
		{
			if (m_CloseOnEsc)
			{
				m_PressEsc = true;
				if (trackedTouchesGfx != null)
					trackedTouchesGfx.Dispose();
				Close();
			}
			else
			{
				// Copying the delegate to a local first means a subscriber removed on another
				// thread between the null check and the call can't cause a NullReferenceException.
				EventHandler handler = EventCatchEsc;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}
		
		public event EventHandler EventCatchEsc;
		

		// drawing function
		public void drawCross(System.Drawing.Point p_Cross)
		{
			UInt16 Cross_Length;        // length of the axis
			System.Drawing.Pen linePen = null;
			System.Drawing.Brush aBrush = null;
			System.Drawing.Font drawFont = null;
			// With smoothing off, the 1-pixel axes and the circle are drawn as hard pixels. The
			// setting stays on the shared Graphics for later drawing.
			trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			Cross_Length = 40;   
			aBrush = System.Drawing.Brushes.White;   // Brush

			// Axis
			linePen = new System.Drawing.Pen(aBrush);
			linePen.Width = 1;
			System.Drawing.Point p1_yaxis = new System.Drawing.Point();   // p1 , p2 => y - axis
			System.Drawing.Point p2_yaxis = new System.Drawing.Point();
			System.Drawing.Point p1_xaxis = new System.Drawing.Point();   // p3 , p4 => x - axis
			System.Drawing.Point p2_xaxis = new System.Drawing.Point();
			// Touch coordinates arrive in 0..32767 and are scaled to panel pixels, e.g. X 16383 on
			// a 896-wide panel gives 447. Each arm reaches 30 px (Cross_Length/2 + 10) from the
			// centre; near the left or top edge an arm starts off the panel, at a negative pixel.
			p1_xaxis.X = Convert.ToInt32( p_Cross.X * TrackedTouches.Width/32767 - ((Cross_Length / 2) + 10));
			p1_xaxis.Y = Convert.ToInt32( p_Cross.Y * TrackedTouches.Height/32767);
			p2_xaxis.X = Convert.ToInt32( p_Cross.X * TrackedTouches.Width/32767 + ((Cross_Length / 2) + 10));
			p2_xaxis.Y = Convert.ToInt32( p_Cross.Y * TrackedTouches.Height/32767);
			p1_yaxis.X = Convert.ToInt32( p_Cross.X * TrackedTouches.Width/32767);
			p1_yaxis.Y = Convert.ToInt32( p_Cross.Y * TrackedTouches.Height/32767 - ((Cross_Length / 2) + 10));
			p2_yaxis.X = Convert.ToInt32( p_Cross.X * TrackedTouches.Width/32767);
			p2_yaxis.Y = Convert.ToInt32( p_Cross.Y * TrackedTouches.Height/32767 + ((Cross_Length / 2) + 10));
			trackedTouchesGfx.DrawLine(linePen,p1_yaxis,p2_yaxis);
			trackedTouchesGfx.DrawLine(linePen,p1_xaxis,p2_xaxis);
			// The box starts 30 - 10 = 20 px left of and above the centre and is 40 px square, so
			// the result is a circle of radius 20 around the cross. For a centre at (447, 251),
			// the box is (427, 231, 40, 40).
			Rectangle rect =new Rectangle(p1_xaxis.X + 10 /*x_axis_offset=10*/, p1_yaxis.Y + 10 /*y_axis_offset=10*/, Cross_Length, Cross_Length);
			trackedTouchesGfx.DrawEllipse(linePen,rect);
			drawFont = new System.Drawing.Font("Arial", 10);
			// Switching aBrush from the shared Brushes.White to a new brush here means the Dispose
			// at the end releases only this brush and the pen, never the shared one.
			aBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
			// The label shows the centre in panel pixels: p1_yaxis.X is the centre X and
			// p1_xaxis.Y the centre Y. It starts at the lower right arm tips, 30 px right of and
			// below the centre.
			trackedTouchesGfx.DrawString("(" + p1_yaxis.X.ToString() + ", " + p1_xaxis.Y.ToString() + ")", drawFont, aBrush, Convert.ToSingle(p2_xaxis.X), Convert.ToSingle(p2_yaxis.Y));
			linePen.Dispose();
			drawFont.Dispose();
			aBrush.Dispose();

		}

		/// <summary>
		/// Builds a touchPanelWidth by touchPanelHeight checkerboard bitmap and stretches it over
		/// the whole form. With the defaults on a 1920 by 1080 form, each cell comes out 1920/48 =
		/// 40 px wide and 1080/96 = 11.25 px tall.
		/// </summary>
		private void DrawGrid()
		{
			int row = 0;
			int column = 0;

			int drawingHeight;
			int drawingWidth;

			// A zero size would make the Bitmap constructor throw, so zero falls back to one
			// pixel, and the whole form is then filled with the single dark cell.
			if ( touchPanelHeight == 0 )
			{
				drawingHeight = 1;
			}
			else
			{
				 drawingHeight = touchPanelHeight;				
			}

			if (touchPanelWidth == 0)
			{
				drawingWidth = 1;
			}
			else
			{
				drawingWidth = touchPanelWidth ;
			}

			Bitmap bmp = new Bitmap(drawingWidth, drawingHeight);
			for (row = 0; row < drawingHeight; row++)
			{
				for (column = 0; column < drawingWidth; column++)
				{
					// (row%2)*(column%2) is 1 when both are odd, and ((row+1)%2)*((column+1)%2) is
					// 1 when both are even. Cell (0,0) or (1,1) is therefore dark, while (0,1) or
					// (1,0) is light.
					if ((row % 2) * (column % 2) + ((row + 1) % 2) * ((column + 1) % 2) == 1)   // Odd
					{
						bmp.SetPixel(column, row, System.Drawing.Color.FromArgb(255,40,40,40));
					}
					else    // Even
					{
						bmp.SetPixel(column, row, System.Drawing.Color.FromArgb(255,100,100,100));
					}

				}
			}			
			trackedTouchesGfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			// destRect uses the form's size rather than the panel's; the constructors set both to
			// the same screen size.
			System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, this.Width, this.Height);
			System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
			trackedTouchesGfx.DrawImage(bmp, destRect, srcRect, System.Drawing.GraphicsUnit.Pixel);
			bmp.Dispose();

		}


		/// <summary>
		/// The Close menu item follows the same path as Escape, so when the Cancel button is
		/// visible it raises EventCatchEsc instead of closing.
		/// </summary>
		private void closeToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			button_escape_Click(sender, e);
		}

		private void clearImageToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			clearScreen();
		}

		// Gets Events of the Keyboards while full screen image is active
		private void FullScreen_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview is set, so the form sees these keys even while a button has focus. F1 and
			// F2 flip their flag on each press; two presses bring it back to false.
			if (e.KeyCode == System.Windows.Forms.Keys.F1)
				m_PressF1 = m_PressF1 != true;
			else if (e.KeyCode == System.Windows.Forms.Keys.F2)
				m_PressF2 = m_PressF2 != true;
			// Escape reaches here when no dialog-key processing took it for the Cancel button, as
			// when Application.DoEvents pumps the messages under Mono.
			else if (e.KeyCode == System.Windows.Forms.Keys.Escape)
				button_escape_Click(sender, e);

		}

		/// <summary>
		/// Wipes what was drawn; in grid mode the grid is drawn again.
		/// </summary>
		public void clearScreen()
		{
			// Clear fills the panel's whole surface, erasing crosses, labels and any old grid
			// before the grid is optionally redrawn.
			trackedTouchesGfx.Clear(Color.Empty);
			if (m_GridMode)
				DrawGrid();
		}
	}	
}
