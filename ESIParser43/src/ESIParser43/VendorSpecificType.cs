/*
 * Wraps a single vendor-specific string in a bindable object, used as the type of
 * VendorType.VendorSpecific.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

// ReSharper disable RedundantNameQualifier
namespace ESIParser {
	[Serializable]
	public class VendorSpecificType : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// string.Equals treats two nulls as equal, so clearing an already null value raises
		/// nothing, while null and empty string still count as different.
		/// </summary>
		private string _vendorSpecific = default;
		/// <remarks/>
		public string VendorSpecific { get => _vendorSpecific; set { if(string.Equals(_vendorSpecific,value))return; _vendorSpecific = value; OnNotifyPropertyChanged(); } }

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
