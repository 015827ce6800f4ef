/*
 * Holds one XML element as an observable object: an integer carried as the element's text, plus a
 * factor, an input flag and two delay times carried as attributes. Each property setter ignores an
 * assignment of the value it already holds. Otherwise it stores the new value and raises
 * PropertyChanged twice for that property: once with a cached event-args object, and once through
 * OnNotifyPropertyChanged, which builds fresh args named after the calling property.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class OpModeShiftTimeSync0Class : INotifyPropertyChanged
    {
        /// <summary>
        /// Event-args objects are created once per type and reused on every change, so setters
        /// raise notifications without allocating.
        /// </summary>
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsFactor = new PropertyChangedEventArgs("Factor");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsInput = new PropertyChangedEventArgs("Input");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsInputDelayTime = new PropertyChangedEventArgs("InputDelayTime");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsOutputDelayTime = new PropertyChangedEventArgs("OutputDelayTime");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsOpModeShiftTimeSync0 = new PropertyChangedEventArgs("OpModeShiftTimeSync0");

        private int _opModeShiftTimeSync0;

        private int _factor;

        private bool _input;

        private int _inputDelayTime;

        private int _outputDelayTime;

        /// <summary>
        /// With DefaultValue(0), XmlSerializer leaves the Factor attribute out of the output while
        /// the value is 0, and a missing attribute on input leaves the field at its initial 0.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int Factor
        {
            get
            {
                return this._factor;
            }
            set
            {
                // Returning early on an equal value keeps listeners from hearing about assignments
                // that change nothing.
                if (this._factor == value)
                {
                    return;
                }
                this._factor = value;
                // The cached args go out first; the parameterless call that follows receives
                // "Factor" through CallerMemberName, so each real change reaches subscribers as
                // two events with the same property name.
                this.NotifyPropertyChanged(OpModeShiftTimeSync0Class.PropertyChangedEventArgsFactor);
                this.OnNotifyPropertyChanged(); //^= "Factor"
            }
        }

        /// <summary>
        /// Omitted from the output while false, the same way the integer attributes are omitted
        /// while 0.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Input
        {
            get
            {
                return this._input;
            }
            set
            {
                if (this._input == value)
                {
                    return;
                }
                this._input = value;
                this.NotifyPropertyChanged(OpModeShiftTimeSync0Class.PropertyChangedEventArgsInput);
                this.OnNotifyPropertyChanged(); //^= "Input"
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int InputDelayTime
        {
            get
            {
                return this._inputDelayTime;
            }
            set
            {
                if (this._inputDelayTime == value)
                {
                    return;
                }
                this._inputDelayTime = value;
                this.NotifyPropertyChanged(OpModeShiftTimeSync0Class.PropertyChangedEventArgsInputDelayTime);
                this.OnNotifyPropertyChanged(); //^= "InputDelayTime"
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int OutputDelayTime
        {
            get
            {
                return this._outputDelayTime;
            }
            set
            {
                if (this._outputDelayTime == value)
                {
                    return;
                }
                this._outputDelayTime = value;
                this.NotifyPropertyChanged(OpModeShiftTimeSync0Class.PropertyChangedEventArgsOutputDelayTime);
                this.OnNotifyPropertyChanged(); //^= "OutputDelayTime"
            }
        }

        /// <summary>
        /// XmlText makes this integer the element's character content rather than an attribute or
        /// child element.
        /// </summary>
        [XmlText]
        public int OpModeShiftTimeSync0
        {
            get
            {
                return this._opModeShiftTimeSync0;
            }
            set
            {
                if (this._opModeShiftTimeSync0 == value)
                {
                    return;
                }
                this._opModeShiftTimeSync0 = value;
                this.NotifyPropertyChanged(OpModeShiftTimeSync0Class.PropertyChangedEventArgsOpModeShiftTimeSync0);
                this.OnNotifyPropertyChanged(); //^= "OpModeShiftTimeSync0"
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local before the null test means a subscriber removed on
            // another thread between the test and the call cannot leave a null delegate to invoke.
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        /// <summary>
        /// Raises the event with a prebuilt args instance; unlike OnNotifyPropertyChanged it is not
        /// virtual, so derived types can intercept only the second notification of each pair.
        /// </summary>
        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }
}
