using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Configuration;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Server;
using RennoLix.RTX64.RTAPI.Diagnostics;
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
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "kscope-tests-" + Guid.NewGuid().ToString("N"));
        private readonly int _port;
        private readonly ApplicationInstance _server;

        public ScopeLogTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "bin"));
            File.WriteAllText(Path.Combine(_dir, "bin", "KSruntime.rtss"), "");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_dir, "registry"));
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            Environment.SetEnvironmentVariable("KINGSTARDir", _dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);
            File.WriteAllLines(Path.Combine(_dir, "subsystem.txt"), new[] { "State=STARTED", "NAL=Started" });
            File.WriteAllText(Path.Combine(_dir, "launch.txt"), "KSruntime.rtss=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe"));
            File.WriteAllLines(Path.Combine(_dir, "ksbus.txt"), new[] { "coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539 resolution=131072" });
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration"))
            {
                key.SetValue("anonymous_enable", 0);
                key.SetValue("api_enable", 1);
                key.SetValue("api_password", KingstarServer.ComputeSha256Hash(Password));
            }

            _port = FreePort();
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\KINGSTAR\Configuration", "ManagementServicePort", FreePort());
            _server = new ApplicationInstance { ApplicationType = ApplicationType.Server, ConfigSectionName = "KingstarServer" };
            _server.LoadApplicationConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KingstarServer.Config.xml"), false).Wait();
            _server.ApplicationConfiguration.ServerConfiguration.BaseAddresses.Clear();
            _server.ApplicationConfiguration.ServerConfiguration.BaseAddresses.Add("opc.tcp://localhost:" + _port + "/RennoLix/KINGSTAR/OpcUa/Server");
            _server.Start(new KingstarServer()).Wait();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _server.Stop();
            foreach (RTProcess process in RTProcess.EnumerateProcesses())
                try { process.Kill(); } catch (RennoLix.RTX64.RTX64Exception) { } // it may end on its own meanwhile
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Environment.SetEnvironmentVariable("KINGSTARDir", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Thread.Sleep(200);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public async Task ALogOfAMovingAxisHoldsThePositionsItPassed()
        {
            var api = new Api();
            Assert.True(await api.Connect("localhost", UserRole.Api, Password, _port));
            Assert.Equal(KsError.errNoError, api.Create(0, 1));
            Assert.True(api.WaitForCommand(5, false, api.Start()).Done);
            var motion = new Motion(api);
            var power = api.WaitForCommand(5, false, motion.PowerAxis(0, true, true, true));
            Assert.True(power.Done, "power: " + power.ErrorId);
            Assert.False(motion.MoveAxisVelocity(0, 1000, 1e9, 1e9, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting).Error);

            // As ScopeVM.LogCore logs an axis: a log of its channels through Log2, polled until it is done,
            // the recorded count latched, and the samples read back 8 bytes each.
            var channels = new[] { KsLogVariable.logActualPosition, KsLogVariable.logInterpolationVelocity }
                .Select(v => new KsLogChannel { Source = KsLogSource.logAxis, Index = 0, Variable = v }).ToArray();
            api.StopLog();
            var log = api.Log2(new LogParam(channels.Length, channels, 0, 0, KsLogTriggerType.logImmediately, 0.2));
            var waited = Stopwatch.StartNew();
            while (api.GetCommandStatus(log).Busy && waited.Elapsed.TotalSeconds < 10)
                Thread.Sleep(20);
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
