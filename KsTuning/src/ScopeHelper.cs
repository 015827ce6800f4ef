/*
 * Holds a fixed list of seven log variables covering power, velocity command and position values
 * for scope display.
 */
using RennoLix.KINGSTAR.API;
using System.Collections.Generic;

namespace KsTuning
{
    class ScopeHelper
    {
        //Only display data which needed before.
        private static List<MC_LogVariable> _logVariables = new List<MC_LogVariable>
        {
            MC_LogVariable.AxisPower,
            MC_LogVariable.C_VelocityCommand,
            MC_LogVariable.C_PositionCommand,
            MC_LogVariable.K_LOOP_Power,
            MC_LogVariable.K_LOOP_VelocityCommand,
            MC_LogVariable.K_LOOP_PositionCommand,
            MC_LogVariable.K_LOOP_PositionFeedback
        };

        public static List<MC_LogVariable> LogVariables
        {
            // Returns the same list instance every time, so a caller that changes it changes it
            // for all later callers.
            get { return _logVariables; }
        }
    }
}
