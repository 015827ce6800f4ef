/*
 * Indexes the objects and data types of a set of ESI dictionaries so they can be looked up by
 * object index or by data type name. Objects that share an index, even across dictionaries, are
 * kept together in one list, while data type names must be unique over all dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;

namespace ESIBase
{
	public class DictionaryObjectMappings
	{
		public DictionaryObjectMappings(IEnumerable<DictionaryType> dictionaries)
		{
			IndexToDictionaryObjects = GetIndexToDicObjects(dictionaries);
			TypeNameToDataType = GetTypeNameToDataType(dictionaries);
		}

		public Dictionary<uint, List<ObjectType>> IndexToDictionaryObjects { get; }

		public Dictionary<string, DataTypeType> TypeNameToDataType { get; }

		/// <summary>
		/// Flattens every per-index list into one sequence of objects.
		/// </summary>
		public IEnumerable<ObjectType> DictionaryObjects => IndexToDictionaryObjects.Values.SelectMany(b => b);

		private static Dictionary<uint, List<ObjectType>> GetIndexToDicObjects(IEnumerable<DictionaryType> dictionaries)
		{
			var result = new Dictionary<uint, List<ObjectType>>();

			foreach (DictionaryType dictionary in dictionaries)
			{
				foreach (ObjectType objectType in (dictionary.Objects?.Object).Get().ToList())
				{
					// The first object seen at an index starts a new list, and later objects with
					// that index, from this or another dictionary, are appended to it.
					if (!result.ContainsKey(objectType.IndexValue))
					{
						result.Add(objectType.IndexValue, new List<ObjectType>() { objectType });
					}
					else
					{
						result[objectType.IndexValue].Add(objectType);
					}
				}
			}

			return result;
		}

		private static Dictionary<string, DataTypeType> GetTypeNameToDataType(IEnumerable<DictionaryType> dictionaries)
		{
			var result = new Dictionary<string, DataTypeType>();

			foreach (DictionaryType dictionary in dictionaries)
			{
				foreach (DataTypeType dataType in (dictionary.DataTypes?.DataType).Get().ToList())
				{
					// Dictionary.Add throws on a key already present, so a data type name repeated
					// in any dictionary stops construction.
					result.Add(dataType.Name, dataType);
				}
			}

			return result;
		}
	}
}
