/*
 * Indexes the objects and data types of a set of ESI dictionaries so that objects can be looked up
 * by index and data types by name. Both maps are built once, in the constructor.
 */
using ESIParser43;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase43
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
        /// Flattens all index groups; objects that share an index come out in the order they were
        /// read.
        /// </summary>
        public IEnumerable<ObjectType> DictionaryObjects
        {
            get { return IndexToDictionaryObjects.Values.SelectMany(b => b); }
        }

        /// <summary>
        /// Objects with the same index are kept together in one list rather than overwritten,
        /// across all dictionaries.
        /// </summary>
        private static Dictionary<uint, List<ObjectType>> GetIndexToDicObjects(IEnumerable<DictionaryType> dictionaries)
        {
            Dictionary<uint, List<ObjectType>> indexToDicObjects = new Dictionary<uint, List<ObjectType>>();
            foreach (DictionaryType dictionary in dictionaries)
            {
                foreach (ObjectType objectType in Utils.Get(dictionary.Objects?.Object))
                {
                    if (!indexToDicObjects.ContainsKey(objectType.IndexValue))
                    {
                        indexToDicObjects.Add(objectType.IndexValue, new List<ObjectType> { objectType });
                    }
                    else
                    {
                        indexToDicObjects[objectType.IndexValue].Add(objectType);
                    }
                }
            }
            return indexToDicObjects;
        }

        /// <summary>
        /// Dictionary.Add throws if two dictionaries define a data type with the same name.
        /// </summary>
        private static Dictionary<string, DataTypeType> GetTypeNameToDataType(IEnumerable<DictionaryType> dictionaries)
        {
            Dictionary<string, DataTypeType> typeNameToDataType = new Dictionary<string, DataTypeType>();
            foreach (DictionaryType dictionary in dictionaries)
            {
                foreach (DataTypeType dataType in Utils.Get(dictionary.DataTypes?.DataType))
                {
                    typeNameToDataType.Add(dataType.Name, dataType);
                }
            }
            return typeNameToDataType;
        }
    }
}
