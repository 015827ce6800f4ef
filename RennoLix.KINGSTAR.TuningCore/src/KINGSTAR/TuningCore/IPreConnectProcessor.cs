/*
 * Checks whether a connection can be made before connecting, and returns the connection type
 * together with a config state backup.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IPreConnectProcessor
    {
        (MasterEcatConnectionType, ConfigStateBackup) CheckConnectableAndBackup();
    }
}
