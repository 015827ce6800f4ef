/*
 * Two mode enums whose member orders differ, so Motion is 0 in AxisLicenseMode but 1 in AxisMode.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public enum AxisLicenseMode
    {
        Motion,
        Manual,
        NA
    }

    public enum AxisMode
    {
        Manual,
        Motion
    }
}
