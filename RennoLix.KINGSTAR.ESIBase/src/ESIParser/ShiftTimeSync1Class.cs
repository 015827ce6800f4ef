/*
 * Groups the settings tied to the ShiftTimeSync1 value: a factor, an input flag, and input and
 * output delay times, each kept in a field and announced through PropertyChanged only when it
 * changes. Four members are XML attributes on the element, while ShiftTimeSync1 carries no XML
 * marker and is written as a child element.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
#pragma warning disable 1591
// ReSharper disable InconsistentNaming

namespace ESIParser
{
    [System.SerializableAttribute()]
    public class ShiftTimeSync1Class : INotifyPropertyChanged
    {
        /// <summary>
        /// Backs ShiftTimeSync1; all ints here start at 0 and the bool at false, so assigning those
        /// values to a new instance raises no event.
        /// </summary>
        private int _shiftTimeSync1;

        private int _factor;

        private bool _input;

        private int _inputDelayTime;

        private int _outputDelayTime;

        /// <summary>
        /// XML attributes must parse as int when read back; text such as "1.5" makes XmlSerializer
        /// throw instead of loading the object.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Factor
        {
            get
            {
                return _factor;
            }
            set
            {
                if (_factor == value)
                    return;

                _factor = value;
                OnNotifyPropertyChanged(nameof(Factor));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Input
        {
            get
            {
                return _input;
            }
            set
            {
                if (_input == value)
                    return;

                _input = value;
                OnNotifyPropertyChanged(nameof(Input));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int InputDelayTime
        {
            get
            {
                return _inputDelayTime;
            }
            set
            {
                // The setter only checks equality, so any int, including a negative one, is
                // stored; no range is enforced here.
                if (_inputDelayTime == value)
                    return;

                _inputDelayTime = value;
                OnNotifyPropertyChanged(nameof(InputDelayTime));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OutputDelayTime
        {
            get
            {
                return _outputDelayTime;
            }
            set
            {
                if (_outputDelayTime == value)
                    return;

                _outputDelayTime = value;
                OnNotifyPropertyChanged(nameof(OutputDelayTime));
            }
        }

        public int ShiftTimeSync1
        {
            get
            {
                return _shiftTimeSync1;
            }
            set
            {
                if (_shiftTimeSync1 == value)
                    return;

                _shiftTimeSync1 = value;
                // The name passed is the property's own, so listeners filtering on
                // "ShiftTimeSync1" see this change.
                OnNotifyPropertyChanged(nameof(ShiftTimeSync1));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
#pragma warning restore 1591
