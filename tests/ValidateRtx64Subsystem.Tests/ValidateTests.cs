using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using RennoLix.RTX64.Config;
using Xunit;

namespace ValidateRtx64Subsystem.Tests
{
    /// <summary>Mono keeps HKLM in files under MONO_REGISTRY_PATH, read once a process: one folder for the class.</summary>
    public class RegistryFolder : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "validate-registry-" + Guid.NewGuid().ToString("N"));

        public RegistryFolder()
        {
            // Set before the first registry access in this process, since Mono reads the path only
            // once; xUnit builds this class fixture before any test constructor of the class runs.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _dir);
            // The TCP/IP stack's key, made by the installer: new interfaces are named after its subkeys.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\RTX64\RtTCPIP\TCPIP00").Dispose();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            Directory.Delete(_dir, true);
        }
    }

    /// <summary>
    /// ValidateRtx64Subsystem.exe run against the real-time subsystem's stand-in. The configuration is made on
    /// Windows core 0 and RTSS cores 1-3 of 4; a test then changes the core split, as the activation GUI does.
    /// </summary>
    public class ValidateTests : IClassFixture<RegistryFolder>, IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "validate-tests-" + Guid.NewGuid().ToString("N"));
        private readonly IConfigNetworkInterface _nic;

        public ValidateTests(RegistryFolder registry)
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            Split(1, 3, 4);
            // Affinity mask 0x4 is core 2 alone and the ideal processor is 2, which the error
            // lines report as affinity mask (2) and ideal processor 2.
            new Subsystem().AddScheduledProcess(@"C:\apps\Demo.rtss", "", 2, 0x4, 0, 0);
            var network = new Network();
            network.TCPIPStack.Memory = 8192;
            network.TCPIPStack.IdealProcessor = 2;
            network.TCPIPStack.TimerIdealProcessor = 3;
            // Interrupt on core 1, receive on 2 and transmit-complete on 3, next to stack ideal 2
            // and timer 3; all of them lie in RTSS cores 1-3 of the default split.
            _nic = network.CreateNetworkInterface("rtnic0", "EmulatedNIC.sys", true, "10.0.0.2", "255.255.255.0",
                receiveIdealProcessor: 2, interruptIdealProcessor: 1, transmitCompleteIdealProc: 3);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Replaces subsystem.txt whole. Windows takes the first cores and RTSS the next, so (3, 1,
        /// 4) leaves core 3 and (2, 2, 4) leaves cores 2 and 3, the masks the messages print.
        /// </summary>
        private void Split(int windows, int rtss, int logicalCores) => File.WriteAllLines(Path.Combine(_dir, "subsystem.txt"),
            new[] { "WindowsProcessors=" + windows, "RtssProcessorsRequested=" + rtss, "LogicalCores=" + logicalCores });

        /// <summary>Runs the program; returns its exit code, its lines and the notes it posted on the bus.</summary>
        private int Run(out string[] lines, out int notes)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValidateRtx64Subsystem.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : "") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // pipe; splitting on CR and LF with empty entries dropped accepts either line
                // ending.
                lines = process.StandardOutput.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                process.WaitForExit();
                // GetFiles throws when the messagebus folder is absent, so every run relies on the
                // program having made it.
                notes = Directory.GetFiles(Path.Combine(_dir, "messagebus", "100000"), "*.msg").Length;
                return process.ExitCode;
            }
        }

        [Fact]
        public void ValidConfigurationPasses()
        {
            Assert.Equal(0, Run(out string[] lines, out int notes));
            Assert.Equal(new[] { "No errors found" }, lines);
            Assert.Equal(1, notes);
        }

        [Fact]
        public void ProcessorsOutsideTheRtssCoresAreErrors()
        {
            Split(3, 1, 4);
            // Masking keeps the low byte, so the check holds whether the platform reports the
            // whole code or only its low byte; -1 becomes 255.
            Assert.Equal(255, Run(out string[] lines, out int notes) & 0xFF);
            const string contract = " is not contained in the system affinity mask (3).";
            Assert.Equal(new[]
            {
                @"Scheduled Task C:\apps\Demo.rtss affinity mask (2)" + contract,
                @"Scheduled Task C:\apps\Demo.rtss ideal processor 2" + contract,
                "Network ideal processor 2" + contract,
                "Network interface rtnic0 interrupt ideal processor 1" + contract,
                "Network interface rtnic0 receive ideal processor 2" + contract
            }, lines);
            Assert.Equal(lines.Length, notes);
        }

        [Fact]
        public void DisabledInterfaceWarnsAndStillFails()
        {
            // With cores 2 and 3 for RTSS, only interrupt processor 1 falls outside the mask; the
            // disabled interface's line carries the Disabled prefix, and the exit code stays 255.
            _nic.Enabled = false;
            Split(2, 2, 4);
            Assert.Equal(255, Run(out string[] lines, out _) & 0xFF);
            Assert.Equal(new[] { "Disabled Network interface rtnic0 interrupt ideal processor 1 is not contained in the system affinity mask (2, 3)." }, lines);
        }

        [Fact]
        public void MoreCoresThanTheMachineHasIsNotConfigured()
        {
            Split(1, 3, 3);
            Assert.Equal(255, Run(out string[] lines, out _) & 0xFF);
            Assert.Equal(new[] { "The subsystem is not configured correctly." }, lines);
        }

        [Fact]
        public void AnUnconfiguredSubsystemIsReported()
        {
            File.WriteAllText(Path.Combine(_dir, "subsystem.txt"), "State=NOT_CONFIGURED\n");
            Assert.Equal(255, Run(out string[] lines, out _) & 0xFF);
            Assert.Equal(new[] { "The subsystem is not configured correctly." }, lines);
        }
    }
}
