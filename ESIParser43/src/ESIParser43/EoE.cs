/*
 * Holds EoE settings: IP and MAC flags written as XML attributes, a list of init commands, and a
 * timestamp flag written as an element. All setters raise PropertyChanged only when the value
 * differs from the stored one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class EoE : INotifyPropertyChanged
    {
        private bool _iP;
        private bool _mAC;
        private ObservableCollection<EoEInitCmd> _initCmd;
        private bool _timeStamp;
        
        /// <summary>
        /// As an attribute, IP appears on the EoE element itself rather than as a child element,
        /// and XmlSerializer writes it as true or false.
        /// </summary>
        [XmlAttribute]
        public bool IP
        {
            get { return _iP; }
            set
            {
                if (_iP == value) return;
                _iP = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute]
        public bool MAC
        {
            get { return _mAC; }
            set
            {
                if (_mAC == value) return;
                _mAC = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Each command is written as a separate InitCmd element. The list is compared by
        /// reference, so only swapping in another instance notifies.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<EoEInitCmd> InitCmd
        {
            get { return _initCmd; }
            set
            {
                if (Equals(_initCmd, value)) return;
                _initCmd = value;
                OnNotifyPropertyChanged();
            }
        }

        public bool TimeStamp
        {
            get { return _timeStamp; }
            set
            {
                if (_timeStamp == value) return;
                _timeStamp = value;
                OnNotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName]string propertyName=null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
