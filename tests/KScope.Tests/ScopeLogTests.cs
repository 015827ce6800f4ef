using System;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.Tests;
using Xunit;

namespace KScope.Tests
{
    /// <summary>
    /// The scope's log of an axis through the API it is given in the tuning program: 023's OPC UA client
    /// on 017's server (a free loopback port), whose runtime is the EtherCAT runtime's stand-in with one
    /// axis, started through the real-time subsystem's stand-in in a temp state folder.
    /// </summary>
    public class ScopeLogTests : IDisposable
    {
        private const string Password = "secret";
        private readonly RuntimeMachine _machine = new RuntimeMachine("kscope-tests", "coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539 resolution=131072");
        private readonly OpcUaServer _server;

        public ScopeLogTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _machine.PathOf("registry"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _machine.Dir);
            OpcUaServer.Users("api", Password);
            _server = new OpcUaServer();
        }

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            _machine.Dispose();
        }

        [Fact]
        public async Task ALogOfAMovingAxisHoldsThePositionsItPassed()
        {
            var api = new Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Password, _server.Port));
            // As the tuning program sets it once connected (OpcuaOperationTimeoutInMs).
            api.Session.OperationTimeout = OpcUaServer.OperationTimeout;
            Assert.Equal(KsError.errNoError, api.Create(0, 1));
            Assert.True(api.WaitForCommand(RuntimeMachine.Patience.TotalSeconds, false, api.Start()).Done);
            var motion = new Motion(api);
            var power = api.WaitForCommand(RuntimeMachine.Patience.TotalSeconds, false, motion.PowerAxis(0, true, true, true));
            Assert.True(power.Done, "power: " + power.ErrorId);
            Assert.False(motion.MoveAxisVelocity(0, 1000, 1e9, 1e9, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting).Error);

            // As ScopeVM.LogCore logs an axis: a log of its channels through Log2, polled until it is done,
            // the recorded count latched, and the samples read back 8 bytes each.
            var channels = new[] { KsLogVariable.logActualPosition, KsLogVariable.logInterpolationVelocity }
                .Select(v => new KsLogChannel { Source = KsLogSource.logAxis, Index = 0, Variable = v }).ToArray();
            api.StopLog();
            var log = api.Log2(new LogParam(channels.Length, channels, 0, 0, KsLogTriggerType.logImmediately, 0.2));
            RuntimeMachine.WaitUntil(() => !api.GetCommandStatus(log).Busy);
            Assert.True(log.Done, "log: " + log.ErrorId);
            int count = log.InSyncLatch;
            Assert.InRange(count, 2, 50000);
            var data = api.ReadLogData(channels.Length, 0, count);
            Assert.Equal(KsError.errNoError, data.ErrorId);
            double[] positions = Enumerable.Range(0, count).Select(j => BitConverter.ToDouble(data.Value.Data[0], j * 8)).ToArray();
            double[] velocities = Enumerable.Range(0, count).Select(j => BitConverter.ToDouble(data.Value.Data[1], j * 8)).ToArray();

            Assert.All(velocities, v => Assert.Equal(1000, v, 6));
            double step = (positions.Last() - positions.First()) / (count - 1);
            Assert.True(step > 0);
            for (int j = 1; j < count; j++)
                Assert.Equal(step, positions[j] - positions[j - 1], 6);

            api.AbortCommand(log);
            api.Disconnect();
        }
    }
}
