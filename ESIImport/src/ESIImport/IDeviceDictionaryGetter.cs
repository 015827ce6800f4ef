using ESIParser;
using System.Linq;
using System.Threading.Tasks;

namespace ESIImport
{
    /// <summary>
    /// Contract for getting dictionary information
    /// </summary>
    public interface IDeviceDictionaryGetter
    {
        /// <summary>
        /// Displays a dialog to ask which dictionary file to load, and gets dictionary information from the file user selected 
        /// </summary>
        /// <returns>dictionary data object</returns>
        Task<DictionaryData> GetDictionaryData();
    }
}
