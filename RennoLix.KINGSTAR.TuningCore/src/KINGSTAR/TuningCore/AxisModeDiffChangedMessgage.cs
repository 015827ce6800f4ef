/*
 * Declares an empty class with no members, so its instances carry no data.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisModeDiffChangedMessgage
    {
    }
}
