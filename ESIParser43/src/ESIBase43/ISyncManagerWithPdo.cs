/*
 * Extends the sync manager type contract with a read-only PDO list.
 */
using System.Collections.Generic;

namespace ESIBase43
{
    public interface ISyncManagerWithPdo : ISyncMangerType
    {
        IReadOnlyList<IPdoInfo> Pdos { get; }
    }
}
