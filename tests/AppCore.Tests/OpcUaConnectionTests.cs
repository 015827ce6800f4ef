/*
 * Connects through OpcUaConnection to a local OPC UA server, with a RemoteController given that
 * server's port, and checks what a failed boot check leaves behind: the remote controller is still
 * connected with its host set, and a disconnect then closes it. The class joins the machine
 * collection, so the subsystem file and registry path it depends on come from Machine, and no
 * other test in that collection runs alongside it.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.Tests;
using Xunit;

namespace AppCore.Tests
{
    [Collection("machine")]
    public class OpcUaConnectionTests
    {
        private readonly Machine _machine;

        public OpcUaConnectionTests(Machine machine)
        {
            _machine = machine;
        }

        [Fact]
        public async Task ConnectToControllerConnectsTheRemoteControllerAndRefusesAnUnbootedSubsystem()
        {
            // The subsystem state is written through the shared fixture before the connect call,
            // which then finds the subsystem not booted.
            _machine.Subsystem("State=STARTED");
            // 017's server on a free port, user full with password "secret".
            OpcUaServer.Users("full", "secret");
            using (var server = new OpcUaServer())
            {
                var remote = new RemoteController(new Controller()) { Port = server.Port };
                var connection = new OpcUaConnection(new Api(), remote);

                // The stand-in's boot line names no real-time processors, so the subsystem is not booted.
                await Assert.ThrowsAsync<NotRtxBootException>(() => connection.ConnectToController("localhost", UserRole.Full, "secret", 0));
                // The exception comes after the link is made, so the controller stays connected to
                // the host it was given, and its connect-time flags are all false.
                Assert.True(remote.Connected);
                Assert.Equal("localhost", remote.Host);
                Assert.False(remote.IsKsAlreadyExistOnConnected[0]);
                Assert.False(remote.RtxBooted);

                // Disconnect is needed here even after the failed connect, because the controller
                // was left connected.
                connection.DisconnectController();
                Assert.False(connection.Controller.Connected);
            }
        }
    }
}
