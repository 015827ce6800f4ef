/*
 * Reads and writes an index per PDO assignment type, announcing changes by type.
 */
using System;

namespace ESIImport
{
    public interface IPdoSmIndexAccess
    {
        int GetSmIndex(PdoAssignmentType assignmentType);
        void SetSmIndex(PdoAssignmentType assignmentType, int value);
        event EventHandler<PdoAssignmentType> SmIndexChanged;
    }
}
