/*
 * Holds shared, cached property-change event arguments and a unit-type record whose four
 * properties notify listeners only when a new value differs from the stored one. Each setter
 * compares, stores, then raises PropertyChanged twice for the same name: once with the cached
 * argument from PropertyChangedArgs and once through the virtual OnNotifyPropertyChanged, which
 * builds a fresh argument.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESI42
{
	/// <summary>
	/// Keeps one preallocated argument per property name so setters can raise events without
	/// allocating. Each string must match the name of the property it reports, and IdTextChanged is
	/// also raised by VendorType.Id.
	/// </summary>
	internal static class PropertyChangedArgs
	{
		public static readonly PropertyChangedEventArgs IndexChanged = new PropertyChangedEventArgs("Index");

		public static readonly PropertyChangedEventArgs NameChanged = new PropertyChangedEventArgs("Name");

		public static readonly PropertyChangedEventArgs NotationIndexChanged = new PropertyChangedEventArgs("NotationIndex");

		public static readonly PropertyChangedEventArgs SymbolChanged = new PropertyChangedEventArgs("Symbol");

		public static readonly PropertyChangedEventArgs VendorSpecificChanged = new PropertyChangedEventArgs("VendorSpecific");

		public static readonly PropertyChangedEventArgs FileVersionChanged = new PropertyChangedEventArgs("FileVersion");

		public static readonly PropertyChangedEventArgs UniqueNameChanged = new PropertyChangedEventArgs("UniqueName");

		public static readonly PropertyChangedEventArgs CommentChanged = new PropertyChangedEventArgs("Comment");

		public static readonly PropertyChangedEventArgs DescriptionURLChanged = new PropertyChangedEventArgs("DescriptionURL");

		public static readonly PropertyChangedEventArgs IdTextChanged = new PropertyChangedEventArgs("IdText");

		public static readonly PropertyChangedEventArgs IdChanged = new PropertyChangedEventArgs("Id");

		public static readonly PropertyChangedEventArgs Image16x14Changed = new PropertyChangedEventArgs("Image16x14");

		public static readonly PropertyChangedEventArgs ImageData16x14Changed = new PropertyChangedEventArgs("ImageData16x14");

		public static readonly PropertyChangedEventArgs ImageFile16x14Changed = new PropertyChangedEventArgs("ImageFile16x14");

		public static readonly PropertyChangedEventArgs URLChanged = new PropertyChangedEventArgs("URL");

		public static readonly PropertyChangedEventArgs VoEDataChanged = new PropertyChangedEventArgs("VoEData");

		public static readonly PropertyChangedEventArgs XmlChanged = new PropertyChangedEventArgs("Xml");
	}

	[Serializable]
	public class UnitTypeType : INotifyPropertyChanged
	{
		/// <summary>
		/// Virtual so derived types can intercept notifications; CallerMemberName fills in the
		/// caller's name only when the argument is omitted, and the setters here always pass names
		/// explicitly.
		/// </summary>
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// The null-conditional call reads the event delegate once, so with no subscribers nothing
		/// happens.
		/// </summary>
		protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			this.PropertyChanged?.Invoke(this, eventArgs);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private uint _index;

		private string _name;

		private uint _notationIndex;

		private string _symbol;

		public uint Index
		{
			get
			{
				return this._index;
			}
			set
			{
				UnitTypeType unitTypeType = this;
				// Equal values return early, so writing the same number raises no event.
				if (this._index == value)
				{
					return;
				}
				this._index = value;
				// Listeners see Index twice per change: first here with the shared argument, then
				// again from OnNotifyPropertyChanged.
				unitTypeType.RaisePropertyChanged(PropertyChangedArgs.IndexChanged);
				this.OnNotifyPropertyChanged("Index");
			}
		}

		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				UnitTypeType unitTypeType = this;
				// Ordinal comparison is case-sensitive and treats two nulls as equal: replacing
				// "kg" with "KG" notifies, but setting null over null does not.
				if (string.Equals(this._name, value, StringComparison.Ordinal))
				{
					return;
				}
				this._name = value;
				unitTypeType.RaisePropertyChanged(PropertyChangedArgs.NameChanged);
				this.OnNotifyPropertyChanged("Name");
			}
		}

		public uint NotationIndex
		{
			get
			{
				return this._notationIndex;
			}
			set
			{
				UnitTypeType unitTypeType = this;
				if (this._notationIndex == value)
				{
					return;
				}
				this._notationIndex = value;
				unitTypeType.RaisePropertyChanged(PropertyChangedArgs.NotationIndexChanged);
				this.OnNotifyPropertyChanged("NotationIndex");
			}
		}

		public string Symbol
		{
			get
			{
				return this._symbol;
			}
			set
			{
				UnitTypeType unitTypeType = this;
				if (string.Equals(this._symbol, value, StringComparison.Ordinal))
				{
					return;
				}
				this._symbol = value;
				unitTypeType.RaisePropertyChanged(PropertyChangedArgs.SymbolChanged);
				this.OnNotifyPropertyChanged("Symbol");
			}
		}
	}
}
