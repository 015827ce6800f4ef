/*
 * Checks that the panel's status cache follows the real-time system as it starts and stops. The
 * test uses the shared "machine" fixture, so it runs inside one panel that starts out stopped.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.ControlPanel.Tests
{
    /// <summary>The panel's view of the network layer, which follows the subsystem's process events.</summary>
    [Collection("machine")]
    public class NetworkTests
    {
        private readonly Machine _machine;

        public NetworkTests(Machine machine)
        {
            _machine = machine;
        }

        [Fact]
        public async Task ThePanelSeesTheNalAndTcpipStackStartAndStopWithTheRealTimeSystem()
        {
            var cache = _machine.Get<IRtxStatusCache>();
            // Machine writes State=STOPPED, so both flags are false before the start.
            Assert.False(cache.IsNalStarted || cache.IsTcpipStackStarted);

            // The test takes null from Start as success.
            Assert.Null(await _machine.Get<IRealTimeSystem>().Start());
            // The cache changes when process events arrive, so the test waits for the flags
            // instead of reading them once.
            RuntimeMachine.WaitUntil(() => cache.IsNalStarted && cache.IsTcpipStackStarted);

            await _machine.Get<IRtAsyncOperator>().Stop();
            RuntimeMachine.WaitUntil(() => !cache.IsNalStarted && !cache.IsTcpipStackStarted);
        }
    }
}
