namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Whether the EtherCAT subsystem is online.
    /// </summary>
    public interface ISubsystemOnlineInfo : IOnlineInfo
    {
    }
}
