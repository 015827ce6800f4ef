/*
 * Stores a feature's register location as three numbers and raises PropertyChanged, named through
 * CallerMemberName, after each stored change. Length and StartAddress are signed ints with no
 * range check, so negative values are kept as given.
 */
using System;
using System.Runtime.CompilerServices;
namespace ESIParser
{
	/// <summary>
	/// Register location of a device feature. All three values start at zero, and setting the same
	/// number again raises no notification.
	/// </summary>
	[Serializable]
	public class DeviceFeatureRegister :
		System.ComponentModel.INotifyPropertyChanged
	{
		public uint BitMask
		{
			get { return _bitMask; }
			set
			{
				// BitMask compares as a plain unsigned number, so setting 0xFF twice notifies
				// once.
				if(_bitMask == value) return;

				_bitMask = value;

				OnNotifyPropertyChanged();
			}
		}

		public int Length
		{
			get { return _length; }
			set
			{
				if(_length == value) return;

				_length = value;

				OnNotifyPropertyChanged();
			}
		}

		public int StartAddress
		{
			get { return _startAddress; }
			set
			{
				if(_startAddress == value) return;

				_startAddress = value;

				OnNotifyPropertyChanged();
			}
		}

		private uint _bitMask;
		private int  _length;
		private int  _startAddress;

		#region INotifyPropertyChanged pattern

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The field is already stored when this runs, so a handler reading the property sees
			// the new value.
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
