using System;
using System.Collections.Generic;
using System.Linq;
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
    /// The scope's record job against the runtime, as far as it runs without WPF: the model that watches the
    /// link and lists the axes, the runtime log that KLogger starts for an axis channel (as KLogHelper makes it),
    /// the wait for each interval's samples (LogDataWaiter) and their decoding (ByteArrayConverter), with the
    /// interval KLogger takes for the cycle time.
    /// </summary>
    [Collection("machine")]
    public class LogTests : IDisposable
    {
        private static readonly ChartUpdateParam Param = new ChartUpdateParam
        {
            CHART_UPDATE_INTERVAL_IN_MS = 100,
            MAX_INTERVAL_WAITED_FOR_LOG_DATA = 20,
            ALLOWED_DRIFT_INTERVAL_COUNT = 5
        };

        private readonly Runtime _runtime = new Runtime();

        public void Dispose() => _runtime.Dispose();

        private static KsLogChannel AxisPosition(int index) => new KsLogChannel
        {
            Source = KsLogSource.logAxis,
            Index = index,
            Variable = KsLogVariable.logActualPosition,
            DataType = KsLogDataType.logDouble
        };

        /// <summary>The cycles of one chart interval: the largest factor of the log ring not above 100 ms.</summary>
        private static ChartUpdateInfo Interval(int cycleTimeMicrosecond)
        {
            int raw = (int)Math.Round(Param.CHART_UPDATE_INTERVAL_IN_MS * 1000d / cycleTimeMicrosecond);
            int cycles = LogMemoryInfo.FACTOR_OF_MAX_LOG_MEMORY_CYCLES_FOR_UNLIMITED_LOG.Last(d => raw >= d);
            return new ChartUpdateInfo(cycles, Param.ALLOWED_DRIFT_INTERVAL_COUNT, 100, 100 * cycles);
        }

        [Fact]
        public async Task AContinuousLogOfAMovingAxisGivesSamplesThatFollowTheMove()
        {
            var api = _runtime.Api;
            Assert.True(api.WaitForCommand(RuntimeMachine.Patience.TotalSeconds, false, api.Start()).Done);
            var motion = new Motion(api);
            Assert.True(api.WaitForCommand(RuntimeMachine.Patience.TotalSeconds, false, motion.PowerAxis(0, true, true, true)).Done);
            Assert.False(motion.MoveAxisVelocity(0, 1000, 1e9, 1e9, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting).Error);

            var model = new KsModel(api, _runtime.Connection);
            var monitoring = new CancellationTokenSource();
            var monitor = model.StartMonitoringSubsystem(monitoring.Token);
            RuntimeMachine.WaitUntil(() => model.IsEcatLinkStarted);
            var axis = Assert.Single(model.Axes);
            Assert.Equal("Drive1", axis.Name);
            int cycleTime = model.CycleTime.Value;

            api.StopLog();
            var log = api.Log(new[] { AxisPosition(axis.Index) }, 0, 0, KsLogTriggerType.logImmediately, 0);
            RuntimeMachine.WaitUntil(() => api.GetCommandStatus(log).Active);
            var info = Interval(cycleTime);
            var positions = new List<double>();
            for (int read = 0; read < 3 * info.CyclesForInterval; read += info.CyclesForInterval)
            {
                Assert.True(await LogDataWaiter.WaitUntilLogDataReady(read, info, Param, log, api));
                var data = api.ReadLogData(1, read, read + info.CyclesForInterval);
                Assert.Equal(KsError.errNoError, data.ErrorId);
                for (int i = 0; i < info.CyclesForInterval; i++)
                    positions.Add(ByteArrayConverter.ConvertToDouble(data.Value.Data[0], i * 8, KsLogDataType.logDouble.GetNumericDataType()));
            }
            api.AbortCommand(log);
            monitoring.Cancel();
            await monitor;

            // 1000 units a second: each cycle moves the axis by 1000 times the cycle time.
            double step = 1000 * cycleTime / 1e6;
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

            api.Destroy();
            RuntimeMachine.WaitUntil(() => !_runtime.Connection.IsConnected);
            RuntimeMachine.WaitUntil(() => !model.IsEcatLinkStarted);
            Assert.Null(model.CycleTime);
            var log = api.Log(new[] { AxisPosition(0) }, 0, 0, KsLogTriggerType.logImmediately, 0);

            Assert.NotEqual(KsError.errNoError, log.ErrorId);
            Assert.False(await LogDataWaiter.WaitUntilLogDataReady(0, Interval(1000), Param, log, api));
            monitoring.Cancel();
            await monitor;
        }
    }
}
