/*
 * Builds the application's PDO models from parsed ESI PDO descriptions, lazily yielding one KSPdo
 * per input PDO. Each ESI entry is mapped to a supported entry through the availability table and
 * given a running bit offset. The maximum entry count comes from the data type of the dictionary
 * object at the PDO's index. Default and manual entry lists start from copies of the applied
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIBase
{
	public static class KSPdoGenerator
	{
		public static IEnumerable<KSPdo> GetPdos(PdoDir dir, IEnumerable<PdoType> pdos, DictionaryObjectMappings objectMappings, DefaultAvailableEntryMappings availableEntryMappings)
		{
			foreach (PdoType pdo in pdos)
			{
				var newPdo = new KSPdo(dir)
				{
					Index = pdo.Index.Index,
					Name = pdo.Name,
					Fixed = pdo.Fixed,
					DefaultSm = pdo.Sm,
					ManualSm = pdo.Sm,
					MaxEntryCount = GetMaxEntryCount(pdo.Index.Index, objectMappings.IndexToDictionaryObjects, objectMappings.TypeNameToDataType),
					AppliedEntries = GetDefaultAppliedEntries((pdo.Entry).Get().ToList(), dir, availableEntryMappings).ToSmartCollection(),
					Virtual = pdo.Virtual,
					Mandatory = pdo.Mandatory,
					ExcludePdos = new KSHexList(pdo.ExcludePdos),
					ExcludedSms = new SmartCollection<int>(pdo.ExcludedSms)
				};

				newPdo.DefaultEntries = newPdo.AppliedEntries.Select(e => e.Copy()).ToSmartCollection();
				newPdo.ManualEntries = newPdo.AppliedEntries.Select(e => e.Copy()).ToSmartCollection();

				newPdo.UpdateBitLen();

				yield return newPdo;
			}
		}

		public static IEnumerable<AppliedEntry> GetDefaultAppliedEntries(IEnumerable<PdoTypeEntry> entries, PdoDir dir, DefaultAvailableEntryMappings availableEntryMappings)
		{
			int esiEntryOffset = 0;
			foreach (PdoTypeEntry esiEntry in entries)
			{
				// A key missing from the table leaves info null, so the entry becomes
				// I_NotSupported for Tx and O_NotSupported for any other direction.
				availableEntryMappings.KeyToAllAxesAvailableEntries.TryGetValue(new EntryKey(dir, esiEntry.IndexValue, esiEntry.SubIndex), out KSSupportedEntryInfo info);
				yield return new AppliedEntry()
				{
					Entry = info?.Entry ?? (dir == PdoDir.Tx ? KSSupportedEntry.I_NotSupported : KSSupportedEntry.O_NotSupported),
					Index = esiEntry.IndexValue,
					SubIndex = esiEntry.SubIndex,
					BitLen = esiEntry.BitLen,
					Offset = esiEntryOffset,
					Name = esiEntry.Name,
					DataType = esiEntry.DataTypeValue
				};

				// Offsets are cumulative in declaration order: entries of 16, 32 and 8 bits get
				// offsets 0, 16 and 48.
				esiEntryOffset += esiEntry.BitLen;
			}
		}

		/// <summary>
		/// dictionary 에 있는 pdo index 에 따른 내용을 확인하여 최대 엔트리 개수 확인.
		/// </summary>
		/// <param name="pdoIndex"></param>
		/// <param name="indexToDicObjects"></param>
		/// <param name="typeToDataType"></param>
		public static int GetMaxEntryCount(uint pdoIndex, Dictionary<uint, List<ObjectType>> indexToDicObjects, Dictionary<string, DataTypeType> typeToDataType)
		{
			// An index with no dictionary object gives 0.
			if (!indexToDicObjects.TryGetValue(pdoIndex, out List<ObjectType> objects))
			{
				return 0;
			}

			// When several objects share the index, the largest count among them is used.
			return objects.Select(b => GetObjectCount(b.Type)).Max();

			int GetObjectCount(string objectType)
			{
				if (typeToDataType.TryGetValue(objectType, out DataTypeType dataType) &&
					(dataType.SubItem).Get().Count() > 0)
				{
					// A type with n subitems gives n - 1, except that exactly two subitems give 0:
					// 9 subitems give 8, 2 give 0, 1 gives 0.
					return dataType.SubItem.Count() == 2 ? 0 : dataType.SubItem.Count() - 1;
				}
				else
				{
					return 0;
				}
			}
		}
	}
}
