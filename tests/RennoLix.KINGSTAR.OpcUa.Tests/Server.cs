using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Configuration;
using RennoLix.KINGSTAR.OpcUa.Server;
using Xunit;

namespace RennoLix.KINGSTAR.OpcUa.Tests
{
    /// <summary>
    /// 017's server on a free loopback port, with its users in a temp HKLM (MONO_REGISTRY_PATH): full and
    /// api enabled with password "secret", anonymous disabled. The real-time subsystem's stand-in (started, with its
    /// network layer) keeps its state in the same temp folder.
    /// </summary>
    public class Server : IDisposable
    {
        public const string Password = "secret";
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "opcua-tests-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        private ApplicationInstance _application;

        public Server()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", Dir);
            // The clients' certificate store (LocalApplicationData).
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Dir);
            File.WriteAllLines(Path.Combine(Dir, "subsystem.txt"), new[] { "State=STARTED", "NAL=Started" });
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration"))
            {
                key.SetValue("anonymous_enable", 0);
                foreach (var user in new[] { "full", "api" })
                {
                    key.SetValue(user + "_enable", 1);
                    key.SetValue(user + "_password", KingstarServer.ComputeSha256Hash(Password));
                }
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\KINGSTAR\Configuration", "ManagementServicePort", ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();

            _application = new ApplicationInstance { ApplicationType = ApplicationType.Server, ConfigSectionName = "KingstarServer" };
            _application.LoadApplicationConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingstarServer.Config.xml"), false).Wait();
            _application.ApplicationConfiguration.ServerConfiguration.BaseAddresses.Clear();
            _application.ApplicationConfiguration.ServerConfiguration.BaseAddresses.Add("opc.tcp://localhost:" + Port + "/RennoLix/KINGSTAR/OpcUa/Server");
            _application.Start(new KingstarServer()).Wait();
        }

        public void Dispose()
        {
            _application.Stop();
            _application = null;
            // The server closes its WCF endpoint only when finalised.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(Dir, true);
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<Server>
    {
    }
}
