/*
 * Groups the two EthercatState values ecatOffline and ecatUnknown into one check; every other
 * state returns false.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// 常用來判斷目前系統狀態
    /// </summary>
    public static class EthercatStateExtension
    {
        public static bool IsOfflineOrUnknown(this EthercatState value)
        {
            return value == EthercatState.ecatOffline || value == EthercatState.ecatUnknown;
        }
    }
}
