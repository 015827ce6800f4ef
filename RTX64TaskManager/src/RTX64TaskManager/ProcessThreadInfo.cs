using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RTX64TaskManager
{
    using TMInternal;

    /// <summary>
    /// One thread row under an expanded process. Every setter raises PropertyChanged for the bound
    /// view.
    /// </summary>
    public class ProcessThreadInfo : INotifyPropertyChanged
    {
        // This is a specifically dessigned constructor to initilize data within the object.
        public ProcessThreadInfo(TM_THREAD threadObject, string detailInfo = "")
        {
            ThreadStatus = threadObject.ThreadStateDisplay;
            Tid = threadObject.ThreadId;
            // Windows threads get -1, which shows as a blank CPU cell.
            Cpu = threadObject.WindowsThread ? -1 : threadObject.CpuPerCent;
            Affinity = threadObject.AffinedProcessorNum;
            DetailInfo = detailInfo;
        }

        #region Data Members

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

        // This is a status of the thread.
        string _threadStatus;
        public string ThreadStatus
        {
            get { return _threadStatus; }
            set
            {
                _threadStatus = value;
                OnPropertyChanged();
            }
        }

        // This is an id of the thread.
        uint _tid;
        public uint Tid
        {
            get { return _tid; }
            set
            {
                _tid = value;
                OnPropertyChanged();
            }
        }

        // This is the processor the thread is affined to
        uint _affinity;
        public uint Affinity
        {
            get { return _affinity; }
            set
            {
                _affinity = value;
                OnPropertyChanged();
            }
        }

        private string _cpuDisplay;
        public string CpuDisplay
        {
            get {
                // Out-of-range values, such as the -1 given to Windows threads, show as blank.
                if (_cpu < 0 || _cpu > 100.0)
                    return "";
                return _cpuDisplay;
            }
            // Private, so the text can only come from Cpu.
            private set
            {
                _cpuDisplay = value;
                OnPropertyChanged();
            }
        }

        private double _cpu;
        public double Cpu
        {
            get { return _cpu; }
            set
            {
                _cpu = value;
                // The display text is set before Cpu's own change is raised. It has two decimals,
                // e.g. 7.5 shows as "7.50%".
                CpuDisplay = (value <0 || value > 100.0)? "" : String.Format("{0:0.00}%", _cpu);
                OnPropertyChanged();
            }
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
    }
}
