/*
 * Holds the list of group entries so that XmlSerializer writes them as repeated Group elements.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class Groups : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private System.Collections.ObjectModel.ObservableCollection<GroupType> _Group;

        /// <summary>
        /// With XmlElement on a collection, the items appear as sibling Group elements with no
        /// wrapper, and IsNullable=true writes a null item as an element marked xsi:nil.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public System.Collections.ObjectModel.ObservableCollection<GroupType> Group
        {
            get
            {
                return _Group;
            }
            set
            {
                // Only replacing the whole collection raises this notification; adding or removing
                // items is reported by the collection's own CollectionChanged event.
                if ((object.Equals(this._Group, value) != true))
                {
                    _Group = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Group");
                }
            }
        }
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
