/*
 * Contract exposing whether parsing succeeded, the parsed ESI data, and SDO and PDO lookups keyed
 * by vendor and by product and revision or module ident.
 */
using ESIBase;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ITuningEsiParser
    {
        bool ParseSucceeded { get; }
        BaseExtraDBData ESI { get; }
        List<List<SdoObjectInfo>> GetSdoObjectLists(uint vendor, uint product, uint revision);
        PdoEntries GetPdoEntriesForDevice(uint vendor, uint product, uint revision);
        PdoEntries GetPdoEntriesForModule(uint vendor, uint moduleIdent);
    }
}
