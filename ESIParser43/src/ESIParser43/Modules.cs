/*
 * Acts as the container for module descriptions: one observable list of ModuleType, serialized as
 * repeated Module elements with no wrapper. Only replacing the whole list raises PropertyChanged.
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
    public class Modules : INotifyPropertyChanged
    {
        private ObservableCollection<ModuleType> _module;

        /// <summary>
        /// The list starts null and is never created here. Callers must create or assign it before
        /// adding modules, and watch CollectionChanged to see additions to an existing list.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public ObservableCollection<ModuleType> Module
        {
            get
            {
                return this._module;
            }
            set
            {
                if (object.Equals(this._module, value))
                {
                    return;
                }
                this._module = value;
                OnNotifyPropertyChanged(nameof(Module));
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
