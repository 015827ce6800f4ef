/*
 * Holds one SoE init command as a bindable record: a comment, a byte payload, an IDN and a
 * transition string. Each setter skips values equal to the stored one and otherwise stores the new
 * value and raises PropertyChanged under that property's own name.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

// ReSharper disable RedundantNameQualifier
namespace ESIParser {
	[Serializable]
	public class SoEInitCmd : System.ComponentModel.INotifyPropertyChanged
	{
		private string _comment = default;
		/// <remarks/>
		public string Comment { get => _comment; set { if(string.Equals(_comment,value))return; _comment = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// The bytes are kept here for binding, but XmlSerializer skips them. DataText carries them
		/// as hex text under the element name Data. Its setter compares the incoming text with the
		/// freshly formatted current text before parsing it, so the change event is raised under
		/// the name Data, never DataText.
		/// </summary>
		private ObservableCollection<byte> _data = default;
		/// <remarks/>
		[XmlIgnore]
		public ObservableCollection<byte> Data { get => _data; set { if(Equals(_data,value))return; _data = value; OnNotifyPropertyChanged(); } }

		/// <remarks/>
		[DatIgnore]
		[XmlElement("Data")]
		public string DataText { get => XmlExtensions.WriteHexBinary(Data); set { if(string.Equals(DataText,value))return; Data = XmlExtensions.ReadHexBinary(value); } }

		private int _iDN = default;
		/// <remarks/>
		public int IDN { get => _iDN; set { if(_iDN == value)return; _iDN = value; OnNotifyPropertyChanged(); } }

		private string _transition = default;
		/// <remarks/>
		public string Transition { get => _transition; set { if(string.Equals(_transition,value))return; _transition = value; OnNotifyPropertyChanged(); } }

		#region INotifyPropertyChanged Implementation
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises the PropertyChanged event
		/// </summary>
		/// <param name="propertyName">The name.</param>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
