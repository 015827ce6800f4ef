// Stands in for the RegistryMonitor library (a registry-change watcher that is not served here): the class the
// real-time subsystem's control panel and the runtime settings watch their keys with. Under Mono a key is a folder
// of the registry's store (HKLM in MONO_REGISTRY_PATH, else /etc/mono/registry; the other hives in ~/.mono/registry),
// its values in values.xml; the watch reads those files, since a thread that opens and closes a key while another
// thread of the process writes it can make that write be lost.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace RegistryMonitor
{
    /// <summary>
    /// Watches a registry key with its values and subkeys and raises RegChanged when any of them
    /// changes (the key's folder is compared with its last snapshot twice a second); a failed read raises
    /// Error and the watch goes on.
    /// </summary>
    public class RegistryMonitor : IDisposable
    {
        readonly RegistryHive _hive;
        readonly string _subKey;
        readonly ManualResetEvent _stop = new ManualResetEvent(false);
        Thread _thread;

        public event EventHandler RegChanged;
        public event ErrorEventHandler Error;

        public RegistryMonitor(RegistryHive hive, string subKey)
        {
            _hive = hive;
            _subKey = subKey;
        }

        /// <summary>Takes a full name such as HKEY_LOCAL_MACHINE\SOFTWARE\X.</summary>
        public RegistryMonitor(string name)
        {
            var split = name.IndexOf('\\');
            var hiveName = (split < 0 ? name : name.Substring(0, split)).ToUpperInvariant();
            _subKey = split < 0 ? string.Empty : name.Substring(split + 1);
            switch (hiveName)
            {
                case "HKEY_LOCAL_MACHINE": case "HKLM": _hive = RegistryHive.LocalMachine; break;
                case "HKEY_CURRENT_USER": case "HKCU": _hive = RegistryHive.CurrentUser; break;
                case "HKEY_CLASSES_ROOT": case "HKCR": _hive = RegistryHive.ClassesRoot; break;
                case "HKEY_USERS": case "HKU": _hive = RegistryHive.Users; break;
                case "HKEY_CURRENT_CONFIG": _hive = RegistryHive.CurrentConfig; break;
                default: throw new ArgumentException("Unknown registry hive in '" + name + "'.", nameof(name));
            }
        }

        public void Start()
        {
            if (_thread != null)
            {
                return;
            }
            _stop.Reset();
            _thread = new Thread(Watch) { IsBackground = true, Name = "RegistryMonitor " + _subKey };
            _thread.Start();
        }

        public void Stop()
        {
            _stop.Set();
            _thread?.Join();
            _thread = null;
        }

        public void Dispose()
        {
            Stop();
            _stop.Dispose();
        }

        void Watch()
        {
            string last = null;
            do
            {
                try
                {
                    var now = Snapshot();
                    if (last != null && now != last)
                    {
                        RegChanged?.Invoke(this, EventArgs.Empty);
                    }
                    last = now;
                }
                catch (Exception ex)
                {
                    Error?.Invoke(this, new ErrorEventArgs(ex));
                }
            } while (!_stop.WaitOne(500));
        }

        /// <summary>The key's folder in the registry's store, where Mono keeps each key name in lower case.</summary>
        string Folder()
        {
            var store = _hive == RegistryHive.LocalMachine
                ? Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? "/etc/mono/registry"
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "registry");
            return Path.Combine(store, _hive.ToString(), _subKey.Replace('\\', '/').ToLowerInvariant());
        }

        /// <summary>The values and the subkeys, with theirs, of the key's folder; none when the key does not exist.</summary>
        string Snapshot()
        {
            var text = new StringBuilder();
            var folder = Folder();
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "values.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    text.Append('[').Append(file.Substring(folder.Length)).Append("]\n").Append(File.ReadAllText(file));
                }
                foreach (var sub in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal))
                {
                    text.Append('[').Append(sub.Substring(folder.Length)).Append("]\n");
                }
            }
            return text.ToString();
        }
    }
}
