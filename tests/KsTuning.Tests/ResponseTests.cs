using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.LogicLabx64LibsWrapper;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.Tests;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// The tuning, feedback and test pages' runs on the drive Drive2, through its axis model (AxisModel) as the pages use it.
    /// The pages' runs (ResponseTestingVM's, FeedbackVM's, AutoTuningVM's) and the ControlModeSwitcher's prompts and
    /// progress window name WPF types, so Mono does not load them: Ready takes the switcher's steps.
    /// </summary>
    [Collection("machine")]
    public class ResponseTests : IClassFixture<ConnectedConsole>
    {
        private const int Wait = 10000;
        private readonly ConnectedConsole _console;

        public ResponseTests(ConnectedConsole console)
        {
            _console = console;
        }

        /// <summary>
        /// Drive2 with the connection page's access mode position/velocity/torque, downloaded as the page does it for
        /// a started master: EtherCAT stopped, the connection settings downloaded, EtherCAT started again.
        /// </summary>
        private async Task<IAxisModel> Drive2()
        {
            var subsystem = await _console.Start();
            if (subsystem.Access != KsAccessMode.accessPosVelTor)
            {
                Program.Get<ISubsystemConfig>().Access.SetConfigAndInput(new AccessModeWrapper(KsAccessMode.accessPosVelTor));
                await subsystem.StopAsync();
                Program.Get<ISubsystemDownloader>().DownloadConnectionSettings();
                await subsystem.StartAsync((int)RuntimeMachine.Patience.TotalSeconds);
            }
            RuntimeMachine.WaitUntil(() => subsystem.Axes.Count == 2);
            return new AxisModel(subsystem.Axes[1], Program.Get<IApi>());
        }

        /// <summary>
        /// ControlModeSwitcher's switch of a running axis (powered off, the mode set, the configuration read again,
        /// powered on), which the pages then find powered.
        /// </summary>
        private static async Task Ready(IAxisModel axis, McControlMode mode)
        {
            await axis.Power(false, true, true).WaitAsync(Wait, true);
            await axis.SetControlMode(mode).WaitAsync(Wait, true);
            axis.UpdateConfiguration();
            await axis.Power(true, true, true).WaitAsync(Wait, true);
        }

        /// <summary>
        /// The velocity and torque response tests (ResponseTestingVM.RunTestCommand): the amplitude is the set point
        /// until the page powers the still running axis off.
        /// </summary>
        [Fact]
        public async Task TheResponseTestsDriveTheAxisAtTheAmplitudeUntilItIsPoweredOff()
        {
            var axis = await Drive2();
            await Ready(axis, McControlMode.modeDirectVel);
            var velocityTest = axis.Test(3);
            RuntimeMachine.WaitUntil(() => axis.Live.ActualVelocity == 3 && axis.IsRunning);

            await Ready(axis, McControlMode.modeDirectTor);
            var torqueTest = axis.Test(5);
            RuntimeMachine.WaitUntil(() => axis.Live.ActualTorque == 5 && torqueTest.Busy);
            await axis.Power(false, true, true).WaitAsync(Wait, true);

            RuntimeMachine.WaitUntil(() => velocityTest.CommandAborted && torqueTest.CommandAborted && axis.Live.ActualVelocity == 0);
        }

        /// <summary>The feedback page's Start and Stop in torque mode (FeedbackVM.RunTorque, StopTorque).</summary>
        [Fact]
        public async Task StartInTorqueModeDrivesTheAxisAtTheTorqueUntilStopSetsItToZero()
        {
            var axis = await Drive2();
            await Ready(axis, McControlMode.modeDirectTor);

            axis.Live.TargetTorque = 2;
            RuntimeMachine.WaitUntil(() => axis.Live.ActualTorque == 2 && axis.IsRunningOrDirectTorque);
            axis.Live.TargetTorque = 0;
            RuntimeMachine.WaitUntil(() => axis.Live.ActualVelocity == 0 && !axis.IsRunningOrDirectTorque);
        }

        /// <summary>
        /// The test page's Stop (AxisTestingVM.StopActionCommand) while the axis jogs and the page's selected control mode
        /// is not the drive's, and the user declines the switch: the axis is halted all the same.
        /// </summary>
        [Fact]
        public async Task TheTestPagesStopHaltsTheAxisWhenTheModeSwitchIsDeclined()
        {
            var axis = await Drive2();
            await Ready(axis, McControlMode.modeMasterIntPos);
            var config = new AxisConfig("Drive2", axis, new AxisConfigValidatorFactory(), new ModuleConfigValidatorFactory(Program.Get<IModules>()),
                Program.Get<IConfigToolSettings>());
            var modes = new AxisUiControlModeManager(axis, config, null, Program.Get<ISubsystemModel>(), null, new UnlimitedLicenseStore());
            var page = new KsTuning.AxisTestingVM(null, config, axis, new HomingVM(null, config), modes, null, null, new DecliningSwitcher(), null);
            axis.Jog(4, 1000, 1000, 0, McDirection.mcPositiveDirection);
            RuntimeMachine.WaitUntil(() => axis.IsRunning);
            modes.SetSelectedSimpleControlMode(SimpleControlMode.Velocity);

            page.StopActionCommand.Execute(null);

            RuntimeMachine.WaitUntil(() => !axis.IsRunning && axis.Live.ActualVelocity == 0);
        }

        /// <summary>ControlModeSwitcher with the user declining each switch it asks for.</summary>
        private sealed class DecliningSwitcher : IControlModeSwitcher
        {
            public Task<bool> AskToSwitchControlModeIfNecessary(McControlMode desiredModeForPos, McControlMode desiredModeForVel,
                McControlMode desiredModeForTor, SimpleControlMode selectedSimpleControlMode, IAxisModel axis) =>
                Task.FromResult(ControlModeSwitcher.IsInDesiredControlMode(desiredModeForPos, desiredModeForVel, desiredModeForTor,
                    selectedSimpleControlMode, axis));

            public Task<bool> AskToSwitchControlModeIfNecessary(IAxisModel axis, McControlMode targetMode) =>
                Task.FromResult(axis.ControlMode == targetMode);
        }

        /// <summary>
        /// The auto-tuning's runs (AutoTuningVM.RunAutoTune through the tuner AutoTunerFactory makes), its target time in
        /// seconds as the page passes it: 2 units at 8/s with ramps of 1000/s² take 0.258 s, so fail 0.2 s (run again
        /// through the command too) and pass 0.3 s; with ramps of 16/s² they take 0.707 s and fail 0.3 s.
        /// </summary>
        [Fact]
        public async Task AutoTuningJudgesTheTCurveByTheTargetTimeAndRunsItAgain()
        {
            var axis = await Drive2();
            await Ready(axis, McControlMode.modeMasterIntPos);
            double start = axis.Live.ActualPosition;
            var tuner = new AutoTunerFactory().Create(axis, AutoTunerLoopType.Vel);
            AutoTunerResult Run(double ramps, double targetTime)
            {
                tuner.Reset();
                tuner.SetParameters(new AutoTuningParameters(true, 2, true, 8, ramps, ramps, targetTime, targetOvershoot: 10));
                return tuner.RunTest(default(AutoTunerResult));
            }

            var first = Run(1000, 0.2);
            var second = tuner.RunTest(first);
            var slowRamps = Run(16, 0.3);
            var third = Run(1000, 0.3);

            Assert.True(first.StepOK && !first.TCurveOK && first.loggedCycles > 0 && !second.TCurveOK && second.loggedCycles > 0);
            Assert.True(slowRamps.StepOK && !slowRamps.TCurveOK && slowRamps.Error == KsError.errNoError);
            Assert.True(third.StepOK && third.TCurveOK && third.Error == KsError.errNoError);
            RuntimeMachine.WaitUntil(() => Math.Abs(axis.Live.ActualPosition - (start - 8)) < 1e-6 && !axis.IsRunning);
        }
    }
}
