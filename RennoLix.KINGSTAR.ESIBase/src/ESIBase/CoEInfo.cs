/*
 * Holds read-only flags for whether a device's CoE mailbox supports PDO assignment, PDO
 * configuration and complete access; a null CoE gives all false.
 */
using ESIParser;

namespace ESIBase
{
    public struct CoEInfo
    {
        public CoEInfo(CoE coe)
        {
            PdoAssignSupported = coe?.PdoAssign ?? false;
            PdoConfigSupported = coe?.PdoConfig ?? false;
            CompleteAccess = coe?.CompleteAccess ?? false;
        }

        public bool PdoAssignSupported { get; }

        public bool PdoConfigSupported { get; }

        public bool CompleteAccess { get; }
    }
}
