/*
 * Reports whether an access mode includes torque control: true only for accessPosVelTor, accessTor
 * and accessVelPosTor.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class KsAccessModeHelper
    {
        public static bool IsTorqueEnabled(this KsAccessMode accessMode)
        {
            return accessMode == KsAccessMode.accessPosVelTor
                || accessMode == KsAccessMode.accessTor
                || accessMode == KsAccessMode.accessVelPosTor;
        }
    }
}
