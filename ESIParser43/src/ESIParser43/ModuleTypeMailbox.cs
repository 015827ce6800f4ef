/*
 * Wraps the CoE entries of a module mailbox in an observable list that is serialized as repeated
 * CoE elements. Replacing the list raises PropertyChanged. Changes inside the list are reported
 * only through the list's own CollectionChanged.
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
    public class ModuleTypeMailbox : INotifyPropertyChanged
    {
        private ObservableCollection<ModuleMailboxCoE> _coE;

        /// <summary>
        /// Nothing creates the list, so code that reads CoE must allow for null when the object was
        /// built by hand or no entries were deserialized.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<ModuleMailboxCoE> CoE
        {
            get
            {
                return this._coE;
            }
            set
            {
                if (object.Equals(this._coE, value))
                {
                    return;
                }
                this._coE = value;
                OnNotifyPropertyChanged(nameof(CoE));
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
