/*
 * Loads a binary device description file once and answers queries about its devices: the SDO
 * object lists, the PDO entries and the vendor/product/revision tuples. The constructor fills ESI.
 * Every query method except ParseSucceeded dereferences ESI directly, so callers must check
 * ParseSucceeded first. Device lookups go through getLatestSettingForDevice, which chooses the
 * highest described revision that does not exceed the requested one. GetSdoObjectLists resolves
 * each object's type through a name-keyed dictionary of data types, either as a single base-type
 * entry or through processComplexTypeObject for objects with subindices.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using ESIImport;
using ESIParser;
using System.Reflection;
using log4net;

namespace KsTuning
{
    public class TuningEsiParser : ITuningEsiParser
    {
        private static ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// A failed read or deserialization is logged. Execution is then handed to KDebugger. If
        /// the constructor returns after that, ESI stays null. A file that deserializes to another
        /// class also leaves ESI null, through the "as" cast.
        /// </summary>
        public TuningEsiParser(string esiDatFilePath)
        {
            try
            {
                var allBytes = File.ReadAllBytes(esiDatFilePath).ToList();
                ESI = ESIDataFile.ToClass(allBytes) as KSDataHeader;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }
        }



        public bool ParseSucceeded => ESI != null;

        public KSDataHeader ESI { get; private set; }


        /// <summary>
        /// Returns one inner list per dictionary object, and an empty outer list when no device,
        /// profile or object set exists. Only the first matching device entry and its first profile
        /// are used. An object whose type lookup or conversion throws is logged and skipped, so one
        /// bad object does not drop the others.
        /// </summary>
        public List<List<SdoObjectInfo>> GetSdoObjectLists(uint vendor, uint product, uint revision)
        {
            var objectList = getLatestSettingForDevice(vendor, product, revision);
            if (objectList.Count == 0) return new List<List<SdoObjectInfo>>();

            var device = objectList.First();
            if (device.Profile.Count == 0) return new List<List<SdoObjectInfo>>();

            var dictionary = device.Profile.First().Dictionary;
            //Some device has no object no dictionary   ex. EK1122
            if (dictionary.Objects == null) return new List<List<SdoObjectInfo>>();

            // A duplicate data type name makes Dictionary.Add throw here, outside the per-object
            // try block, so the exception leaves this method.
            var typeDictionary = getTypeDictionary(dictionary);

            var results = new List<List<SdoObjectInfo>>();
            foreach (var obj in dictionary.Objects.Object)
            {
                try
                {
                    List<SdoObjectInfo> resultList;

                    var objectType = typeDictionary[obj.Type];
                    var baseTypeText = EsiBaseTypeHelper.GetBaseTypeName(objectType.Name, typeDictionary);

                    // A non-null base type name means that the object itself is a scalar and
                    // yields exactly one entry at subindex 0.
                    if (baseTypeText != null)
                    {
                        //ObjectType for base type definition is the base type
                        resultList = new List<SdoObjectInfo>()
                        {
                            new SdoObjectInfo(obj.Index.Index, 0, obj.Name, baseTypeText, obj.Flags?.Access?.Access)
                        };
                    }
                    else
                    {
                        resultList = processComplexTypeObject(vendor, product, revision, typeDictionary, obj, objectType);
                    }

                    // A null result from processComplexTypeObject marks an object that could not
                    // be parsed. It is left out of the results.
                    if (resultList != null) results.Add(resultList);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
            return results;
        }

        /// <summary>
        /// SubItem[0] always becomes subindex 0. The second sub-item decides the layout. A non-zero
        /// SubIdx means a record, and every later sub-item is added with its own SubIdx. A SubIdx
        /// of 0 means an array, and entries 1..Elements are generated. An object with no sub-items,
        /// or with an array slot of base type, returns null after logging.
        /// </summary>
        private static List<SdoObjectInfo> processComplexTypeObject(
            uint vendor, uint product, uint revision, 
            Dictionary<string, DataTypeType> typeDictionary, ObjectType obj, DataTypeType objectType)
        {
            var results = new List<SdoObjectInfo>();

            if (objectType.SubItem.Count == 0)
            {
                logObjectParsingError(obj, vendor, product, revision);
                return null;
            }

            var subItem = objectType.SubItem[0];

            results.Add(new SdoObjectInfo(obj.Index.Index, 0, obj.Name, EsiBaseTypeHelper.GetBaseTypeName(subItem.Type, typeDictionary), getAccess(obj, subItem)));

            if (objectType.SubItem.Count > 1)
            {
                var maybeArray = objectType.SubItem[1];

                if (maybeArray.SubIdx != 0)
                {
                    //如果不是一个array，而是多个 SubIdx  ，那么某些情况下可能会出现 index 为 0 而 SubIndex 19 的情况， 例如 1c13
                    for (int i = 1; i < objectType.SubItem.Count; i++)
                    {
                        var thisSubItem = objectType.SubItem[i];
                        results.Add(new SdoObjectInfo(obj.Index.Index, thisSubItem.SubIdx, thisSubItem.Name, EsiBaseTypeHelper.GetBaseTypeName(thisSubItem.Type, typeDictionary), getAccess(obj, thisSubItem)));
                    }
                }
                else
                {
                    //最后两项为一个固定大小的array类型,  示例 1c33.   与类型完全相同
                    if (EsiBaseTypeHelper.IsBaseType(maybeArray.Type))
                    {
                        logObjectParsingError(obj, vendor, product, revision);
                        return null;
                    }

                    var arrayType = typeDictionary[maybeArray.Type];
                    var arrayElementTypeText = arrayType.BaseType;
                    int arrayElementCount = arrayType.ArrayInfo.Elements;

                    for (uint i = 1; i <= arrayElementCount; i++)
                    {
                        // For an array with 3 elements, this yields subindices 1–3 named "SubIndex
                        // 001", "SubIndex 002" and "SubIndex 003". All of them share the element
                        // type and the array sub-item's access. Sub-items after SubItem[1] are not
                        // read in this branch.
                        results.Add(new SdoObjectInfo(obj.Index.Index, i, $"SubIndex {i.ToString("000")}", arrayElementTypeText, getAccess(obj, maybeArray)));
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// The sub-item's access wins whenever it has an Access element. Otherwise the object's
        /// access is used, and null leads to CoeAccessType.None.
        /// </summary>
        private static string getAccess(ObjectType obj, SubItemType subItem) => subItem.Flags?.Access == null ? obj.Flags?.Access?.Access : subItem.Flags?.Access?.Access;

        private static void logObjectParsingError(ObjectType obj, uint vendor, uint product, uint revision)
        {
            _logger.Error($"Failed to parse object of index {obj.Index.Index} for (vender, product, revision) : {vendor}, {product}, {revision}");
            KDebugger.ThrowExceptionIfDebugOrUnitTest();
        }

        private static Dictionary<string, DataTypeType> getTypeDictionary(DictionaryType dictionary)
        {
            var complexTypeDictionary = new Dictionary<string, DataTypeType>();
            foreach (var type in dictionary.DataTypes.DataType)
            {
                complexTypeDictionary.Add(type.Name, type);
            }

            return complexTypeDictionary;
        }

        /// <summary>
        /// Keeps only PDOs whose Sm is non-negative and flattens their entries. The LINQ queries
        /// are deferred, so they are evaluated each time the result is enumerated.
        /// </summary>
        public PdoEntries GetPdoEntriesForDevice(uint vendor, uint product, uint revision)
        {
            var deviceObjects = getLatestSettingForDevice(vendor, product, revision);
            if (deviceObjects.Count == 0) return new PdoEntries();

            var device = deviceObjects.First();

            return new PdoEntries()
            {
                RxPdoEntries = device.RxPdo.Where(d => d.Sm >= 0).SelectMany(d => d.Entry),
                TxPdoEntries = device.TxPdo.Where(d => d.Sm >= 0).SelectMany(d => d.Entry),
            };
        }

        /// <summary>
        /// Matches on vendor and module ident only, with no revision filter, and uses the first
        /// module found.
        /// </summary>
        public PdoEntries GetPdoEntriesForModule(uint vendor, uint moduleIdent)
        {
            var devices = getSettingForModule(vendor, moduleIdent);
            if (devices.Count() == 0) return new PdoEntries();

            var device = devices.First();

            return new PdoEntries()
            {
                RxPdoEntries = device.RxPdo.Where(d => d.Sm >= 0).SelectMany(d => d.Entry),
                TxPdoEntries = device.TxPdo.Where(d => d.Sm >= 0).SelectMany(d => d.Entry),
            };
        }

        private IEnumerable<KSModuleType> getSettingForModule(uint vendor, uint moduleIdent)
        {
            return ESI.EtherCatInfoList
                .Where(d => d.Vendor.Id == vendor).SelectMany(d => d.Descriptions.Modules.Module)
                .Where(d => d.Type.ModuleIdent == moduleIdent);
        }

        /// <summary>
        /// Is an iterator, so a null ESI fails only when the sequence is enumerated, not when the
        /// method is called.
        /// </summary>
        public IEnumerable<Tuple<uint, uint, uint>> GetAllDevices()
        {
            foreach (var vendor in ESI.EtherCatInfoList)
            {
                foreach (var device in vendor.Descriptions.Devices.Device)
                {
                    yield return new Tuple<uint, uint, uint>(vendor.Vendor.Id, device.Type.ProductCode, device.Type.RevisionNo);
                }
            }
        }


        /// <summary>
        /// For example, if the file describes revisions 1, 2 and 4 of a product and the device
        /// reports 3, the candidates are 1 and 2, and every entry with revision 2 is returned. If
        /// the device reports a revision below all described ones, the list is empty.
        /// </summary>
        private List<KSDeviceType> getLatestSettingForDevice(uint vendor, uint product, uint revision)
        {
            //如果device revision 与  esi 中记录的不同, 有些设备仍然见到这一点。 
            //我们需要寻找
            var devices = ESI.EtherCatInfoList
                .Where(d => d.Vendor.Id == vendor).SelectMany(d => d.Descriptions.Devices.Device)
                .Where(d => d.Type.ProductCode == product &&
                d.Type.RevisionNo <= revision)
                .ToList();
            if (devices.Count == 0) return devices;   //如果revision已经比设备的firmware高了，就不需要再考虑
            uint latestRevisionNo = devices.Max(d => d.Type.RevisionNo);
            //连接设备和ESI我们暂时需要，也使用最近的revision是OK的
            //否则会出现revision不统一的现象，之后flow control也无法work
            return devices.Where(d => d.Type.RevisionNo == latestRevisionNo).ToList();
        }
    }
    /// <summary>
    /// Both sequences default to empty lists, so a lookup that finds nothing can still be
    /// enumerated without null checks.
    /// </summary>
    public class PdoEntries
    {
        public IEnumerable<PdoTypeEntry> RxPdoEntries { get; set; } = new List<PdoTypeEntry>();
        public IEnumerable<PdoTypeEntry> TxPdoEntries { get; set; } = new List<PdoTypeEntry>();
    }
}
