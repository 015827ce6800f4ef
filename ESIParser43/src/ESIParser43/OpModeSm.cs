/*
 * Models an OpModeSm element as a small tree of observable objects: OpModeSm holds a number, a
 * sync type and three child objects, and OpModeSmCycleTime, OpModeSmPdo and OpModeSmShiftTime each
 * wrap one value, two of them with an extra attribute. All four classes share one setter pattern:
 * skip an assignment equal to the stored value, store the new value, then raise PropertyChanged
 * with a cached args object and again through OnNotifyPropertyChanged. OpModeSm does not subscribe
 * to its children. A change made inside a child is raised only on that child's own event, and a
 * listener on the parent hears only when a child reference is replaced.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser43
{
    [Serializable]
    public class OpModeSm : INotifyPropertyChanged
    {
        /// <summary>
        /// Static args shared by every instance, one per notifiable property, so no allocation
        /// happens on the cached path.
        /// </summary>
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsNo = new PropertyChangedEventArgs("No");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsCycleTime = new PropertyChangedEventArgs("CycleTime");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsPdo = new PropertyChangedEventArgs("Pdo");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsShiftTime = new PropertyChangedEventArgs("ShiftTime");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsSyncType = new PropertyChangedEventArgs("SyncType");

        private int _no;

        private OpModeSmCycleTime _cycleTime;

        private OpModeSmPdo _pdo;

        private OpModeSmShiftTime _shiftTime;

        private int _syncType;

        /// <summary>
        /// No is the only XML attribute of OpModeSm; the other four properties carry no XML marker,
        /// so XmlSerializer writes them as child elements named after the properties.
        /// </summary>
        [XmlAttribute]
        public int No
        {
            get
            {
                return this._no;
            }
            set
            {
                if (this._no == value)
                {
                    return;
                }
                this._no = value;
                this.NotifyPropertyChanged(OpModeSm.PropertyChangedEventArgsNo);
                this.OnNotifyPropertyChanged(); //^= "No"
            }
        }

        public OpModeSmCycleTime CycleTime
        {
            get
            {
                return this._cycleTime;
            }
            set
            {
                // Object.Equals compares references here, since none of the child classes
                // overrides Equals: assigning a different instance with identical values still
                // counts as a change, while null replacing null does not.
                if (Object.Equals(this._cycleTime, value))
                {
                    return;
                }
                this._cycleTime = value;
                this.NotifyPropertyChanged(OpModeSm.PropertyChangedEventArgsCycleTime);
                this.OnNotifyPropertyChanged(); //^= "CycleTime"
            }
        }

        public OpModeSmPdo Pdo
        {
            get
            {
                return this._pdo;
            }
            set
            {
                // A null value is accepted and stored; XmlSerializer then leaves the Pdo element
                // out of the output.
                if (Object.Equals(this._pdo, value))
                {
                    return;
                }
                this._pdo = value;
                this.NotifyPropertyChanged(OpModeSm.PropertyChangedEventArgsPdo);
                this.OnNotifyPropertyChanged(); //^= "Pdo"
            }
        }

        public OpModeSmShiftTime ShiftTime
        {
            get
            {
                return this._shiftTime;
            }
            set
            {
                if (Object.Equals(this._shiftTime, value))
                {
                    return;
                }
                this._shiftTime = value;
                this.NotifyPropertyChanged(OpModeSm.PropertyChangedEventArgsShiftTime);
                this.OnNotifyPropertyChanged(); //^= "ShiftTime"
            }
        }

        /// <summary>
        /// Unlike No, SyncType has no XmlAttribute, so it is written as a SyncType child element
        /// holding the integer.
        /// </summary>
        public int SyncType
        {
            get
            {
                return this._syncType;
            }
            set
            {
                if (this._syncType == value)
                {
                    return;
                }
                this._syncType = value;
                this.NotifyPropertyChanged(OpModeSm.PropertyChangedEventArgsSyncType);
                this.OnNotifyPropertyChanged(); //^= "SyncType"
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Virtual, so a derived class can override it to react to every change, but the
            // cached-args notification raised just before each call bypasses any override.
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        /// <summary>
        /// The parameterless constructor leaves all three child references null; XmlSerializer
        /// needs a public parameterless constructor to create instances while reading.
        /// </summary>
        public OpModeSm()
        {
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            // Reads the event field once, so the null test and the invocation use the same
            // delegate even if subscriptions change in between.
            if (handler != null) { handler(this, eventArgs); }
        }
    }

    [Serializable]
    public class OpModeSmCycleTime : INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsFactor = new PropertyChangedEventArgs("Factor");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsCycleTime = new PropertyChangedEventArgs("CycleTime");

        private int _cycleTime;

        private int _factor;

        /// <summary>
        /// Factor is an attribute of the element produced for OpModeSm.CycleTime; it has no
        /// DefaultValue, so it is written even when it is 0.
        /// </summary>
        [XmlAttribute]
        public int Factor
        {
            get
            {
                return this._factor;
            }
            set
            {
                if (this._factor == value)
                {
                    return;
                }
                this._factor = value;
                this.NotifyPropertyChanged(OpModeSmCycleTime.PropertyChangedEventArgsFactor);
                // CallerMemberName supplies "Factor" here, so subscribers receive the Factor
                // notification twice per change.
                this.OnNotifyPropertyChanged(); //^= "Factor"
            }
        }

        /// <summary>
        /// This property has no XmlText marker, so its value is written as a nested CycleTime child
        /// element rather than as the element's text.
        /// </summary>
        public int CycleTime
        {
            get
            {
                return this._cycleTime;
            }
            set
            {
                if (this._cycleTime == value)
                {
                    return;
                }
                this._cycleTime = value;
                this.NotifyPropertyChanged(OpModeSmCycleTime.PropertyChangedEventArgsCycleTime);
                this.OnNotifyPropertyChanged(); //^= "CycleTime"
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }

    [Serializable]
    public class OpModeSmPdo : INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsPdo = new PropertyChangedEventArgs("Pdo");

        /// <summary>
        /// The value is stored unsigned and has no XML marker, so it appears as a nested Pdo child
        /// element inside the element built for OpModeSm.Pdo.
        /// </summary>
        private uint _pdo;

        public uint Pdo
        {
            get
            {
                return this._pdo;
            }
            set
            {
                if (this._pdo == value)
                {
                    return;
                }
                this._pdo = value;
                this.NotifyPropertyChanged(OpModeSmPdo.PropertyChangedEventArgsPdo);
                this.OnNotifyPropertyChanged(); //^= "Pdo"
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }

    [Serializable]
    public class OpModeSmShiftTime : INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsMinAfterSync = new PropertyChangedEventArgs("MinAfterSync");

        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsShiftTime = new PropertyChangedEventArgs("ShiftTime");

        private int _shiftTime;

        private int _minAfterSync;

        /// <summary>
        /// MinAfterSync is an attribute of the ShiftTime element; with no DefaultValue,
        /// XmlSerializer writes it even when it is 0.
        /// </summary>
        [XmlAttribute]
        public int MinAfterSync
        {
            get
            {
                return this._minAfterSync;
            }
            set
            {
                if (this._minAfterSync == value)
                {
                    return;
                }
                this._minAfterSync = value;
                this.NotifyPropertyChanged(OpModeSmShiftTime.PropertyChangedEventArgsMinAfterSync);
                this.OnNotifyPropertyChanged(); //^= "MinAfterSync"
            }
        }

        /// <summary>
        /// Written as a nested ShiftTime child element, in the same way as CycleTime in
        /// OpModeSmCycleTime.
        /// </summary>
        public int ShiftTime
        {
            get
            {
                return this._shiftTime;
            }
            set
            {
                if (this._shiftTime == value)
                {
                    return;
                }
                this._shiftTime = value;
                this.NotifyPropertyChanged(OpModeSmShiftTime.PropertyChangedEventArgsShiftTime);
                this.OnNotifyPropertyChanged(); //^= "ShiftTime"
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        /// <summary>
        /// Non-virtual counterpart of OnNotifyPropertyChanged that reuses a prebuilt args object,
        /// so repeated changes allocate nothing.
        /// </summary>
        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }
}
