using System;
using System.IO;
using System.Linq;
using System.Threading;
using RennoLix.RTX64;
using RennoLix.RTX64.RTAPI.Diagnostics;
using Xunit;

namespace RennoLix.Tests
{
    /// <summary>
    /// The machine the EtherCAT runtime's stand-in runs on: a state folder of the real-time subsystem's stand-in
    /// (RTX64_STANDIN_DIR), started, with its network layer, that is also %KINGSTARDir%, so that bin\KSruntime.rtss
    /// exists; its launch.txt runs the runtime's stand-in (KSruntime.exe beside the tests) for that image, and
    /// ksbus.txt holds the bus, one slave a line. Each machine has a folder of its own, so that test projects
    /// running side by side share no state. Dispose ends the RTSS processes, unsets the variables and deletes
    /// the folder.
    /// </summary>
    public sealed class RuntimeMachine : IDisposable
    {
        /// <summary>How long a test waits for what another process does: long enough for a busy machine.</summary>
        public static readonly TimeSpan Patience = TimeSpan.FromSeconds(60);

        /// <summary>Patience in milliseconds, as a command's WaitAsync takes it.</summary>
        public static readonly int PatienceMilliseconds = (int)Patience.TotalMilliseconds;

        public readonly string Dir;

        public RuntimeMachine(string name, params string[] bus)
        {
            Dir = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Dir, "bin"));
            File.WriteAllText(Path.Combine(Dir, "bin", "KSruntime.rtss"), "");
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", Dir);
            Environment.SetEnvironmentVariable("KINGSTARDir", Dir);
            File.WriteAllLines(PathOf("subsystem.txt"), new[] { "State=STARTED", "NAL=Started" });
            File.WriteAllText(PathOf("launch.txt"), "KSruntime.rtss=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe"));
            Bus(bus);
        }

        public string PathOf(string file) => Path.Combine(Dir, file);

        /// <summary>Writes the bus the runtime finds when it starts.</summary>
        public void Bus(params string[] slaves) => File.WriteAllLines(PathOf("ksbus.txt"), slaves);

        /// <summary>Ends the RTSS processes of the current state folder, and with them the programs launch.txt started.</summary>
        public static void EndRtssProcesses()
        {
            foreach (RTProcess process in RTProcess.EnumerateProcesses().Where(p => p != null))
                try { process.Kill(); } catch (RTX64Exception) { } // it may end on its own meanwhile
        }

        /// <summary>Polls the condition until it holds, at most for the limit (Patience when none), then asserts it.</summary>
        public static void WaitUntil(Func<bool> condition, TimeSpan? limit = null)
        {
            DateTime until = DateTime.UtcNow + (limit ?? Patience);
            while (!condition() && DateTime.UtcNow < until)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>Writes a state file, again while a thread that is still ending reads it.</summary>
        public static void Write(string path, params string[] lines)
        {
            DateTime until = DateTime.UtcNow + Patience;
            while (true)
            {
                try
                {
                    File.WriteAllLines(path, lines);
                    return;
                }
                catch (IOException) when (DateTime.UtcNow < until)
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>Deletes the folder, again while a process that is ending still writes into it.</summary>
        public static void Delete(string dir)
        {
            DateTime until = DateTime.UtcNow + Patience;
            while (true)
            {
                try
                {
                    if (Directory.Exists(dir))
                        Directory.Delete(dir, true);
                    return;
                }
                catch (IOException) when (DateTime.UtcNow < until)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            EndRtssProcesses();
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Environment.SetEnvironmentVariable("KINGSTARDir", null);
            Delete(Dir);
        }
    }
}
