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

        private static int Run(string args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RTX64ControlPanelHelper.exe");
            var info = Type.GetType("Mono.Runtime") != null
                ? new ProcessStartInfo("xvfb-run", "-a mono \"" + exe + "\" " + args)
                : new ProcessStartInfo(exe, args);
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Theory]
        [InlineData("automatic", SubsystemStartMode.BOOT_START)]
        [InlineData("manual", SubsystemStartMode.DEMAND_START)]
        [InlineData("reset", SubsystemStartMode.DEMAND_START)]
        public void SetsTheStartMode(string mode, SubsystemStartMode expected)
        {
            new Subsystem().StartMode = expected == SubsystemStartMode.BOOT_START ? SubsystemStartMode.DEMAND_START : SubsystemStartMode.BOOT_START;
            Assert.Equal(0, Run("subsystemstartuptype " + mode));
            Assert.Equal(expected, new Subsystem().StartMode);
        }

        /// <summary>
        /// The refusal shows a message box owned by the process's main window, then returns -1. Mono's MessageBox
        /// cannot take that owner and throws, so here the exit code is only non-zero.
        /// </summary>
        [Fact]
        public void RefusesAnUnknownModeAndKeepsTheStartMode()
        {
            new Subsystem().StartMode = SubsystemStartMode.BOOT_START;
            Assert.NotEqual(0, Run("subsystemstartuptype sometimes"));
            Assert.Equal(SubsystemStartMode.BOOT_START, new Subsystem().StartMode);
        }
    }
}
