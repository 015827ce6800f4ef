/*
 * Holds the observable list of ConfigScheduledProcess wrappers behind a property that raises
 * PropertyChanged whenever the whole list is replaced, so bindings follow a swapped-in collection.
 * Changes to individual items are announced by the ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using RennoLix.RTX64.Config;

namespace RTX64TaskManager
{
    public class ConfigScheduledProcessObservableCollection : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one lock is shared by all instances. It guards only the assignment of the
        /// collection reference, not changes to its items.
        /// </summary>
        private static readonly object ScheduledProcessCollectionLock = new object();
        private ObservableCollection<ConfigScheduledProcess> _scheduledProcessCollection;

        public ConfigScheduledProcessObservableCollection()
        {
            lock (ScheduledProcessCollectionLock)
            {
                ScheduledProcessCollection = new ObservableCollection<ConfigScheduledProcess>();
            }
        }
        public ObservableCollection<ConfigScheduledProcess> ScheduledProcessCollection
        {
            get => _scheduledProcessCollection;
            set
            {
                using (new Logging.Trace(value))
                {
                    lock (ScheduledProcessCollectionLock)
                    {
                        _scheduledProcessCollection = value;
                        OnNotifyPropertyChanged();
                    }
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnNotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
}
