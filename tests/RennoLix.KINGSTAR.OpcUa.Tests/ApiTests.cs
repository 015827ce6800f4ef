using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.OpcUa.Management;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Tests
{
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
            Assert.False(controller.Control.HasRuntimeClients);

            var api = new Api.Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Server.Password, _server.Port));
            var running = api.SubsystemIsRunning();
            Assert.Equal(KsError.errNoError, running.ErrorId);
            Assert.False(running.Value);

            // The server reports the first runtime session as an event.
            for (int i = 0; i < 50 && !controller.Control.HasRuntimeClients; i++) Thread.Sleep(100);
            Assert.True(controller.Control.HasRuntimeClients);

            api.Disconnect();
            Assert.Equal(KsError.errOpcDisconnected, api.SubsystemIsRunning().ErrorId);
            controller.Disconnect();
        }
    }
}
