/*
 * Connects to a remote runtime through a dialog, taking no arguments.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IRuntimeConnector
    {
        void ConnectToRemoteRuntimeWithDialog();
    }
}
