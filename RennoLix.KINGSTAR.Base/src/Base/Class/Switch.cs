using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Contains model information for a <see cref="SwitchModel"/>.
    /// </summary>
    /// <remarks>
    /// Ensure that this object is kept in sync with the <see cref="Settings.Switch"/> object.
    /// <para/>
    /// Note that the vast majority of changes are effective without restarting.
    /// </remarks>
    public class Switch :  INotifyPropertyChanged
    {
        /// <summary>
        /// Receives the property name and the new value from the public setters only. The internal
        /// Set methods bypass it.
        /// </summary>
        internal SendProperty Sender;

        private IModule _module;

        /// <summary>
        /// Gets or sets the module IO.
        /// </summary>
        public virtual IModule Module
        {
            get => this._module;
            set
            {
                // Reference equality: assigning the same module object again sends nothing and
                // raises no event.
                if (value == this._module)
                {
                    return;
                }

                // Sent before the field is stored, so if Sender throws, the module is unchanged
                // and no event is raised.
                this.SendProperty(value);

                this._module = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the module value.
        /// </summary>
        /// <param name="value">New value.</param>
        /// <remarks>
        /// Does nothing if <paramref name="value"/> equals the previous value.
        /// </remarks>
        internal void SetModule(IModule value)
        {
            // Updates the field and raises PropertyChanged without calling Sender, so values
            // applied this way are not sent back.
            if (value == this._module)
            {
                return;
            }

            this._module = value;
            // nameof is needed because CallerMemberName would supply "SetModule", not "Module".
            OnPropertyChanged(nameof(this.Module));
        }

        private int _offset;

        /// <summary>
        /// Gets or sets the offset of the IO within the <see cref="Module"/> IO.
        /// </summary>
        public int Offset
        {
            get => this._offset;
            set
            {
                // Offset is not range-checked; any int, including a negative one, is stored and
                // sent.
                if (value == this._offset)
                {
                    return;
                }

                this.SendProperty(value);

                this._offset = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the offset value.
        /// </summary>
        /// <param name="value">New value.</param>
        /// <remarks>
        /// Does nothing if <paramref name="value"/> equals the previous value.
        /// </remarks>
        internal void SetOffset(int value)
        {
            if (value == this._offset)
            {
                return;
            }

            this._offset = value;
            OnPropertyChanged(nameof(this.Offset));
        }

        private bool _invert;

        /// <summary>
        /// Gets or sets a value indicating whether the IO value is to be bitwise inverted.
        /// </summary>
        public bool Invert
        {
            get => this._invert;
            set
            {
                if (value == this._invert)
                {
                    return;
                }

                this.SendProperty(value);

                this._invert = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the invert value.
        /// </summary>
        /// <param name="value">New value.</param>
        /// <remarks>
        /// Does nothing if <paramref name="value"/> equals the previous value.
        /// </remarks>
        internal void SetInvert(bool value)
        {
            if (value == this._invert)
            {
                return;
            }

            this._invert = value;
            OnPropertyChanged(nameof(this.Invert));
        }

        private bool _enable;

        /// <summary>
        /// Gets or sets a value indicating whether the IO is enabled.
        /// </summary>
        public bool Enable
        {
            get => this._enable;
            set
            {
                if (value == this._enable)
                {
                    return;
                }

                this.SendProperty(value);

                this._enable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the enable value.
        /// </summary>
        /// <param name="value">New value.</param>
        /// <remarks>
        /// Does nothing if <paramref name="value"/> equals the previous value.
        /// </remarks>
        internal void SetEnable(bool value)
        {
            if (value == this._enable)
            {
                return;
            }

            this._enable = value;
            OnPropertyChanged(nameof(this.Enable));
        }

        /// <inheritdoc cref="INotifyPropertyChanged.PropertyChanged"/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies clients that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The key passed to Sender is the calling property's name, such as "Offset" or "Enable".
        /// </summary>
        private void SendProperty(object value, [CallerMemberName] string propertyName = null)
        {
            this.Sender?.Invoke(propertyName, value);
        }
    }
}
