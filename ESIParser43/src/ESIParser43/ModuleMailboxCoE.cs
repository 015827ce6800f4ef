/*
 * Describes one CoE block of a module mailbox: seven boolean flags and an optional file name are
 * serialized as XML attributes, and a list of ModuleMailboxCoEInitCmd items as repeated child
 * elements. Setters keep the usual pattern: an unchanged value is ignored, and a new one is stored
 * and reported through PropertyChanged. Objects are filled by XmlSerializer or by callers; no
 * member of this class reads another, so the flags are independent values. Any flag whose
 * attribute is missing from the XML keeps the bool default, false.
 */
namespace ESIParser43 {
    using System.Collections.ObjectModel;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using System.Xml;

    [Serializable]
    public class ModuleMailboxCoE : INotifyPropertyChanged
    {
        /// <summary>
        /// All fields start at their type defaults: false for the flags, null for the file name and
        /// for the command list.
        /// </summary>
        private bool _completeAccess;
        private string _edsFile;
        private bool _moduleOD;
        private bool _pdoAssign;
        private bool _pdoConfig;
        private bool _pdoUpload;
        private bool _sdoInfo;
        private bool _segmentedSdo;
        private ObservableCollection<ModuleMailboxCoEInitCmd> _initCmd;

        /// <summary>
        /// XmlAttribute puts this on the CoE element itself as xs:boolean text, so "true", "false",
        /// "1" and "0" are accepted on read, and "true" or "false" is written.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompleteAccess
        {
            get
            {
                return this._completeAccess;
            }
            set
            {
                if ((this._completeAccess == value))
                {
                    return;
                }
                this._completeAccess = value;
                OnNotifyPropertyChanged(nameof(CompleteAccess));
            }
        }

        /// <summary>
        /// XmlSerializer leaves out a null string attribute when writing, so an unset EdsFile
        /// produces no attribute at all.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EdsFile
        {
            get
            {
                return this._edsFile;
            }
            set
            {
                // The check is ordinal, so a change that differs only in case still counts as a
                // change and raises the event.
                if ((string.Equals(this._edsFile, value, System.StringComparison.Ordinal)))
                {
                    return;
                }
                this._edsFile = value;
                OnNotifyPropertyChanged(nameof(EdsFile));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ModuleOD
        {
            get
            {
                return this._moduleOD;
            }
            set
            {
                if ((this._moduleOD == value))
                {
                    return;
                }
                this._moduleOD = value;
                OnNotifyPropertyChanged(nameof(ModuleOD));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoAssign
        {
            get
            {
                return this._pdoAssign;
            }
            set
            {
                if ((this._pdoAssign == value))
                {
                    return;
                }
                this._pdoAssign = value;
                OnNotifyPropertyChanged(nameof(PdoAssign));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoConfig
        {
            get
            {
                return this._pdoConfig;
            }
            set
            {
                if ((this._pdoConfig == value))
                {
                    return;
                }
                this._pdoConfig = value;
                OnNotifyPropertyChanged(nameof(PdoConfig));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoUpload
        {
            get
            {
                return this._pdoUpload;
            }
            set
            {
                if ((this._pdoUpload == value))
                {
                    return;
                }
                this._pdoUpload = value;
                OnNotifyPropertyChanged(nameof(PdoUpload));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SdoInfo
        {
            get
            {
                return this._sdoInfo;
            }
            set
            {
                if ((this._sdoInfo == value))
                {
                    return;
                }
                this._sdoInfo = value;
                OnNotifyPropertyChanged(nameof(SdoInfo));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SegmentedSdo
        {
            get
            {
                return this._segmentedSdo;
            }
            set
            {
                if ((this._segmentedSdo == value))
                {
                    return;
                }
                this._segmentedSdo = value;
                OnNotifyPropertyChanged(nameof(SegmentedSdo));
            }
        }

        /// <summary>
        /// Each command becomes its own InitCmd element directly under the CoE element, with no
        /// wrapper. Nothing in this class creates the list, so readers must allow for null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<ModuleMailboxCoEInitCmd> InitCmd
        {
            get
            {
                return this._initCmd;
            }
            set
            {
                // The comparison is by reference, so commands added to the existing list do not
                // raise PropertyChanged for InitCmd. Watch the list's CollectionChanged for those.
                if (object.Equals(this._initCmd, value))
                {
                    return;
                }
                this._initCmd = value;
                OnNotifyPropertyChanged(nameof(InitCmd));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so the null test and the call work on the same
        /// delegate even if subscribers change on another thread.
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
