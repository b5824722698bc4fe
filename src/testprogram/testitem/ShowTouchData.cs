using System;
using System.Drawing;
using System.Windows.Forms;
using pelrevan;

namespace testprogram.testitem
{
    /// <summary>
    /// Window that shows the touch data of the device and its statistics. While it shows it polls
    /// the frame and the touches (PreSetEnv readies that); m_reg_max, min, mean and std cover the
    /// last frame, in Gaussian mode each cell's change since the first frame. It shows the frame
    /// (m_Display; jet or grey colours as m_JetColor says, the values with m_ShowType, the colour
    /// range with m_ShowRange), the figures with their limits and the touches. It closes after
    /// m_TimeoutExit ms, or by the user when that is 0; PreClrEnv stops the polling and keeps the
    /// figures.
    /// </summary>
    public class ShowTouchData : Form
    {
        public bool m_Display;
        public int m_JetColor;
        public int m_ShowType;
        public int m_ShowRange;
        public int m_ShowData;
        public int m_Gaussian_Mode;
        public int m_TimeoutExit;
        public int m_Max_Limit;
        public int m_Min_Limit;
        public int m_Avg_Limit;
        public int m_StdDev_Limit;
        public int m_reg_max;
        public int m_reg_min;
        public int m_reg_mean;
        public int m_reg_std;
        public int[] m_finger_X_End = new int[10];
        public int[] m_finger_Y_End = new int[10];
        public ushort m_TimeStamp16_End;
        public uint m_TimeStamp32_End;
        public double m_TimeStampSec_End;

        private CooltouchDevice m_CooltouchDevice;
        private Timer m_Timer;
        private int m_StartTime;
        private int[] m_Frame;
        private int[] m_FirstFrame;
        private TouchesContainer m_Touches = new TouchesContainer();
        private Font m_ValueFont = new Font(FontFamily.GenericSansSerif, 6f);

        public ShowTouchData(CooltouchDevice p_CooltouchDevice)
        {
            m_CooltouchDevice = p_CooltouchDevice;
            Text = "Show Touch Data";
            ClientSize = new Size(1000, 640);
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        /// <summary>
        /// Clears the figures; the window polls the device ten times a second while it shows.
        /// </summary>
        public void PreSetEnv()
        {
            Module1.ConsoleShow("ShowTouchData::PreSetEnv()");
            m_Frame = m_FirstFrame = null;
            m_reg_max = m_reg_min = m_reg_mean = m_reg_std = 0;
            Array.Clear(m_finger_X_End, 0, m_finger_X_End.Length);
            Array.Clear(m_finger_Y_End, 0, m_finger_Y_End.Length);
            m_TimeStamp16_End = 0;
            m_TimeStamp32_End = 0;
            m_TimeStampSec_End = 0;
            m_Timer = new Timer();
            m_Timer.Interval = 100;
            m_Timer.Tick += new EventHandler(Poll);
        }

        /// <summary>
        /// The polling runs on the thread that shows the window, while it shows.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            m_StartTime = Environment.TickCount;
            if (m_Timer != null)
                m_Timer.Enabled = Visible;
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Stops the polling; the figures stay for the item to judge.
        /// </summary>
        public void PreClrEnv()
        {
            Module1.ConsoleShow("ShowTouchData::PreClrEnv()");
            if (m_Timer != null)
                m_Timer.Dispose();
            m_Timer = null;
        }

        private void Poll(object sender, EventArgs e)
        {
            if (m_TimeoutExit > 0 && Environment.TickCount - m_StartTime >= m_TimeoutExit)
            {
                Close();
                return;
            }

            int[] frame = new int[m_CooltouchDevice.FrameWidth * m_CooltouchDevice.FrameHeight];
            if (m_CooltouchDevice.ControllerGetImg(frame, true))
            {
                if (m_FirstFrame == null)
                    m_FirstFrame = frame;
                m_Frame = frame;
                Figures();
            }

            // The fingers down are taken in slot order, whichever slots the device uses; each
            // keeps its last position. The 32-bit time stamp counts on from the 16-bit one (ms).
            TouchesContainer touches = new TouchesContainer();
            if (m_CooltouchDevice.ControllerGetTouches(touches))
            {
                int finger = 0;
                foreach (OneTouch touch in touches.touches)
                {
                    if (touch.tipsw && finger < m_finger_X_End.Length)
                    {
                        m_finger_X_End[finger] = touch.xu;
                        m_finger_Y_End[finger] = touch.yu;
                        finger++;
                    }
                }
                m_TimeStamp32_End += (ushort)(touches.TimeStamp - m_TimeStamp16_End);
                m_TimeStamp16_End = touches.TimeStamp;
                m_TimeStampSec_End = m_TimeStamp32_End / 1000.0;
                m_Touches = touches;
            }
            Invalidate();
        }

        /// <summary>
        /// The value cell p_Index stands for: the frame's, in Gaussian mode its change since the
        /// first frame.
        /// </summary>
        private int Value(int p_Index)
        {
            return m_Gaussian_Mode != 0 ? m_Frame[p_Index] - m_FirstFrame[p_Index] : m_Frame[p_Index];
        }

        private void Figures()
        {
            int max = int.MinValue, min = int.MaxValue;
            double sum = 0, squares = 0;
            for (int i = 0; i < m_Frame.Length; i++)
            {
                int value = Value(i);
                max = Math.Max(max, value);
                min = Math.Min(min, value);
                sum += value;
                squares += (double)value * value;
            }
            double mean = sum / m_Frame.Length;
            m_reg_max = max;
            m_reg_min = min;
            m_reg_mean = (int)Math.Round(mean);
            m_reg_std = (int)Math.Round(Math.Sqrt(Math.Max(0, squares / m_Frame.Length - mean * mean)));
        }

        private static string Limit(int p_Limit)
        {
            return p_Limit > 0 ? "   limit " + p_Limit : "";
        }

        /// <summary>
        /// Jet runs from blue through cyan, yellow to red; grey from black to white.
        /// </summary>
        private Color Colour(double p_Level)
        {
            if (m_JetColor == 0)
                return Color.FromArgb((int)(255 * p_Level), (int)(255 * p_Level), (int)(255 * p_Level));
            Func<double, int> jet = centre => (int)(255 * Math.Max(0, Math.Min(1, 1.5 - 4 * Math.Abs(p_Level - centre))));
            return Color.FromArgb(jet(0.75), jet(0.5), jet(0.25));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            string figures = "Max=" + m_reg_max + Limit(m_Max_Limit) + Environment.NewLine + "Min=" + m_reg_min + Limit(m_Min_Limit) + Environment.NewLine
                + "Avg=" + m_reg_mean + Limit(m_Avg_Limit) + Environment.NewLine + "StdDev=" + m_reg_std + Limit(m_StdDev_Limit);
            g.DrawString(figures, Font, Brushes.Black, 4, 4);
            if (!m_Display || m_Frame == null)
                return;

            int width = m_CooltouchDevice.FrameWidth, height = m_CooltouchDevice.FrameHeight;
            int top = (int)g.MeasureString(figures, Font).Height + 8;
            int right = m_ShowRange != 0 ? 24 : 0;
            float cellW = (float)(ClientSize.Width - right) / width, cellH = (float)(ClientSize.Height - top) / height;
            for (int cd = 0; cd < height; cd++)
            {
                for (int cs = 0; cs < width; cs++)
                {
                    int value = Value(cd * width + cs);
                    using (Brush brush = new SolidBrush(Colour(m_reg_max > m_reg_min ? (double)(value - m_reg_min) / (m_reg_max - m_reg_min) : 0.5)))
                        g.FillRectangle(brush, cs * cellW, top + cd * cellH, cellW, cellH);
                    if (m_ShowType != 0)
                        g.DrawString(value.ToString(), m_ValueFont, Brushes.Black, cs * cellW, top + cd * cellH);
                }
            }

            // The colour range: a bar from the frame's lowest value (bottom) to its highest (top).
            if (m_ShowRange != 0)
            {
                for (int y = top; y < ClientSize.Height; y++)
                    using (Pen pen = new Pen(Colour((double)(ClientSize.Height - 1 - y) / Math.Max(1, ClientSize.Height - 1 - top))))
                        g.DrawLine(pen, ClientSize.Width - right + 4, y, ClientSize.Width, y);
                g.DrawString(m_reg_max.ToString(), m_ValueFont, Brushes.White, ClientSize.Width - right + 4, top);
                g.DrawString(m_reg_min.ToString(), m_ValueFont, Brushes.White, ClientSize.Width - right + 4, ClientSize.Height - 12);
            }

            // Touches at their place on the panel.
            using (Pen pen = new Pen(Color.Magenta, 3))
                foreach (OneTouch touch in m_Touches.touches)
                    if (touch.tipsw)
                        g.DrawEllipse(pen, touch.x * (ClientSize.Width - right) - 12, top + touch.y * (ClientSize.Height - top) - 12, 24, 24);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PreClrEnv();
                m_ValueFont.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Dialog in which the operator enters the DX/DY shift of the screen. OK takes values within
    /// Min..Max (DX the width, DY the height), else says so; Cancel or closing gives 999999 in both.
    /// </summary>
    public class DxDyEntry : Form
    {
        public int Max_Width;
        public int Max_Height;
        public int Min_Width;
        public int Min_Height;
        public double Input_Width;
        public double Input_Height;

        private CooltouchDevice m_CooltouchDevice;
        private TextBox textBox_DX;
        private TextBox textBox_DY;
        private Label label_Message;

        public DxDyEntry(CooltouchDevice p_CooltouchDevice)
        {
            m_CooltouchDevice = p_CooltouchDevice;
            Text = "DX/DY Entry";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 140);
            textBox_DX = AddBox("DX", 10);
            textBox_DY = AddBox("DY", 40);
            label_Message = new Label();
            label_Message.SetBounds(10, 70, 280, 30);
            Controls.Add(label_Message);
            Button button_OK = new Button();
            button_OK.Text = "OK";
            button_OK.SetBounds(60, 105, 80, 26);
            button_OK.Click += new EventHandler(button_OK_Click);
            Controls.Add(button_OK);
            Button button_Cancel = new Button();
            button_Cancel.Text = "Cancel";
            button_Cancel.SetBounds(160, 105, 80, 26);
            button_Cancel.DialogResult = DialogResult.Cancel;
            Controls.Add(button_Cancel);
            AcceptButton = button_OK;
            CancelButton = button_Cancel;
        }

        private TextBox AddBox(string p_Name, int p_Top)
        {
            Label label = new Label();
            label.Text = p_Name;
            label.SetBounds(10, p_Top + 3, 40, 20);
            Controls.Add(label);
            TextBox box = new TextBox();
            box.Name = "textBox_" + p_Name;
            box.SetBounds(60, p_Top, 100, 20);
            Controls.Add(box);
            return box;
        }

        protected override void OnLoad(EventArgs e)
        {
            label_Message.Text = "DX " + Min_Width + ".." + Max_Width + ", DY " + Min_Height + ".." + Max_Height;
            base.OnLoad(e);
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            double dx, dy;
            if (double.TryParse(textBox_DX.Text, out dx) && double.TryParse(textBox_DY.Text, out dy)
                && dx >= Min_Width && dx <= Max_Width && dy >= Min_Height && dy <= Max_Height)
            {
                Input_Width = dx;
                Input_Height = dy;
                DialogResult = DialogResult.OK;
            }
            else
                label_Message.Text = "Out of range: DX " + Min_Width + ".." + Max_Width + ", DY " + Min_Height + ".." + Max_Height;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                Input_Width = Input_Height = 999999;
            base.OnFormClosing(e);
        }
    }
}
