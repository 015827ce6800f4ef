using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public class ImportInfo
    {
        /// <summary>
        /// Never null by default, so callers can enumerate without a check.
        /// </summary>
        public IEnumerable<ESIDeviceId> NotSelectedDevices { get; set; } = Enumerable.Empty<ESIDeviceId>();
    }
}
