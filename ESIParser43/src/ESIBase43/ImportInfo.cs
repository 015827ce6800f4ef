using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public class ImportInfo
    {
        public ImportInfo() { }

        public ImportInfo(IEnumerable<ESIDeviceId> selectedDevices, IEnumerable<ESIDeviceId> notSelectedDevices)
        {
            SelectedDevices = selectedDevices;
            NotSelectedDevices = notSelectedDevices;
        }

        /// <summary>
        /// The devices the user chose to import; never null by default.
        /// </summary>
        public IEnumerable<ESIDeviceId> SelectedDevices { get; set; } = Enumerable.Empty<ESIDeviceId>();

        /// <summary>
        /// Never null by default, so callers can enumerate without a check.
        /// </summary>
        public IEnumerable<ESIDeviceId> NotSelectedDevices { get; set; } = Enumerable.Empty<ESIDeviceId>();
    }
}
