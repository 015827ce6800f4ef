using System;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The short state text of a device that the hardware list shows in its tooltip.
    /// </summary>
    public static class ModuleSummaryGetter
    {
        /// <summary>
        /// One line each: the EtherCAT state, the power, and whether the axis moves.
        /// </summary>
        public static string GetAxisSummary(IAxisModel axis, EthercatState slaveState, bool powerOn, bool isRunning)
        {
            return string.Join(Environment.NewLine,
                LAN.STATE_WITH_COLON + " " + slaveState.ToTranslation(),
                powerOn ? LAN.ENABLED_POWERED_ON : LAN.DISABLED_POWERED_OFF,
                isRunning ? LAN.RUNNING : LAN.STANDSTILL);
        }
    }
}
