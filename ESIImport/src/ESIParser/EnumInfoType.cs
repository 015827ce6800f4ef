/*
 * Represents one enumeration entry as a number plus display text and a comment; DiagnosticsType
 * keeps lists of these. Each setter stores its value and raises PropertyChanged with the property
 * name.
 */
namespace ESIParser
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Xml.Serialization;


    [Serializable()]
    public class EnumInfoType : INotifyPropertyChanged
    {

        private string _comment;

        /// <summary>
        /// Nothing here keeps Enum unique within a list, so two entries may share a number.
        /// </summary>
        private int _enum;

        private string _text;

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

        /// <summary>
        /// Inside this class the name Enum refers to this property, so System.Enum members must be
        /// written with the full name.
        /// </summary>
        public int Enum
        {
            get
            {
                return this._enum;
            }
            set
            {
                this._enum = value;
                OnNotifyPropertyChanged("Enum");
            }
        }

        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
                OnNotifyPropertyChanged("Text");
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
