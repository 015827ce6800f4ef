/*
 * Three shutdown causes, values 1 to 3; not bit flags.
 */
namespace RennoLix.RTX64.RTAPI
{
    public enum ShutdownReason
    {
        OperatorRequest = 0x00000001,
        NTSystemShutdown = 0x00000002,
        NTStop = 0x00000003,
    }
}
