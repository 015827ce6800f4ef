/*
 * Holds one numbered category entry whose payload can be stored as raw bytes, as a string, or in
 * two integer forms named DataUDINT and DataUINT. The properties are independent: setting one does
 * not update or clear the others, so a reader must know which form was filled. Every setter raises
 * PropertyChanged with its own property name.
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
    public class EepromTypeCategory : INotifyPropertyChanged
    {

        /// <summary>
        /// Defaults to 0 when never set, so the class cannot tell an unset number from category 0.
        /// </summary>
        private int _catNo;

        private ObservableCollection<byte> _data;

        private string _dataString;

        /// <summary>
        /// Both integer forms are signed 32-bit ints, so values above 2,147,483,647 cannot be held
        /// and no width check or conversion is done here.
        /// </summary>
        private int _dataUDINT;

        private int _dataUINT;

        public int CatNo
        {
            get
            {
                return this._catNo;
            }
            set
            {
                this._catNo = value;
                OnNotifyPropertyChanged("CatNo");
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

        public string DataString
        {
            get
            {
                return this._dataString;
            }
            set
            {
                this._dataString = value;
                OnNotifyPropertyChanged("DataString");
            }
        }

        public int DataUDINT
        {
            get
            {
                return this._dataUDINT;
            }
            set
            {
                this._dataUDINT = value;
                OnNotifyPropertyChanged("DataUDINT");
            }
        }

        public int DataUINT
        {
            get
            {
                return this._dataUINT;
            }
            set
            {
                this._dataUINT = value;
                OnNotifyPropertyChanged("DataUINT");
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
