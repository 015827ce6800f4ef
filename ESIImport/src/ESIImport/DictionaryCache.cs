using System.Collections.Generic;
using System.Threading.Tasks;
using ESIBase;
using ESIParser;

namespace ESIImport
{
    /// <summary>
    /// Keeps each device's dictionary once read. A device read without its aux data has its
    /// dictionary in the open database's aux files; any other device carries it. The cache is
    /// emptied whenever another database is opened or the current one is saved elsewhere.
    /// </summary>
    public class DictionaryCache : IDictionaryCache
    {
        private readonly ICurrentDBInfo _currentDBInfo;
        private readonly Dictionary<ESIDeviceId, DictionaryData> _cache = new Dictionary<ESIDeviceId, DictionaryData>();

        public DictionaryCache(ICurrentDBInfo currentDBInfo)
        {
            _currentDBInfo = currentDBInfo;
            _currentDBInfo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ICurrentDBInfo.SaveFileName))
                    _cache.Clear();
            };
        }

        /// <summary>
        /// A device with no dictionary gives empty data, as the callers enumerate its objects.
        /// </summary>
        public async Task<DictionaryData> GetDictionaryData(DeviceType device, uint vendorId)
        {
            var key = new ESIDeviceId(vendorId, device.Type.ProductCode, device.Type.RevisionNo);
            if (_cache.TryGetValue(key, out var data))
                return data;

            DictionaryType dictionary;
            if (!device.IsAuxDataRemoved)
                dictionary = device.FirstDictionary;
            else if (_currentDBInfo.ValidSaveFileName)
            {
                var dbDir = DBPaths.GetDBDir(_currentDBInfo.SaveFileName);
                dictionary = await Task.Run(() => DBReader.ReadDeviceDictionary(dbDir, key.Vendor, key.Product, key.Revision));
            }
            else
                dictionary = null;

            data = dictionary == null ? DictionaryData.Empty : new DictionaryData(dictionary);
            _cache[key] = data;
            return data;
        }
    }
}
