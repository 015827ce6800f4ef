/*
 * Holds the list of module types as a bindable root object for XmlSerializer.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class Modules : INotifyPropertyChanged
    {
        private ObservableCollection<ModuleType> _Module;

        /// <summary>
        /// XmlElement on the collection writes each ModuleType as a repeated Module element
        /// directly under this one, with no wrapping element.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<ModuleType> Module
        {
            get { return this._Module; }
            set
            {
                // Only replacing the collection raises PropertyChanged; adding or removing modules
                // inside it raises nothing on this object.
                if (Equals(_Module, value))
                    return;

                this._Module = value;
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
