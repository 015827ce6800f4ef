/*
 * Names single-bit process flag values. Every member is a distinct power of two, so values can be
 * OR-ed, but without [Flags] a combined value prints as a number.
 */
namespace RennoLix.RTX64.RTAPI.Diagnostics
{
    public enum ProcessFlagDefinitions
    {
        RTPROC_FLAG_STACK_LINKED = 0x040000,
        RTPROC_FLAG_NAL_LINKED = 0x080000,
        RTPROC_FLAG_FREEZE = 0x00000002,
        RTPROC_FLAG_DEBUGGED = 0x00000008,
        RTPROC_FLAG_PROXY = 0x00000020,
        RTPROC_FLAG_DEBUG_ATTACHING = 0x00000080,
        RTPROC_FLAG_DEBUG_ATTACHED = 0x00000100,
        RTPROC_FLAG_LOCAL_DEBUGGING = 0x00000200,
        RTPROC_FLAG_WATCHDOG_TIMEOUT = 0x002000,
    }
}
