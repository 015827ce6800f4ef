/*
 * Describes a device vendor for XML serialization and data binding. It holds the version and
 * unique name as attributes, a numeric id written as hex text, descriptive strings, image
 * references and a nested vendor-specific object. Each setter returns early on an equal value and
 * otherwise stores it and raises PropertyChanged with its own name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

// ReSharper disable RedundantNameQualifier
namespace ESIParser {
	[Serializable]
	public class VendorType : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// FileVersion and UniqueName are written as XML attributes of the vendor element rather
		/// than as child elements. FileVersion is left out when it equals its DefaultValue of zero.
		/// </summary>
		private int _fileVersion = default;
		/// <remarks/>
		[XmlAttribute]
		[DefaultValue( 0 )]
		public int FileVersion { get => _fileVersion; set { if(_fileVersion == value)return; _fileVersion = value; OnNotifyPropertyChanged(); } }

		private string _uniqueName = default;
		/// <remarks/>
		[XmlAttribute]
		public string UniqueName { get => _uniqueName; set { if(string.Equals(_uniqueName,value))return; _uniqueName = value; OnNotifyPropertyChanged(); } }

		private string _comment = default;
		/// <remarks/>
		public string Comment { get => _comment; set { if(string.Equals(_comment,value))return; _comment = value; OnNotifyPropertyChanged(); } }

		private string _descriptionURL = default;
		/// <remarks/>
		public string DescriptionURL { get => _descriptionURL; set { if(string.Equals(_descriptionURL,value))return; _descriptionURL = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// XmlSerializer skips Id itself; it travels as IdText under the element name Id, written
		/// by ToESIHexText and read back by FromESIHexText. The IdText setter compares the incoming
		/// text with the current formatted text. If the two differ but convert to the same number,
		/// the Id setter's own check stops the assignment and no event fires.
		/// </summary>
		private uint _id = default;
		/// <remarks/>
		[XmlIgnore]
		public uint Id { get => _id; set { if(_id == value)return; _id = value; OnNotifyPropertyChanged(); } }

		/// <remarks/>
		[DatIgnore]
		[XmlElement("Id")]
		public string IdText { get => XmlExtensions.ToESIHexText(Id); set { if(string.Equals(IdText,value))return; Id = XmlExtensions.FromESIHexText(value); } }

		private string _image16x14 = default;
		/// <remarks/>
		public string Image16x14 { get => _image16x14; set { if(string.Equals(_image16x14,value))return; _image16x14 = value; OnNotifyPropertyChanged(); } }

		private string _imageData16x14 = default;
		/// <remarks/>
		public string ImageData16x14 { get => _imageData16x14; set { if(string.Equals(_imageData16x14,value))return; _imageData16x14 = value; OnNotifyPropertyChanged(); } }

		private string _imageFile16x14 = default;
		/// <remarks/>
		public string ImageFile16x14 { get => _imageFile16x14; set { if(string.Equals(_imageFile16x14,value))return; _imageFile16x14 = value; OnNotifyPropertyChanged(); } }

		private string _name = default;
		/// <remarks/>
		public string Name { get => _name; set { if(string.Equals(_name,value))return; _name = value; OnNotifyPropertyChanged(); } }

		private string _uRL = default;
		/// <remarks/>
		public string URL { get => _uRL; set { if(string.Equals(_uRL,value))return; _uRL = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// Replacing VendorSpecific raises PropertyChanged here, but edits made inside the nested
		/// object raise only that object's own event.
		/// </summary>
		private VendorSpecificType _vendorSpecific = default;
		/// <remarks/>
		public VendorSpecificType VendorSpecific { get => _vendorSpecific; set { if(Equals(_vendorSpecific,value))return; _vendorSpecific = value; OnNotifyPropertyChanged(); } }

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
