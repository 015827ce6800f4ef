using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace RTX64TaskManager
{
    /// <summary>
    /// Holds the displayed processes for binding. Code that changes the collection takes
    /// ProcessInfoCollectionLock.
    /// </summary>
    public class ProcessInfoObservableCollection : System.ComponentModel.INotifyPropertyChanged
    {
        internal static readonly object ProcessInfoCollectionLock = new object();
        private ObservableCollection<ProcessInfo> _processInfoCollection = new ObservableCollection<ProcessInfo>();

        public ObservableCollection<ProcessInfo> ProcessInfoCollection
        {
            get => _processInfoCollection;
            set
            {
                lock (ProcessInfoCollectionLock)
                {
                    _processInfoCollection = value;
                    OnNotifyPropertyChanged();
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnNotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
