// A function the stand-in does not serve answers errFeatureUnavailable, the runtime's "not available" answer, whatever
// its arguments; where the API reads only the command's status record (and not the command's answer at 4), the
// refusal is in that record, at the place the API reads it.
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class K4Link
    {
        /// <summary>The place of the status record of the unserved commands whose callers read only that record.</summary>
        private static readonly Dictionary<KsFunctions, int> RefusedInStatus = new Dictionary<KsFunctions, int>
        {
            { KsFunctions.fctResetSlaveEsc, 12 }, { KsFunctions.fctReloadSlaveEEprom, 12 }, { KsFunctions.fctReadAllSlaveEEprom, 12 },
            { KsFunctions.fctWriteAllSlaveEEprom, 12 }, { KsFunctions.fctWriteSlaveEEprom, 20 },
            { KsFunctions.fctAoeReadSdoObject, 32 }, { KsFunctions.fctAoeWriteSdoObject, 32 }, { KsFunctions.fctAoeReadCommand, 28 },
            { KsFunctions.fctAoeWriteCommand, 28 }, { KsFunctions.fctAoeWriteControlCommand, 28 }, { KsFunctions.fctAoeReadWriteCommand, 32 },
            { KsFunctions.fctSoeReadSsc, 28 }, { KsFunctions.fctSoeWriteSsc, 28 }, { KsFunctions.fctVoeWrite, 24 }, { KsFunctions.fctEoeSetSlaveEoeIp, 36 },
            { KsFunctions.fctSetAxisInterpolation, 20 }, { KsFunctions.fctSetAxisDigitalOutput, 24 },
        };

        /// <summary>Refuses a function the stand-in does not serve.</summary>
        private static KsError Refuse(KsFunctions function, Frame f) =>
            RefusedInStatus.TryGetValue(function, out int at) ? Answer(f, at, Bus.Immediate(KsError.errFeatureUnavailable)) : KsError.errFeatureUnavailable;
    }
}
