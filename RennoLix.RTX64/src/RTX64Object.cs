using System;
using System.ComponentModel;

namespace RennoLix.RTX64
{
    /// <summary>
    /// Base of the library's configuration objects: a name, change notification and disposal.
    /// </summary>
    public abstract class RTX64Object : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The object's name, given by the derived class.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Set once the object has been disposed.
        /// </summary>
        protected bool IsDisposed { get; private set; }

        protected RTX64Object() : this(null)
        {
        }

        protected RTX64Object(string name)
        {
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnNotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }
    }
}
