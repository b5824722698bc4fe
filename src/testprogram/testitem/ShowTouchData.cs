using System;
using System.Windows.Forms;
using pelrevan;

namespace testprogram.testitem
{
    /// <summary>
    /// Window that shows the touch data of the device and its statistics.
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

        public ShowTouchData(CooltouchDevice p_CooltouchDevice)
        {
            m_CooltouchDevice = p_CooltouchDevice;
        }

        public void PreSetEnv()
        {
            throw new NotImplementedException();
        }

        public void PreClrEnv()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Dialog in which the operator enters the DX/DY shift of the screen.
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

        public DxDyEntry(CooltouchDevice p_CooltouchDevice)
        {
            m_CooltouchDevice = p_CooltouchDevice;
        }
    }
}
