/*
 * Holds a single ParentGroup string, serialized as a child element, and raises PropertyChanged
 * whenever it changes.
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
    public class ParentGroupType : INotifyPropertyChanged
    {
        # region Sub-elements
        string _parentGroup;
        public string ParentGroup
        {
            get => _parentGroup;
            set
            {
                // Ordinal comparison is case-sensitive, so changing "a" to "A" stores the new text
                // and notifies. Null over null returns early with no event.
                if (string.Equals(_parentGroup, value, StringComparison.Ordinal)) { return; }
                _parentGroup = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion

        # region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies "ParentGroup" when called from that setter.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName]  string propertyName=null)
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        # endregion
    }

}
