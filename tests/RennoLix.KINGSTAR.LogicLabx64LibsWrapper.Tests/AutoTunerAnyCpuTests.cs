using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Local.Class;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.LogicLabx64LibsWrapper.Tests
{
    /// <summary>
    /// AutoTunerAnyCpu tuning an axis of the local API's object model, which the EtherCAT
    /// runtime's stand-in moves.
    /// </summary>
    public class AutoTunerAnyCpuTests : IDisposable
    {
        private readonly RuntimeMachine _machine = new RuntimeMachine("autotuner-tests", "axis Drive1 vendor=0x539 product=0x2200001");
        /// <summary>
        /// It stays null until a test creates it, so Dispose uses ?. in case that never happens.
        /// </summary>
        private Subsystem _subsystem;

        public void Dispose()
        {
            _subsystem?.Dispose();
            _machine.Dispose();
        }

        private static AutoTuningParameters Parameters(double targetTime) =>
            new AutoTuningParameters(singleDirection: false, tCurveDistance: 20, tCurveReversed: false, tCurveVelocity: 200,
                tCurveAcceleration: 4000, tCurveDeceleration: 4000, targetTime: targetTime, targetOvershoot: 0.05);

        [Fact]
        public async Task ATestMoveOnAPoweredAxisIsJudgedFromItsPositions()
        {
            _subsystem = new Subsystem(0, 0, 10);
            // The start is awaited within the fixture's patience; false is passed as the second
            // argument.
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            IAxis axis = _subsystem.Axes[0];
            await axis.Power(true, true, true).WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            var tuner = new AutoTunerAnyCpu(axis, AutoTunerLoopType.Vel, 0.001, 0, 1);

            tuner.SetParameters(Parameters(targetTime: 5));
            var first = tuner.RunTest(new AutoTunerResult());
            tuner.SetParameters(Parameters(targetTime: 0.001));
            // The first result is passed into the second run. The test expects more logged cycles
            // from the second run than from the first.
            var second = tuner.RunTest(first);

            Assert.Equal(KsError.errNoError, first.Error);
            Assert.Equal(AutoTunerError.NoError, first.TError);
            Assert.True(first.StepOK && first.TCurveOK);
            Assert.True(first.loggedCycles > 2);
            // A 1 ms target time is expected to fail the T-curve check.
            Assert.False(second.TCurveOK);
            Assert.True(second.loggedCycles > first.loggedCycles);
            // After both runs the axis is expected to be back at position 0, to six decimals.
            Assert.Equal(0, axis.ControlStatus.ActualPosition, 6);
        }

        [Fact]
        public async Task AMoveTheUnpoweredAxisRefusesIsReportedAsItsError()
        {
            _subsystem = new Subsystem(0, 0, 10);
            await _subsystem.Start().WaitAsync(RuntimeMachine.PatienceMilliseconds, false);
            // The axis is never powered here.
            var tuner = new AutoTunerAnyCpu(_subsystem.Axes[0], AutoTunerLoopType.Tor, 0.001, 0, 1);
            tuner.SetParameters(Parameters(targetTime: 5));

            var result = tuner.RunTest(new AutoTunerResult());

            // The refusal is returned in the result's Error field, not thrown.
            Assert.Equal(KsError.errWrongAxisState, result.Error);
        }
    }
}
