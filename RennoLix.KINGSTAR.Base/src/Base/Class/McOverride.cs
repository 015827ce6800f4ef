using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Contains model information for a <see cref= "McOverrideModel" />.
    /// </summary>
    /// <remarks>
    /// Ensure that this object is kept in sync with the <see cref="McOverrideModel.Settings"/> object.
    /// <para/>
    /// Note that the vast majority of changes are effective without restarting.
    /// </remarks>
    public class McOverride
    {
        /// <summary>
        /// Called with the property name and the new value before the field changes. When null,
        /// changes are only stored locally.
        /// </summary>
        internal SendProperty Sender;

        private double _velocityFactor;

        /// <summary>
        /// Gets or sets the multiplicative percentage factor that is to be applied to all <see cref="IMoveLinearCommand.Velocity"/>, <see cref="IMoveRelativeCommand.Velocity"/>, etc., properties where possible.
        /// </summary>
        public double VelocityFactor
        {
            get => this._velocityFactor;
            set
            {
                // The value is sent before it is stored, so if Sender throws, the field stays
                // unchanged and no PropertyChanged is raised. There is no equality check: setting
                // the same value sends and notifies again.
                this.SendProperty(value);

                this._velocityFactor = value;
                this.OnPropertyChanged();
            }
        }

        private double _accelerationFactor;

        /// <summary>
        /// Gets or sets the multiplicative percentage factor that is to be applied to all <see cref="IMoveLinearCommand.Acceleration"/>, <see cref="IMoveRelativeCommand.Acceleration"/>, etc., properties where possible.
        /// </summary>
        public double AccelerationFactor
        {
            get => this._accelerationFactor;
            set
            {
                this.SendProperty(value);

                this._accelerationFactor = value;
                this.OnPropertyChanged();
            }
        }

        private double _jerkFactor;

        /// <summary>
        /// Gets or sets the multiplicative percentage factor that is to be applied to all <see cref="IMoveLinearCommand.Jerk"/>, <see cref="IMoveRelativeCommand.Jerk"/>, etc., properties where possible.
        /// </summary>
        public double JerkFactor
        {
            get => this._jerkFactor;
            set
            {
                this.SendProperty(value);

                this._jerkFactor = value;
                this.OnPropertyChanged();
            }
        }

        private bool _enable;

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="VelocityFactor"/>, <see cref="AccelerationFactor"/> and <see cref="JerkFactor"/> values are applied.
        /// </summary>
        public bool Enable
        {
            get => this._enable;
            set
            {
                // Enable goes through Sender like the factors. No range check is made on any value
                // in this class.
                this.SendProperty(value);

                this._enable = value;
                this.OnPropertyChanged();
            }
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
        /// CallerMemberName supplies the calling property's name, for example "VelocityFactor",
        /// which becomes the key passed to Sender.
        /// </summary>
        private void SendProperty(object value, [CallerMemberName] string propertyName = null)
        {
            this.Sender?.Invoke(propertyName, value);
        }
    }
}
