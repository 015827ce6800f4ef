/*
 * Answers questions about a device's object dictionary and PDO entries by passing the vendor,
 * product and revision codes to TuningEsiParser together with the data held by the injected
 * IESIData. The dictionary can also be read live from a slave over the API, through SdoInfoReader,
 * instead of from the stored database files.
 */
using ESIBase;
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ESIInfoProvider : IESIInfoProvider
    {
        private readonly IESIData _esiData;
        private readonly IApi _api;
        public ESIInfoProvider(IESIData esiData, IApi api)
        {
            _esiData = esiData;
            _api = api;
        }
        public List<List<SdoObjectInfo>> GetDictionaryObjectLists(uint vendor, uint product, uint revision)
        {
            // ESI is read on every call, so a reload done through the same data object is seen by
            // later calls.
            return TuningEsiParser.GetDictionaryObjectLists(vendor, product, revision, _esiData.ESI);
        }

        public Task<List<List<SdoObjectInfo>>> GetDeviceDictionaryObjectListsFromSdoInfo(int slaveId, uint vendor, uint product, uint revision, IProgress<(int progress, string message)> progress = null)
        {
            // The slave id and progress reporter are the only inputs passed on; the result comes
            // from the device, not from ESI.
            return SdoInfoReader.GetDeviceDictionaryObjectListsFromSdoInfo(_api, slaveId, progress);
        }
        public PdoEntries GetPdoEntriesForDevice(uint vendor, uint product, uint revision)
        {
            return TuningEsiParser.GetPdoEntriesForDevice(vendor, product, revision, _esiData.ESI);
        }

        public PdoEntries GetPdoEntriesForModule(uint vendor, uint moduleIdent)
        {
            return TuningEsiParser.GetPdoEntriesForModule(vendor, moduleIdent, _esiData.ESI);
        }

    }
}
