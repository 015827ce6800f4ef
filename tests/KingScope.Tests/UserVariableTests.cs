using System;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.Scope.Tests
{
    /// <summary>
    /// The user-variable editor's tree and the sidebar's start check (`UserVariables`, which both read; the editor and
    /// the sidebar hold WPF types), and a user-variable channel recorded as `KLogHelper` asks for it: the variable's id
    /// as the channel's handle, its type as the channel's data type.
    /// </summary>
    [Collection("machine")]
    public class UserVariableTests : IDisposable
    {
        private readonly Runtime _runtime = new Runtime();

        public void Dispose() => _runtime.Dispose();

        [Fact]
        public async Task AVariableTheApiAddedAndWroteIsListedCheckedAndRecorded()
        {
            var api = _runtime.Api;
            Assert.True(api.WaitForCommand(RuntimeMachine.Patience.TotalSeconds, false, api.Start()).Done);
            var variables = new UserVariables(api);
            Assert.Empty(variables.GetUserVariables());

            var folder = api.AddVariable("Machine", KsLogDataType.logDirectory);
            Assert.Equal(KsError.errNoError, folder.ErrorId);
            var speed = api.AddVariable("Speed", KsLogDataType.logDouble, folder.Value);
            Assert.Equal(KsError.errNoError, speed.ErrorId);
            Assert.Equal(KsError.errNoError, api.WriteVariable(speed.Value, 12.5));

            var tree = variables.GetUserVariables().ToList();
            var listed = Assert.Single(Assert.Single(tree, v => v.Name == "Machine").Variables);
            Assert.Equal(("Speed", KsLogDataType.logDouble), (listed.Name, listed.Type));
            // A saved channel's variable, as the sidebar checks it before a record starts.
            Assert.True(tree.ContainsVariable(new UserVariableInfo(speed.Value.Id, "Speed", KsLogDataType.logDouble)));

            var channel = new KsLogChannel { Source = KsLogSource.logUser, SourceHandle = listed.Id, DataType = listed.Type };
            var log = api.Log(new[] { channel }, 0, 0, KsLogTriggerType.logImmediately, 0);
            Assert.Equal(KsError.errNoError, log.ErrorId);
            var interval = Runtime.Interval;
            Assert.True(await LogDataWaiter.WaitUntilLogDataReady(0, interval, Runtime.Param, log, api));
            var data = api.ReadLogData(1, 0, interval.CyclesForInterval);
            api.AbortCommand(log);
            Assert.Equal(KsError.errNoError, data.ErrorId);
            for (int i = 0; i < interval.CyclesForInterval; i++)
                Assert.Equal(12.5, ByteArrayConverter.ConvertToDouble(data.Value.Data[0], i * 8, listed.Type.GetNumericDataType()));
        }
    }
}
