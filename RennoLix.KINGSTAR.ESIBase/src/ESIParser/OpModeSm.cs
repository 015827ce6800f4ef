/*
 * Holds one OpModeSm record for XML serialization: the No attribute, three nested objects
 * (CycleTime, Pdo, ShiftTime) written as child elements, and an integer SyncType element. Each
 * setter ignores an equal value; otherwise it stores the new value and raises PropertyChanged with
 * the property's name. The nested objects raise their own events. This class notifies only when a
 * child reference is replaced, not when a field inside a child changes.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using PropertyChanged;

namespace ESIParser
{
    [Serializable]
    // ReSharper disable once InconsistentNaming
    public class OpModeSm : INotifyPropertyChanged
    {
        # region Attributes
        int _no;
        /// <summary>
        /// [XmlAttribute] writes No as an attribute of the element. The other properties here have
        /// no XML attribute, so XmlSerializer writes them as child elements.
        /// </summary>
        [XmlAttribute]
        public int No
        {
            get => _no;
            set
            {
                if (_no == value) { return; }
                _no = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        # region Elements
        OpModeSmCycleTime _cycleTime;
        public OpModeSmCycleTime CycleTime
        {
            get => _cycleTime;
            set
            {
                // object.Equals falls back to reference comparison because the nested classes do
                // not override Equals. A different instance with identical contents therefore
                // still raises PropertyChanged, while null over null returns early.
                if (Equals(_cycleTime, value)) { return; }
                _cycleTime = value;
                OnNotifyPropertyChanged();
            }
        }

        OpModeSmPdo _pdo;
        public OpModeSmPdo Pdo
        {
            get => _pdo;
            set
            {
                if (Equals(_pdo, value)) { return; }
                _pdo = value;
                OnNotifyPropertyChanged();
            }
        }

        OpModeSmShiftTime _shiftTime;
        public OpModeSmShiftTime ShiftTime
        {
            get => _shiftTime;
            set
            {
                if (Equals(_shiftTime, value)) { return; }
                _shiftTime = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        # region Sub-elements
        int _syncType;
        public int SyncType
        {
            get => _syncType;
            set
            {
                if (_syncType == value) { return; }
                _syncType = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        # region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling setter's name, for example
        /// "SyncType". Copying the handler to a local first means a handler removed between the
        /// null check and the call cannot cause a null dereference.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        # endregion
    }


}
