/*
 * Holds the access, mapping, category and numeric attribute settings of a sub-item, as a bindable
 * record used by SubItemType.Flags. A setter ignores an assignment equal to the current value;
 * otherwise it raises PropertyChanged with the property name taken from CallerMemberName.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

// ReSharper disable RedundantNameQualifier
namespace ESIParser {
	[Serializable]
	public class SubItemTypeFlags : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Access uses the static object.Equals, so assigning null over null is ignored, while any
		/// other change is decided by AccessType's own Equals.
		/// </summary>
		private AccessType _access = default;
		/// <remarks/>
		public AccessType Access { get => _access; set { if(Equals(_access,value))return; _access = value; OnNotifyPropertyChanged(); } }

		private uint _attribute = default;
		/// <remarks/>
		[DefaultValue( 0 )]
		public uint Attribute { get => _attribute; set { if(_attribute == value)return; _attribute = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// Backup and Setting are ints marked DefaultValue(0). XmlSerializer leaves such an element
		/// out when the value equals that default, so zero is expressed by omission.
		/// </summary>
		private int _backup = default;
		/// <remarks/>
		[DefaultValue( 0 )]
		public int Backup { get => _backup; set { if(_backup == value)return; _backup = value; OnNotifyPropertyChanged(); } }

		private string _category = default;
		/// <remarks/>
		public string Category { get => _category; set { if(string.Equals(_category,value))return; _category = value; OnNotifyPropertyChanged(); } }

		/// <summary>
		/// PdoMapping and SafetyMapping are free strings with no validation. Null and empty are
		/// distinct values, so switching between them raises a change.
		/// </summary>
		private string _pdoMapping = default;
		/// <remarks/>
		public string PdoMapping { get => _pdoMapping; set { if(string.Equals(_pdoMapping,value))return; _pdoMapping = value; OnNotifyPropertyChanged(); } }

		private string _safetyMapping = default;
		/// <remarks/>
		public string SafetyMapping { get => _safetyMapping; set { if(string.Equals(_safetyMapping,value))return; _safetyMapping = value; OnNotifyPropertyChanged(); } }

		private int _setting = default;
		/// <remarks/>
		[DefaultValue( 0 )]
		public int Setting { get => _setting; set { if(_setting == value)return; _setting = value; OnNotifyPropertyChanged(); } }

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
