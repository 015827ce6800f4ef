using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RennoLix.RTX64.RTAPI.Diagnostics;
using Xunit;

namespace RTX64TaskManager.Tests
{
    /// <summary>
    /// The command-line mode (App.ProcessCommandLine), run as a process of its own because it ends with
    /// Environment.Exit, against the real-time subsystem's stand-in in a folder of the test's own.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "taskmanager-tests-" + Guid.NewGuid().ToString("N"));

        public CommandLineTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            File.WriteAllLines(Path.Combine(_dir, "subsystem.txt"), new[] { "State=STARTED", "WindowsProcessors=1", "RtssProcessorsRequested=2" });
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(_dir, true);
        }

        /// <summary>Runs this assembly's Main with the arguments; the exit code as the system keeps it (its low byte).</summary>
        private static int Run(string arguments)
        {
            string exe = new Uri(typeof(CommandLineTests).Assembly.CodeBase).LocalPath; // not the shadow copy
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(mono ? "mono" : exe, (mono ? $"\"{exe}\" " : "") + arguments) { UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode & 0xFF;
            }
        }

        [Theory]
        [InlineData("-affinity", -1)]
        [InlineData("-allocstartup true -allocstartup false -filename a.rtss", -1)]
        [InlineData("-idealprocessor 1 -idealprocessor 2 -filename a.rtss", -2)]
        [InlineData("-filename a.rtss -expandsize 64 -expandsize 64", -3)]
        [InlineData("-filename a.rtss -priority 1", -4)]
        [InlineData("-affinity 2 -idealprocessor 1", -5)]
        public void BadArgumentsExitWithTheirCode(string arguments, int exitCode)
        {
            Assert.Equal(exitCode & 0xFF, Run(arguments));
        }

        [Fact]
        public void RtssFileIsStartedThroughTheSubsystem()
        {
            string file = Path.Combine(_dir, "Demo.rtss");
            File.WriteAllText(file, "");

            // In this process: the command line's Environment.Exit would run the finalizer of the RTProcess that
            // Launch leaves open, which waits for a waiter thread that Mono has stopped by then.
            Assert.True(Launch.LaunchRtssProgram(file, 4, 2, 64, 64, "-v 1", false));

            using (RTProcess process = RTProcess.EnumerateProcesses().Single())
            {
                Assert.Equal(file, process.ProcessName);
                Assert.Equal(4UL, process.ProcessAffinityMask);
                Assert.Equal(2u, process.IdealProcessor);
                process.Kill(); // ends the waiter thread of Launch's RTProcess too
            }
        }
    }
}
