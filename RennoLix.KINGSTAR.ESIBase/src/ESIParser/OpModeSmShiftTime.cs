/*
 * Holds a MinAfterSync attribute and an integer ShiftTime child element for XML serialization.
 * Each setter stores a changed value and raises PropertyChanged with the property's name.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using PropertyChanged;

namespace ESIParser
{
    [Serializable]
    // ReSharper disable once InconsistentNaming
    public class OpModeSmShiftTime : INotifyPropertyChanged
    {
        # region Attributes
        int _minAfterSync;
        /// <summary>
        /// MinAfterSync is written as an XML attribute of the element. ShiftTime below has no XML
        /// attribute, so it is written as a child element.
        /// </summary>
        [XmlAttribute]
        public int MinAfterSync
        {
            get => _minAfterSync;
            set
            {
                if (_minAfterSync == value) { return; }
                _minAfterSync = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        # region Sub-elements
        int _shiftTime;
        public int ShiftTime
        {
            get => _shiftTime;
            set
            {
                if (_shiftTime == value) { return; }
                _shiftTime = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        # region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The local copy keeps the handler list from turning null between the check and the
            // call.
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        # endregion
    }
}
