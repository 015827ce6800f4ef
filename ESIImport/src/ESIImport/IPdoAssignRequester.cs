using ESIBase;
using System;

namespace ESIImport
{
    /// <summary>
    /// A contract to request PDO assignment user action
    /// </summary>
    public interface IPdoAssignRequester
    {
        /// <summary>
        /// Raised when a PDO assignment is asked of the user.
        /// </summary>
        event EventHandler<PdoAssignRequestEventArgs> PdoAssignRequested;
    }
}
