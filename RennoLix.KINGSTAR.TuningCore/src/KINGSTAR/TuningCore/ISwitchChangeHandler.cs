/*
 * Starts listening for switch changes; the contract offers no way to stop it.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISwitchChangeHandler
    {
        void StartListening();
    }
}
