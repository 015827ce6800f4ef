/*
 * Wraps one TM_PROCESS as a bindable row for a WPF view. The constructor copies values from the
 * process into properties whose setters raise PropertyChanged, and several setters also refresh a
 * derived display property: Cpu sets CpuDisplay, ProcessId sets ProcessIdDisplay, IdealProcessor
 * sets IdealProcessorDisplay, IsSelected sets ExpandDetailsImageSource, and IsScheduledTask sets
 * AutoVisibility. The process kind is worked out from NtProcessId, and it decides the CPU value,
 * the affinity text, local memory visibility and the row icon. Thread rows are built from the
 * process's Threads the first time ProcessThreadInformation is read.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Logging;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using RennoLix.RTX64;
using Config = RennoLix.RTX64.Config;

namespace RTX64TaskManager
{
    using TMInternal;

    public class ProcessInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Native error code compared against Win32Exception.NativeErrorCode in the constructor; on
        /// that code alone the name lookup failure is tolerated.
        /// </summary>
        private const int AccessDenied = 5;

        string _idealProcessorDisplay;
        public string IdealProcessorDisplay
        {
            get { return _idealProcessorDisplay; }
            set
            {
                _idealProcessorDisplay = value;
                OnPropertyChanged();
            }
        }

        uint _idealProcessor;
        public uint IdealProcessor
        {
            get { return _idealProcessor; }
            set
            {
                _idealProcessor = value;
                OnPropertyChanged();
                // A zero processor number is shown as an empty cell rather than "0".
                IdealProcessorDisplay = value > 0 ? value.ToString() : "";
            }
        }

        // Controls the selection state of the row
        bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged();
                // Selection and the expand icon stay in step: true picks "../images/expand.png",
                // false picks "../images/collapse.png".
                string stateStr = (value == true) ? "expand" : "collapse";
                ExpandDetailsImageSource = "../images/" + stateStr + ".png";
            }
        }

        object _expandDetailsImageSource;
        public object ExpandDetailsImageSource
        {
            get { return _expandDetailsImageSource; }
            set
            {
                _expandDetailsImageSource = value;
                OnPropertyChanged();
            }
        }

        private int _isScheduledTask = 0;
        public int IsScheduledTask
        {
            get {  return _isScheduledTask; }
            set
            {
                _isScheduledTask = value; 
                OnPropertyChanged();
                // Hidden, unlike Collapsed, keeps the element's layout space, so the column stays
                // aligned whether or not the process is scheduled.
                AutoVisibility = (value > 0) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        uint _handleCount;
        public uint HandleCount
        {
            get { return _handleCount; }
            set
            {
                _handleCount = value;
                OnPropertyChanged();
            }
        }

        private Visibility _autoVisibility;
        public Visibility AutoVisibility
        {
            get {  return _autoVisibility; }
            set
            {
                _autoVisibility = value;
                OnPropertyChanged();
            }
        }

        // Process type, either Rtss, Windows, or RTK driver
        ProcessKind _processType;
        public ProcessKind ProcessType
        {
            get { return _processType; }
            set
            {
                _processType = value;
                OnPropertyChanged();
            }
        }

        bool _initialized = false;
        public bool Initialized
        {
            get { return _initialized; }
            set
            {
                _initialized = value;
                OnPropertyChanged();
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged();
            }
        }

        string _status = "Running";
        private string _cpuDisplay;

        public string CpuDisplay
        {
            get { 
                // Checks the stored number as well as the cached text, so any value outside 0 to
                // 100 (the constructor uses -1 for non-RTSS processes) reads as empty.
                if (_cpu < 0 || _cpu > 100.0)
                    return "";
                return _cpuDisplay;
            }
            set
            {
                _cpuDisplay = value;
                OnPropertyChanged();
            }
        }

        private string _affinityBinary;

        public string AffinityBinary
        {
            get { return _affinityBinary; }
            set
            {
                _affinityBinary = value;
                OnPropertyChanged();
            }
        }

        double _cpu;
        public double Cpu
        {
            get { return _cpu; }
            set
            {
                _cpu = value;
                OnPropertyChanged();
                // Two decimals with a percent sign, e.g. 12.345 becomes "12.35%" and -1 becomes
                // "".
                CpuDisplay = (value < 0 || value > 100.0) ? "" : String.Format("{0:0.00}%", _cpu);
            }
        }

        bool _error=false;
        public bool Error
        {
            get { return _error; }
            set
            {
                _error = value;
                OnPropertyChanged();
            }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged();
            }
        }

        string _affinity;
        public string Affinity
        {
            get { return _affinity; }
            set
            {
                _affinity = value;
                OnPropertyChanged();
            }
        }

        string _processIdDisplay;
        public string ProcessIdDisplay
        {
            get { return _processIdDisplay; }
            set
            {
                _processIdDisplay = value;
                OnPropertyChanged();
            }
        }

        ulong _processId;
        public ulong ProcessId
        {
            get { return _processId; }
            set
            {
                _processId = value;
                OnPropertyChanged();
                // Id 0 is shown as an empty cell.
                ProcessIdDisplay = _processId > 0 ? _processId.ToString() : "";
            }
        }

        object _processImageSource;
        public object ProcessImageSource
        {
            get { return _processImageSource; }
            set
            {
                _processImageSource = value;
                OnPropertyChanged();
            }
        }

        string _parameters;
        public string Parameters
        {
            get { return _parameters; }
            set
            {
                _parameters = value;
                OnPropertyChanged();
            }
        }

        TM_PROCESS _process;
        internal TM_PROCESS Process
        {
            get { return _process; }
            set
            {
                _process = value;
                OnPropertyChanged();
            }
        }


        // Returns the children this row has. It should only have children if it is a expandable row
        ObservableCollection<ProcessThreadInfo> _processThreadInformation;
        public ObservableCollection<ProcessThreadInfo> ProcessThreadInformation
        {
            get
            {
                // Built on first read and then kept; reading it requires Process to be set,
                // because InitProcessThreadInformation walks Process.Threads.
                if (_processThreadInformation == null)
                    _processThreadInformation = InitProcessThreadInformation(this);
                return _processThreadInformation;
            }
            set
            {
                _processThreadInformation = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// This is detailed info about the process.
        /// </summary>
        string _detailInfo;
        public string DetailInfo
        {
            get { return _detailInfo; }
            set
            {
                _detailInfo = value;
                OnPropertyChanged();
            }
        }

        public Visibility LocalMemoryVisible
        {
            get
            {
                // Creates and disposes a Config.Subsystem on every read, so the value follows the
                // current configuration; it is Visible only when local memory is enabled and the
                // row is an RTSS process.
                Config.Subsystem cfg = new Config.Subsystem();
                Visibility isVisible = (cfg.EnableLocalMemory && (ProcessType == ProcessKind.Rtss)) ? Visibility.Visible : Visibility.Collapsed;
                cfg.Dispose();
                return isVisible;
            }
            // Stores nothing; assigning any value only raises PropertyChanged so bindings read the
            // getter again.
            set {
                OnPropertyChanged();
            }
        }

        ulong _localMemoryUsage;
        public ulong LocalMemoryUsage
        {
            get { return _localMemoryUsage; }
            set
            {
                _localMemoryUsage = value;
                OnPropertyChanged();
            }
        }

        ulong _totalMemoryUsage;
        public ulong TotalMemoryUsage
        {
            get { return _totalMemoryUsage; }
            set
            {
                _totalMemoryUsage = value;
                OnPropertyChanged();
            }
        }

        uint _localMemoryExpandEnabled;
        public uint LocalMemoryExpandEnabled
        {
            get { return _localMemoryExpandEnabled; }
            set
            {
                _localMemoryExpandEnabled = value;
                OnPropertyChanged();
            }
        }

        ulong _localMemoryExpandSize;
        public ulong LocalMemoryExpandSize
        {
            get { return _localMemoryExpandSize; }
            set
            {
                _localMemoryExpandSize = value;
                OnPropertyChanged();
            }
        }

        ulong _localMemoryMinimumSize;
        public ulong LocalMemoryMinimumSize
        {
            get { return _localMemoryMinimumSize; }
            set
            {
                _localMemoryMinimumSize = value;
                OnPropertyChanged();
            }
        }

        public string ProcessLocalMemory
        {
            get
            {
                // Example: usage 4096, total 65536, expand flag 0 gives "MSpace used: 4096 of
                // 65536 bytes" and "MSpace auto expand is disabled" on two lines.
                string autoExpand = (LocalMemoryExpandEnabled == 0) ? "disabled" : "enabled";
                return string.Format("MSpace used: {0} of {1} bytes\nMSpace auto expand is {2}", LocalMemoryUsage, TotalMemoryUsage, autoExpand);
            }
            // Like LocalMemoryVisible, the setter only raises PropertyChanged so the text is
            // rebuilt from the memory properties.
            set {
                OnPropertyChanged();
            }
        }
        #region Constructors
        /// <summary>
        /// RTX Process information constructor that initialize object members according
        /// to the process provided as an argument. Data initialization first fills in 
        /// the name and process type, then cpu and process id. At the end this method
        /// fills in process detail info, affinity and scheduling state.
        /// </summary>
        /// <param name="rtProcess">A proccess that is given as an argument in order to fill in properties.</param>
        /// 
        public ProcessInfo(TM_PROCESS rtProcess)
        {
            // With a null process every property keeps its default and Initialized stays false.
            if (rtProcess == null)
                return;
            Process = rtProcess;
            if (Initialized || Process == null)
                return;

            try
            {
                FileInfo fi = new FileInfo(Process.ProcessPath);
                Name = fi.Name;
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // Normally in 64 bit mode you get Access denied if your trying to get
                // the name of a 32 bit process.  Ignore it and move on...
                if (e.NativeErrorCode != AccessDenied)
                    return;
            }
            catch (Exception)
            {
                // Any other failure to read the name, including a Win32Exception with another
                // code, leaves the row with only Process set and Initialized false.
                return;
            }

            if ( Process.NtProcessId > 0 )
            {
                // An odd NtProcessId marks an RTK row and an even one an RTSS row; zero or less
                // also counts as RTSS, so this constructor never sets Windows.
                ProcessType = ((Process.NtProcessId % 2) > 0) ? ProcessKind.RTK : ProcessKind.Rtss;
            }
            else
            {
                ProcessType = ProcessKind.Rtss;
            }

            // RTK rows get -1, which CpuDisplay turns into an empty cell.
            Cpu = _processType == ProcessKind.Rtss ? Process.CpuPerCent : -1;
            ProcessId = Process.ProcessId;
            DetailInfo = Process.ProcessPath;
            IdealProcessor = Process.AffinedProcessorNum;
            HandleCount = Process.NumOfHandles;
            LocalMemoryUsage = Process.LocalMemoryUsage;
            LocalMemoryExpandEnabled = Process.LocalMemoryExpandEnabled;
            LocalMemoryMinimumSize = Process.LocalPoolExternalMinimumSize;
            LocalMemoryExpandSize = Process.LocalPoolExternalExpandSize;
            TotalMemoryUsage = Process.TotalLocalPoolExternalSize;

            Parameters = Process.ProcessArguments;
            // Keeps Parameters non-null for bindings and string use.
            if (Parameters == null)
                Parameters = "";

            ulong processorAffinityMask = Process.ProcessorAffinityMask;

            // Build up the Affinity+binaryAffinity string
            StringBuilder binaryAffinity = new StringBuilder();
            bool affinitiesFound = false;
            StringBuilder _processorAffinityString = new StringBuilder();
            _processorAffinityString.Append("(");
            // Walks all 64 bits of the mask. Example: mask 5 (bits 0 and 2) gives "(0,2," and
            // binary text "0103", each set bit written as its index plus one in two digits.
            for (int i = 0; i < 64; i++)
            {
                if ((processorAffinityMask & ((ulong)1 << i)) != 0)
                {
                    _processorAffinityString.Append(String.Format("{0},", i));
                    binaryAffinity.Append(String.Format("{0:D2}", i+1));
                    affinitiesFound = true;
                }
            }

            // RTK rows always list processor 0 first. Example: with mask 0 the text becomes "(0,"
            // and the binary text "01"; with mask 4 they become "(0,2," and "0103".
            if (ProcessType == ProcessKind.RTK)
            {
                affinitiesFound = true;
                _processorAffinityString.Insert(1, "0,");
                binaryAffinity.Insert(0, "01");
            }

            AffinityBinary = binaryAffinity.ToString();

            // The trailing comma is dropped and the parenthesis closed only when a bit was found;
            // otherwise Affinity stays null rather than "(".
            if (affinitiesFound)
            {
                // Delete the last comma...
                _processorAffinityString.Length -= 1;
                _processorAffinityString.Append(")");
                Affinity = _processorAffinityString.ToString();
            }


            // Starts unscheduled, so a zero ProcessId, a missing match or a failed lookup all
            // leave the row unscheduled.
            IsScheduledTask = 0;
            if( ProcessId != 0 )
            {
                try
                {
                    // Marks the row scheduled when any entry in the scheduled process list has a
                    // nonzero ProcessID equal to this row's ProcessId.
                    var sp = TaskListManager.ConfigSubsystem.GetArrayOfScheduledProcesses();
                    foreach( var p in sp )
                    {
                        // Entries with ProcessID 0 are skipped, so they never match.
                        if( p.ProcessID != 0 )
                        {
                            if( p.ProcessID == ProcessId )
                            {
                                IsScheduledTask = 1;
                                break;
                            }
                        }
                    }
                }
                catch( Exception )
                {
                    // Any error while reading the scheduled list falls back to unscheduled instead
                    // of failing the constructor.
                    IsScheduledTask = 0;
                }
            }


            // If the process image source is null, then we'll use a default one for the current type of process
            if (ProcessImageSource == null)
            {
                // The icon name comes from the process kind; Windows and any unknown kind share
                // "windowslinkedwithrtss".
                string pis;
                switch (ProcessType)
                {
                    case ProcessKind.RTK:
                        pis = "windowsdriverlinkedtortk";
                        break;
                    case ProcessKind.Rtss:
                        pis = "rtxrtss";
                        break;
                    case ProcessKind.Windows:
                        pis = "windowslinkedwithrtss";
                        break;
                    default:
                        pis = "windowslinkedwithrtss";
                        break;
                }
                ProcessImageSource = "../images/" + pis + ".png";
            }

            // Assigning false also sets ExpandDetailsImageSource to the collapse icon, so each new
            // row starts collapsed.
            IsSelected = false;

            // Everything is loaded!
            Initialized = true;

        }

        #endregion

        #region Events
        /// <summary>
        /// This is the event to export for general data changes in object.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This members takes care about Data changes.
        /// </summary>
        /// <param name="name">The name, if gets called outside compiler will default to property dependency object.</param>
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion


        /// <summary>
        /// Makes one ProcessThreadInfo per thread in Process.Threads, in that order, and passes the
        /// process path held in DetailInfo to each as its detail text.
        /// </summary>
        static ObservableCollection<ProcessThreadInfo> InitProcessThreadInformation(ProcessInfo process)
        {
            ObservableCollection<ProcessThreadInfo> processThreadInformation = new ObservableCollection<ProcessThreadInfo>();
            foreach (TM_THREAD thread in process.Process.Threads)
            {
                processThreadInformation.Add(new ProcessThreadInfo(thread, process.DetailInfo));
            }
            return processThreadInformation;
        }

        /// <summary>
        /// Text such as "ProcessInfo (ProcessType:Rtss, ProcessID:12, Name:app.rtss,
        /// Affinity:(1))"; Affinity prints as empty when no bits were found.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ProcessInfo (ProcessType:{0}, ProcessID:{1}, Name:{2}, Affinity:{3})",
                ProcessType, ProcessId, Name, Affinity));
            return sb.ToString();

        }
    }
}
