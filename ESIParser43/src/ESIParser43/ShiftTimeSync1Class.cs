/*
 * Holds a set of integer and Boolean timing settings as a change-notifying object. Four of its
 * members are marked as XML attributes and ShiftTimeSync1 keeps the default element mapping. Each
 * setter returns early on an equal value and otherwise stores it and raises PropertyChanged with
 * the property's name.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace ESIParser43
{
    [Serializable]
    public class ShiftTimeSync1Class : INotifyPropertyChanged
    {
        /// <summary>
        /// The Int32 settings accept any value, including negatives; no setter limits their range.
        /// </summary>
        [XmlAttribute]
        public Int32 Factor
        {
            get { return _factor; }
            set
            {
                if (_factor == value)
                    return;
                _factor = value;
                OnNotifyPropertyChanged(nameof(Factor));
            }
        }
        private Int32 _factor;
        [XmlAttribute]
        public Boolean Input
        {
            get { return _input; }
            set
            {
                // The field starts false, so the first assignment of true is the first one to
                // raise PropertyChanged.
                if (_input == value)
                    return;
                _input = value;
                OnNotifyPropertyChanged(nameof(Input));
            }
        }
        private Boolean _input;
        [XmlAttribute]
        public Int32 InputDelayTime
        {
            get { return _inputDelayTime; }
            set
            {
                if (_inputDelayTime == value)
                    return;
                _inputDelayTime = value;
                OnNotifyPropertyChanged(nameof(InputDelayTime));
            }
        }
        private Int32 _inputDelayTime;
        [XmlAttribute]
        public Int32 OutputDelayTime
        {
            get { return _outputDelayTime; }
            set
            {
                if (_outputDelayTime == value)
                    return;
                _outputDelayTime = value;
                OnNotifyPropertyChanged(nameof(OutputDelayTime));
            }
        }
        private Int32 _outputDelayTime;
        /// <summary>
        /// Without XmlAttribute this member is written as a child element rather than as an
        /// attribute like the four above it.
        /// </summary>
        public Int32 ShiftTimeSync1
        {
            get { return _shiftTimeSync1; }
            set
            {
                if (_shiftTimeSync1 == value)
                    return;
                _shiftTimeSync1 = value;
                OnNotifyPropertyChanged(nameof(ShiftTimeSync1));
            }
        }
        private Int32 _shiftTimeSync1;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
