/*
 * Reports errors as always enabled, because DisableError unconditionally returns false.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public class EnableError : PropertyChangedBase, IDisableErrorInfo
    {
        public bool DisableError => false;
    }
}
