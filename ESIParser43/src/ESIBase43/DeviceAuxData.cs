/*
 * Pairs a device aux record with its serialized bytes, whose count is used when sizing aux files.
 */
using System.Collections.Generic;

namespace ESIBase43
{
    public class DeviceAuxData
    {
        public DeviceAuxData(DeviceAux deviceAux, List<byte> serializedData)
        {
            DeviceAux = deviceAux;
            SerializedData = serializedData;
        }

        public DeviceAux DeviceAux { get; }

        public List<byte> SerializedData { get; set; }
    }
}
