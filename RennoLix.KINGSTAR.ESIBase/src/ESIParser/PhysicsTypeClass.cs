/*
 * Holds a single Physics string, written as an XML attribute, and raises PropertyChanged when it
 * changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using PropertyChanged;
using KsLanguage;

namespace ESIParser
{
    [Serializable]
    // ReSharper disable once InconsistentNaming
    public class PhysicsTypeClass : INotifyPropertyChanged
    {
        # region Attributes
        string _physics;
        [XmlAttribute]
        public string Physics
        {
            get => _physics;
            set
            {
                // Ordinal comparison counts any difference in case or character as a change, while
                // null over null returns early.
                if (string.Equals(_physics, value, StringComparison.Ordinal)) { return; }
                _physics = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        
        # region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]  string propertyName=null)
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            var propertyChanged = PropertyChanged;
            // The handler was copied to a local first, so a handler list that became null after
            // the check is never called.
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

}
