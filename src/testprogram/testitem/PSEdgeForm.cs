using System;
using System.Windows.Forms;

namespace testprogram.testitem
{
    /// <summary>
    /// Dialog of the panel shift edge measure, fed by the point file of the item.
    /// </summary>
    public class PSEdgeForm : Form
    {
        public bool m_PressEsc;
        public float DX0, DY0, DX1, DY1, DX2, DY2, DX3, DY3;

        public PSEdgeForm(string p_PointTxtFile)
        {
            throw new NotImplementedException();
        }
    }
}
