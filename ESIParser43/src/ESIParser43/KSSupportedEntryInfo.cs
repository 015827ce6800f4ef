using System;
using System.Xml.Serialization;
using ESIBase;

namespace ESIParser
{
	/// <summary>
	/// KSSupportedEntryInfo.
	/// </summary>
	[Serializable]
	public class KSSupportedEntryInfo : KSType
	{
		private PdoDir dir;

		/// <summary>
		/// Gets or sets the dir.
		/// </summary>
		/// <value>
		/// The PDO direction.
		/// </value>
		[DatIgnore]
		[XmlIgnore]
		public PdoDir Dir
		{
			get { return this.dir; }
			private set
			{
				if (this.dir == value)
				{
					return;
				}

				this.dir = value;
				OnPropertyChanged(PropertyNames.Dir);
			}
		}

		private KSSupportedEntry _entry;

		/// <summary>
		/// Gets or sets the entry.
		/// </summary>
		[XmlAttribute]
		public KSSupportedEntry Entry
		{
			get { return this._entry; }
			set
			{
				if (this._entry == value)
				{
					return;
				}

				this._entry = value;
				OnPropertyChanged(PropertyNames.Entry);
				// Direction follows the entry's hard-coded info: input maps to the value 0 and
				// output to 1. GetHardCodedInfo throws for an entry missing from the table.
				this.Dir = (PdoDir)(this._entry.GetHardCodedInfo().IsInput ? 0 : 1);
			}
		}

		private uint index;

		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>
		/// The index.
		/// </value>
		[XmlIgnore]
		public uint Index
		{
			get { return this.index; }
			set
			{
				if (this.index == value)
				{
					return;
				}

				this.index = value;
				OnPropertyChanged(PropertyNames.IndexText);
				OnPropertyChanged(PropertyNames.Index);
			}
		}

		/// <summary>
		/// Gets or sets the index text, which is in hexa-decimal format.
		/// </summary>
		/// <value>
		/// The index text.
		/// </value>
		[DatIgnore]
		[XmlAttribute("Index")]
		public string IndexText
		{
			get { return XmlExtensions.ToESIHexText(this.Index); }
			set
			{
				if (string.Equals(this.IndexText, value))
				{
					return;
				}

				this.Index = XmlExtensions.FromESIHexText(value);
				OnPropertyChanged(PropertyNames.IndexText);
			}
		}

		private uint subIndex;

		/// <summary>
		/// Gets or sets the sub index.
		/// </summary>
		/// <value>
		/// The sub index.
		/// </value>
		[XmlAttribute]
		public uint SubIndex
		{
			get { return this.subIndex; }
			set
			{
				if (this.subIndex == value)
				{
					return;
				}

				this.subIndex = value;
				OnPropertyChanged(PropertyNames.SubIndex);
			}
		}

		private int bitLen;

		/// <summary>
		/// Gets or sets the length of the bit.
		/// </summary>
		/// <value>
		/// The length of the bit.
		/// </value>
		[XmlAttribute]
		public int BitLen
		{
			get { return this.bitLen; }
			set
			{
				if (this.bitLen == value)
				{
					return;
				}

				this.bitLen = value;
				OnPropertyChanged(PropertyNames.BitLen);
			}
		}

		/// <summary>
		/// A new entry info with the same entry, index, subindex and bit length.
		/// </summary>
		public static KSSupportedEntryInfo Copy(KSSupportedEntryInfo source)
		{
			return new KSSupportedEntryInfo
			{
				Entry = source.Entry,
				Index = source.Index,
				SubIndex = source.SubIndex,
				BitLen = source.BitLen
			};
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Example output shape: the entry name, the direction, then the hex index and subindex
			// joined by a colon.
			return string.Format("{0} {1} {2}:{3}", this.Entry, this.Dir, this.IndexText, this.SubIndex);
		}
	}
}
