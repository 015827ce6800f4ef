/*
 * Describes one device feature as a name, a description, a value text and a register object. Each
 * property raises PropertyChanged only when the assigned value differs, comparing strings
 * ordinally and the register with Equals.
 */
using System;
using System.Runtime.CompilerServices;
namespace ESIParser
{
	[Serializable]
	public class DeviceFeature :
		System.ComponentModel.INotifyPropertyChanged
	{
		public string Description
		{
			get { return _description; }
			set
			{
				if(string.Equals(_description, value, StringComparison.Ordinal)) return;

				_description = value;

				OnNotifyPropertyChanged();
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				if(string.Equals(_name, value, StringComparison.Ordinal)) return;

				_name = value;

				OnNotifyPropertyChanged();
			}
		}

		public DeviceFeatureRegister Register
		{
			get { return _register; }
			set
			{
				if(Equals(_register, value)) return;

				_register = value;

				OnNotifyPropertyChanged();
			}
		}

		public string Value
		{
			get { return _value; }
			set
			{
				if(string.Equals(_value, value, StringComparison.Ordinal)) return;

				_value = value;

				OnNotifyPropertyChanged();
			}
		}

		private string                    _description;
		private string                    _name;
		private DeviceFeatureRegister     _register;
		private string                    _value;

		#region INotifyPropertyChanged pattern

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called by every setter after it stores its field. The property name comes from
		/// CallerMemberName, and nothing happens when no handler is attached.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
