using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Configuration;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;
using RennoLix.KINGSTAR.OpcUa.Server;
using RennoLix.RTX64.RTAPI.Diagnostics;
using Xunit;

namespace RennoLix.KINGSTAR.Scope.Tests
{
    /// <summary>
    /// The machine of the test run: Mono's HKLM (MONO_REGISTRY_PATH, read once a process) with user api and
    /// password "secret" for 017's server, and the real-time subsystem stand-in's state folder, started, whose
    /// launch.txt runs the EtherCAT runtime's stand-in with one axis for KSruntime.rtss.
    /// </summary>
    public class Machine : IDisposable
    {
        public const string Password = "secret";
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "kingscope-tests-" + Guid.NewGuid().ToString("N"));

        public Machine()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "bin"));
            File.WriteAllText(Path.Combine(Dir, "bin", "KSruntime.rtss"), "");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", Dir);
            Environment.SetEnvironmentVariable("KINGSTARDir", Dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Dir);
            File.WriteAllLines(Path.Combine(Dir, "subsystem.txt"), new[] { "State=STARTED", "NAL=Started" });
            File.WriteAllText(Path.Combine(Dir, "launch.txt"), "KSruntime.rtss=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe"));
            File.WriteAllLines(Path.Combine(Dir, "ksbus.txt"), new[] { "coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539 resolution=131072" });
            KsLanguage.LanManager.Initialize(KsLanguage.LanManager.SupportedLanguages.en_us);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration"))
            {
                key.SetValue("anonymous_enable", 0);
                key.SetValue("api_enable", 1);
                key.SetValue("api_password", KingstarServer.ComputeSha256Hash(Password));
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Environment.SetEnvironmentVariable("KINGSTARDir", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(Dir, true);
        }
    }

    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine>
    {
    }

    /// <summary>
    /// The runtime the scope connects to: 017's server on the port the scope's connection names (62567), its
    /// management service on a free port, and
    /// runtime instance 0. The scope's API and connection are made as its Locator makes them and connected
    /// through OpcUaConnection, as the connect dialog does.
    /// </summary>
    public class Runtime : IDisposable
    {
        private readonly ApplicationInstance _server;

        public Runtime()
        {
            // A stopped server keeps its management service's port for the rest of the process.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\KINGSTAR\Configuration", "ManagementServicePort",
                ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();
            _server = new ApplicationInstance { ApplicationType = ApplicationType.Server, ConfigSectionName = "KingstarServer" };
            _server.LoadApplicationConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingstarServer.Config.xml"), false).Wait();
            // Another run's server may hold the port for a while.
            for (int i = 0; ; i++)
            {
                try
                {
                    _server.Start(new KingstarServer()).Wait();
                    break;
                }
                catch (Exception) when (i < 300)
                {
                    Thread.Sleep(1000);
                }
            }

            Api = new Api(120, 60);
            Connection = new OpcUaConnection(Api, new RemoteController(new Controller(120, 60)));
            Connection.ConnectToKsSubsystem("localhost", 0, UserRole.Api, Machine.Password).Wait();
        }

        public Api Api { get; }

        public OpcUaConnection Connection { get; }

        public static void WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        public void Dispose()
        {
            Connection.Disconnect();
            _server.Stop();
            foreach (RTProcess process in RTProcess.EnumerateProcesses())
                try { process.Kill(); } catch (RennoLix.RTX64.RTX64Exception) { } // it may end on its own meanwhile
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
