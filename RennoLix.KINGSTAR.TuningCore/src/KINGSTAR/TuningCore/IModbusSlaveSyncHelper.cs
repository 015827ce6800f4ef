/*
 * Synchronizes Modbus slave state in a single call that takes no arguments and returns nothing.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModbusSlaveSyncHelper
    {
        void Sync();
    }
}
