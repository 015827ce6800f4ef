using System;
using System.Diagnostics;
using System.IO;
using RennoLix.RTX64.Config;
using Xunit;

namespace RTX64ControlPanelHelper.Tests
{
    /// <summary>
    /// RTX64ControlPanelHelper.exe run against the real-time subsystem's stand-in; the test then reads the start
    /// mode as the next program would. Windows Forms under Mono needs an X display from Main's first line
    /// (EnableVisualStyles), so under Mono the program runs in xvfb-run.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cplhelper-tests-" + Guid.NewGuid().ToString("N"));

        public ProgramTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(_dir, true);
        }

        private static readonly bool Mono = Type.GetType("Mono.Runtime") != null;

        /// <summary>Runs the program; its exit code and what it wrote to standard error.</summary>
        private static (int, string) Run(string args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RTX64ControlPanelHelper.exe");
            var info = Mono
                ? new ProcessStartInfo("xvfb-run", "-a mono \"" + exe + "\" " + args)
                : new ProcessStartInfo(exe, args);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, errors);
            }
        }

        [Theory]
        [InlineData("automatic", SubsystemStartMode.BOOT_START)]
        [InlineData("manual", SubsystemStartMode.DEMAND_START)]
        [InlineData("reset", SubsystemStartMode.DEMAND_START)]
        public void SetsTheStartMode(string mode, SubsystemStartMode expected)
        {
            new Subsystem().StartMode = expected == SubsystemStartMode.BOOT_START ? SubsystemStartMode.DEMAND_START : SubsystemStartMode.BOOT_START;
            Assert.Equal(0, Run("subsystemstartuptype " + mode).Item1);
            Assert.Equal(expected, new Subsystem().StartMode);
        }

        /// <summary>
        /// The refusal shows its message box (owner, text and caption) owned by the process's main window, then
        /// returns -1. Mono's MessageBox takes as owner only a window of its own and throws inside that call.
        /// </summary>
        [Fact]
        public void RefusesAnUnknownModeAndKeepsTheStartMode()
        {
            new Subsystem().StartMode = SubsystemStartMode.BOOT_START;

            (int exitCode, string errors) = Run("subsystemstartuptype sometimes");

            if (Mono)
                Assert.Matches(@"MessageBox\.Show \(System\.Windows\.Forms\.IWin32Window owner, System\.String text, System\.String caption\).*\r?\n\s*at RTX64ControlPanelHelper\.Program\.Main", errors);
            else
                Assert.Equal(-1, exitCode);
            Assert.Equal(SubsystemStartMode.BOOT_START, new Subsystem().StartMode);
        }
    }
}
