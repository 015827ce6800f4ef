using System.Linq;
using System.Threading.Tasks;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.Tests;
using RTX64MessageBusManaged;
using Xunit;

namespace RennoLix.KINGSTAR.ControlPanel.Tests
{
    /// <summary>
    /// The panel's jobs against the stand-ins; each test begins and ends with the real-time subsystem stopped.
    /// </summary>
    [Collection("machine")]
    public class PanelTests
    {
        private readonly Machine _machine;

        public PanelTests(Machine machine)
        {
            _machine = machine;
        }

        private SubsystemState SubsystemState => _machine.Get<IRtControlSubsystem>().GetState();

        private async Task StartRealTimeSystem()
        {
            Assert.Null(await _machine.Get<IRealTimeSystem>().Start());
            RuntimeMachine.WaitUntil(() => _machine.Get<IRealTimeSystem>().State == RealTimeState.Started);
        }

        /// <summary>
        /// The stop that RealTimeSystem.Stop makes once no other panel and no blocking process is left; its checks
        /// ask through message boxes, which need WPF.
        /// </summary>
        private async Task StopRealTimeSystem()
        {
            await _machine.Get<IRtAsyncOperator>().Stop();
            RuntimeMachine.WaitUntil(() => _machine.Get<IRealTimeSystem>().State == RealTimeState.Stopped);
        }

        [Fact]
        public async Task TheRealTimeSystemStartsTheSubsystemWithItsNalAndTcpipStackAndTheSwitchFollowsIt()
        {
            var rtx64State = _machine.Get<IRtx64State>();
            var network = _machine.Get<IRtNetwork>();
            Assert.Equal(ToggleState.Stopped, rtx64State.RealTimeSystemState);

            await StartRealTimeSystem();

            Assert.Equal(SubsystemState.STARTED, SubsystemState);
            Assert.True(network.GetIsNalStarted());
            Assert.True(network.GetIsTcpipStackStarted());
            Assert.Equal(ToggleState.Started, rtx64State.RealTimeSystemState);

            await StopRealTimeSystem();

            Assert.Equal(SubsystemState.STOPPED, SubsystemState);
            Assert.Equal(ToggleState.Stopped, rtx64State.RealTimeSystemState);
        }

        [Fact]
        public async Task AKingstarInstanceStartsOnTheRegistrysProcessorIsSeenStartedAndStops()
        {
            await StartRealTimeSystem();
            var kingstar = _machine.Get<IKingstarSystem>();
            Assert.Equal(KingstarState.Stopped, kingstar.State);

            Assert.Null(await kingstar.Start());

            var runtime = RTProcess.EnumerateProcesses().Single(p => p != null && p.ProcessName.EndsWith("KSruntime.rtss"));
            Assert.Equal(1u, runtime.IdealProcessor);
            RuntimeMachine.WaitUntil(() => kingstar.State == KingstarState.Started);

            var stop = kingstar.Stop();
            RuntimeMachine.WaitUntil(() => runtime.HasExited);
            var (error, action) = await stop;

            Assert.Null(error);
            Assert.Equal(CancelAction.False, action);
            Assert.Equal(KingstarState.Stopped, kingstar.State);
            await StopRealTimeSystem();
        }

        [Fact]
        public async Task ThePlcStartIsRefusedWithoutAPlcLicence()
        {
            await StartRealTimeSystem();
            var plc = _machine.Get<IPlcSystem>();

            Assert.Equal(LAN.PLC_LICENSE_IS_REQUIRED, await plc.Start());

            Assert.Equal(ToggleState.Stopped, plc.State);
            Assert.DoesNotContain(RTProcess.EnumerateProcesses(), p => p != null && p.ProcessName.EndsWith(KsRuntimeConstants.LLExec_RTX64_rtss));
            await StopRealTimeSystem();
        }
    }
}
