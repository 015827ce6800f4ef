/*
 * Reports diff as always disabled, because DisableDiff unconditionally returns true.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public class DisableDiffAlways : PropertyChangedBase, IDisableDiffInfo
    {
        public bool DisableDiff => true;
    }
}
