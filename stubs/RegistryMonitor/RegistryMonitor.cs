// Stands in for the RegistryMonitor library (a registry-change watcher that is not served here): the class the
// real-time subsystem's control panel and the runtime settings watch their keys with.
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
    /// changes (the key is compared with its last snapshot twice a second); a failed read raises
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

        string Snapshot()
        {
            var text = new StringBuilder();
            using (var root = RegistryKey.OpenBaseKey(_hive, RegistryView.Registry64))
            using (var key = root.OpenSubKey(_subKey))
            {
                Append(key, text);
            }
            return text.ToString();
        }

        static void Append(RegistryKey key, StringBuilder text)
        {
            if (key == null)
            {
                return;
            }
            foreach (var name in key.GetValueNames())
            {
                var value = key.GetValue(name);
                text.Append(name).Append('=').Append(value is Array array ? string.Join(",", array.Cast<object>()) : value).Append('\n');
            }
            foreach (var name in key.GetSubKeyNames())
            {
                text.Append('[').Append(name).Append("]\n");
                using (var sub = key.OpenSubKey(name))
                {
                    Append(sub, text);
                }
            }
        }
    }
}
