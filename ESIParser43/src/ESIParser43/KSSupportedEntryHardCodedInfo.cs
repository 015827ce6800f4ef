using System;
using System.Collections.Generic;
using System.Linq;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser
{
	/// <summary>
	/// Hard-coded information about the supported entries.
	/// </summary>
	public static class KSSupportedEntryHardCodedInfo
	{
		/// <summary>
		/// Runs once on first use of the type and fills all three tables from the enum, so any
		/// failure here makes every later access to this class throw TypeInitializationException.
		/// </summary>
		static KSSupportedEntryHardCodedInfo()
		{
			CapitalNameToHardCodedEntryInfo = new Dictionary<string, SupportedEntryInfo>();
			IndexToHardCodedEntryInfo = new Dictionary<uint, SupportedEntryInfo>();
			EntryToHardCodedEntryInfo = new Dictionary<KSSupportedEntry, SupportedEntryInfo>();

			//
			// Stores the EntryInfoAttribute in the form of
			// a object name along with object name
			// offixed Index, SubIndex and Length
			// in CapitalNameToHardCodedEntryInfo,
			// IndexToHardCodedEntryInfo,
			// EntryToHardCodedEntryInfo
			//
			// By default it is static and Constructor will be called Only Once
			//
			foreach (KSSupportedEntry entry in Enum.GetValues(typeof(KSSupportedEntry)).OfType<KSSupportedEntry>())
			{
				// Every enum member must carry an EntryInfoAttribute; a member without one gives a
				// null here and the build fails with NullReferenceException.
				EntryInfoAttribute entryInfoAttribute =
					EnumHelper.GetAttributeOfType<EntryInfoAttribute>(entry);

				var supportedEntryInfo =
					new SupportedEntryInfo
					{
						Entry = entry,
						Index = entryInfoAttribute.Index,
						SubIndex = entryInfoAttribute.SubIndex,
						BitLen = entryInfoAttribute.BitLen,
						IsInput = entryInfoAttribute.IsInput,
						NumericType = entryInfoAttribute.NumericType,
						Name = entry.ToEsiObjectName()
					};

				// Add throws on a duplicate key, so names must be unique ignoring case and indexes
				// unique across all members, including the NotSupported ones.
				KSSupportedEntryHardCodedInfo.CapitalNameToHardCodedEntryInfo.Add(supportedEntryInfo.Name.ToUpper(), supportedEntryInfo);
				KSSupportedEntryHardCodedInfo.IndexToHardCodedEntryInfo.Add(supportedEntryInfo.Index, supportedEntryInfo);
				KSSupportedEntryHardCodedInfo.EntryToHardCodedEntryInfo.Add(entry, supportedEntryInfo);
			}
		}

		/// <summary>
		/// Gets the capital name to hard coded entry information.
		/// </summary>
		/// <value>
		/// The capital name to hard coded entry information.
		/// </value>
		/// <returns>Returns Capital Name to Hardcoded Entry Infomation.</returns>
		public static Dictionary<string, SupportedEntryInfo> CapitalNameToHardCodedEntryInfo
		{
			get;
		}

		/// <summary>
		/// Gets the index to hard coded entry information.
		/// </summary>
		/// <value>
		/// The index to hard coded entry information.
		/// </value>
		/// <returns>Returns Index to Hardcoded Entry Information.</returns>
		public static Dictionary<uint, SupportedEntryInfo> IndexToHardCodedEntryInfo
		{
			get;
		}

		/// <summary>
		/// Gets the entry to hard coded entry information.
		/// </summary>
		/// <value>
		/// The entry to hard coded entry information.
		/// </value>
		/// <returns>Returns Entry to Hardcoded Entry information.</returns>
		public static Dictionary<KSSupportedEntry, SupportedEntryInfo> EntryToHardCodedEntryInfo
		{
			get;
		}

		/// <summary>
		/// Gets the supported entry from entry key and name.
		/// </summary>
		/// <param name="key">The entry key.</param>
		/// <param name="name">The name.</param>
		/// <returns>The supported entry information, or <c>null</c> if none matches.</returns>
		public static KSSupportedEntryInfo GetSupportedEntry(EntryKey key, string name)
		{
			SupportedEntryInfo supportedEntryInfo;

			// A null name is looked up as an empty string, so it falls through to the index match.
			if (KSSupportedEntryHardCodedInfo.CapitalNameToHardCodedEntryInfo.TryGetValue((name ?? string.Empty).ToUpper(), out supportedEntryInfo))
			{
				return supportedEntryInfo.ToKSSupportedEntryInfo();
			}
			else if (
				KSSupportedEntryHardCodedInfo.IndexToHardCodedEntryInfo.TryGetValue(
					key.Index,
					out supportedEntryInfo) &&
				supportedEntryInfo.SubIndex == key.SubIndex &&
				supportedEntryInfo.IsInput == (key.Dir == PdoDir.Tx))
			{
				return supportedEntryInfo.ToKSSupportedEntryInfo();
			}

			return null;
		}

		/// <summary>
		/// Converts from SupportedEntryInfo to KSSupportedEntryInfo.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Hardcoded Entry Information.</returns>
		public static KSSupportedEntryInfo ToKSSupportedEntryInfo(this SupportedEntryInfo value)
		{
			return new KSSupportedEntryInfo
			{
				BitLen = value.BitLen ?? default(int),
				Entry = value.Entry,
				Index = value.Index,
				SubIndex = value.SubIndex
			};
		}
	}

	/// <summary>
	/// Supported Entry Information.
	/// </summary>
	public struct SupportedEntryInfo
	{
		/// <summary>
		/// Gets or sets the entry.
		/// </summary>
		/// <value>
		/// The entry.
		/// </value>
		public KSSupportedEntry Entry
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>
		/// The index.
		/// </value>
		public uint Index
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the sub index.
		/// </summary>
		/// <value>
		/// The sub index.
		/// </value>
		public uint SubIndex
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the length of the bit.
		/// </summary>
		/// <value>
		/// The length of the bit.
		/// </value>
		public int? BitLen
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is input.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is input; otherwise, <c>false</c>.
		/// </value>
		public bool IsInput
		{
			get; set;
		}

		public NumericType NumericType
		{
			get; set;
		}

		/// <summary>
		/// An input entry is sent by the slave (Tx), an output entry by the master (Rx).
		/// </summary>
		public PdoDir Dir => IsInput ? PdoDir.Tx : PdoDir.Rx;
	}
}
