/*
 * Reports diff as always enabled, because DisableDiff unconditionally returns false.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public class EnableDiff : PropertyChangedBase, IDisableDiffInfo
    {
        public bool DisableDiff => false;
    }
}
