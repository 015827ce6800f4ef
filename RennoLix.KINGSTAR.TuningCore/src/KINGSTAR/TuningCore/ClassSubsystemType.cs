/*
 * Lists three subsystem kinds: type_Online, type_Offline and type_AxelOffline.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public enum ClassSubsystemType
    {
        type_Online,
        type_Offline,
        type_AxelOffline
    }
}
