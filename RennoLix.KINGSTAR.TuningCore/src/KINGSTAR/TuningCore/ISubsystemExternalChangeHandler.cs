/*
 * Starts listening for external subsystem changes; no pause or stop is exposed.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISubsystemExternalChangeHandler
    {
        void StartListening();
    }
}
