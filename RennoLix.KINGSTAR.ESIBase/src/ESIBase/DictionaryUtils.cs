/*
 * Flattens ESI object dictionary entries into grouped SdoObjectInfo lists, one list per object.
 * GetTypeMappings turns the dictionary's data types into a name lookup, which the other methods
 * use to resolve each object's type. Simple and enum types yield a single subindex-0 entry. Record
 * and array types are expanded into an 8-bit subindex-0 entry plus one entry per member or
 * element.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using KsLanguage;

namespace ESIBase
{
    public class DictionaryUtils
    {
        public static List<List<SdoObjectInfo>> GetDictionaryObjectLists(IEnumerable<ObjectType> objects, Dictionary<string, DataTypeType> typeMappings, Action<string> logError = null)
        {
            var objectList = new List<List<SdoObjectInfo>>();

            foreach (var obj in objects)
            {
                try
                {
                    // Objects whose type name is missing from the mappings are skipped without any
                    // logging.
                    if (!typeMappings.ContainsKey(obj.Type))
                    {
                        continue;
                    }

                    List<SdoObjectInfo> sdoObjectInfoList;
                    var objectType = typeMappings[obj.Type];
                    var baseTypeName = EsiBaseTypeHelper.GetBaseTypeName(objectType.Name, typeMappings);
                    // A non-null name means a base or enum type, so the object gets no subindexes.
                    if (baseTypeName != null)
                    {
                        sdoObjectInfoList = new List<SdoObjectInfo>() { new SdoObjectInfo(obj.Index.Index, 0, obj.Name, obj.BitSize, baseTypeName, obj.Flags?.Access?.Access) };
                    }
                    else
                    {
                        sdoObjectInfoList = processComplexTypeObject(typeMappings, obj, objectType);
                    }

                    if (sdoObjectInfoList != null)
                    {
                        objectList.Add(sdoObjectInfoList);
                    }
                }
                catch (Exception e)
                {
                    if (logError != null)
                    {
                        logError(e.ToString());
                    }
                }
            }

            return objectList;
        }

        private static List<SdoObjectInfo> processComplexTypeObject(Dictionary<string, ESIParser.DataTypeType> typeDictionary, ESIParser.ObjectType obj, ESIParser.DataTypeType objectType)
        {
            var sdoObjectInfoList = new List<SdoObjectInfo>();

            // A complex type with no subitems is reported through KDebugger and yields null, which
            // the caller leaves out.
            if (objectType.SubItem.Count == 0)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return null;
            }
            var subItem = objectType.SubItem[0];
            // Subindex 0 always gets bit size 8 and takes its type from the first subitem,
            // whatever size that subitem declares.
            sdoObjectInfoList.Add(new SdoObjectInfo(obj.Index.Index, 0u, obj.Name, 8, EsiBaseTypeHelper.GetBaseTypeName(subItem.Type, typeDictionary), getAccess(obj, subItem)));

            if (objectType.SubItem.Count <= 1)
            {
                return sdoObjectInfoList;
            }

            var nextSubItem = objectType.SubItem[1];
            // A nonzero SubIdx on the second subitem means a record, which is listed member by
            // member. Zero means the second subitem is an array type that describes all the
            // remaining subindexes.
            if (nextSubItem.SubIdx != 0)
            {
                for (int i = 1; i < objectType.SubItem.Count; ++i)
                {
                    var subItemAtI = objectType.SubItem[i];
                    // A member whose type is a custom type without enum info gets a null type
                    // name.
                    sdoObjectInfoList.Add(new SdoObjectInfo(
                        obj.Index.Index,
                        subItemAtI.SubIdx,
                        subItemAtI.Name,
                        subItemAtI.BitSize,
                        EsiBaseTypeHelper.GetBaseTypeName(subItemAtI.Type, typeDictionary),
                        getAccess(obj, subItemAtI)
                        ));
                }
            }
            else
            {
                if (EsiBaseTypeHelper.IsBaseType(nextSubItem.Type))
                {
                    // Invalid EtherCat base data type
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return null;
                }

                // The indexer throws for an unknown type name, and the caller's catch handles it.
                var subItemDataType = typeDictionary[nextSubItem.Type];
                var dataType = subItemDataType.BaseType;
                var numOfElements = subItemDataType.ArrayInfo.Elements;
                // This is integer division: an array type of 128 bits with 16 elements gives 8-bit
                // elements, named SubIndex 001 to SubIndex 016.
                var elementSize = subItemDataType.BitSize/numOfElements;
                for (uint i = 1; i <= numOfElements; ++i)
                {
                    sdoObjectInfoList.Add(new SdoObjectInfo(obj.Index.Index, i, $"SubIndex {i:000}", elementSize, dataType, getAccess(obj, nextSubItem)));
                }
            }
            return sdoObjectInfoList;
        }

        /// <summary>
        /// Subitem access, when set, overrides the object's access; otherwise the object-level
        /// value is used, and it may be null.
        /// </summary>
        private static string getAccess(ObjectType obj, SubItemType subItem)
        {
            if (subItem.Flags?.Access != null)
            {
                return subItem.Flags?.Access?.Access;
            }
            return obj.Flags?.Access?.Access;
        }

        public static Dictionary<string, DataTypeType> GetTypeMappings(DictionaryType dictionary)
        {
            var mappings = new Dictionary<string, DataTypeType>();
            // A repeated data type name makes Add throw.
            foreach (var dataType in (dictionary?.DataTypeList).Get())
            {
                mappings.Add(dataType.Name, dataType);
            }
            return mappings;
        }
    }
}
