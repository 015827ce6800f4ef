/*
 * Exercises the management client's Controller against the shared Server fixture as a full user.
 * It checks that unloading RTX64 closes open runtime sessions, that enabling a role with a
 * password lets it log in, and that a database read copies the controller's files and keeps the
 * database file's write time.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Tests
{
    /// <summary>The controller's management objects (Control, UserManager, FileManager) as a full user calls them.</summary>
    [Collection("server")]
    public class ControllerTests
    {
        private readonly Server _server;

        public ControllerTests(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// Creates a new Controller for each call and connects it to the fixture's loopback port;
        /// the caller disconnects it.
        /// </summary>
        private async Task<Controller> Connect(UserRole role, string password)
        {
            var controller = new Controller();
            await controller.Connect("localhost", role, password, _server.Port);
            return controller;
        }

        [Fact]
        public async Task UnloadingTheSubsystemClosesTheRuntimeSessions()
        {
            var api = new Api.Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Server.Password, _server.Port));
            // The client's default timeout is replaced with the shared OpcUaServer value, so slow
            // runtime calls in this test environment do not time out early.
            api.Session.OperationTimeout = OpcUaServer.OperationTimeout;
            Assert.Equal(KsError.errNoError, api.SubsystemIsRunning().ErrorId);
            Controller controller = await Connect(UserRole.Full, Server.Password);
            // The api session has just called into the runtime, so the controller should see at
            // least one runtime client before the unload.
            Assert.True(controller.Control.HasRuntimeClients);

            controller.Control.UnloadRtx64();

            // The unload closes the sessions asynchronously, so the test waits for the controller
            // to stop reporting runtime clients before it checks that the api call now fails.
            RuntimeMachine.WaitUntil(() => !controller.Control.HasRuntimeClients);
            Assert.NotEqual(KsError.errNoError, api.SubsystemIsRunning().ErrorId);
            api.Disconnect();
            controller.Disconnect();
        }

        [Fact]
        public async Task ARoleEnabledWithAPasswordLogsInWithIt()
        {
            Controller full = await Connect(UserRole.Full, Server.Password);
            full.UserManager.SetUserPassword(UserRole.Hmi, "hmi secret");
            full.UserManager.SetUserEnable(UserRole.Hmi, true);
            try
            {
                Assert.True(full.UserManager.IsRoleEnabled(UserRole.Hmi));
                Controller hmi = await Connect(UserRole.Hmi, "hmi secret");
                Assert.Equal(UserRole.Hmi, hmi.Role);
                hmi.Disconnect();
            }
            finally
            {
                // The fixture enables only full and api, so hmi is disabled again whatever the
                // outcome, leaving the shared server as the other tests expect.
                full.UserManager.SetUserEnable(UserRole.Hmi, false);
                full.Disconnect();
            }
        }

        [Fact]
        public async Task AControllersDatabaseIsReadWithItsTimestamp()
        {
            string remote = Path.Combine(_server.Dir, "bin", "Esi Database", "Drives");
            string local = Path.Combine(_server.Dir, "local", "Drives");
            Directory.CreateDirectory(remote);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(Path.Combine(remote, "Database.esidb"), "3");
            File.WriteAllText(Path.Combine(remote, "AutoConfig.dat"), "auto config");
            var written = new DateTime(2024, 5, 6, 7, 8, 9);
            // A fixed write time on the remote Database.esidb lets the test check that the read
            // carries the time over to the local copy and that GetDatabaseTimestamp reports it in
            // ticks.
            File.SetLastWriteTime(Path.Combine(remote, "Database.esidb"), written);
            Controller controller = await Connect(UserRole.Full, Server.Password);

            await controller.FileManager.ReadDatabase("Drives", local);

            Assert.Equal("auto config", File.ReadAllText(Path.Combine(local, "AutoConfig.dat")));
            Assert.Equal(written, File.GetLastWriteTime(Path.Combine(local, "Database.esidb")));
            Assert.Equal(written.Ticks, controller.FileManager.GetDatabaseTimestamp("Drives"));
            controller.Disconnect();
        }
    }
}
