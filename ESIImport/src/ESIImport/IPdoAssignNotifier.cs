using ESIBase;
using System;

namespace ESIImport
{
    /// <summary>
    /// A contract to notify a PDO assignment occurrence
    /// </summary>
    public interface IPdoAssignNotifier
    {
        /// <summary>
        /// Raised with the PDO direction and the assignment type a PDO was assigned under.
        /// </summary>
        event Action<PdoDir, PdoAssignmentType> PdoAssigned;
    }
}
