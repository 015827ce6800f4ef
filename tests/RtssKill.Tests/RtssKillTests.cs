/*
 * Runs RtssKill's entry point in-process with its console output captured, against subsystem state
 * written as text files in a per-test folder named by RTX64_STANDIN_DIR. Both the printed text and
 * the files afterwards are checked. Each test starts from a started subsystem, two running
 * processes (one of them RTX64Nal.rtss, hidden by default) and two scheduled tasks. Write and Read
 * wrap the state files. Run swaps Console.Out for a StringWriter and puts it back afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace RtssKill.Tests
{
    /// <summary>
    /// RtssKill's Main against the real-time subsystem's stand-in, whose state the tests write as its plain
    /// text files in a folder of their own.
    /// </summary>
    public class RtssKillTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "rtsskill-tests-" + Guid.NewGuid().ToString("N"));

        public RtssKillTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _dir);
            Write("subsystem.txt", "State=STARTED", "WindowsProcessors=1", "RtssProcessorsRequested=2");
            // The first field is the PID given on the command line in the tests.
            Write("processes.txt", @"3|C:\rtx\RTX64Nal.rtss|2|1", @"5|C:\apps\Demo.rtss|4|2");
            Write("scheduled.txt", @"C:\apps\Demo.rtss|-v|2|4|0|0|False|5", @"C:\apps\Other.rtss||0|0|0|0|False|0");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(_dir, true);
        }

        private void Write(string file, params string[] lines) => File.WriteAllLines(Path.Combine(_dir, file), lines);

        private string Read(string file) => File.ReadAllText(Path.Combine(_dir, file));

        /// <summary>
        /// Invokes the entry point by reflection, with args as its single string[] argument. The
        /// finally block restores the console even when Main throws.
        /// </summary>
        private static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                typeof(RtssKill).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void ListShowsRunningProcessesAndHidesSystemOnesUnlessAsked()
        {
            string list = Run();
            Assert.Contains("RTX64 Processors: 1, 2", list);
            // PID 5, a separator, Demo.rtss, a separator, then X, with any spacing in between.
            Assert.Matches(@"5\s*\S\s*Demo\.rtss\s*\S\s*X", list);
            Assert.DoesNotContain("RTX64Nal.rtss", list);

            Assert.Contains("RTX64Nal.rtss", Run("/showhidden"));
        }

        [Fact]
        public void KillEndsTheProcess()
        {
            // A kill prints nothing and appends a 0 field to the process's line in processes.txt.
            // Listing then says no applications run, because the remaining system process is
            // hidden.
            Assert.Equal("", Run("5"));
            Assert.Contains("5|C:\\apps\\Demo.rtss|4|2|0|", Read("processes.txt"));
            Assert.Contains("There are no RTSS applications running.", Run());
        }

        [Fact]
        public void KillRefusesAnUnknownPidAndASystemProcessWithoutForce()
        {
            // An unknown PID and a system process without /force are refused, and the system
            // process is still listed afterwards.
            Assert.Contains("Process 9 cannot not be found.", Run("9"));
            Assert.Contains("Use /force switch to kill frozen RTX64Nal.rtss process.", Run("3"));
            Assert.Contains("RTX64Nal.rtss", Run("/showhidden"));

            // With /force the system process is ended as well.
            Run("3", "/force");
            Assert.DoesNotContain("RTX64Nal.rtss", Run("/showhidden"));
        }

        [Fact]
        public void ScheduledTasksAreListedAndRemovedOnlyWhenEveryIdIsValid()
        {
            string list = Run("/s");
            Assert.Contains("2 Scheduled Tasks", list);
            Assert.Contains(@"C:\apps\Other.rtss", list);

            // One invalid ID fails the whole command even though 1 is valid, so scheduled.txt
            // keeps both tasks.
            Assert.Contains("x is not a valid orderID", Run("/s", "1", "x"));
            Assert.Contains("Other.rtss", Read("scheduled.txt"));

            // Removing ID 1 drops Other.rtss and leaves one task, and ID 4 then matches none.
            Assert.Contains("1 Scheduled Tasks", Run("/s", "1"));
            Assert.DoesNotContain("Other.rtss", Read("scheduled.txt"));
            Assert.Contains("No scheduled process was found", Run("/s", "4"));
        }

        [Fact]
        public void RefusesWhenTheSubsystemIsNotStarted()
        {
            // With STOPPED, Run must print only the refusal and leave processes.txt exactly as it
            // was.
            Write("subsystem.txt", "State=STOPPED");
            string processes = Read("processes.txt");
            Assert.Equal("The RTX64 Subsystem is not started." + Environment.NewLine, Run("5"));
            Assert.Equal(processes, Read("processes.txt"));
        }
    }
}
