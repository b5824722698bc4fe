using BriteFen;
using Xunit;

public class MainWindowTests
{
    [Fact]
    public void StartCreatesDeviceAndTestProgram()
    {
        using (PTool_Main main = new PTool_Main())
        {
            main.Show();
            Assert.NotNull(main.m_CooltouchDevice);
            Assert.NotNull(main.m_TestProgram);
            Assert.Same(main.m_CooltouchDevice, main.m_TestProgram.CooltouchDevice);
        }
    }
}
