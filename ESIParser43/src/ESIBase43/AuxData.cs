/*
 * Holds one auxiliary data file's contents: a version and the device aux records stored in that
 * file.
 */
using System.Collections.ObjectModel;
using ESIParser43;

namespace ESIBase43
{
    public class AuxData
    {
        public uint Version { get; set; } = 1;

        public ObservableCollection<DeviceAux> DeviceAuxes { get; set; } = new ObservableCollection<DeviceAux>();
    }
}
