/*
 * Wraps one observable list of UnitTypeType entries for DictionaryType.UnitTypes, raising
 * PropertyChanged with the name UnitType whenever the list reference is set.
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
    public class DictionaryTypeUnitTypes : INotifyPropertyChanged
    {

        /// <summary>
        /// Null until assigned, so an unset section reads as no list rather than as an empty one.
        /// </summary>
        private ObservableCollection<UnitTypeType> _unitType;

        public ObservableCollection<UnitTypeType> UnitType
        {
            get
            {
                return this._unitType;
            }
            set
            {
                this._unitType = value;
                OnNotifyPropertyChanged("UnitType");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {

            // Taking a local copy of the delegate keeps the null check and the call on the same
            // value even if subscribers change concurrently.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
