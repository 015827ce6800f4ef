/*
 * Runs two tests against the runtime shared by the "machine" collection. The first powers axis 0,
 * moves it at constant velocity, logs its actual position over three intervals and checks the step
 * between samples. The second destroys the runtime and checks that a log is then refused and that
 * the wait for its data returns false. Both start KsModel's monitoring with a token, then cancel
 * and await it before the test ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.Scope.Tests
{
    /// <summary>
    /// The scope's record job against the runtime, as far as it runs without WPF (KLogger and Channel hold WPF
    /// types): the model that watches the link and lists the axes, and, for a runtime log of an axis's
    /// position, the wait for each interval's samples (LogDataWaiter) and their decoding (ByteArrayConverter).
    /// </summary>
    [Collection("machine")]
    public class LogTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own Runtime, disposed by
        /// Dispose below.
        /// </summary>
        private readonly Runtime _runtime = new Runtime();

        public void Dispose() => _runtime.Dispose();

        /// <summary>
        /// Each sample of this channel is a double, so it takes 8 bytes; the decoding below relies
        /// on this.
        /// </summary>
        private static KsLogChannel AxisPosition(int index) => new KsLogChannel
        {
            Source = KsLogSource.logAxis,
            Index = index,
            Variable = KsLogVariable.logActualPosition,
            DataType = KsLogDataType.logDouble
        };

        [Fact]
        public async Task AContinuousLogOfAMovingAxisGivesSamplesThatFollowTheMove()
        {
            var api = _runtime.Api;
            Assert.True(api.WaitForCommand(RuntimeMachine.Patience.TotalSeconds, false, api.Start()).Done);
            var motion = new Motion(api);
            Assert.True(api.WaitForCommand(RuntimeMachine.Patience.TotalSeconds, false, motion.PowerAxis(0, true, true, true)).Done);
            // The very large acceleration and deceleration are meant to bring the axis to full
            // speed at once, so every logged step is expected to be equal.
            Assert.False(motion.MoveAxisVelocity(0, 1000, 1e9, 1e9, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting).Error);

            var model = new KsModel(api, _runtime.Connection);
            var monitoring = new CancellationTokenSource();
            var monitor = model.StartMonitoringSubsystem(monitoring.Token);
            // Axes and CycleTime are read only after the link is up; once the runtime ends,
            // CycleTime is null (see the second test).
            RuntimeMachine.WaitUntil(() => model.IsEcatLinkStarted);
            var axis = Assert.Single(model.Axes);
            Assert.Equal("Drive1", axis.Name);
            int cycleTime = model.CycleTime.Value;

            api.StopLog();
            var log = api.Log(new[] { AxisPosition(axis.Index) }, 0, 0, KsLogTriggerType.logImmediately, 0);
            // The log must be active before its data is waited for.
            RuntimeMachine.WaitUntil(() => api.GetCommandStatus(log).Active);
            var info = Runtime.Interval;
            var positions = new List<double>();
            // read takes the values 0, 100 and 200 for intervals of 100 cycles, giving 300
            // samples.
            for (int read = 0; read < 3 * info.CyclesForInterval; read += info.CyclesForInterval)
            {
                Assert.True(await LogDataWaiter.WaitUntilLogDataReady(read, info, Runtime.Param, log, api));
                var data = api.ReadLogData(1, read, read + info.CyclesForInterval);
                Assert.Equal(KsError.errNoError, data.ErrorId);
                for (int i = 0; i < info.CyclesForInterval; i++)
                    positions.Add(ByteArrayConverter.ConvertToDouble(data.Value.Data[0], i * 8, KsLogDataType.logDouble.GetNumericDataType()));
            }
            // The log is aborted and monitoring is cancelled and awaited, so neither outlives the
            // runtime that Dispose ends.
            api.AbortCommand(log);
            monitoring.Cancel();
            await monitor;

            // 1000 units a second: each cycle moves the axis by 1000 times the cycle time.
            double step = 1000 * cycleTime / 1e6;
            // Consecutive samples, including those across interval borders, must differ by step to
            // 6 decimal places; a cycle time of 1000 gives a step of 1.
            for (int i = 1; i < positions.Count; i++)
                Assert.Equal(step, positions[i] - positions[i - 1], 6);
        }

        [Fact]
        public async Task ALogOnceTheRuntimeHasEndedIsRefusedAndTheWaitForItsSamplesEnds()
        {
            var api = _runtime.Api;
            var model = new KsModel(api, _runtime.Connection);
            var monitoring = new CancellationTokenSource();
            var monitor = model.StartMonitoringSubsystem(monitoring.Token);
            Assert.True(api.WaitForCommand(RuntimeMachine.Patience.TotalSeconds, false, api.Start()).Done);
            RuntimeMachine.WaitUntil(() => model.IsEcatLinkStarted);

            // After Destroy, the test waits first for the connection to drop and then for the
            // model to see the link stopped.
            api.Destroy();
            RuntimeMachine.WaitUntil(() => !_runtime.Connection.IsConnected);
            RuntimeMachine.WaitUntil(() => !model.IsEcatLinkStarted);
            Assert.Null(model.CycleTime);
            var log = api.Log(new[] { AxisPosition(0) }, 0, 0, KsLogTriggerType.logImmediately, 0);

            Assert.NotEqual(KsError.errNoError, log.ErrorId);
            // The log failed, so the wait ends with false.
            Assert.False(await LogDataWaiter.WaitUntilLogDataReady(0, Runtime.Interval, Runtime.Param, log, api));
            monitoring.Cancel();
            await monitor;
        }
    }
}
