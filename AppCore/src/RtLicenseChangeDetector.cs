using System;
using System.Collections.Generic;
using System.IO;

namespace RennoLix.KINGSTAR.AppCore 
{
    /// <summary>
    /// It starts to watch the file changes around %ProgramData%/RennoLix after calling StartDetecting().
    /// We cannot tell if the changes above are caused by us or something else in RennoLix. We solved this
    /// issue by registering the change time each time our code changes the licenses.
    /// </summary>
    public class RtLicenseChangeDetector : IRtLicenseChangeDetector
    {
        readonly FileSystemWatcher _watcher;

        /// <summary>
        /// Holds one timestamp per file event. Nothing here dequeues it.
        /// </summary>
        public Queue<DateTime> LicenseChanges { get; } = new Queue<DateTime>();

        public RtLicenseChangeDetector()
        {
            // Watches the top level of %ProgramData%\RennoLix only. Setting Path throws if that
            // folder does not exist, and no events are raised until StartDetecting.
            _watcher = new FileSystemWatcher()
            {
                Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RennoLix"),

                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName,
            };
        }

        public void StartDetecting()
        {
            // Handlers are added on every call, so a second call records each event twice. A
            // single file save can raise several events.
            _watcher.Changed += (s, e) => LicenseChanges.Enqueue(DateTime.Now);
            _watcher.Created += (s, e) => LicenseChanges.Enqueue(DateTime.Now);
            _watcher.Deleted += (s, e) => LicenseChanges.Enqueue(DateTime.Now);
            _watcher.Renamed += (s, e) => LicenseChanges.Enqueue(DateTime.Now);
            _watcher.EnableRaisingEvents = true;
        }
    }
}
