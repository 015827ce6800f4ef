/*
 * Holds one VoE data string in a bindable, serializable object. The setter skips values equal
 * under string.Equals and otherwise stores the value and raises PropertyChanged named VoEData
 * through CallerMemberName.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

// ReSharper disable RedundantNameQualifier
namespace ESIParser {
	[Serializable]
	public class VoE : System.ComponentModel.INotifyPropertyChanged
	{
		private string _voEData = default;
		/// <remarks/>
		public string VoEData { get => _voEData; set { if(string.Equals(_voEData,value))return; _voEData = value; OnNotifyPropertyChanged(); } }

		#region INotifyPropertyChanged Implementation
		/// <summary>
		/// Handlers attached here receive this object as the sender.
		/// </summary>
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
