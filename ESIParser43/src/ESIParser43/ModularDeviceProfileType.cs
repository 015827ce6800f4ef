/*
 * Lists modular device profile kinds, with None first at value zero.
 */
namespace ESIParser43
{
    public enum ModularDeviceProfileType
    {
        None,
        Standard,
        IoLink,
        CANopen,
        EL6695SecondarySide,
        EL6695PrimarySide,
        Profibus,
    }
}
