/*
 * Holds one CoE mailbox description for a module as a bindable object that XmlSerializer can read
 * and write: seven scalar settings map to XML attributes and the init commands map to repeated
 * child elements. Every setter compares the new value with the stored one first and returns early
 * on a match, so PropertyChanged fires only on a real change. CallerMemberName fills in the
 * property name in each event from the setter that calls OnNotifyPropertyChanged. ModuleType
 * reaches the init commands of its first instance of this class through
 * ModuleTypeMailbox.CoeInstance.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser
{
    [Serializable]
    public class ModuleMailboxCoE : INotifyPropertyChanged
    {
        private bool _CompleteAccess;
        private string _EdsFile;
        private bool _ModuleOD;
        private bool _PdoAssign;
        private bool _PdoConfig;
        private bool _PdoUpload;
        private bool _SdoInfo;
        private bool _SegmentedSdo;
        /// <summary>
        /// Init commands, null until assigned or deserialized. Only replacing the whole collection
        /// raises PropertyChanged on this object; adding or removing items inside it raises nothing
        /// here.
        /// </summary>
        private SmartCollection<ModuleMailboxCoEInitCmd> _InitCmd;

        [XmlAttribute()]
        public string EdsFile
        {
            get { return this._EdsFile; }
            set
            {
                // The comparison is ordinal, so names that differ only in letter case count as
                // different and raise the event. Two nulls count as equal.
                if (string.Equals(_EdsFile, value, StringComparison.Ordinal))
                    return;

                this._EdsFile = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public bool CompleteAccess
        {
            get { return this._CompleteAccess; }
            set
            {
                if (_CompleteAccess == value)
                    return;

                this._CompleteAccess = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public bool PdoConfig
        {
            get { return this._PdoConfig; }
            set
            {
                if (_PdoConfig == value)
                    return;

                this._PdoConfig = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public bool PdoUpload
        {
            get { return this._PdoUpload; }
            set
            {
                if (_PdoUpload == value)
                    return;

                this._PdoUpload = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public bool SdoInfo
        {
            get { return this._SdoInfo; }
            set
            {
                if (_SdoInfo == value)
                    return;

                this._SdoInfo = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public bool PdoAssign
        {
            get { return this._PdoAssign; }
            set
            {
                if (_PdoAssign == value)
                    return;

                this._PdoAssign = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public bool SegmentedSdo
        {
            get { return this._SegmentedSdo; }
            set
            {
                if (_SegmentedSdo == value)
                    return;

                this._SegmentedSdo = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// XmlElement on a collection makes each command a repeated InitCmd element directly under
        /// this one, with no wrapping element.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public SmartCollection<ModuleMailboxCoEInitCmd> InitCmd
        {
            get { return this._InitCmd; }
            set
            {
                // object.Equals is true for two nulls or for the same instance, so assigning the
                // collection already held raises nothing.
                if (Equals(_InitCmd, value))
                    return;

                this._InitCmd = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public bool ModuleOD
        {
            get { return this._ModuleOD; }
            set
            {
                if (_ModuleOD == value)
                    return;

                this._ModuleOD = value;
                OnNotifyPropertyChanged();
            }
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with no subscribers the call
        /// does nothing.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
