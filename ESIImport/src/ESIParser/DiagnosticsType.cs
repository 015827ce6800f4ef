/*
 * Groups a diagnostic message with three lists of enumeration entries, each entry an EnumInfoType
 * carrying a number, a text and a comment. Every setter replaces the stored reference and then
 * raises PropertyChanged by name, so views bound to this object see whole-list replacements.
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
    public class DiagnosticsType : INotifyPropertyChanged
    {

        /// <summary>
        /// Stays null until assigned, and nothing here creates it or the lists at construction, so
        /// readers must check for null.
        /// </summary>
        private DiagMessage _diagMessage;

        /// <summary>
        /// Adding or removing items in an existing list raises only the collection's own
        /// CollectionChanged event; PropertyChanged for DiagReaction fires only when the whole
        /// collection is replaced through the setter.
        /// </summary>
        private ObservableCollection<EnumInfoType> _diagReaction;

        private ObservableCollection<EnumInfoType> _diagReset;

        private ObservableCollection<EnumInfoType> _diagType;

        public DiagMessage DiagMessage
        {
            get
            {
                return this._diagMessage;
            }
            set
            {
                this._diagMessage = value;
                OnNotifyPropertyChanged("DiagMessage");
            }
        }

        public ObservableCollection<EnumInfoType> DiagReaction
        {
            get
            {
                return this._diagReaction;
            }
            set
            {
                this._diagReaction = value;
                OnNotifyPropertyChanged("DiagReaction");
            }
        }

        public ObservableCollection<EnumInfoType> DiagReset
        {
            get
            {
                return this._diagReset;
            }
            set
            {
                this._diagReset = value;
                OnNotifyPropertyChanged("DiagReset");
            }
        }

        public ObservableCollection<EnumInfoType> DiagType
        {
            get
            {
                return this._diagType;
            }
            set
            {
                this._diagType = value;
                OnNotifyPropertyChanged("DiagType");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {

            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // Handlers run synchronously on the thread that called the setter, and an
                // exception from one of them propagates out of that setter after the field has
                // already changed.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
