using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace ESIImport
{
    /// <summary>
    /// Contract to check sm availability
    /// </summary>
    public interface ISmExcluded
    {
        /// <summary>
        /// Gets assigned sm indices the PDO can assign to
        /// </summary>
        /// <param name="pdo"></param>
        /// <returns></returns>
        IEnumerable<int> GetAssignableSMs(uint pdoIndex, PdoDir pdoDir, PdoAssignmentType assignmentType);
        /// <summary>
        /// Gets node (Rx/Tx) pdo collection whose assigned sm index are the same as
        /// the assigned sm index of the pdo except the passed in pdo
        /// </summary>
        /// <param name="pdo"></param>
        /// <returns></returns>
        IEnumerable<uint> GetExcludedBy(uint pdoIndex, PdoDir pdoDir, PdoAssignmentType assignmentType);
    }
}
