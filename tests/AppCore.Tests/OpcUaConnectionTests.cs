using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Configuration;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.KINGSTAR.OpcUa.Server;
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

        /// <summary>
        /// 017's server on the port RemoteController names (62567), user full with password "secret"; its
        /// management service on a free port. Another run's server may hold 62567 for a while.
        /// </summary>
        private static ApplicationInstance StartServer()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration"))
            {
                key.SetValue("full_enable", 1);
                key.SetValue("full_password", KingstarServer.ComputeSha256Hash("secret"));
                var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                listener.Start();
                key.SetValue("ManagementServicePort", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
                listener.Stop();
            }
            var application = new ApplicationInstance { ApplicationType = ApplicationType.Server, ConfigSectionName = "KingstarServer" };
            application.LoadApplicationConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingstarServer.Config.xml"), false).Wait();
            for (int i = 0; ; i++)
            {
                try
                {
                    application.Start(new KingstarServer()).Wait();
                    return application;
                }
                catch (Exception) when (i < 300)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        [Fact]
        public async Task ConnectToControllerConnectsTheRemoteControllerAndRefusesAnUnbootedSubsystem()
        {
            _machine.Subsystem("State=STARTED");
            var application = StartServer();
            try
            {
                var remote = new RemoteController(new Controller());
                var connection = new OpcUaConnection(new Api(), remote);

                // The stand-in's boot line names no real-time processors, so the subsystem is not booted.
                await Assert.ThrowsAsync<NotRtxBootException>(() => connection.ConnectToController("localhost", UserRole.Full, "secret", 0));
                Assert.True(remote.Connected);
                Assert.Equal("localhost", remote.Host);
                Assert.False(remote.IsKsAlreadyExistOnConnected[0]);
                Assert.False(remote.RtxBooted);

                connection.DisconnectController();
                Assert.False(connection.Controller.Connected);
            }
            finally
            {
                application.Stop();
                // The server closes its WCF endpoint only when finalised.
                application = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
    }
}
