/*
 * Models one profile entry: a profile number, channel data, diagnostics messages, a dictionary and
 * related file names. Each is exposed as a property that raises PropertyChanged only when the new
 * value differs from the stored one. Reference-typed members are compared with object.Equals, so
 * replacing a child with a different instance raises the event even when the contents match,
 * unless that child type overrides Equals. DictionarySpecified is derived from the dictionary's
 * contents rather than stored, so its value follows whatever the Dictionary holds.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Linq;
using System.Runtime.CompilerServices;
#pragma warning disable 1591
// ReSharper disable InconsistentNaming

namespace ESIParser
{
    [System.SerializableAttribute()]
    public class ProfileType : INotifyPropertyChanged, IDictionaryOwner
    {
        private int _profileNo;

        private int _addInfo;

        private int _channelCount;

        private ProfileTypeChannelInfo _channelInfo;

        private string _diagFile;

        private ObservableCollection<DiagnosticsType> _diagMessages;

        private DictionaryType _dictionary;

        private string _dictionaryFile;

        private VendorSpecificType _vendorSpecific;

        /// <summary>
        /// DefaultValue(0) makes XmlSerializer leave ProfileNo out when it is 0, and a missing
        /// element reads back as the field's default of 0, so the round trip keeps the value.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute()]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int ProfileNo
        {
            get
            {
                return _profileNo;
            }
            set
            {
                if (_profileNo == value)
                    return;

                _profileNo = value;
                OnNotifyPropertyChanged(nameof(ProfileNo));
            }
        }

        public int AddInfo
        {
            get
            {
                return _addInfo;
            }
            set
            {
                if (_addInfo == value)
                    return;

                _addInfo = value;
                OnNotifyPropertyChanged(nameof(AddInfo));
            }
        }

        public int ChannelCount
        {
            get
            {
                return _channelCount;
            }
            set
            {
                if (_channelCount == value)
                    return;

                _channelCount = value;
                OnNotifyPropertyChanged(nameof(ChannelCount));
            }
        }

        public ProfileTypeChannelInfo ChannelInfo
        {
            get
            {
                return _channelInfo;
            }
            set
            {
                // ProfileTypeChannelInfo does not override Equals, so this is a reference check:
                // assigning a new instance with identical values still raises the event, and null
                // to null does not.
                if (Equals(_channelInfo, value))
                    return;

                _channelInfo = value;
                OnNotifyPropertyChanged(nameof(ChannelInfo));
            }
        }

        public string DiagFile
        {
            get
            {
                return _diagFile;
            }
            set
            {
                if (string.Equals(_diagFile, value, StringComparison.Ordinal))
                    return;

                _diagFile = value;
                OnNotifyPropertyChanged(nameof(DiagFile));
            }
        }

        /// <summary>
        /// XmlElement on a collection writes each item as a repeated DiagMessages element directly
        /// inside the parent, with no wrapping list element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<DiagnosticsType> DiagMessages
        {
            get
            {
                return _diagMessages;
            }
            set
            {
                // ObservableCollection does not override Equals, so only the same instance, or
                // null replaced by null, counts as unchanged.
                if (Equals(_diagMessages, value))
                    return;

                _diagMessages = value;
                OnNotifyPropertyChanged(nameof(DiagMessages));
            }
        }

        public DictionaryType Dictionary
        {
            get
            {
                return _dictionary;
            }
            set
            {
                if (Equals(_dictionary, value))
                    return;

                _dictionary = value;
                OnNotifyPropertyChanged(nameof(Dictionary));
            }
        }

        /// <summary>
        /// The name follows XmlSerializer's Specified pattern for the Dictionary member; there is
        /// no setter, so the value is always computed from the dictionary's current contents.
        /// </summary>
        [DatIgnore]
        public bool DictionarySpecified
        {
            get
            {
                // When Dictionary or any node on the chain is null, the ?. operators stop there
                // and Get receives null.
                bool retVal = ESIBase.Utils.Get(Dictionary?.DataTypes?.DataType).Any();
                // |= does not short-circuit, so all three lookups run; the result is true if any
                // one yields an item, e.g. a dictionary holding only unit types reports true,
                // while one with all three lists empty reports false.
                retVal |= ESIBase.Utils.Get(Dictionary?.Objects?.Object).Any();
                retVal |= ESIBase.Utils.Get(Dictionary?.UnitTypes?.UnitType).Any();
                return retVal;
            }
        }

        public string DictionaryFile
        {
            get
            {
                return _dictionaryFile;
            }
            set
            {
                if (string.Equals(_dictionaryFile, value, StringComparison.Ordinal))
                    return;

                _dictionaryFile = value;
                OnNotifyPropertyChanged(nameof(DictionaryFile));
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get
            {
                return _vendorSpecific;
            }
            set
            {
                if (Equals(_vendorSpecific, value))
                    return;

                _vendorSpecific = value;
                OnNotifyPropertyChanged(nameof(VendorSpecific));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when no handler is subscribed, because the delegate is read once
            // and null-checked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
#pragma warning restore 1591
