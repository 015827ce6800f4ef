/*
 * Describes one init command with a comment, a byte payload, a transition string and an integer
 * type. EoE holds these in a list, and each setter here stores its value and raises
 * PropertyChanged with the property name.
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
    public class EoEInitCmd : INotifyPropertyChanged
    {

        private string _comment;

        /// <summary>
        /// The byte list starts null, not empty. Assigning a new list raises PropertyChanged, but
        /// Add or Remove on it does not.
        /// </summary>
        private ObservableCollection<byte> _data;

        /// <summary>
        /// Kept as free text; this class does not parse or validate the transition value.
        /// </summary>
        private string _transition;

        private int _type;

        public string Comment
        {
            get
            {
                return this._comment;
            }
            set
            {
                this._comment = value;
                OnNotifyPropertyChanged("Comment");
            }
        }

        public ObservableCollection<byte> Data
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
                OnNotifyPropertyChanged("Data");
            }
        }

        public string Transition
        {
            get
            {
                return this._transition;
            }
            set
            {
                this._transition = value;
                OnNotifyPropertyChanged("Transition");
            }
        }

        /// <summary>
        /// Defaults to 0 and accepts any int.
        /// </summary>
        public int Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
                OnNotifyPropertyChanged("Type");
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
