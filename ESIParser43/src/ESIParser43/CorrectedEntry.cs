using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser43
{
	/// <summary>
	/// Modeling Remapped entries as CorrectedEntry.
	/// </summary>
	public class CorrectedEntry : KSType
	{
		private uint index;
		/// <summary>
		/// Gets or sets the remapped RxPDO entry Index.
		/// </summary>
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
				// IndexText is computed from Index, so both names are raised when Index changes.
				OnPropertyChanged(PropertyNames.IndexText);
				OnPropertyChanged(PropertyNames.Index);
			}
		}

		/// <summary>
		/// Gets or sets the remapped PdoEntry Index Text.
		/// </summary>
		[DatIgnore]
		[XmlAttribute("Index")]
		[DefaultValue(0)]
		public string IndexText
		{
			get { return XmlExtensions.ToESIHexText(Index); }
			set
			{
				// Comparing against the formatted text rather than the raw value means two
				// spellings of the same number count as different and still go through the parse.
				if (string.Equals(IndexText, value))
				{
					return;
				}

				// FromESIHexText decides how malformed text is handled; this setter adds no check
				// of its own.
				Index = XmlExtensions.FromESIHexText(value);
				OnPropertyChanged(PropertyNames.IndexText);
			}
		}

		private uint subIndex;
		/// <summary>
		/// Gets or sets the sub index.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(0)]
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

		private string name;
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(null)]
		public string Name
		{
			get { return this.name; }
			set
			{
				// string.Equals treats two nulls as equal, so clearing an already empty name
				// raises nothing.
				if (string.Equals(this.name, value))
				{
					return;
				}

				this.name = value;
				OnPropertyChanged(PropertyNames.Name);
			}
		}

		private KSSupportedEntry entry;
		/// <summary>
		/// Gets or sets the entry.
		/// </summary>
		[XmlAttribute]
		public KSSupportedEntry Entry
		{
			get { return this.entry; }
			set
			{
				if (this.entry == value)
				{
					return;
				}

				this.entry = value;
				OnPropertyChanged(PropertyNames.Entry);
			}
		}

		private int offset;
		/// <summary>
		/// Gets or sets the offset value of a corrected entry.
		/// </summary>
		[XmlAttribute]
		public int Offset
		{
			get { return this.offset; }
			set
			{
				if (this.offset == value)
				{
					return;
				}

				this.offset = value;
				OnPropertyChanged(PropertyNames.Offset);
			}
		}

		private int bitLen;
		/// <summary>
		/// Gets or sets the bit length. Size of the PDO entry in bit.
		/// </summary>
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
	}
}
