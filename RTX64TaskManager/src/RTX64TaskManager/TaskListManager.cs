/*
 * Keeps the task manager's process list, per-core counters and scheduled-task view in step with
 * the real-time subsystem. A TMProcess raises process and CPU data events. Each process snapshot
 * is filtered and turned into ProcessInfo objects on a BackgroundWorker, then merged into the
 * shared observable collection on the dispatcher. A message-bus loop watches subsystem and
 * property-change events: a subsystem start begins gathering, and scheduled-process changes stamp
 * LastScheduledTaskFire. A polling worker compares that stamp with LastScheduledTaskUpdate every
 * two seconds and asks the main window to rebuild scheduled tasks. Termination, scheduling and
 * control-panel navigation also run on workers and return results to the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using RTX64MessageBusManaged;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.Utility;
using RTX64TaskManager.Properties;

namespace RTX64TaskManager
{
    /// <summary>
    /// Must be built through the constructor that takes a progress element, since the parameterless
    /// one is private; that constructor starts all background activity, and Dispose stops the
    /// polling worker and the TMProcess.
    /// </summary>
    public class TaskListManager : INotifyPropertyChanged, IDisposable
    {
        internal class ProgressObject
        {
            public ProgressObject() { }
        }
        /// <summary>
        /// Carries the output list into the add worker; DoWork fills the list and returns the same
        /// object as its result, and the completion handler checks that result's type before
        /// merging.
        /// </summary>
        private sealed class AddProcessesToProcessInfoCollectionAsyncWorkerData
        {
            public List<ProcessInfo> ProcessInfoList { get; }
            public AddProcessesToProcessInfoCollectionAsyncWorkerData(List<ProcessInfo> processes)
            {
                ProcessInfoList = processes;
            }
        }
        /// <summary>
        /// ProcessesToRemove is the request. ProcessesActualRemove is filled on the worker only
        /// with entries confirmed gone, and only those leave the collection.
        /// </summary>
        private sealed class TerminateProcessWorkerData
        {
            public List<ProcessInfo> ProcessesToRemove { get; }
            public List<ProcessInfo> ProcessesActualRemove { get; }
            public TerminateProcessWorkerData(List<ProcessInfo> processesToRemove)
            {
                ProcessesToRemove = processesToRemove;
                ProcessesActualRemove = new List<ProcessInfo>();
            }
        }
        /// <summary>
        /// Raised with Interlocked.Increment because the add and remove paths can be entered from
        /// event handlers on different threads.
        /// </summary>
        private int _removeCount;
        private int _addCount;

        private static RennoLix.RTX64.Control.Subsystem _controlSubSystem;
        private static RennoLix.RTX64.Config.Subsystem _contfigSubSystem;

        /// <summary>
        /// Static stop flag for the message-bus loop in AddProcessHandlers; the loop checks it once
        /// per received message.
        /// </summary>
        internal static bool ProcessHandlersThreadDone = false;
        /// <summary>
        /// One list per core index of recent CPU load percentages, newest first, grown on demand by
        /// the CPU data handler.
        /// </summary>
        public static List<List<double>> Buckets = new List<List<double>>();
        /// <summary>
        /// Evaluated during type initialization, so reading it creates the config subsystem through
        /// the lazy ConfigSubsystem getter; HandleSubsystemStartedAsync recomputes it once the
        /// subsystem reports it has started.
        /// </summary>
        private static uint _totalCores = ConfigSubsystem.WindowsProcessors + ConfigSubsystem.RtssProcessorsActual;

        /// <summary>
        /// The two-second polling worker that turns LastScheduledTaskFire changes into
        /// scheduled-task rebuilds; its handlers are attached only after initial loading completes.
        /// </summary>
        public BackgroundWorker ListProcessor
        {
            get { return _listProcessor; }
            set
            {

                _listProcessor = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Time the polling worker last requested a rebuild; compared against LastScheduledTaskFire
        /// to decide whether another is due.
        /// </summary>
        public DateTime LastScheduledTaskUpdate
        {
            get { return _lastScheduledTaskUpdate; }
            set { _lastScheduledTaskUpdate = value; 
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stamped whenever a scheduled-process change is seen on the message bus, and once after
        /// initial loading, so that a rebuild follows within the next poll.
        /// </summary>
        public DateTime LastScheduledTaskFire
        {
            get { return _lastScheduledTaskFire; }
            set
            {
                _lastScheduledTaskFire = value; 
                OnPropertyChanged();
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the parameter with the calling member's name, so each setter
        /// raises PropertyChanged under its own property name.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string processName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(processName));
        }

        // Properties
        public ProcessInfoObservableCollection ProcessInfoListCollection { get; set; }
        public ConfigScheduledProcessObservableCollection ScheduledProcessCollection { get; set; }
        /// <summary>
        /// Both stamps start at MinValue, so the polling worker sees no pending change until
        /// LastScheduledTaskFire is first set.
        /// </summary>
        private DateTime _lastScheduledTaskUpdate = DateTime.MinValue;
        private DateTime _lastScheduledTaskFire = DateTime.MinValue;

        /// <summary>
        /// Cancellation support lets RemoveProcessWatchersAsync stop the polling loop; progress
        /// reporting carries the rebuild request back to the thread that started it.
        /// </summary>
        private BackgroundWorker _listProcessor =
            new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

        /// <summary>
        /// Full paths of the subsystem's own RTSS processes, which the add worker drops from every
        /// snapshot. If RTX64Dir is unset, the path stays relative to the current directory.
        /// </summary>
        private readonly string _rtTMAgentName = Path.Combine(Environment.GetEnvironmentVariable("RTX64Dir") ?? "", "bin\\RTX64TMAgent.rtss");
        private readonly string _rtTcpipStackName = Path.Combine(Environment.GetEnvironmentVariable("RTX64Dir") ?? "", "bin\\RtTCPIP.rtss");

        /// <summary>
        /// The NAL path falls back from RTX64NALDIR to RTX64DIR and then to C:\temp; Windows
        /// environment variable names ignore case.
        /// </summary>
        private readonly string _nalName =
            Path.Combine(
                Environment.GetEnvironmentVariable("RTX64NALDIR") ?? Environment.GetEnvironmentVariable("RTX64DIR") ?? "C:\\temp",
                "bin\\RTX64NAL.rtss");

        /// <summary>
        /// Serializes snapshot filtering in the add worker with removals. Removals take
        /// ProcessInfoCollectionLock first and this lock second.
        /// </summary>
        private readonly object _processListLock = new object();
        /// <summary>
        /// Set by TmProcessThread on the dispatcher; each call there replaces it with a new
        /// instance.
        /// </summary>
        internal TMProcess TmProcess;
        /// <summary>
        /// Named system mutex that GoToControlPanelPage probes to learn whether a control panel
        /// instance is already holding it.
        /// </summary>
        private const string ControlPanelMutextName = "RTX64ControlPanelMutex";

        /// <summary>
        /// Both subsystem objects are created on first access and reused afterwards.
        /// </summary>
        public static RennoLix.RTX64.Control.Subsystem ControlSubsystem => _controlSubSystem ?? (_controlSubSystem = new RennoLix.RTX64.Control.Subsystem());
        public static RennoLix.RTX64.Config.Subsystem ConfigSubsystem => _contfigSubSystem ?? (_contfigSubSystem = new RennoLix.RTX64.Config.Subsystem());

        /// <summary>
        /// Default Constructor
        /// </summary>
        private TaskListManager()
        {
            // Both collections exist before any worker runs, so the merge and removal paths never
            // meet a null collection.
            ProcessInfoListCollection = new ProcessInfoObservableCollection();
            ScheduledProcessCollection = new ConfigScheduledProcessObservableCollection();
        }

        /// <summary>
        /// Runs on the thread that started ListProcessor, the dispatcher here, so
        /// RebuildScheduledTasks can touch the UI.
        /// </summary>
        private void ListProcessor_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            switch (e.ProgressPercentage)
            {
                case 0:
                    break;
                case 1:
                    MainWindow.RebuildScheduledTasks();
                    break;
                default:
                    // Only 0 and 1 are valid; any other reported percentage throws on the
                    // dispatcher thread.
                    throw new Exception("Invalid argument");
            }
        }

        /// <summary>
        /// Polls LastScheduledTaskFire, which the message-bus loop stamps, and coalesces bursts of
        /// changes into one rebuild request. When the loop ends after cancellation, the using block
        /// disposes the worker.
        /// </summary>
        private void ListProcessor_DoWork(object sender, DoWorkEventArgs e)
        {
            using (var worker = sender as BackgroundWorker)
            {
                // Cancellation is checked once per two-second cycle, so the loop exits up to about
                // two seconds after CancelAsync.
                while (worker != null && !worker.CancellationPending)
                {
                    Thread.Sleep(2000);
                    var now = DateTime.Now;
                    // changeInterval is how far the last fire is ahead of the last update; zero or
                    // negative means nothing new has happened.
                    var changeInterval = LastScheduledTaskFire - LastScheduledTaskUpdate;
                    var diffInterval = now - LastScheduledTaskUpdate;
                    // Rebuilds when the fire is at least two seconds newer, or when any newer fire
                    // has waited two seconds. Example: update at 10:00:00, fire at 10:00:01 gives
                    // changeInterval 1000 ms; at the 10:00:02 poll diffInterval is 2000 ms, so
                    // progress 1 is reported.
                    if (changeInterval.TotalMilliseconds >= 2000 || (changeInterval.TotalMilliseconds > 0 && diffInterval.TotalMilliseconds >= 2000))
                    {
                        // Moving the update stamp to now makes changeInterval negative until the
                        // next fire, which stops repeated rebuilds.
                        LastScheduledTaskUpdate = now;
                        worker.ReportProgress(1, null);
                    }
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="progress">Progress bar to display while the list is being initialized</param>
        public TaskListManager(UIElement progress) : this()
        {
            // Initialize asynchronously first
            InitializeProcessListAsync(progress);
        }

        /// <summary>
        /// Initialize the process lists asynchronously
        /// </summary>
        private void InitializeProcessListAsync(UIElement progress)
        {
            /* Need to asynchronously register process data handler because this will go in a loop until
             * data is ready, and we must not block here */
            progress.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs inside the dispatcher callback, so the worker below captures the dispatcher
                // and its ProgressChanged and RunWorkerCompleted handlers run on the UI thread.
                using (new Logging.Trace(progress))
                {
                    var worker = new BackgroundWorker();
                    worker.WorkerReportsProgress = true;

                    progress.Visibility = Visibility.Visible;


                    // Progress is applied only when the reported user state is a ProgressBar;
                    // anything else is ignored.
                    worker.ProgressChanged += (sender, args) =>
                    {
                        if (!(args.UserState is ProgressBar bar))
                        {
                            return;
                        }
                        bar.Value = args.ProgressPercentage;
                    };

                    // Runs on a pool thread, so the first access to ControlSubsystem and its State
                    // does not block the dispatcher.
                    worker.DoWork += (sender, args) =>
                    {
                        // Hit the Subsystem property to make sure it is initialized
                        var initSubsystem = ControlSubsystem.State;
                        args.Result = new ArrayList { new List<TMInternal.TM_PROCESS>() };
                    };

                    // Runs on the dispatcher after DoWork: it hides the progress element, starts
                    // the polling worker and, if the result fits, loads the initial process list.
                    worker.RunWorkerCompleted += (sender, args) =>
                    {
                        progress.Visibility = Visibility.Hidden;
                        var list = args.Result as ArrayList;

                        // Handlers are attached here and not in the constructor, so scheduled-task
                        // polling begins only after initial loading has finished.
                        ListProcessor.DoWork += ListProcessor_DoWork;
                        ListProcessor.ProgressChanged += ListProcessor_ProgressChanged;
                        ListProcessor.RunWorkerAsync();

                        // Stamping the fire time while the update stamp is still MinValue makes
                        // changeInterval huge, so the first poll two seconds later requests a
                        // rebuild.
                        LastScheduledTaskFire = DateTime.Now;


                        // Processing of the initial list and the rebuild below happen only when
                        // the result is an ArrayList of exactly two entries.
                        if (list == null || list.Count != 2)
                        {
                            return;
                        }

                        AddProcessesToProcessInfoCollectionAsync(list[0] as List<TMInternal.TM_PROCESS>);

                        MainWindow.RebuildScheduledTasks();
                    };

                    // AddProcessHandlers is async void and returns at its first await, so the
                    // message-bus loop is started without blocking this dispatcher callback.
                    AddProcessHandlers();
                    worker.RunWorkerAsync();
                }
            }));
        }


        /// <summary>
        /// Removes entries by process id from the shared collection. The worker only gathers ids
        /// from both lists; the removal itself happens on the dispatcher under both locks. Either
        /// list may be null or empty.
        /// </summary>
        private void RemoveProcessesFromProcessInfoCollectionAsync(ICollection<ulong> windowsProcessList = null,
            ICollection<ulong> rtProcessList = null)
        {
            using (new Logging.Trace(windowsProcessList, rtProcessList))
            {
                var processIdsToRemove = new List<ulong>();

                // Counted atomically alongside _addCount, since calls may arrive from several
                // threads.
                Interlocked.Increment(ref _removeCount);

                using (var worker = new BackgroundWorker())
                {
                    // Both lists are merged into one id list; null or empty lists add nothing.
                    worker.DoWork += (sender, args) =>
                    {
                        if (windowsProcessList != null && windowsProcessList.Count > 0)
                            processIdsToRemove.AddRange(windowsProcessList);
                        if (rtProcessList != null && rtProcessList.Count > 0)
                            processIdsToRemove.AddRange(rtProcessList);
                    };

                    worker.RunWorkerCompleted += (sender, args) =>
                    {
                        // The completion handler hands the removal to the application dispatcher
                        // so the observable collection changes on the UI thread.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Lock order is collection lock first, then _processListLock; the add
                            // worker takes only the inner lock, so the two paths cannot wait on
                            // each other in reverse order.
                            lock (ProcessInfoObservableCollection.ProcessInfoCollectionLock)
                            {
                                lock (_processListLock)
                                {
                                    // An empty collection has nothing to remove, so the whole
                                    // batch is skipped.
                                    if (ProcessInfoListCollection.ProcessInfoCollection.Count <= 0)
                                    {
                                        return;
                                    }

                                    foreach (var processId in processIdsToRemove)
                                    {
                                        try
                                        {
                                            // Single throws unless exactly one entry matches. With
                                            // id 0 the processId < 1 test matches every entry, so
                                            // it succeeds only when the collection holds one item.
                                            // Throws are logged by the catch below and the loop
                                            // goes on to the next id.
                                            var foundProcessInfo =
                                                ProcessInfoListCollection.ProcessInfoCollection.Where(
                                                    processInfo => processInfo.ProcessId == processId || processId < 1).Single();
                                            if (foundProcessInfo == null)
                                            {
                                                continue;
                                            }

                                            Logging.Log.Instance.WriteFormat("Remove {0} from ProcessCollection",
                                                foundProcessInfo);
                                            ProcessInfoListCollection.ProcessInfoCollection.Remove(foundProcessInfo);
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed lookup or removal is logged and skipped so
                                            // the remaining ids are still processed.
                                            Logging.Log.Instance.Write(ex, @"Exception");
                                        }
                                    }
                                }
                            }
                        }));
                    };

                    worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Reconciles the displayed collection with a fresh snapshot, keyed by ProcessId and, for
        /// threads, by Tid. Example: displayed ids {1,2} and new ids {2,3} leave 2 updated in
        /// place, 1 removed and 3 added. Updating existing objects in place keeps their identity in
        /// the UI instead of replacing every row.
        /// </summary>
        private static void MergeProcessInfos(ProcessInfoObservableCollection guiList, List<ProcessInfo> newProcessList)
        {
            var processInfoToRemove = new List<ProcessInfo>();
            // Removals are only recorded while iterating, because changing a collection inside its
            // own foreach throws InvalidOperationException.
            foreach (var guiProcess in guiList.ProcessInfoCollection)
            {
                // Linear search per displayed process, so a merge costs the product of both list
                // sizes.
                var foundprocess = newProcessList.FirstOrDefault(processInfo => (guiProcess.ProcessId == processInfo.ProcessId));
                if (foundprocess != null)
                {
                    guiProcess.IdealProcessor = foundprocess.IdealProcessor;
                    guiProcess.ProcessId = foundprocess.ProcessId;
                    guiProcess.Affinity = foundprocess.Affinity;
                    guiProcess.Process = foundprocess.Process;
                    guiProcess.AutoVisibility = foundprocess.AutoVisibility;

                    guiProcess.Cpu = foundprocess.Cpu;
                    guiProcess.HandleCount = foundprocess.HandleCount;

                    // Threads are reconciled like processes: matched threads get new values,
                    // missing ones are removed after the loop, and new ones are appended.
                    var threadInfoToRemove = new List<ProcessThreadInfo>();

                    foreach (var guiProcessThreadInfo in guiProcess.ProcessThreadInformation)
                    {
                        var foundThreadInfo = foundprocess.ProcessThreadInformation.FirstOrDefault(
                            newThreadInfo => guiProcessThreadInfo.Tid == newThreadInfo.Tid);
                        if (foundThreadInfo != null)
                        {
                            guiProcessThreadInfo.Cpu = foundThreadInfo.Cpu;
                            guiProcessThreadInfo.Tid = foundThreadInfo.Tid;
                            guiProcessThreadInfo.Affinity = foundThreadInfo.Affinity;
                            guiProcessThreadInfo.ThreadStatus = foundThreadInfo.ThreadStatus;
                        }
                        else
                        {
                            threadInfoToRemove.Add(guiProcessThreadInfo);
                        }
                    }

                    // Collects snapshot threads whose Tid is not yet shown. This is computed
                    // before the removals below and only compares Tids, so the order has no effect
                    // on the result.
                    var newThreadInfoToAdd =
                        foundprocess.ProcessThreadInformation.Select(
                            newThreadInfo => new { newThreadInfo, foundThreadInfo = guiProcess.ProcessThreadInformation.FirstOrDefault(guiProcessThreadInfo => newThreadInfo.Tid == guiProcessThreadInfo.Tid) })
                            .Where(@t => @t.foundThreadInfo == null)
                            .Select(@t => @t.newThreadInfo)
                            .ToList();

                    // Applied after the thread loop has finished, for the same reason processes
                    // are removed after their loop.
                    foreach (var processThreadInfo in threadInfoToRemove)
                    {
                        guiProcess.ProcessThreadInformation.Remove(processThreadInfo);
                    }

                    foreach (var processInfo in newThreadInfoToAdd)
                    {
                        guiProcess.ProcessThreadInformation.Add(processInfo);
                    }
                }
                else
                {
                    // A displayed process absent from the snapshot has ended or been filtered out,
                    // so it leaves the collection.
                    processInfoToRemove.Add(guiProcess);
                }
            }

            // New processes are found against the collection before removals, which only drop ids
            // that are not in the snapshot, so the result is the same.
            var processInfoToAdd =
                    newProcessList.Select(
                        processInfo => new { processInfo, foundprocess = guiList.ProcessInfoCollection.FirstOrDefault(guiProcess => processInfo.ProcessId == guiProcess.ProcessId) })
                        .Where(@t => @t.foundprocess == null)
                        .Select(@t => @t.processInfo)
                        .ToList();

            // Removal comes before addition, so the final collection holds exactly the snapshot's
            // ids.
            foreach (var processInfo in processInfoToRemove)
            {
                guiList.ProcessInfoCollection.Remove(processInfo);
            }

            foreach (var processInfo in processInfoToAdd)
            {
                guiList.ProcessInfoCollection.Add(processInfo);
            }
        }

        /// <summary>
        /// Converts a TM_PROCESS snapshot into ProcessInfo objects on a worker thread, then merges
        /// it into the collection and refreshes the per-core counters on the dispatcher. A null or
        /// empty list yields an empty result, and the merge then empties the collection.
        /// </summary>
        private void AddProcessesToProcessInfoCollectionAsync(ICollection<TMInternal.TM_PROCESS> processList = null)
        {
            using (new Logging.Trace(processList))
            {
                Interlocked.Increment(ref _addCount);

                var list = new List<ProcessInfo>();
                var workerData = new AddProcessesToProcessInfoCollectionAsyncWorkerData(list);

                // Disposing the worker when the using block ends does not stop the queued work;
                // its handlers still run.
                using (var worker = new BackgroundWorker() { WorkerReportsProgress = true })
                {
                    worker.DoWork += (sender, args) =>
                    {
                        // The argument is always the workerData passed to RunWorkerAsync below;
                        // the type check only guards against another argument.
                        if (!(args.Argument is AddProcessesToProcessInfoCollectionAsyncWorkerData data))
                        {
                            return;
                        }

                        // Held while the snapshot is filtered and converted, so it cannot overlap
                        // a removal pass on the dispatcher.
                        lock (_processListLock)
                        {
                            if (processList != null && processList.Count > 0)
                            {
                                // The task manager's own process is dropped from the list, along
                                // with the subsystem's internal RTSS processes matched by path.
                                var thisAppsProcessId = Process.GetCurrentProcess().Id;
                                var thisApp =
                                    processList.Where(info => info.NtProcessId == thisAppsProcessId);
                                // Paths are compared ignoring case against the three full paths
                                // built from the environment variables.
                                var internalRt = processList
                                            .Where(info => info != null &&
                                                            ( String.Compare(info.ProcessPath, _rtTcpipStackName, StringComparison.CurrentCultureIgnoreCase) == 0
                                                            || String.Compare(info.ProcessPath, _nalName, StringComparison.CurrentCultureIgnoreCase) == 0
                                                            || String.Compare(info.ProcessPath, _rtTMAgentName, StringComparison.CurrentCultureIgnoreCase) == 0) );

                                // Both lazy queries are run into attached before any Remove call,
                                // so the source is never changed while it is being enumerated.
                                // Only the first entry matching this process id is taken.
                                var attached = thisApp.Take(1).ToList();
                                attached.AddRange(internalRt);

                                // Removes from the caller's collection itself, so the snapshot
                                // object passed in is changed.
                                foreach (var item in attached)
                                    processList.Remove(item);

                                if (processList.Count > 0)
                                {
                                    try
                                    {
                                        // ProcessInfo objects are built in parallel; only those
                                        // reporting Initialized are kept, so entries that could
                                        // not be read are left out.
                                        list.AddRange(processList.AsParallel().Select(process => new ProcessInfo(process)).Where(processInfo => processInfo.Initialized));
                                    }
                                    catch (Exception)
                                    {
                                        // Any failure discards the whole batch rather than merging
                                        // a partial list; the merge then removes every displayed
                                        // process.
                                        list.Clear();
                                    }
                                }
                            }
                        }

                        // The result is the same object as workerData, so the completion handler
                        // reads the list through the captured workerData.
                        args.Result = data;
                    };

                    worker.RunWorkerCompleted += (sender, args) =>
                    {
                        // Merging and the counter update run on the application dispatcher because
                        // they change UI-bound data and MainWindow properties.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // A faulted DoWork leaves no matching result, so nothing is merged.
                            if (!(args.Result is AddProcessesToProcessInfoCollectionAsyncWorkerData))
                                return;

                            var processInfoList = workerData.ProcessInfoList;
                            // Merged before taking ProcessInfoCollectionLock; the counters below
                            // are computed from the new snapshot, not from the merged collection.
                            MergeProcessInfos(ProcessInfoListCollection, processInfoList);

                            lock (ProcessInfoObservableCollection.ProcessInfoCollectionLock)
                            {
                                // Per-core tallies indexed by core number. Each array has 64
                                // slots, so every index used below must be 0 to 63.
                                uint maxCore = 0;
                                int[] processors = new int[64];
                                int[] threads = new int[64];
                                int[] handles = new int[64];

                                foreach (var processInfo in processInfoList)
                                {
                                    // Each process is counted on one core. RTSS processes use
                                    // their ideal processor; others use their lowest thread
                                    // affinity value, and 63 stays when no thread has a lower one.
                                    // Example: threads with affinity 2 and 5 put the process on
                                    // core 2.
                                    int min = 63;
                                    if (processInfo.ProcessType == ProcessKind.Rtss)
                                    {
                                        min = (int)processInfo.IdealProcessor;
                                    }
                                    else
                                    {
                                        // Get the minimum processor that a thread has been scheduled onto.
                                        foreach (ProcessThreadInfo info in processInfo.ProcessThreadInformation)
                                        {
                                            if (info.Affinity < min)
                                                min = (int)info.Affinity;
                                        }
                                    }

                                    // Threads are counted on their own affinity value, which is
                                    // used directly as an index and must be 0 to 63. In the
                                    // example the thread counts of cores 2 and 5 each rise by one.
                                    foreach (ProcessThreadInfo info in processInfo.ProcessThreadInformation)
                                    {
                                        threads[info.Affinity]++;
                                    }

                                    processors[min]++;

                                    if (min > maxCore)
                                        maxCore = (uint)min;

                                    // All of a process's handles are added to the core it was
                                    // counted on, in the example core 2.
                                    handles[min] += (int)processInfo.HandleCount;
                                }

                                // Covers indexes 0 through _totalCores - 1, so _totalCores
                                // must stay at 64 or below. The counters are pushed to properties
                                // named Core{i}Processors, Core{i}Threads and Core{i}Handles
                                // through reflection. A property that MainWindow lacks is skipped.
                                for (int i = 0; i < _totalCores; ++i)
                                {
                                    // Values are passed as strings because the properties are set
                                    // by name through reflection.
                                    PropertyInfo prop = MainWindow.This.GetType().GetProperty(String.Format("Core{0}Processors", i));
                                    if (prop != null)
                                    {
                                        prop.SetValue(MainWindow.This, String.Format("{0}", processors[i]));
                                    }
                                    prop = MainWindow.This.GetType().GetProperty(String.Format("Core{0}Threads", i));
                                    if (prop != null)
                                    {
                                        prop.SetValue(MainWindow.This, String.Format("{0}", threads[i]));
                                    }
                                    prop = MainWindow.This.GetType().GetProperty(String.Format("Core{0}Handles", i));
                                    if (prop != null)
                                    {
                                        prop.SetValue(MainWindow.This, String.Format("{0}", handles[i]));
                                    }
                                }

                            }
                        }));
                    };

                    worker.RunWorkerAsync(workerData);
                }
            }
        }
        /// <summary>
        /// Holds the TMProcess list lock only while the add worker is queued; the filtering and
        /// conversion run later on a pool thread under _processListLock.
        /// </summary>
        private void TmProcessOnProcessDataReadyEvent(object sender, TMProcess.ProcessDataReadyEventArgs args)
        {
            lock (TMProcess.ProcessListLockObject)
            {
                AddProcessesToProcessInfoCollectionAsync(args.ProcessList);
            }
        }

        /// <summary>
        /// Despite its name it starts no thread: it queues TMProcess setup on the main window's
        /// dispatcher and returns at once.
        /// </summary>
        private void TmProcessThread()
        {
            MainWindow.This.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each call creates a new TMProcess and overwrites the field, and Dispose disposes
                // only the instance stored last.
                TmProcess = new TMProcess();
                // The handlers are attached before the agent starts and gathering begins, so any
                // event those calls raise finds them attached.
                TmProcess.ProcessDataReadyEvent += TmProcessOnProcessDataReadyEvent;
                TmProcess.CpuDataReadyEvent += TmProcessOnCpuDataReadyEvent;
                TmProcess.StartAgent();
                TmProcess.GatherProcessesAndThreads();
                TmProcess.GatherCpudInfo();
            }));
        }

        /// <summary>
        /// Writes each core's load to MainWindow through reflection, keeps a 60-entry history per
        /// core in Buckets, and feeds the core's Graph. Example: a load of 0.25 shows as a
        /// percentage string of 25 and stores 25 in the bucket.
        /// </summary>
        private static void TmProcessOnCpuDataReadyEvent(object o, TMProcess.CpuDataReadyEventArgs cpuDataReadyEventArgs)
        {
            // Runs up to _totalCores, so CpuLoad must hold at least that many entries or the index
            // throws.
            for (int i = 0; i < _totalCores; i++)
            {
                // Properties named Core{i}Cpu that MainWindow does not have are skipped.
                PropertyInfo prop = MainWindow.This.GetType().GetProperty(String.Format("Core{0}Cpu", i));
                if (prop != null)
                {
                    prop.SetValue(MainWindow.This,
                        String.Format("{0:P}",
                            cpuDataReadyEventArgs.CpuData.CpuLoad[i]));
                }
                //Currently this is an approximately 1 minute buffer of CPU task core load % values per core. The idea is extensible to any kind of data set as a per core specific resource.
                while (Buckets.Count < i + 1)
                    Buckets.Add(new List<double>());

                // Inserting at index 0 keeps the newest sample first; the trim below drops from
                // the end, so the oldest values go.
                Buckets[i].Insert(0, cpuDataReadyEventArgs.CpuData.CpuLoad[i] * 100);
                // Caps each bucket at 60 samples.
                while (Buckets[i].Count > 60)
                    Buckets[i].RemoveAt(Buckets[i].Count - 1);


                // Only cores that have an item in CpuListBox get their graph updated.
                if (MainWindow.This?.CpuListBox?.Items.Count > i)
                {
                    int j = i;

                    
                    // Invoke waits for the dispatcher, so the graph is updated before the next
                    // core is handled; j holds the index the callback uses.
                    MainWindow.This?.CpuListBox?.Dispatcher.Invoke(() =>
                    {
                        // Searches the item's Grid for the first Graph child and feeds it the
                        // scaled load; items of another shape are left unchanged.
                        if ((MainWindow.This.CpuListBox.Items[j] as ListBoxItem)?.Content is Grid curlist)
                        {
                            foreach (var child in curlist.Children)
                            {
                                if (child as Graph != null)
                                {
                                    ((Graph)child).TabulaData = cpuDataReadyEventArgs.CpuData.CpuLoad[j] * 100;
                                    break;
                                }
                            }
                        }
                    }
                    );
                }
            }
        }

        /*
         * Bring Existing RTX64 Control Panel to Front
         * Should applications attempt to launch a second instance of RTX64 Control Panel, that existing
         * instance will get the focus.
         */
        internal static void BringToFront(string title)
        {
            // Get a handle to an application window.
            IntPtr winHandle = NativeMethods.FindWindow(null, title);
            // No window with that title means nothing to bring forward, so it returns quietly.
            if (winHandle == IntPtr.Zero)
            {
                return;
            }
            // Bring the window to the foreground.
            NativeMethods.SetForegroundWindow(winHandle);
        }

        /*
         * Start RTX64 Control Panel to specific page
         * This sends a message to RTX64 Control Panel to change the page displayed.
         * If RTX64 Control Panel is not already running, this starts the Control Panel and tries
         * the message again.
         */
        internal static void GoToControlPanelPage(string page)
        {
            // isRunning decides between messaging an existing control panel and starting a new
            // one.
            Boolean isRunning = false;
            Boolean mutextIsCreatedOrOpened = false;

            //See if the CPL for this installation of RTX64 appears to be already running. This is done by using mutex synchronization on the session of CPL that is running currently.
            using (var controlPanelMutext = new Mutex(false, ControlPanelMutextName))
            {
                try
                {
                    // Because we don't own this mutex, TryEnter() always returns false, even if
                    // the RTX64ControlPanel instance is running in a different Windows account.
                    // To check if RTX64ControlPanel is running, call WaitOne() with a timeout,
                    // and if WaitOne returns false, RTX64ControlPanel is already running.
                    if (controlPanelMutext.WaitOne(0))
                    {
                        isRunning = false;
                        mutextIsCreatedOrOpened = true;
                        // Mutex is not acquired anywhere else.
                    }
                    else
                    {
                        // Mutex is acquired somewhere else.
                        isRunning = true; // Someone else owns this.
                    }
                }
                finally
                {
                    // ReleaseMutex is called only after WaitOne(0) has acquired the mutex, since
                    // releasing a mutex the thread does not own throws.
                    if (mutextIsCreatedOrOpened)
                        controlPanelMutext.ReleaseMutex();
                }
            }
            // A running instance is sent a navigation message and then focused; no new process is
            // started.
            if (isRunning == true)
            {
                if (string.IsNullOrEmpty(page) == false)
                {
                    // The page command is sent as an ASCII string message on the control panel
                    // queue; with no page, only the window focus happens.
                    string data = RennoLix.RTX64.Utility.Utility.FormatCplCommand("NavigateToPageCmd", page, true);
                    byte[] message = Encoding.ASCII.GetBytes(data);
                    MessageBusAPIs.RtmbSend((int)MessageRegistry.RTX64_CONTROL_PANEL_QUEUE_ID,
                        RTMB_MESSAGE_TYPE.RTMB_MESSAGE_STRING, message, false);
                }
                // The fixed title string is what FindWindow matches; a window with another title
                // is not found.
                BringToFront("RTX64 4.5 Control Panel");
            }
            else
            {
                // The install directory comes from RTX64Dir and, if that is empty, from the
                // registry value; a message box reports failure.
                string dir = Environment.GetEnvironmentVariable("RTX64Dir");
                if (String.IsNullOrWhiteSpace(dir))
                    dir = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\RennoLix\\RTX64",
                        "RTX64DIR",
                        string.Empty);
                if (String.IsNullOrWhiteSpace(dir))
                {
                    MessageBox.Show(
                        "Could not locate RTX64ControlPanel.exe. Registry value HKLM\\SOFTWARE\\RennoLix\\RTX64\\RTX64Dir is missing or empty.",
                        "RTX64 Task Manager");
                    return;
                }
                else if (dir[dir.Length - 1] != '\\')
                {
                    dir = dir + "\\";
                }

                // Without the executable it returns without any message.
                if (File.Exists(dir + "bin\\Rtx64ControlPanel.exe") != true)
                    return;

                // The process is started on a worker so the caller is not blocked.
                using (var worker = new BackgroundWorker())
                {
                    worker.DoWork += (o, args) =>
                    {
                        using (var process = new Process
                        {
                            EnableRaisingEvents = true,
                            StartInfo = { FileName = dir + "bin\\RTX64ControlPanel.exe" }
                        })
                        {
                            // The page is passed as a command-line argument in the same
                            // NavigateToPageCmd form as the bus message.
                            process.StartInfo.Arguments = string.IsNullOrEmpty(page) ? "" : "NavigateToPageCmd " + page;
                            process.StartInfo.UseShellExecute = false;
                            process.StartInfo.CreateNoWindow = true;

                            process.Start();

                            process.Dispose();
                        }
                    };

                    // Runs right after Start returns; if the new window does not exist yet,
                    // FindWindow yields zero and nothing is focused.
                    worker.RunWorkerCompleted += (o, args) =>
                    {
                        BringToFront("RTX64 4.5 Control Panel");
                    };

                    worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Starts gathering now if the subsystem is already running, then runs a message-bus loop
        /// that reacts to subsystem start events and scheduled-process property changes.
        /// Task.Factory.StartNew with an async lambda yields a Task of Task, so the await ends once
        /// the inner task is handed back, not when the loop ends.
        /// </summary>
        private async void AddProcessHandlers()
        {
            using (new Logging.Trace())
            {
                // If the subsystem is already started create the tm agent (if needed) and start gathering processes.
                if (ControlSubsystem.State == SubsystemState.STARTED)
                {
                    TmProcessThread();
                }

                // Wait for the subsystem to start and create and start the tm agent.
                await Task.Factory.StartNew(async () =>
                {
                    // Each pass receives one message from the subsystem event and property change
                    // queues and runs until ProcessHandlersThreadDone is set.
                    while (!ProcessHandlersThreadDone)
                    {
                        try
                        {
                            RTMB_MESSAGE_TYPE messageType;
                            int senderId;
                            byte[] message;

                            MessageBusAPIs.RtmbRecieve(new[] { (int)MessageRegistry.SUBSYSTEM_EVENT_QUEUE_ID, (int)MessageRegistry.PROPERTY_CHANGE_MSG_QUEUE_ID },
                                out messageType, out senderId, out message);

                            switch (messageType)
                            {
                                case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_EVENT:
                                    {
                                        var subsystemEventMessage = MessageBusAPIs.ByteArrayToSubsystemEventMessage(message);
                                        // Only STARTED leads to work; stopping and restart events
                                        // are only traced.
                                        switch ((RTMB_SUBSYSTEM_EVENT)subsystemEventMessage.SubsystemEvent)
                                        {
                                            case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STARTED:
                                                {
                                                    using (new Logging.Trace(subsystemEventMessage.ProcessID, subsystemEventMessage.ThreadID))
                                                    {
                                                        // Each STARTED event recomputes the core count and
                                                        // creates a new TMProcess through
                                                        // HandleSubsystemStartedAsync.
                                                        await HandleSubsystemStartedAsync();
                                                    }
                                                    break;
                                                }
                                            case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STOPPING:
                                            case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STOPPED:
                                            case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_RESTARTING:
                                            case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_RESTARTED:
                                                {
                                                    using (new Logging.Trace(subsystemEventMessage.SubsystemEvent, subsystemEventMessage.ProcessID, subsystemEventMessage.ThreadID))
                                                    {
                                                        // back to starting.
                                                    }
                                                    break;
                                                }
                                            default:
                                                {
                                                    // The remaining known subsystem events need no handling here.
                                                    var subsystemEvent = (int)subsystemEventMessage.SubsystemEvent;
                                                    // Events outside 0 to 11 throw here; the catch below
                                                    // displays the exception and the loop continues.
                                                    if (subsystemEvent < 0 || subsystemEvent > 11)
                                                    {
                                                        throw new ArgumentOutOfRangeException();
                                                    }
                                                    break;
                                                }
                                        }
                                    }
                                    break;
                                case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_PROPERTY_CHANGED:
                                    {
                                        var propertyChangedMessage = MessageBusAPIs.ByteArrayToPropertyChangedMessage(message);
                                        using (new Logging.Trace(propertyChangedMessage.ToString()))
                                        {
                                            // A change to the subsystem's ScheduledProcess
                                            // property, or a scheduled process deletion, stamps
                                            // LastScheduledTaskFire; the polling worker then
                                            // rebuilds within about two seconds.
                                            if ((String.Compare(propertyChangedMessage.ClassName, "Config.Subsystem", StringComparison.CurrentCultureIgnoreCase) == 0) &&
                                                (String.Compare(propertyChangedMessage.PropertyName, "ScheduledProcess", StringComparison.CurrentCultureIgnoreCase) == 0))
                                            {
                                                LastScheduledTaskFire = DateTime.Now;
                                            }

                                            if ((String.Compare(propertyChangedMessage.ClassName, "Config.ScheduledProcess", StringComparison.CurrentCultureIgnoreCase) == 0) &&
                                                (String.Compare(propertyChangedMessage.PropertyName, "Delete", StringComparison.CurrentCultureIgnoreCase) == 0))
                                            {
                                                LastScheduledTaskFire = DateTime.Now;
                                            }
                                        }
                                    }
                                    break;
                                // These message types arrive on the watched queues but need no
                                // action here.
                                case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_RTX64_VERSION:
                                case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_INFO:
                                case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_PROPERTY_VALUE:
                                case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_AVERAGE_CPU_TIME:
                                case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_VERSION_NO:
                                case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_QUEUE:
                                    break;
                                // Unknown types are written to the console and otherwise ignored.
                                default:
                                    Console.WriteLine(string.Format(@"Unknown type of: {0}", messageType));
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors are shown and the loop keeps running, so one bad message does
                            // not stop event handling.
                            Rtx64Exception.DisplayException(e);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Reacts to a subsystem start: core count, main window state and process gathering are
        /// refreshed in that order.
        /// </summary>
        private async Task HandleSubsystemStartedAsync()
        {
            // Core counts are read again at start, so the per-core loops cover the running
            // configuration.
            _totalCores = ConfigSubsystem.WindowsProcessors + ConfigSubsystem.RtssProcessorsActual;
            // Awaiting the dispatcher operation makes SubsystemIsStarted set before gathering is
            // started.
            await MainWindow.This.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow.This.SubsystemIsStarted = true;
            }));

            // We can do this asynchronously.  We will make currentProcessData for everything as soon as we can.
            await Task.Factory.StartNew(TmProcessThread);
        }

        /// <summary>
        /// Takes the terminated processes out of the process list.
        /// </summary>
        public void HandleProcessTerminatedAsync(List<ProcessInfo> processInfoList)
        {
            // All ids go in the first parameter; the removal path treats both lists alike.
            var processIds = processInfoList.Select(processInfo => processInfo.ProcessId).ToList();
            RemoveProcessesFromProcessInfoCollectionAsync(processIds);
        }

        public void RemoveProcessWatchersAsync()
        {
            using (new Logging.Trace())
            {
                // Only the polling worker is cancelled; it notices within about two seconds.
                ListProcessor.CancelAsync();
            }
        }

        /// <summary>
        /// Adds each process as a scheduled process on a pool thread. The Affinity text is turned
        /// into a processor bit mask, and a scheduled-task rebuild is queued after each add. A null
        /// list throws inside the task.
        /// </summary>
        public async Task ScheduleProcessesAsync(List<ProcessInfo> processesToSchedule)
        {
            using (new Logging.Trace())
            {

                await Task.Factory.StartNew(() =>
                {
                    var list = processesToSchedule;

                    // An empty list schedules nothing.
                    if (list.Count < 1)
                    {
                        return;
                    }

                    foreach (var processInfo in list)
                    {
                        var process = processInfo.Process;

                        ulong mask = 0;
                        // Splits text such as "(1,3)" into "1" and "3"; tokens that do not parse
                        // count as 0, which sets bit 0.
                        foreach (var i in processInfo.Affinity.Split(new[] { "(", ",", ")" }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(temp => Int32.TryParse(temp, out var result) ? result : 0))
                        {
                            // Example: "(1,3)" gives bits 1 and 3, so mask is 0b1010, that is 10.
                            // C# uses only the low six bits of a ulong shift count, so 64 acts as
                            // 0.
                            mask |= 1UL << i;
                        }

                        try
                        {
                            // Both pool sizes are converted and then integer-divided by 1024, so
                            // 1500 becomes 1.
                            ConfigSubsystem.AddScheduledProcess(
                                process.ProcessPath,
                                process.ProcessArguments,
                                process.AffinedProcessorNum,
                                mask,
                                Convert.ToUInt32(process.LocalPoolExternalMinimumSize) / 1024,
                                Convert.ToUInt32(process.LocalPoolExternalExpandSize) / 1024,
                                (process.ExtAllocateExtMSpaceAtStartup != 0),
                                -1);

                            // One rebuild is queued on the grid's dispatcher for every process
                            // added.
                            MainWindow.This.ScheduledTaskDataGrid.Dispatcher.BeginInvoke(
                                new Action(MainWindow.RebuildScheduledTasks));
                        }
                        catch (Exception e)
                        {
                            Rtx64Exception.DisplayException(e);
                            // The first failure is shown and ends the loop, so later processes in
                            // the list are not scheduled.
                            return;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Kills the given processes on a worker and then removes confirmed ones from the
        /// collection on the dispatcher. An empty list returns at once; a null list throws.
        /// </summary>
        public void TerminateProcessesAsync(List<ProcessInfo> processesToRemove)
        {
            using (new Logging.Trace())
            {
                if (processesToRemove.Count < 1)
                {
                    return;
                }

                // The worker data collects which processes were actually terminated, so failed
                // kills stay listed.
                var terminateWorkerData = new TerminateProcessWorkerData(processesToRemove);

                using (var worker = new BackgroundWorker())
                {
                    worker.DoWork += (wokersender, args) =>
                    {
                        if (!(args.Argument is TerminateProcessWorkerData workerData))
                        {
                            return;
                        }
                        var list = workerData.ProcessesToRemove;

                        if (list.Count < 1)
                        {
                            return;
                        }

                        // Each process is handled on its own; one failure is shown and the loop
                        // goes on.
                        foreach (var processInfo in list)
                        {
                            var process = processInfo.Process;
                            try
                            {
                                Logging.Log.Instance.WriteFormat("Kill {0}", processInfo);
                                // Both ids being zero marks the process as already gone, so it is
                                // only removed from the list.
                                if (process.ProcessId == 0 && process.NtProcessId == 0)
                                {
                                    Logging.Log.Instance.WriteFormat("{0} already terminated.", processInfo);
                                    workerData.ProcessesActualRemove.Add(processInfo);
                                }
                                else if (processInfo.ProcessType != ProcessKind.Windows)
                                {
                                    // A process with the RTX64 debugger attached is reported and
                                    // skipped, so it stays in the list.
                                    if (RTProcess.RtIsDebuggerPresent((uint)processInfo.ProcessId))
                                    {
                                        Rtx64Exception.DisplayException(
                                            $"Process {processInfo.ProcessId} cannot be terminated while the RTX64 Debugger is attached to it.  Please end the debugging session before terminating the process.");
                                        continue;
                                    }

                                    // Non-Windows processes are killed through RTProcess and given
                                    // up to ten seconds to exit.
                                    var rtProcess = RTProcess.GetProcessById((int)processInfo.ProcessId);

                                    rtProcess.Kill();

                                    // Only a process that exits within the wait is recorded for
                                    // removal; otherwise the formatted resource message is shown.
                                    if (!rtProcess.WaitForExit(10000))
                                    {
                                        Rtx64Exception.DisplayException(string.Format(Resources.UnableToTerminateProcess, processInfo.ProcessType, processInfo.Name, processInfo.ProcessId));
                                    }
                                    else
                                    {
                                        workerData.ProcessesActualRemove.Add(processInfo);
                                    }
                                }
                                else
                                {
                                    // Windows processes are killed and waited on but not recorded,
                                    // so they stay in the collection until a later snapshot merge
                                    // drops them.
                                    var winProcess = System.Diagnostics.Process.GetProcessById((int)processInfo.ProcessId);
                                    winProcess.Kill();
                                    winProcess.WaitForExit(10000);
                                }
                            }
                            catch (Exception e)
                            {
                                Rtx64Exception.DisplayException(e);
                            }
                        }

                        // The same worker data is returned, so completion sees only the confirmed
                        // list.
                        args.Result = workerData;
                    };

                    worker.RunWorkerCompleted += (workersender, args) =>
                    {
                        // Removal is passed to the application dispatcher, which changes the
                        // collection on the UI thread.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // A faulted worker has no usable result, so the null check ends the
                            // handler.
                            var list = (args.Result as TerminateProcessWorkerData)?.ProcessesActualRemove;

                            if (list == null)
                            {
                                return;
                            }

                            if (list.Count < 1)
                            {
                                return;
                            }

                            HandleProcessTerminatedAsync(list);
                        }));
                    };

                    worker.RunWorkerAsync(terminateWorkerData);
                }
            }
        }

        /// <summary>
        /// Disposes the polling worker and the current TMProcess; the message-bus loop keeps
        /// running until ProcessHandlersThreadDone is set.
        /// </summary>
        public void Dispose()
        {
            _listProcessor?.Dispose();
            TmProcess?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
