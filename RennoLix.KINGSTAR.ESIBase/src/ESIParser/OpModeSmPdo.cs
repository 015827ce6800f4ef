/*
 * Wraps a single unsigned Pdo value, written as a child element, and raises PropertyChanged only
 * when a different value is assigned.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using PropertyChanged;

namespace ESIParser
{
    [Serializable]
    // ReSharper disable once InconsistentNaming
    public class OpModeSmPdo : INotifyPropertyChanged
    {
        # region Sub-elements
        uint _pdo;
        public uint Pdo
        {
            get => _pdo;
            set
            {
                // Assigning the current value, for example 0 on a new object, returns here without
                // notifying.
                if (_pdo == value) { return; }
                _pdo = value;
                OnNotifyPropertyChanged();
            }
        }
        # endregion
        # region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        # endregion
    }
}
