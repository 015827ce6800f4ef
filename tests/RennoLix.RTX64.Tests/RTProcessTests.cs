/*
 * Each test instance points RTX64_STANDIN_DIR at its own temporary folder and writes subsystem.txt
 * there as started, with 1 Windows and 3 RTSS processors, before any RTProcess call. The tests
 * then start processes from empty image files, and one test edits the processes.txt table in the
 * same folder to end a process. Dispose clears the variable and deletes the folder.
 */
using System;
using System.IO;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.RTAPI.Diagnostics;
using Xunit;

namespace RennoLix.RTX64.Tests
{
    /// <summary>
    /// RTProcess against the real-time subsystem's stand-in, in a state folder of its own. Test classes that
    /// set RTX64_STANDIN_DIR share this collection so that they do not run side by side.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class RTProcessTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "rtprocess-tests-" + Guid.NewGuid().ToString("N"));

        public RTProcessTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            File.WriteAllLines(Path.Combine(_dir, "subsystem.txt"), new[] { "State=STARTED", "WindowsProcessors=1", "RtssProcessorsRequested=3" });
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(_dir, true);
        }

        private string Image(string name)
        {
            string path = Path.Combine(_dir, name);
            // The image is an empty file; only its name and extension differ between tests.
            File.WriteAllText(path, "");
            return path;
        }

        [Fact]
        public void StartRefusesAnotherFileTypeAndAStoppedSubsystem()
        {
            string exe = Image("Tool.exe");
            Assert.Contains("is not a supported RTX64 real-time executable file type", Assert.Throws<InvalidOperationException>(() => RTProcess.Start(exe)).Message);

            // The subsystem is stopped only after the file-type check, so that the .exe refusal
            // above is tested while it still runs.
            new Control.Subsystem().Stop();
            string image = Image("Demo.rtss");
            var error = Assert.Throws<RTX64Win32Exception>(() => RTProcess.Start(image));
            Assert.Equal((int)RTX64ErrorCode.RT_ERROR_SUBSYSTEM_NOT_STARTED, error.ErrorCode);
        }

        [Fact]
        public void WaitForExitCodeGivesTheCodeTheProcessEndedWith()
        {
            using (RTProcess process = RTProcess.Start(Image("Demo.rtss")))
            {
                // The process ends on its own with exit code 7.
                string table = Path.Combine(_dir, "processes.txt");
                // Trim drops the line end so the split gives the one started process's fields; the
                // row is written back with a line end.
                string[] fields = File.ReadAllText(table).Trim().Split('|');
                fields[4] = "7";
                File.WriteAllText(table, string.Join("|", fields) + Environment.NewLine);

                Assert.Equal(7, process.WaitForExitCode(10000));
                Assert.True(process.HasExited);
            }
        }

        [Fact]
        public void AWaitThatTimesOutLeavesTheRunningProcessToKill()
        {
            using (RTProcess process = RTProcess.Start(Image("Demo.rtss")))
            {
                // The process has not ended, so a 100 ms wait returns false and leaves it running.
                Assert.False(process.WaitForExit(100));

                process.Kill();
                Assert.True(process.WaitForExit(10000));
            }
        }
    }
}
