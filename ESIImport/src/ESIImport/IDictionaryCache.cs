using ESIParser;
using System.Threading.Tasks;

namespace ESIImport
{
    /// <summary>
    /// Contract for getting dictionary information for a device
    /// </summary>
    public interface IDictionaryCache
    {
        /// <summary>
        /// Gets dictionary data for the device. NOTE that if the method will return null
        /// if the device is not so called drive(there is dict file installed for it). Also,
        /// if the method will be trying to load its data if its data has not been loaded(due to
        /// setting this app's config ShowDictionaryByDefault to false)
        /// </summary>
        /// <param name="device"></param>
        /// <param name="vendorId"></param>
        /// <returns></returns>
        Task<DictionaryData> GetDictionaryData(DeviceType device, uint vendorId);
    }
}
