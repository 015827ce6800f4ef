/*
 * Holds Win32 wait, error and access-right values used with native calls.
 */
namespace RennoLix.RTX64.RTAPI
{
    internal enum NativeConstants
    {
        ERROR_ALREADY_EXISTS = 183,
        WAIT_TIMEOUT = 0x00000102,
        WAIT_ABANDONED_0 = 0x00000080,
        /// <summary>
        /// Held as int -1; native wait results arrive as 0xFFFFFFFF unsigned, so compare after
        /// casting.
        /// </summary>
        WAIT_FAILED = -1,
        EVENT_ALL_ACCESS = 0x1F0003,
        WAIT_OBJECT_0 = 0x00000000,
        RT_PLOCK_ALL = 0xffff,
        SEMAPHORE_ALL_ACCESS = 0x1F0003,
        MUTEX_ALL_ACCESS = 0x1F0001,
    }
}
