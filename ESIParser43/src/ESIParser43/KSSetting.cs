/*
 * Holds one key/value pair of strings, both written as XML attributes, and raises
 * OnNotifyPropertyChanged only when a setter receives a different value.
 */
using System;
using System.Xml.Serialization;

namespace ESIParser43
{
    [Serializable]
    public class KSSetting : KSType
    {
        [XmlAttribute]
        public string Key
        {
            get => _key;
            set
            {
                // The comparison is ordinal and case-sensitive. "Mode" to "mode" notifies, null to
                // null does not, and null to an empty string does.
                if (string.Equals(_key, value, StringComparison.Ordinal))
                {
                    return;
                }


                _key = value;
                OnNotifyPropertyChanged(nameof(Key));
            }
        }
        private string _key;

        [XmlAttribute]
        public string Value
        {
            get => _value;
            set
            {
                if (string.Equals(_value, value, StringComparison.Ordinal))
                {
                    return;
                }


                _value = value;
                OnNotifyPropertyChanged(nameof(Value));
            }
        }
        private string _value;
    }
}
