/*
 * Holds a block of channel, diagnostic and initialization-command settings as a change-notifying
 * object. It is declared in the ESIParser namespace rather than ESIParser43. Two scalar members
 * are written as XML attributes, and two list members are written as repeated elements. Each
 * setter returns early on an equal value and otherwise stores it and raises PropertyChanged with
 * the property's name.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class SoE : INotifyPropertyChanged
    {   
        [XmlAttribute]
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
        /// <summary>
        /// The flag starts false, so setting false on a new instance raises nothing.
        /// </summary>
        [XmlAttribute]
        public Boolean DriveFollowsBit3Support
        {
            get { return _driveFollowsBit3Support; }
            set
            {
                if (_driveFollowsBit3Support == value)
                    return;
                _driveFollowsBit3Support = value;
                OnNotifyPropertyChanged(nameof(DriveFollowsBit3Support));
            }
        }
        private Boolean _driveFollowsBit3Support;
        /// <summary>
        /// Each string in the collection is written as its own repeated DiagFile element. Adding or
        /// removing file names reports through CollectionChanged, not through this class's
        /// PropertyChanged.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<String> DiagFile
        {
            get { return _diagFile; }
            set
            {
                if (Equals(_diagFile, value))
                    return;
                _diagFile = value;
                OnNotifyPropertyChanged(nameof(DiagFile));
            }
        }
        private ObservableCollection<String> _diagFile;
        /// <summary>
        /// Unlike the two collections, this holds a single DiagnosticsType instance, so it maps to
        /// one child element rather than a repeated list.
        /// </summary>
        public DiagnosticsType DiagMessages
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
        private DiagnosticsType _diagMessages;
        /// <summary>
        /// Init commands are written as repeated InitCmd elements in collection order. Replacing
        /// the collection with the same instance raises no event.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<SoEInitCmd> InitCmd
        {
            get { return _initCmd; }
            set
            {
                if (Equals(_initCmd, value))
                    return;
                _initCmd = value;
                OnNotifyPropertyChanged(nameof(InitCmd));
            }
        }
        private ObservableCollection<SoEInitCmd> _initCmd;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName only supplies the name when the argument is omitted; every setter here
        /// passes nameof explicitly.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] String propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
