using System;

namespace ESIImport
{
    /// <summary>
    /// Contract to assess the sm value specifically for ks pdo
    /// </summary>
    public interface IKSPdoSmAccess
    {
        /// <summary>
        /// Gets the value according to the pdo assignment type
        /// </summary>
        /// <param name="assignmentType"></param>
        /// <returns></returns>
        int GetSm(PdoAssignmentType assignmentType);
        /// <summary>
        /// Sets the value according to the pdo assignment type
        /// </summary>
        /// <param name="assignmentType"></param>
        /// <returns></returns>
        void SetSm(PdoAssignmentType assignmentType, int value);
        /// <summary>
        /// occurs when the sm value is changed according to the pdo assignment type
        /// </summary>
        event EventHandler<PdoAssignmentType> KSPdoSmChanged;
    }
}
