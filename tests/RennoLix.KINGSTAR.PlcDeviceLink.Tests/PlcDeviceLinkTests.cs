using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Win32;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.PlcDeviceLink.Tests
{
    /// <summary>
    /// PlcDeviceLink.exe against the PLC runtime's stand-in (stubs/PlcRuntime), which the real-time subsystem's
    /// stand-in starts for the RTSS image LLExec_RTX64.rtss (launch.txt), listening on loopback. Each test has a
    /// state folder of its own, where the program stands as installed (bin\ControlPanelMain), and a free port of its
    /// own for the device link, which the stand-in is given and the program's setting DeviceLinkPort names.
    /// </summary>
    public class PlcDeviceLinkTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "plclink-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _deviceLink;
        private readonly int _port;

        public PlcDeviceLinkTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "bin", "ControlPanelMain"));
            File.WriteAllText(Path.Combine(_dir, "bin", "LLExec_RTX64.rtss"), "");
            foreach (string name in new[] { "RTX64_STANDIN_DIR", "KINGSTARDir", "RTX64Dir", "RTX64Common" })
                Environment.SetEnvironmentVariable(name, _dir);
            File.WriteAllLines(Path.Combine(_dir, "subsystem.txt"), new[] { "State=STARTED" });
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText(Path.Combine(_dir, "launch.txt"), "LLExec_RTX64.rtss=" + Path.Combine(Bin, "PlcRuntime.exe") + " 127.0.0.1 " + _port);
            // KsRuntimeConstants.PLC_DEV_LINK_EXE_PATH, whose backslashes the process start reads as separators.
            _deviceLink = Path.Combine(_dir, "bin", "ControlPanelMain", "RennoLix.KINGSTAR.PlcDeviceLink.exe");
            File.Copy(Path.Combine(Bin, "RennoLix.KINGSTAR.PlcDeviceLink.exe"), _deviceLink);
            File.WriteAllText(_deviceLink + ".config", "<configuration><appSettings><add key=\"DeviceLinkPort\" value=\"" + _port + "\" /></appSettings></configuration>");
        }

        public void Dispose()
        {
            RuntimeMachine.EndRtssProcesses();
            foreach (string name in new[] { "RTX64_STANDIN_DIR", "KINGSTARDir", "RTX64Dir", "RTX64Common" })
                Environment.SetEnvironmentVariable(name, null);
            RuntimeMachine.Delete(_dir);
        }

        /// <summary>AppCore's RtNetwork names a WPF message box, which Mono cannot load: the same calls, unlocked.</summary>
        private class Net : IRtNetwork
        {
            public Network InternalNetwork { get; } = new Network();
            public bool GetIsNalStarted() => InternalNetwork.NALStack.Started;
            public bool GetIsTcpipStackStarted() => InternalNetwork.TCPIPStack.Started;
            public bool IsNalRestartNeeded => InternalNetwork.NALStack.RestartNeeded;
            public IConfigNetworkInterface[] GetAllNetworkInterfaces() => InternalNetwork.GetAllNetworkInterfaces();
        }

        private static bool PlcExists() => RTProcess.EnumerateProcesses().Any(p => p.ProcessName.EndsWith("LLExec_RTX64.rtss"));

        /// <summary>Starts the PLC process and waits until its device link answers.</summary>
        private void StartPlc()
        {
            RTProcess.Start(Path.Combine(_dir, "bin", "LLExec_RTX64.rtss"), "-rem").Dispose();
            RuntimeMachine.WaitUntil(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", _port))
                        return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
        }

        /// <summary>What a run of the program gave: its exit code and what it wrote.</summary>
        private sealed class Result
        {
            public int ExitCode;
            public string Output;
            public string Error;
        }

        private static Result Run(string exe, string arguments)
        {
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(info))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return new Result { ExitCode = process.ExitCode, Output = output.Result, Error = error };
            }
        }

        [Fact]
        public void ShutdownEndsThePlcProcess()
        {
            StartPlc();

            Result run = Run(_deviceLink, "127.0.0.1");

            Assert.Equal(0, run.ExitCode);
            Assert.Equal("The PLC at 127.0.0.1 is shutting down.", run.Output.Trim());

            RuntimeMachine.WaitUntil(() => !PlcExists());
            Assert.StartsWith("Shutdown=127.0.0.1:", File.ReadAllText(Path.Combine(_dir, "plcruntime.txt")));
        }

        /// <summary>
        /// The program reports the failure as its unhandled exception: the device link's port refused the
        /// connection (a SocketException, with the runtime's text for a refused connection), raised where the
        /// shutdown connects, and nothing on its output.
        /// </summary>
        [Fact]
        public void NoPlcAtTheAddressFails()
        {
            Result run = Run(_deviceLink, "127.0.0.1");

            Assert.NotEqual(0, run.ExitCode);
            Assert.Equal("", run.Output);
            Assert.Contains("Unhandled Exception:", run.Error);
            Assert.Contains("System.Net.Sockets.SocketException", run.Error);
            Assert.Contains(new SocketException((int)SocketError.ConnectionRefused).Message, run.Error);
            Assert.Contains("RennoLix.KINGSTAR.PlcDeviceLink.Program.shutdownPlc", run.Error);
        }

        [Fact]
        public async Task PlcStopperShutsThePlcDownThroughTheDeviceLink()
        {
            // The TCP/IP stack's key, made by the installer: new interfaces are named after its subkeys.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_dir, "registry"));
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\RTX64\RtTCPIP\TCPIP00").Dispose();
            var network = new Net();
            network.InternalNetwork.CreateNetworkInterface("RtVirtualNic", "RtVirtualNic.rtdll", true, "127.0.0.1", "255.0.0.0");
            StartPlc();

            Assert.Null(await new PlcStopper(network).Stop(PlcExists));

            Assert.False(PlcExists());
            // Recorded by the PLC itself: the device link shut it down, not the stopper's fallback kill.
            Assert.True(File.Exists(Path.Combine(_dir, "plcruntime.txt")));
        }
    }
}
