/*
 * Drives the client API and the management Controller against one shared OPC UA server, over
 * loopback with the fixture's password. The first test checks status calls before and after
 * disconnecting, and that the controller learns of the API's runtime session. The other two write
 * launch.txt and ksbus.txt into the server's folder before Create, then start the bus and move an
 * axis. Next they set off a touch probe by forcing an input bit and read its result through
 * AbortCommand or as 16-bit words. Each of those two destroys the subsystem in finally and waits
 * until it has stopped, so the next test starts clean.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Tests
{
    /// <summary>
    /// Tests in this collection share one Server instance, which xUnit passes to the constructor.
    /// </summary>
    [Collection("server")]
    public class ApiTests
    {
        private readonly Server _server;

        public ApiTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task AStatusCallReachesTheServerAndTheControllerHearsTheRuntimeSession()
        {
            var controller = new Controller();
            await controller.Connect("localhost", UserRole.Full, Server.Password, _server.Port);
            // No API session exists yet, so the controller must report no runtime clients.
            Assert.False(controller.Control.HasRuntimeClients);

            var api = new Api.Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Server.Password, _server.Port));
            api.Session.OperationTimeout = OpcUaServer.OperationTimeout;
            var running = api.SubsystemIsRunning();
            Assert.Equal(KsError.errNoError, running.ErrorId);
            Assert.False(running.Value);

            // The server reports the first runtime session as an event.
            RuntimeMachine.WaitUntil(() => controller.Control.HasRuntimeClients);

            api.Disconnect();
            // After Disconnect, a call returns an error code instead of throwing.
            Assert.Equal(KsError.errOpcDisconnected, api.SubsystemIsRunning().ErrorId);
            controller.Disconnect();
        }

        [Fact]
        public async Task AbortingACommandThatHasFinishedReturnsItsValue()
        {
            // These files decide which executable plays KSruntime.rtss and which bus it reports,
            // so they must be written before Create.
            File.WriteAllText(Path.Combine(_server.Dir, "launch.txt"), "KSruntime.rtss=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe"));
            File.WriteAllLines(Path.Combine(_server.Dir, "ksbus.txt"), new[] { "io EL1008 vendor=0x2 in=1", "axis Drive1 vendor=0x539" });
            var api = new Api.Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Server.Password, _server.Port));
            api.Session.OperationTimeout = OpcUaServer.OperationTimeout;
            var motion = new Api.Motion(api);
            try
            {
                Assert.Equal(KsError.errNoError, api.Create(0, 1));
                Assert.True(api.WaitForCommand(5, false, api.Start()).Done);
                motion.PowerAxis(0, true, true, true);
                Assert.True(api.WaitForCommand(5, false, motion.MoveAxisAbsolute(0, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting)).Done);

                // The probe stays Busy until the forced input bit lets it finish; the axis is held
                // at 100, so the captured value must be 100.
                KsCommandStatus<double> probe = motion.SetAxisTouchProbe(0, new McProbeTrigger { Index = 0, Offset = 2 }, false, 0, 0);
                Assert.True(probe.Busy);
                api.ForceInputBit(0, 2, true);
                RuntimeMachine.WaitUntil(() => api.GetCommandStatus((KsCommandStatus)probe).Done);

                // Aborting a command that has already finished reports no error and returns the
                // value that was captured.
                KsCommandStatus<double> aborted = api.AbortCommand(probe);
                Assert.Equal(KsError.errNoError, aborted.ErrorId);
                Assert.Equal(100, aborted.Value, 6);
            }
            finally
            {
                api.Destroy();
                // Waits for the subsystem to stop before disconnecting, so the next test's Create
                // does not find it still running.
                RuntimeMachine.WaitUntil(() => !api.SubsystemIsRunning().Value);
                api.Disconnect();
            }
        }

        [Fact]
        public async Task AStatusPolledAsWordsHoldsEveryWordOfTheValue()
        {
            File.WriteAllText(Path.Combine(_server.Dir, "launch.txt"), "KSruntime.rtss=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe"));
            File.WriteAllLines(Path.Combine(_server.Dir, "ksbus.txt"), new[] { "io EL1008 vendor=0x2 in=1", "axis Drive1 vendor=0x539" });
            var api = new Api.Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Server.Password, _server.Port));
            api.Session.OperationTimeout = OpcUaServer.OperationTimeout;
            var motion = new Api.Motion(api);
            try
            {
                Assert.Equal(KsError.errNoError, api.Create(0, 1));
                Assert.True(api.WaitForCommand(5, false, api.Start()).Done);
                motion.PowerAxis(0, true, true, true);
                Assert.True(api.WaitForCommand(5, false, motion.MoveAxisAbsolute(0, 12.5, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting)).Done);
                KsCommandStatus<double> probe = motion.SetAxisTouchProbe(0, new McProbeTrigger { Index = 0, Offset = 2 }, false, 0, 0);
                api.ForceInputBit(0, 2, true);
                probe = api.WaitForCommand(5, false, probe);

                // The request reuses the probe's handle but asks for a ushort[] status, so the
                // same result comes back as words. The 8 bytes of the double become four words,
                // read from byte offsets 0, 2, 4 and 6 in BitConverter order, and all four must
                // match.
                KsCommandStatus<ushort[]> words = api.GetCommandStatus(new KsCommandStatus<ushort[]>(probe.Handle, 0, 0, false, false, false, true, false, false, false, KsError.errNoError, null));

                byte[] value = BitConverter.GetBytes(probe.Value);
                Assert.Equal(Enumerable.Range(0, 4).Select(i => BitConverter.ToUInt16(value, 2 * i)), words.Value);
            }
            finally
            {
                api.Destroy();
                RuntimeMachine.WaitUntil(() => !api.SubsystemIsRunning().Value);
                api.Disconnect();
            }
        }
    }
}
