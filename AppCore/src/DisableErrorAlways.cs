/*
 * Reports errors as always disabled, because DisableError unconditionally returns true.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public class DisableErrorAlways : PropertyChangedBase, IDisableErrorInfo
    {
        public bool DisableError => true;
    }
}
