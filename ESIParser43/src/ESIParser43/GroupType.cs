/*
 * Describes one group entry as a bindable object: a parent reference, a sort position, name, type
 * and comment text, three image-related strings and a vendor-specific block. Each setter stores a
 * value only when it differs from the current one, then raises PropertyChanged with the matching
 * name. Strings use ordinal comparison, SortOrder uses numeric comparison and the object-valued
 * members use object.Equals. No member is validated or filled in, so any reference-typed member
 * may be null after construction or deserialization.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class GroupType : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private ParentGroupType _ParentGroup;
        private int _SortOrder;
        private string _Comment;
        private string _Image16x14;
        private string _ImageData16x14;
        private string _ImageFile16x14;
        private string _Name;
        private string _Type;
        private VendorSpecificType _VendorSpecific;

        /// <summary>
        /// Uses object.Equals, so unless ParentGroupType overrides Equals, only assigning a
        /// different instance counts as a change.
        /// </summary>
        public ParentGroupType ParentGroup
        {
            get
            {
                return _ParentGroup;
            }
            set
            {
                if ((object.Equals(this._ParentGroup, value) != true))
                {
                    _ParentGroup = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("ParentGroup");
                }
            }
        }
        /// <summary>
        /// SortOrder is the only member mapped to an XML attribute; the others have no mapping
        /// attribute and are written by XmlSerializer as child elements.
        /// </summary>
        [XmlAttribute()]
        public int SortOrder
        {
            get
            {
                return _SortOrder;
            }
            set
            {
                // Integer comparison only, with no range enforced: negative and duplicate sort
                // positions are stored as given.
                if ((this._SortOrder != value))
                {
                    _SortOrder = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("SortOrder");
                }
            }
        }
        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                // Ordinal comparison is case-sensitive and treats two nulls as equal, so "Motor"
                // after "motor" raises a notification while null after null does not.
                if ((string.Equals(_Comment, value, System.StringComparison.Ordinal) != true))
                {
                    _Comment = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Comment");
                }
            }
        }
        /// <summary>
        /// The three image strings are independent fields; setting one neither clears nor derives
        /// the others.
        /// </summary>
        public string Image16x14
        {
            get
            {
                return _Image16x14;
            }
            set
            {
                if ((string.Equals(_Image16x14, value, System.StringComparison.Ordinal) != true))
                {
                    _Image16x14 = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Image16x14");
                }
            }
        }
        public string ImageData16x14
        {
            get
            {
                return _ImageData16x14;
            }
            set
            {
                if ((string.Equals(_ImageData16x14, value, System.StringComparison.Ordinal) != true))
                {
                    _ImageData16x14 = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("ImageData16x14");
                }
            }
        }
        public string ImageFile16x14
        {
            get
            {
                return _ImageFile16x14;
            }
            set
            {
                if ((string.Equals(_ImageFile16x14, value, System.StringComparison.Ordinal) != true))
                {
                    _ImageFile16x14 = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("ImageFile16x14");
                }
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if ((string.Equals(_Name, value, System.StringComparison.Ordinal) != true))
                {
                    _Name = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Name");
                }
            }
        }
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if ((string.Equals(_Type, value, System.StringComparison.Ordinal) != true))
                {
                    _Type = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Type");
                }
            }
        }
        public VendorSpecificType VendorSpecific
        {
            get
            {
                return _VendorSpecific;
            }
            set
            {
                // Same reference-based change check as ParentGroup: editing the existing
                // VendorSpecific object raises nothing here, since only this setter notifies.
                if ((object.Equals(this._VendorSpecific, value) != true))
                {
                    _VendorSpecific = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("VendorSpecific");
                }
            }
        }
        /// <summary>
        /// Taking a snapshot of the handler avoids calling null if the last subscriber detaches
        /// between the check and the invocation.
        /// </summary>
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
