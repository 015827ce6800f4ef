using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RennoLix.KINGSTAR.Base.Class
{

    /// <summary>
    /// Contains model information for a <see cref="UnitConversionModel"/>.
    /// </summary>
    /// <remarks>
    /// Ensure that this object is kept in sync with the <see cref="Settings.UnitConversion"/> object.
    /// <para/>
    /// Note that the vast majority of changes are effective without restarting.
    /// </remarks>
    public class UnitConversion: INotifyPropertyChanged
    {
        internal SendProperty Sender;

        /// <summary>
        /// Both terms start at 1, so a new object converts 1:1 until they are set.
        /// </summary>
        private double _numerator = 1;

        /// <summary>
        /// Gets or sets the number of pulses that can be issued per revolution.
        /// </summary>
        public double Numerator
        {
            get => this._numerator;
            set
            {
                // Zero and negative values throw before anything is sent, so both terms always
                // stay positive. Reversing direction is done with Invert, not with a negative
                // value.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.SendProperty(value);

                this._numerator = value;
                OnPropertyChanged();
            }
        }

        private double _denominator = 1;

        /// <summary>
        /// Gets or sets the mechanical transmission ratio.
        /// </summary>
        public double Denominator
        {
            get => this._denominator;
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.SendProperty(value);

                this._denominator = value;
                OnPropertyChanged();
            }
        }

        private bool _invert;

        /// <summary>
        /// Gets or sets a value indicating whether the order of rotation is to be reversed.
        /// </summary>
        public bool Invert
        {
            get => this._invert;
            set
            {
                // Unlike the two terms, Invert has no check and no equality test, so every set is
                // sent and notified.
                this.SendProperty(value);

                this._invert = value;
                OnPropertyChanged();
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
        /// The key passed to Sender is the calling property's name, such as "Numerator".
        /// </summary>
        private void SendProperty(object value, [CallerMemberName] string propertyName = null)
        {
            this.Sender?.Invoke(propertyName, value);
        }
    }
}
