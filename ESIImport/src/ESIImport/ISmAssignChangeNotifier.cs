using ESIBase;
using System;

namespace ESIImport
{
    /// <summary>
    /// A contract to notify sm assignment change
    /// </summary>
    public interface ISmAssignChangeNotifier
    {
        /// <summary>
        /// Raised when an sm index changes, without saying which one.
        /// </summary>
        event Action SmIndexChanged;
        /// <summary>
        /// Raised with the direction and assignment type whose sm assignment changed.
        /// </summary>
        event Action<PdoDir, PdoAssignmentType> SmAssignmentChanged;
    }
}
