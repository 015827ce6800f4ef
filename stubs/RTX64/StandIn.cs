// Stands in for the real-time subsystem's side (its services, driver and RTSS process table): the state that
// the real subsystem keeps lives here in plain files in the folder named by the environment variable
// RTX64_STANDIN_DIR (default: <temp>/rtx64-standin), so that a second process sees what the first one did.
//   subsystem.txt   Key=Value lines (State, StartMode, WindowsProcessors, RtssProcessorsRequested, ...)
//   processes.txt   the RTSS process table, one process a line: pid|image|affinity|ideal|exitcode|flags|hostpid
//                   (exitcode 259 = still running; flags as ProcessFlagDefinitions; trailing fields optional;
//                   a process whose host program has ended reads as ended, exit code 0)
//   scheduled.txt   scheduled tasks in order: file|parameters|ideal|affinity|initKB|expandKB|allocAtStart|pid
//   launch.txt      optional: name.rtss=program [args]; starting that .rtss also starts the program
//   devices.txt     rtx64|windows + |classGuid|hardwareId|instanceId|pciBusLocation|description
//   proxies.txt     the Windows processes that hold the subsystem's objects (named RT objects), one id a line
//   *.bin           network, TCP/IP, NAL and remote-debugger settings as the native structures hold them
// Each change of the subsystem and its RTSS processes is posted to the message bus's subsystem event queue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using RennoLix.RTX64.Control;
using RTX64MessageBusManaged;

namespace RennoLix.RTX64
{
    internal static class StandIn
    {
        internal const int STILL_ACTIVE = 259;

        private static readonly object Gate = new object();
        private static int _lockDepth;
        private static readonly MethodInfo SetLastWin32Error =
            typeof(Marshal).GetMethod("SetLastWin32Error", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>The id the stand-in gave this process when it started it as an RTSS process; 0 for a Windows process.</summary>
        private static readonly int RtssPid = int.TryParse(Environment.GetEnvironmentVariable("RTX64_STANDIN_PID"), out int pid) ? pid : 0;

        static StandIn()
        {
            // An RTSS process that ends on its own is seen ended, and its end is posted, as it goes.
            if (RtssPid != 0)
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => EndedOnItsOwn(RtssPid, Environment.ExitCode);
        }

        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("RTX64_STANDIN_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "rtx64-standin");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static string PathOf(string name) => Path.Combine(Folder, name);

        /// <summary>Posts a subsystem event (with the process it is about) to the message bus's subsystem event queue.</summary>
        internal static void Post(RTMB_SUBSYSTEM_EVENT subsystemEvent, int processId)
        {
            var body = new MemoryStream();
            using (var writer = new BinaryWriter(body))
            {
                writer.Write((int)subsystemEvent);
                writer.Write(processId);
                writer.Write(Thread.CurrentThread.ManagedThreadId);
            }
            MessageBusAPIs.RtmbSend((int)MessageRegistry.SUBSYSTEM_EVENT_QUEUE_ID, RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_EVENT, body.ToArray(), false);
        }

        /// <summary>Sets the error that Marshal.GetLastWin32Error returns next, as a native call would.</summary>
        internal static void SetLastError(int error) => SetLastWin32Error.Invoke(null, new object[] { error });

        internal static bool Fail(int error)
        {
            SetLastError(error);
            return false;
        }

        /// <summary>Runs one read-modify-write of the state under a lock that other processes respect too.</summary>
        internal static T Locked<T>(Func<T> action)
        {
            lock (Gate)
            {
                if (_lockDepth > 0)
                    return action();
                string lockFile = PathOf(".lock");
                for (int tries = 0; ; tries++)
                {
                    try
                    {
                        using (new FileStream(lockFile, FileMode.CreateNew)) { }
                        break;
                    }
                    catch (IOException) when (tries < 500)
                    {
                        Thread.Sleep(10);
                    }
                    catch (IOException)
                    {
                        File.Delete(lockFile); // left behind by a process that died holding it
                    }
                }
                try { _lockDepth++; return action(); }
                finally { _lockDepth--; File.Delete(lockFile); }
            }
        }

        internal static void Locked(Action action) => Locked(() => { action(); return 0; });

        internal static string[] ReadLines(string name)
        {
            string path = PathOf(name);
            // A read is refused while another thread of this process writes the file. A file that has gone, even
            // since the check (its folder deleted while another thread waits on it), reads as empty.
            lock (Gate)
                try { return File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray() : new string[0]; }
                catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException) { return new string[0]; }
        }

        /// <summary>Writes the lines beside the file and moves them over it, so that another process reads the old lines or the new, never a part.</summary>
        internal static void WriteLines(string name, IEnumerable<string> lines)
        {
            string path = PathOf(name), written = path + "." + Process.GetCurrentProcess().Id + ".new";
            lock (Gate)
            {
                File.WriteAllLines(written, lines.ToArray());
                if (File.Exists(path))
                    File.Replace(written, path, null);
                else
                    File.Move(written, path);
            }
        }

        #region subsystem.txt

        internal static string Get(string key, string defaultValue)
        {
            string value = defaultValue;
            foreach (string line in ReadLines("subsystem.txt"))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    value = line.Substring(eq + 1).Trim();
            }
            return value;
        }

        internal static uint Get(string key, uint defaultValue) => uint.TryParse(Get(key, null), out uint value) ? value : defaultValue;

        internal static ulong Get(string key, ulong defaultValue) => ulong.TryParse(Get(key, null), out ulong value) ? value : defaultValue;

        internal static bool Get(string key, bool defaultValue) => bool.TryParse(Get(key, null), out bool value) ? value : defaultValue;

        internal static T Get<T>(string key, T defaultValue) where T : struct =>
            Enum.TryParse(Get(key, null), true, out T value) ? value : defaultValue;

        internal static void Set(string key, object value) => Locked(() =>
            WriteLines("subsystem.txt", ReadLines("subsystem.txt")
                .Where(l => !l.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                .Concat(new[] { key + "=" + value })));

        /// <summary>Removes a key, so that it reads as its default again.</summary>
        internal static void Unset(string key) => Locked(() =>
            WriteLines("subsystem.txt", ReadLines("subsystem.txt").Where(l => !l.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))));

        internal static SubsystemState State
        {
            get => Get("State", SubsystemState.STOPPED);
            set => Set("State", value);
        }

        /// <summary>The RTSS processors: the ones that follow the Windows processors.</summary>
        internal static ulong RtssMask
        {
            get
            {
                uint first = Get("WindowsProcessors", 1u);
                uint count = Get("RtssProcessorsActual", Get("RtssProcessorsRequested", 1u));
                ulong mask = 0;
                for (uint i = first; i < first + count && i < 64; i++)
                    mask |= 1UL << (int)i;
                return mask;
            }
        }

        #endregion

        #region processes.txt

        internal class RtssProcess
        {
            public int Pid;
            public string Image;
            public ulong Affinity;
            public uint Ideal;
            public int ExitCode = STILL_ACTIVE;
            public uint Flags;
            public int HostPid;

            public bool Running => ExitCode == STILL_ACTIVE;

            public static RtssProcess Parse(string line)
            {
                string[] f = line.Split('|');
                var p = new RtssProcess { Pid = int.Parse(f[0].Trim()), Image = f.Length > 1 ? f[1].Trim() : "" };
                if (f.Length > 2) ulong.TryParse(f[2], out p.Affinity);
                if (f.Length > 3) uint.TryParse(f[3], out p.Ideal);
                if (f.Length > 4) int.TryParse(f[4], out p.ExitCode);
                if (f.Length > 5) uint.TryParse(f[5], out p.Flags);
                if (f.Length > 6) int.TryParse(f[6], out p.HostPid);
                if (p.Running && p.HostPid != 0 && !HostAlive(p.HostPid))
                    p.ExitCode = 0; // its program has ended on its own
                return p;
            }

            internal static bool HostAlive(int pid)
            {
                try
                {
                    string stat = "/proc/" + pid + "/stat"; // an ended program not yet reaped still has a pid
                    if (File.Exists(stat) && File.ReadAllText(stat).Split(')').Last().Trim().StartsWith("Z"))
                        return false;
                    return !Process.GetProcessById(pid).HasExited;
                }
                catch (Exception) { return false; }
            }

            public override string ToString() => string.Join("|", Pid, Image, Affinity, Ideal, ExitCode, Flags, HostPid);
        }

        internal static List<RtssProcess> Processes() => ReadLines("processes.txt").Select(RtssProcess.Parse).ToList();

        internal static void SaveProcesses(IEnumerable<RtssProcess> processes) => WriteLines("processes.txt", processes.Select(p => p.ToString()));

        internal static RtssProcess FindRunning(int pid) => Processes().FirstOrDefault(p => p.Pid == pid && p.Running);

        /// <summary>Records a new RTSS process; an image named in launch.txt also starts its program.</summary>
        internal static RtssProcess StartProcess(string image, string arguments, ulong affinity, uint ideal) => Locked(() =>
        {
            List<RtssProcess> table = Processes();
            var process = new RtssProcess
            {
                Pid = table.Count == 0 ? 1 : table.Max(p => p.Pid) + 1,
                Image = image,
                Affinity = affinity != 0 ? affinity : RtssMask,
                Ideal = ideal
            };
            string program = ReadLines("launch.txt").Select(l => l.Split(new[] { '=' }, 2))
                .Where(kv => kv.Length == 2 && string.Equals(kv[0].Trim(), Path.GetFileName(image), StringComparison.OrdinalIgnoreCase))
                .Select(kv => kv[1].Trim()).FirstOrDefault();
            if (program != null)
            {
                string[] command = program.Split(new[] { ' ' }, 2);
                // An RTSS process has no console: it does not hold the starter's standard handles open.
                var info = new ProcessStartInfo(command[0], ((command.Length > 1 ? command[1] : "") + " " + arguments).Trim())
                    { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                info.EnvironmentVariables["RTX64_STANDIN_DIR"] = Folder;
                info.EnvironmentVariables["RTX64_STANDIN_PID"] = process.Pid.ToString();
                Process host = Process.Start(info);
                host.OutputDataReceived += (s, e) => { };
                host.ErrorDataReceived += (s, e) => { };
                host.BeginOutputReadLine();
                host.BeginErrorReadLine();
                process.HostPid = host.Id;
            }
            table.Add(process);
            SaveProcesses(table);
            Post(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_PROCESS_STARTED, process.Pid);
            return process;
        });

        /// <summary>Ends a running RTSS process with the given exit code; false if it does not run.</summary>
        internal static bool EndProcess(int pid, int exitCode) => Locked(() =>
        {
            List<RtssProcess> table = Processes();
            RtssProcess process = table.FirstOrDefault(p => p.Pid == pid && p.Running);
            if (process == null)
                return false;
            process.ExitCode = exitCode;
            if (process.HostPid != 0)
            {
                try
                {
                    Process host = Process.GetProcessById(process.HostPid);
                    host.Kill();
                    host.WaitForExit(2000); // the objects it held are free once it has gone
                }
                catch (Exception) { }
            }
            SaveProcesses(table);
            Post(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_PROCESS_TERMINATED, pid);
            return true;
        });

        /// <summary>Records that this process, the program of the RTSS process pid, ends with the exit code.</summary>
        private static void EndedOnItsOwn(int pid, int exitCode) => Locked(() =>
        {
            List<RtssProcess> table = Processes();
            RtssProcess process = table.FirstOrDefault(p => p.Pid == pid && p.Running && p.HostPid == Process.GetCurrentProcess().Id);
            if (process == null)
                return;
            process.ExitCode = exitCode;
            SaveProcesses(table);
            Post(RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_PROCESS_TERMINATED, pid);
        });

        #endregion

        #region proxies.txt

        private static readonly HashSet<string> HeldIn = new HashSet<string>();

        /// <summary>
        /// Records this process, once a state folder, among the Windows processes that hold the subsystem's objects; an
        /// RTSS process is none of them.
        /// </summary>
        internal static void HoldObjects()
        {
            string folder = Folder;
            lock (HeldIn)
            {
                if (RtssPid != 0 || !HeldIn.Add(folder))
                    return;
            }
            string self = Process.GetCurrentProcess().Id.ToString();
            Locked(() => WriteLines("proxies.txt", Proxies().Select(pid => pid.ToString()).Concat(new[] { self })));
        }

        /// <summary>This process lets go of the subsystem's objects.</summary>
        internal static void ReleaseObjects()
        {
            lock (HeldIn)
                HeldIn.Remove(Folder);
            string self = Process.GetCurrentProcess().Id.ToString();
            Locked(() => WriteLines("proxies.txt", ReadLines("proxies.txt").Where(l => l.Trim() != self)));
        }

        /// <summary>The other running Windows processes that hold the subsystem's objects.</summary>
        internal static int[] Proxies()
        {
            int self = Process.GetCurrentProcess().Id;
            return ReadLines("proxies.txt").Select(l => int.TryParse(l.Trim(), out int pid) ? pid : 0)
                .Where(pid => pid != 0 && pid != self && RtssProcess.HostAlive(pid)).Distinct().ToArray();
        }

        #endregion

        #region handles (process-local, as on the real system)

        private static readonly Dictionary<long, object> Handles = new Dictionary<long, object>();
        private static long _nextHandle = 0x100;

        internal static IntPtr NewHandle(object target)
        {
            lock (Handles)
            {
                _nextHandle += 4;
                Handles[_nextHandle] = target;
                return new IntPtr(_nextHandle);
            }
        }

        internal static object Target(IntPtr handle)
        {
            lock (Handles)
                return Handles.TryGetValue(handle.ToInt64(), out object target) ? target : null;
        }

        internal static bool CloseHandle(IntPtr handle)
        {
            lock (Handles)
                return Handles.Remove(handle.ToInt64()) || Fail(6 /* ERROR_INVALID_HANDLE */);
        }

        #endregion

        #region native structures kept as their bytes

        /// <summary>Copies the stored structure into the buffer; an unconfigured structure reads as zeros.</summary>
        internal static void Load(string name, IntPtr buffer, int size)
        {
            byte[] bytes = new byte[size];
            string path = PathOf(name);
            if (File.Exists(path))
            {
                byte[] stored = File.ReadAllBytes(path);
                Array.Copy(stored, bytes, Math.Min(size, stored.Length));
            }
            Marshal.Copy(bytes, 0, buffer, size);
        }

        internal static void Save(string name, IntPtr buffer, int size)
        {
            byte[] bytes = new byte[size];
            Marshal.Copy(buffer, bytes, 0, size);
            File.WriteAllBytes(PathOf(name), bytes);
        }

        #endregion
    }
}
