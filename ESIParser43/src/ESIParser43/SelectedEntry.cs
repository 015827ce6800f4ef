using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser
{
	/// <summary>
	/// Modeling Remapped entries as SelectedEntry.
	/// </summary>
	public class SelectedEntry : KSType
	{
		private uint index;

		/// <summary>
		/// Gets or sets the EntryIndexText as an unit32 interger.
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
				// IndexText is derived from Index, so it is notified together with Index.
				OnPropertyChanged(PropertyNames.IndexText);
				OnPropertyChanged(PropertyNames.Index);
			}
		}

		/// <summary>
		/// Gets or sets the remapped PdoEntry Index in Hexadecimal Text Format.
		/// </summary>
		[DatIgnore]
		[XmlAttribute("Index")]
		[DefaultValue(0)]
		public string IndexText
		{
			get { return XmlExtensions.ToESIHexText(Index); }
			set
			{
				// The comparison is on the formatted text; any text that differs from it is parsed
				// and sent through Index.
				if (string.Equals(IndexText, value))
				{
					return;
				}

				Index = XmlExtensions.FromESIHexText(value);
				OnPropertyChanged(PropertyNames.IndexText);
			}
		}

		private uint subIndex;

		/// <summary>
		/// Gets or sets the EntrySubIndex.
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
		/// Gets or sets the Entry Object's Name.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(null)]
		public string Name
		{
			get { return this.name; }
			set
			{
				// An unchanged name, null included, raises no notification.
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
	}
}
