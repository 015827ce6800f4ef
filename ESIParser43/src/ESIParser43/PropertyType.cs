/*
 * Holds one name, value and description triple as a change-notifying object. Each string setter
 * compares ordinally, stores the value only when it differs, and then raises PropertyChanged with
 * the property's name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser43
{
    [Serializable]
    public class PropertyType : INotifyPropertyChanged
    {
        public String Desc
        {
            get { return _desc; }
            set
            {
                if (String.Equals(_desc, value, StringComparison.Ordinal))
                    return;
                _desc = value;
                OnNotifyPropertyChanged(nameof(Desc));
            }
        }
        private String _desc;
        public String Name
        {
            get { return _name; }
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal))
                    return;
                _name = value;
                OnNotifyPropertyChanged(nameof(Name));
            }
        }
        private String _name;
        public String Value
        {
            get { return _value; }
            set
            {
                // Assigning "5" over "5" raises nothing, whereas "5 " over "5" differs ordinally
                // and notifies. Callers that want trimmed or case-insensitive matching must
                // normalize before assigning.
                if (String.Equals(_value, value, StringComparison.Ordinal))
                    return;
                _value = value;
                OnNotifyPropertyChanged(nameof(Value));
            }
        }
        private String _value;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] String propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
