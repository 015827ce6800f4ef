using System;
using System.Xml.Serialization;

namespace ESIParser43
{
	/// <summary>
	/// Represents a entry which is applied to capture file.
	/// <remarks>
	/// Holds a supported entry and from where is read and where is placed, index, subIndex, BitLen etc.
	/// </remarks>
	/// </summary>
	[Serializable]
	public class AppliedEntry : KSType
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AppliedEntry"/> class.
		/// </summary>
		public AppliedEntry()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AppliedEntry"/> class.
		/// </summary>
		/// <param name="entry">The entry.</param>
		/// <param name="index">The index.</param>
		/// <param name="subIndex">The subindex.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="bitLen">The bit len.</param>
		public AppliedEntry( KSSupportedEntry entry, uint index, uint subIndex, int offset, int bitLen )
		{
			// Any supported entry is accepted here, including the NotSupported values; nothing
			// checks that index or subindex match the hard-coded info for the entry.
			Entry = entry;
			Index = index;
			SubIndex = subIndex;
			Offset = offset;
			BitLen = bitLen;
		}

		private KSSupportedEntry entry;

		/// <summary>
		/// Gets or sets the entry.
		/// </summary>
		/// <value>
		/// The entry.
		/// </value>
		[XmlAttribute]
		public KSSupportedEntry Entry
		{
			get => this.entry;
			set
			{
				// Setting the same entry again raises no change notification, so bound views only
				// refresh on a real change.
				if( this.entry == value )
				{
					return;
				}

				this.entry = value;
				this.OnPropertyChanged( PropertyNames.Entry );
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
			get => this.index;
			set
			{
				if( this.index == value )
				{
					return;
				}

				this.index = value;
				// IndexText is derived from Index, so a change to Index must also notify IndexText
				// for bindings on the hex form to refresh.
				this.OnPropertyChanged( PropertyNames.IndexText );
				this.OnPropertyChanged( PropertyNames.Index );
			}
		}

		/// <summary>
		/// Gets or sets the index text (in hexadecimal format).
		/// </summary>
		/// <value>
		/// The index text.
		/// </value>
		[DatIgnore]
		[XmlAttribute( "Index" )]
		public string IndexText
		{
			// The hex text is recomputed from Index on every read; Index is the only stored state
			// behind it.
			get => XmlExtensions.ToESIHexText( this.Index );
			set
			{
				// An ordinal comparison against the current hex text keeps a repeated XML value
				// from raising notifications again.
				if( string.Equals( this.IndexText, value, StringComparison.Ordinal ) )
				{
					return;
				}

				// Parsing goes through Index, whose setter already raises IndexText; the second
				// notification just below repeats it.
				this.Index = XmlExtensions.FromESIHexText( value );
				this.OnPropertyChanged( PropertyNames.IndexText );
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
			get => this.subIndex;
			set
			{
				if( this.subIndex == value )
				{
					return;
				}

				this.subIndex = value;
				this.OnPropertyChanged( PropertyNames.SubIndex );
			}
		}

		private int offset;

		/// <summary>
		/// Gets or sets the offset.
		/// </summary>
		/// <value>
		/// The offset.
		/// </value>
		[XmlAttribute]
		public int Offset
		{
			get => this.offset;
			set
			{
				if( this.offset == value )
				{
					return;
				}

				this.offset = value;
				this.OnPropertyChanged( PropertyNames.Offset );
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
			get => this.bitLen;
			set
			{
				if( this.bitLen == value )
				{
					return;
				}

				this.bitLen = value;
				this.OnPropertyChanged( PropertyNames.BitLen );
			}
		}
	}
}
