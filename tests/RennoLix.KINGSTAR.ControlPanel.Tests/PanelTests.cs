/*
 * Exercises the panel's real-time, KINGSTAR and PLC systems through the objects the shared Machine
 * fixture registers, taking each from Machine.Get so that every test sees the same instances. A
 * start or stop is awaited for its result, and the reported State is then polled with
 * RuntimeMachine.WaitUntil rather than read once. StopRealTimeSystem is the common way back to a
 * stopped subsystem. Tests that edit shared registry keys or subsystem.txt put them back before
 * they end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using KsLanguage;
using Microsoft.Win32;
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

        /// <summary>
        /// The subsystem is asked on every read, so an assertion made after a start or stop sees
        /// the current state rather than an earlier one.
        /// </summary>
        private SubsystemState SubsystemState => _machine.Get<IRtControlSubsystem>().GetState();

        private async Task StartRealTimeSystem()
        {
            // Start yields null on success and an error otherwise; State is then polled, so the
            // helper does not rely on it reading Started when the task completes.
            Assert.Null(await _machine.Get<IRealTimeSystem>().Start());
            RuntimeMachine.WaitUntil(() => _machine.Get<IRealTimeSystem>().State == RealTimeState.Started);
        }

        /// <summary>
        /// The stop that RealTimeSystem.Stop makes once its check finds no process of this panel's machine that
        /// would block it; the question it asks otherwise is a message box, which needs WPF.
        /// </summary>
        private async Task StopRealTimeSystem()
        {
            // A runtime's process ends a while after its stop has freed the runtime's mutex: the check waits until it finds none.
            RuntimeMachine.WaitUntil(() => RtProcessHelper.GetBlockingProcess("RennoLix.KINGSTAR.ControlPanel").blockingProcesses.Count == 0);
            // The stop goes to IRtAsyncOperator directly, which skips RealTimeSystem.Stop's check
            // and its message-box question.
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
            // Machine writes CoreAffinity 1 under Runtime0, so the runtime process of instance 0
            // is expected on ideal processor 1.
            Assert.Equal(1u, runtime.IdealProcessor);
            RuntimeMachine.WaitUntil(() => kingstar.State == KingstarState.Started);

            // The stop task is kept rather than awaited, so the runtime's exit can be watched
            // while the stop is under way; awaiting it afterwards yields no error and
            // CancelAction.False.
            var stop = kingstar.Stop();
            RuntimeMachine.WaitUntil(() => runtime.HasExited);
            var (error, action) = await stop;

            Assert.Null(error);
            Assert.Equal(CancelAction.False, action);
            Assert.Equal(KingstarState.Stopped, kingstar.State);
            await StopRealTimeSystem();
        }

        [Fact]
        public async Task TheKingstarPanelShowsTheNalNotRunningWhileTheSubsystemRunsWithoutIt()
        {
            var panel = _machine.Get<KsPanelVM>();
            var kingstar = _machine.Get<IKingstarSystem>();
            // Only the subsystem is started here, through IRtAsyncOperator, without the NAL that
            // IRealTimeSystem.Start also brings up; while KINGSTAR is not running, the panel shows
            // no error yet.
            await _machine.Get<IRtAsyncOperator>().Start();
            RuntimeMachine.WaitUntil(() => _machine.Get<IRealTimeSystem>().State == RealTimeState.Started);
            Assert.False(panel.IsError);

            Assert.Null(await kingstar.Start());

            // The error appears some time after the start returns, so it is polled; its message
            // says the NAL is not running.
            RuntimeMachine.WaitUntil(() => panel.IsError);
            Assert.Equal(LAN.NAL_NOT_RUNNING, panel.KsErrorMessage);

            Assert.Null((await kingstar.Stop()).error);
            Assert.False(panel.IsError);
            Assert.Null(panel.KsErrorMessage);
            await StopRealTimeSystem();
        }

        [Fact]
        public void TheRealTimePanelWarnsAndLocksItsSwitchOnAMachineNotBootedForTheSubsystem()
        {
            // A new panel is built for each boot setup, so each one's warning and switch state
            // come from the subsystem.txt that existed when it was made.
            Rtx64PanelVM Panel() => new Rtx64PanelVM(_machine.Get<IRtConfigSubsystem>(), _machine.Get<IRtx64Starter>(),
                _machine.Get<IRtx64Stopper>(), _machine.Get<IRtx64State>(), _machine.Get<ISwitchingCounter>());
            string subsystem = _machine.PathOf("subsystem.txt");

            var notBooted = Panel();

            Assert.Equal(LAN.NOT_USE_RTX_BOOT, notBooted.Rtx64WarningMessage);
            Assert.False(notBooted.IsRtx64EnvironmentOKAndNotSwitching);

            // Appends a BootLine. It is removed again right after the second panel is built, so
            // later tests see the file as the fixture wrote it, while the assertions still check
            // the values the panel took when it was built.
            RuntimeMachine.Write(subsystem, File.ReadAllLines(subsystem).Append("BootLine=NOEXECUTE=OPTIN NUMPROC=1").ToArray());
            var booted = Panel();
            RuntimeMachine.Write(subsystem, File.ReadAllLines(subsystem).Where(l => !l.StartsWith("BootLine=")).ToArray());

            Assert.Null(booted.Rtx64WarningMessage);
            Assert.True(booted.IsRtx64EnvironmentOKAndNotSwitching);
        }

        [Fact]
        public async Task AKingstarStartWithoutTheKingstarRegistryKeyReportsAnErrorAndIsNoLongerStarting()
        {
            var kingstar = _machine.Get<IKingstarSystem>();
            // The port is read first so that the finally block can write it back after the delete.
            object port = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration").GetValue("ManagementServicePort");
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\RennoLix\KingStar");
            try
            {
                // A failed start yields a non-null error and leaves the state at Stopped rather
                // than stuck in starting.
                Assert.NotNull(await kingstar.Start());

                Assert.Equal(KingstarState.Stopped, kingstar.State);
            }
            finally
            {
                // Registry key names ignore case, so the configuration key went with the KingStar key.
                using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KingStar\Runtime0"))
                    key.SetValue("CoreAffinity", 1);
                using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration"))
                    key.SetValue("ManagementServicePort", port);
            }
        }

        [Fact]
        public async Task ASwitchThatFailsLeavesThePanelsSwitchesFree()
        {
            // A fresh counter is used instead of the registered one, so the failure cannot leave
            // the shared panels' counter switching.
            var counter = new SwitchingCounter();

            await Assert.ThrowsAsync<InvalidOperationException>(() => counter.Execute(ExeCondition.Always, () => throw new InvalidOperationException()));

            Assert.False(counter.IsSwitching);
            // SkipIfSwitching runs the action and returns its true, which shows that the counter
            // accepts a new switch after the failed one.
            Assert.True(await counter.Execute(ExeCondition.SkipIfSwitching, () => Task.FromResult(true)));
        }

        [Fact]
        public async Task ThePlcStartIsRefusedWithoutAPlcLicence()
        {
            await StartRealTimeSystem();
            var plc = _machine.Get<IPlcSystem>();

            // Start returns the licence message instead of null, and nothing is launched: the
            // state stays Stopped and no LLExec runtime process appears.
            Assert.Equal(LAN.PLC_LICENSE_IS_REQUIRED, await plc.Start());

            Assert.Equal(ToggleState.Stopped, plc.State);
            Assert.DoesNotContain(RTProcess.EnumerateProcesses(), p => p != null && p.ProcessName.EndsWith(KsRuntimeConstants.LLExec_RTX64_rtss));
            await StopRealTimeSystem();
        }
    }
}
