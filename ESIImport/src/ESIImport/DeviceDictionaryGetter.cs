/*
 * Ties one device and its vendor id to the shared dictionary cache, so callers can get that
 * device's dictionary without holding either.
 */
using System.Threading.Tasks;
using ESIParser;

namespace ESIImport
{
    /// <summary>
    /// Gets the dictionary of one device through the shared cache.
    /// </summary>
    public class DeviceDictionaryGetter : IDeviceDictionaryGetter
    {
        private readonly IDictionaryCache _dictionaryCache;
        private readonly DeviceType _device;
        private readonly uint _vendorId;

        public DeviceDictionaryGetter(IDictionaryCache dictionaryCache, DeviceType device, uint vendorId)
        {
            _dictionaryCache = dictionaryCache;
            _device = device;
            _vendorId = vendorId;
        }

        public Task<DictionaryData> GetDictionaryData()
        {
            // Repeated calls return the cached data for the same vendor, product code and revision
            // until the cache is cleared.
            return _dictionaryCache.GetDictionaryData(_device, _vendorId);
        }
    }
}
