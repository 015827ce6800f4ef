/*
 * Bindable holder for a few numeric XML attributes and one string; each setter stores its value
 * and raises PropertyChanged for that property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser
{
	[System.Serializable]
	public class DeviceTypeSubDevice : INotifyPropertyChanged
	{
		private string _subDevice;
		/// <summary>
		/// These are signed ints, unlike the uint codes below. XmlSerializer therefore accepts a
		/// negative attribute value such as -1 here but rejects one for the product and revision
		/// codes.
		/// </summary>
		private int _previousDevice;
		private int _previousPortNo;
		private uint _productCode;
		private uint _revisionNo;

		[XmlAttribute]
		public int PreviousDevice
		{
			get
			{
				return _previousDevice;
			}
			set
			{
				_previousDevice = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public int PreviousPortNo
		{
			get
			{
				return _previousPortNo;
			}
			set
			{
				_previousPortNo = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint ProductCode
		{
			get
			{
				return _productCode;
			}
			set
			{
				_productCode = value;
				OnNotifyPropertyChanged();
			}
		}

		[XmlAttribute]
		public uint RevisionNo
		{
			get
			{
				return _revisionNo;
			}
			set
			{
				_revisionNo = value;
				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Not marked as an attribute, so XmlSerializer handles it by default as a child element.
		/// </summary>
		public string SubDevice
		{
			get
			{
				return _subDevice;
			}
			set
			{
				_subDevice = value;
				OnNotifyPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
