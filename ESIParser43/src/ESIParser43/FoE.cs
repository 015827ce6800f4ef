/*
 * Wraps a single text value in a bindable object that raises PropertyChanged only when the text
 * changes by ordinal comparison.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class FoE : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private string _FoEData;

        /// <summary>
        /// XmlIgnore keeps this property out of XmlSerializer output and input, so the text does
        /// not survive an XML round trip; with no other member, the element carries no content.
        /// </summary>
        [XmlIgnore()]
        public string FoEData
        {
            get
            {
                return _FoEData;
            }
            set
            {
                if ((string.Equals(_FoEData, value, System.StringComparison.Ordinal) != true))
                {
                    _FoEData = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("FoEData");
                }
            }
        }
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
