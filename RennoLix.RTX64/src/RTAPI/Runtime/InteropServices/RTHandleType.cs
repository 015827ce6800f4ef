/*
 * Two handle kinds with implicit values 0 and 1.
 */
namespace RennoLix.RTX64.RTAPI.Runtime.InteropServices
{
    public enum RTHandleType
    {
        Contiguous,
        Local
    }
}
