using Xunit;

namespace RennoLix.KINGSTAR.API.Tests
{
    /// <summary>The older KSM API (API.Subsystem) with no link: its shared memory was never created.</summary>
    public class KsmTests
    {
        [Fact]
        public void PLCopenBlocksReportALinkThatIsNotRunning()
        {
            bool status = false, valid = false, error = false;
            ushort id = 0;

            new Subsystem.PLCopen().Power(0, true, true, true, ref status, ref valid, ref error, ref id);

            Assert.True(error);
            Assert.Equal((ushort)MC_Error.mcWrongEnvironment, id);
        }
    }
}
