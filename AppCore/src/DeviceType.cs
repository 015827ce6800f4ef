/*
 * Declares the two device categories, Axis and IO, that a device can be tagged with.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public enum DeviceType
    {
        Axis,
        IO,
    }
}
