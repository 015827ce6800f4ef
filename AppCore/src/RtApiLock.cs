/*
 * Wraps one lock object that RtControlSubsystem and RtNetwork lock around their RTX64 calls.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public class RtApiLock
    {
        public object Lock { get; } = new object();
    }
}
