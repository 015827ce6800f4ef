using System.Threading.Tasks;
using RennoLix.KINGSTAR.OpcUa.Management;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Tests
{
    [Collection("server")]
    public class ControllerTests
    {
        private readonly Server _server;

        public ControllerTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task ConnectOpensASessionAsTheRoleAndDisconnectClosesIt()
        {
            var controller = new Controller();
            await controller.Connect("localhost", UserRole.Full, Server.Password, _server.Port);
            Assert.True(controller.Connected);
            Assert.Equal(UserRole.Full, controller.Role);
            Assert.True(controller.Session.Connected);
            Assert.False(controller.Control.IsKingstarStarted(0));

            controller.Disconnect();
            Assert.False(controller.Connected);
            Assert.Null(controller.Session);
        }
    }
}
