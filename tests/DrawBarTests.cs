using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using BriteFen;
using pelrevan;
using testprogram.testitem;
using Xunit;

public class DrawBarTests
{
    [Fact]
    public void ContactsFillSlotsFromZero()
    {
        using (PTool_Main main = new PTool_Main())
        {
            TouchesContainer touches = new TouchesContainer();
            DeviceTests.XDoTool("keydown 3 mousemove 320 512 mousedown 1");
            try
            {
                Stopwatch wait = Stopwatch.StartNew();
                while (!main.m_CooltouchDevice.ControllerGetTouches(touches) && wait.ElapsedMilliseconds < 2000)
                    Thread.Sleep(10);
            }
            finally
            {
                DeviceTests.XDoTool("mouseup 1 keyup 3");
            }
            Assert.Equal(3, touches.nTotal);
            Assert.Equal(new byte[] { 1, 2, 3 }, touches.touches.Take(3).Select(t => t.ID));
            Assert.All(touches.touches.Take(3), t => Assert.True(t.tipsw));
            Assert.InRange(touches.touches[2].x - touches.touches[0].x, 39.5 / 1280, 40.5 / 1280);
        }
    }
}
