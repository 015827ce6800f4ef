/*
 * Describes a unit with an index, a name, a notation index and a symbol. It is a bindable,
 * serializable record whose setters raise PropertyChanged only when the stored value actually
 * changes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

// ReSharper disable RedundantNameQualifier
namespace ESIParser {
	[Serializable]
	public class UnitTypeType : System.ComponentModel.INotifyPropertyChanged
	{
		private uint _index = default;
		/// <remarks/>
		public uint Index { get => _index; set { if(_index == value)return; _index = value; OnNotifyPropertyChanged(); } }

		private string _name = default;
		/// <remarks/>
		public string Name { get => _name; set { if(string.Equals(_name,value))return; _name = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// NotationIndex is held as an unsigned number separate from Index. Nothing in this class
		/// links the two or validates either one, so any uint value, including zero, is stored as
		/// given.
		/// </summary>
		private uint _notationIndex = default;
		/// <remarks/>
		public uint NotationIndex { get => _notationIndex; set { if(_notationIndex == value)return; _notationIndex = value; OnNotifyPropertyChanged(); } }

		private string _symbol = default;
		/// <remarks/>
		public string Symbol { get => _symbol; set { if(string.Equals(_symbol,value))return; _symbol = value; OnNotifyPropertyChanged(); } }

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
