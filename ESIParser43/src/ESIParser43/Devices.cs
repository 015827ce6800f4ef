/*
 * Wraps the device list for XML: each DeviceType is written as its own Device element, and
 * assigning a different collection raises PropertyChanged for Device.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
namespace ESIParser
{
	[Serializable]
	public class Devices :
		System.ComponentModel.INotifyPropertyChanged
	{
		[XmlElement("Device", IsNullable = true)]
		public ObservableCollection<DeviceType> Device
		{
			get { return _device; }
			set
			{
				if(Equals(_device, value)) return;

				_device = value;

				OnNotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Starts null until a list is assigned or deserialized.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<DeviceType> _device;

		#region INotifyPropertyChanged pattern

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
