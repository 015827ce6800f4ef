/*
 * Implements ITuningEsiParser without reading any ESI data, and each query method builds a new
 * empty result on every call instead of sharing one instance.
 */
using ESIBase;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Stub parser: always reports success, has no database and returns empty results.
    /// </summary>
    public class FakeTuningEsiParser : ITuningEsiParser
    {
        public bool ParseSucceeded => true;
        /// <summary>
        /// Callers reading ESI get null, not an empty database, so they must check it before use.
        /// </summary>
        public BaseExtraDBData ESI => null;

        public PdoEntries GetPdoEntriesForDevice(uint vendor, uint product, uint revision)
        {
            return new PdoEntries();
        }

        public PdoEntries GetPdoEntriesForModule(uint vendor, uint moduleIdent)
        {
            return new PdoEntries();
        }

        public List<List<SdoObjectInfo>> GetSdoObjectLists(uint vendor, uint product, uint revision)
        {
            return new List<List<SdoObjectInfo>>();
        }
    }
}
