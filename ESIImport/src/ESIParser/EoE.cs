/*
 * Holds three flags, IP, MAC and TimeStamp, plus an ordered list of init commands, and raises
 * PropertyChanged whenever one of them is set.
 */
namespace ESIParser
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Xml.Serialization;

    [Serializable()]
    public class EoE : INotifyPropertyChanged
    {

        /// <summary>
        /// False until set; when deserializing, a missing attribute leaves this default in place.
        /// </summary>
        private bool _iP;

        private bool _mAC;

        /// <summary>
        /// ObservableCollection keeps insertion order, so the commands appear in the order they
        /// were added or read.
        /// </summary>
        private ObservableCollection<EoEInitCmd> _initCmd;

        private bool _timeStamp;

        /// <summary>
        /// XmlSerializer writes IP and MAC as attributes of the enclosing element, while TimeStamp
        /// and InitCmd, which lack this attribute, are written as child elements.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IP
        {
            get
            {
                return this._iP;
            }
            set
            {
                this._iP = value;
                OnNotifyPropertyChanged("IP");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool MAC
        {
            get
            {
                return this._mAC;
            }
            set
            {
                this._mAC = value;
                OnNotifyPropertyChanged("MAC");
            }
        }

        public ObservableCollection<EoEInitCmd> InitCmd
        {
            get
            {
                return this._initCmd;
            }
            set
            {
                this._initCmd = value;
                OnNotifyPropertyChanged("InitCmd");
            }
        }

        public bool TimeStamp
        {
            get
            {
                return this._timeStamp;
            }
            set
            {
                this._timeStamp = value;
                OnNotifyPropertyChanged("TimeStamp");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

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
