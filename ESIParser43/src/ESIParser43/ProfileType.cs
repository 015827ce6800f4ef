/*
 * Holds one profile's settings: a profile number, integer info fields, channel information,
 * diagnostic messages, a dictionary, file names and vendor-specific data. All of it sits in a
 * change-notifying object that also implements IDictionaryOwner. Each setter returns early when
 * the new value equals the stored one and otherwise stores it and raises PropertyChanged with the
 * property's name. Strings compare ordinally, and object and collection members compare through
 * object.Equals. DictionarySpecified is computed on each read from the current Dictionary rather
 * than stored, so it follows later changes to that dictionary's lists.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using ESIBase43;
using System.Linq;

namespace ESIParser43
{
    [Serializable]
    public class ProfileType : INotifyPropertyChanged, IDictionaryOwner
    {
        /// <summary>
        /// With XmlSerializer, DefaultValue(0) means a ProfileNo of 0 is left out of the output. A
        /// document without the element leaves the field at its initial 0, so both cases round-trip
        /// to the same value.
        /// </summary>
        [XmlElement]
        [System.ComponentModel.DefaultValue(0)]
        public Int32 ProfileNo
        {
            get { return _profileNo; }
            set
            {
                if (_profileNo == value)
                    return;
                _profileNo = value;
                OnNotifyPropertyChanged(nameof(ProfileNo));
            }
        }
        private Int32 _profileNo;
        public Int32 AddInfo
        {
            get { return _addInfo; }
            set
            {
                if (_addInfo == value)
                    return;
                _addInfo = value;
                OnNotifyPropertyChanged(nameof(AddInfo));
            }
        }
        private Int32 _addInfo;
        public Int32 ChannelCount
        {
            get { return _channelCount; }
            set
            {
                if (_channelCount == value)
                    return;
                _channelCount = value;
                OnNotifyPropertyChanged(nameof(ChannelCount));
            }
        }
        private Int32 _channelCount;
        public ProfileTypeChannelInfo ChannelInfo
        {
            get { return _channelInfo; }
            set
            {
                // object.Equals is true for the same instance or two nulls, so reassigning the
                // same ChannelInfo raises nothing. Edits made inside the held object are not
                // reported through this class's event.
                if (Equals(_channelInfo, value))
                    return;
                _channelInfo = value;
                OnNotifyPropertyChanged(nameof(ChannelInfo));
            }
        }
        private ProfileTypeChannelInfo _channelInfo;
        public String DiagFile
        {
            get { return _diagFile; }
            set
            {
                if (String.Equals(_diagFile, value, StringComparison.Ordinal))
                    return;
                _diagFile = value;
                OnNotifyPropertyChanged(nameof(DiagFile));
            }
        }
        private String _diagFile;
        /// <summary>
        /// XmlElement on a collection writes each item as a repeated DiagMessages element with no
        /// wrapping element. Replacing the collection notifies, but adding or removing items only
        /// raises the collection's own CollectionChanged.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<DiagnosticsType> DiagMessages
        {
            get { return _diagMessages; }
            set
            {
                if (Equals(_diagMessages, value))
                    return;
                _diagMessages = value;
                OnNotifyPropertyChanged(nameof(DiagMessages));
            }
        }
        private ObservableCollection<DiagnosticsType> _diagMessages;
        public DictionaryType Dictionary
        {
            get { return _dictionary; }
            set
            {
                if (Equals(_dictionary, value))
                    return;
                _dictionary = value;
                OnNotifyPropertyChanged(nameof(Dictionary));
            }
        }
        private DictionaryType _dictionary;
        /// <summary>
        /// XmlSerializer treats a public Boolean named after a member plus "Specified" as deciding
        /// whether that member is written. Here Dictionary is emitted only when at least one of its
        /// data type, object or unit type lists yields an element. The null-conditional chains stop
        /// at a missing Dictionary or sub-section and pass null to Utils.Get instead of throwing at
        /// that point.
        /// </summary>
        [DatIgnore]
        public Boolean DictionarySpecified =>
            Utils.Get(Dictionary?.DataTypes?.DataType).Any() ||
            Utils.Get(Dictionary?.Objects?.Object).Any() ||
            Utils.Get(Dictionary?.UnitTypes?.UnitType).Any();
        public String DictionaryFile
        {
            get { return _dictionaryFile; }
            set
            {
                if (String.Equals(_dictionaryFile, value, StringComparison.Ordinal))
                    return;
                _dictionaryFile = value;
                OnNotifyPropertyChanged(nameof(DictionaryFile));
            }
        }
        private String _dictionaryFile;
        public VendorSpecificType VendorSpecific
        {
            get { return _vendorSpecific; }
            set
            {
                if (Equals(_vendorSpecific, value))
                    return;
                _vendorSpecific = value;
                OnNotifyPropertyChanged(nameof(VendorSpecific));
            }
        }
        private VendorSpecificType _vendorSpecific;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] String propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
