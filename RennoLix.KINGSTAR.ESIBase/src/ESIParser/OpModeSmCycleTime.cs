/*
 * Carries a Factor attribute and an integer CycleTime child element for XML serialization, and
 * each setter raises PropertyChanged only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using PropertyChanged;

namespace ESIParser
{
    [Serializable]
    // ReSharper disable once InconsistentNaming
    public class OpModeSmCycleTime : INotifyPropertyChanged
    {
        # region Attributes
        int _factor;
        /// <summary>
        /// Factor is written as an attribute, while CycleTime has no XML attribute and becomes a
        /// child element of the same name.
        /// </summary>
        [XmlAttribute]
        public int Factor
        {
            get => _factor;
            set
            {
                if (_factor == value) { return; }
                _factor = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        # region Sub-elements
        int _cycleTime;
        public int CycleTime
        {
            get => _cycleTime;
            set
            {
                // An equal value returns early, so setting the same number, including the initial
                // 0, raises no event.
                if (_cycleTime == value) { return; }
                _cycleTime = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        # region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        # endregion
    }
}
