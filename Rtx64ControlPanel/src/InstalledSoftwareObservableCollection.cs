/*
 * Wraps an ObservableCollection of InstalledSoftware and raises PropertyChanged only when the
 * whole collection is replaced. Adds and removes inside it are reported by ObservableCollection
 * itself. The constructor starts the wrapper with an empty collection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Rtx64ControlPanel
{
    public class InstalledSoftwareObservableCollection : INotifyPropertyChanged
    {
        private ObservableCollection<InstalledSoftware> _installedSoftwareObservableCollection;

        public ObservableCollection<InstalledSoftware> InstalledSoftwareCollection
        {
            // The getter reads without taking the lock; only replacement is serialized.
            get => _installedSoftwareObservableCollection;
            set
            {
                lock (InstalledSoftwareObservableCollectionLock)
                {
                    _installedSoftwareObservableCollection = value;
                    OnPropertyChanged("InstalledSoftwareCollection");
                }
            }
        }

        /// <summary>
        /// The lock is static, so every instance shares one lock object, and because it is public,
        /// any code can lock on it.
        /// </summary>
        public static object InstalledSoftwareObservableCollectionLock = new object();

        public InstalledSoftwareObservableCollection()
        {
            InstalledSoftwareCollection = new ObservableCollection<InstalledSoftware>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
