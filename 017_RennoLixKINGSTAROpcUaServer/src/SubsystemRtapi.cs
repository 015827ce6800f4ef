// Stand-in for the real-time subsystem's Control.Subsystem.UnloadRtapi (the RTX64 control library), which the
// subsystem's stand-in (stubs/RTX64) lacks: it lets this process go of the subsystem's API so that the subsystem
// can stop. The stand-in's process holds no such link, so there is nothing to let go of.
namespace RennoLix.RTX64.Control
{
    static class SubsystemRtapi
    {
        public static void UnloadRtapi(this Subsystem subsystem)
        {
        }
    }
}
