/*
 * Holds the type data of a module (type text, class, numeric ident and PDO group number) as a
 * bindable object for XmlSerializer. ModuleClass, ModuleIdent and ModulePdoGroup become XML
 * attributes, while Type, which has no attribute, becomes a child element. ModuleType reads
 * ModuleIdent and ModuleClass from an instance of this class to report its own ident and class,
 * falling back to 0 and an empty string when none is set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class ModuleTypeType : INotifyPropertyChanged
    {
        private string _ModuleClass;
        private uint _ModuleIdent;
        /// <summary>
        /// Starts at the int default of 0 until it is assigned or read from XML.
        /// </summary>
        private int _ModulePdoGroup;
        private string _Type;

        public string Type
        {
            get { return this._Type; }
            set
            {
                // The comparison is ordinal, so a change in letter case alone is raised as a
                // change. Two nulls count as equal and raise nothing.
                if (string.Equals(_Type, value, StringComparison.Ordinal))
                    return;

                this._Type = value;
                OnNotifyPropertyChanged();
            }
        }
        [XmlAttribute()]
        public string ModuleClass
        {
            get { return this._ModuleClass; }
            set
            {
                if (string.Equals(_ModuleClass, value, StringComparison.Ordinal))
                    return;

                this._ModuleClass = value;
                OnNotifyPropertyChanged();
            }
        }
        [XmlAttribute()]
        public uint ModuleIdent
        {
            get { return this._ModuleIdent; }
            set
            {
                if (_ModuleIdent == value)
                    return;

                this._ModuleIdent = value;
                OnNotifyPropertyChanged();
            }
        }

        [XmlAttribute()]
        public int ModulePdoGroup
        {
            get { return this._ModulePdoGroup; }
            set
            {
                if (_ModulePdoGroup == value)
                    return;

                this._ModulePdoGroup = value;
                OnNotifyPropertyChanged();
            }
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
