using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    /// <summary>
    /// A sync manager by its type text ("Inputs", "Outputs", "MBoxOut", "MBoxIn") with the PDOs
    /// assigned to it.
    /// </summary>
    public class SyncManagerWithPdo : ISyncManagerWithPdo
    {
        public SyncManagerWithPdo(string type, IEnumerable<IPdoInfo> pdos = null)
        {
            Type = type;
            PdosEditable = pdos?.ToList() ?? new List<IPdoInfo>();
        }

        public string Type { get; }

        public List<IPdoInfo> PdosEditable { get; }

        public IReadOnlyList<IPdoInfo> Pdos => PdosEditable;
    }
}
