using System;
using ESIBase;

namespace ESIParser
{
	/// <summary>
	/// A attribute to provide basic <see cref="EntryInfo" /> to <see cref="KSSupportedEntry" />.
	/// </summary>
	/// <remarks>
	/// Modification of <see cref="EntryInfo" /> to better fit the needs of this project.
	///
	/// This is for each <see cref="KSSupportedEntry" /> gets the description about the necessary <see cref="EntryInfo.Index" />, <see cref="EntryInfo.IsInput" />, <see cref="EntryInfo.BitLen" />, and <see cref="EntryInfo.SubIndex" />, which is in the form of <see cref="EntryKey" /> and <see cref="EntryInfo" />
	///
	/// The <see cref="EntryInfo" /> class represents the information about entry used in ESI File.
	///
	/// <see cref="EntryInfo" /> class indicate different index and subindex pairs, and the combination of PdoDir, index and subindex determines the object name.
	/// </remarks>
	///
	/// <seealso cref="AttributeTargets.Field" />
	///
	/// <seealso cref="Enum" />
	/// <seealso cref="ESIBase.EntryInfo" />
	/// <seealso cref="KSSupportedEntry" />
	public class EntryInfoAttribute : Attribute
	{
		/// <summary>
		/// Null means the entry has no fixed bit length; readers of BitLen must handle the missing
		/// value.
		/// </summary>
		private readonly int? bitLen;

		/// <summary>
		/// Initializes a new instance of the <see cref="EntryInfoAttribute" /> class.
		/// </summary>
		/// <param name="isInput">If set to <c>true</c>, is input.</param>
		/// <param name="index">The index.</param>
		/// <param name="subIndex">SubIndex.</param>
		public EntryInfoAttribute(bool isInput, uint index, uint subIndex)
		{
			// This overload leaves the bit length unset, for entries whose size is not fixed by
			// the attribute.
			this.IsInput = isInput;
			this.Index = index;
			this.SubIndex = subIndex;
			this.bitLen = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntryInfoAttribute" /> class.
		/// </summary>
		/// <param name="isInput">If set to <c>true</c>, is input.</param>
		/// <param name="index">The index.</param>
		/// <param name="subIndex">SubIndex.</param>
		/// <param name="bitLen">Bit Length.</param>
		public EntryInfoAttribute(bool isInput, uint index, uint subIndex, int bitLen)
		{
			// This overload fixes the bit length, which later flows into
			// SupportedEntryInfo.BitLen.
			this.IsInput = isInput;
			this.Index = index;
			this.SubIndex = subIndex;
			this.bitLen = bitLen;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntryInfoAttribute" /> class with the
		/// entry's number kind.
		/// </summary>
		public EntryInfoAttribute(bool isInput, uint index, uint subIndex, NumericType numericType)
			: this(isInput, index, subIndex)
		{
			this.NumericType = numericType;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntryInfoAttribute" /> class with the
		/// entry's bit length and number kind.
		/// </summary>
		public EntryInfoAttribute(bool isInput, uint index, uint subIndex, int bitLen, NumericType numericType)
			: this(isInput, index, subIndex, bitLen)
		{
			this.NumericType = numericType;
		}

		/// <summary>
		/// Gets whether the entry's value is signed or unsigned; Unkown when not given.
		/// </summary>
		public NumericType NumericType
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is input.
		/// </summary>
		public bool IsInput
		{
			get;
		}

		/// <summary>
		/// Gets Index.
		/// </summary>
		public uint Index
		{
			get;
		}

		/// <summary>
		/// Gets SubIndex.
		/// </summary>
		public uint SubIndex
		{
			get;
		}

		/// <summary>
		/// Gets the Bit Length.
		/// </summary>
		public int? BitLen
		{
			get { return this.bitLen; }
		}
	}
}
