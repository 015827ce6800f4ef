/*
 * Holds the fixed set of seven log variables offered for scope logging; LogVariables hands out the
 * same shared list each time, so a change made through it is seen by every caller.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ScopeHelper
    {
        private static readonly List<KsLogVariable> _logVariables = new List<KsLogVariable>
        {
            KsLogVariable.logFollowingError,
            KsLogVariable.logActualPosition,
            KsLogVariable.logActualCurrent,
            KsLogVariable.logInterpolationPosition,
            KsLogVariable.logSecondEncoder,
            KsLogVariable.logActualVelocity,
            KsLogVariable.logActualTorque,
        };

        public static List<KsLogVariable> LogVariables => _logVariables;
    }
}
