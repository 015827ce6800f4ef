/*
 * Carries one request to move a PDO between sync managers for a given assignment type; the
 * assigner reads -1 in either index as no sync manager.
 */
using System;

namespace ESIImport
{
    public class PdoAssignRequestEventArgs : EventArgs
    {
        public PdoAssignRequestEventArgs(int requestedSm, int currentSm, IPdoModel pdo, PdoAssignmentType assignmentType)
        {
            RequestedSm = requestedSm;
            CurrentSm = currentSm;
            Pdo = pdo;
            AssignmentType = assignmentType;
        }

        public int RequestedSm { get; }
        public int CurrentSm { get; }
        public IPdoModel Pdo { get; }
        public PdoAssignmentType AssignmentType { get; }
    }
}
