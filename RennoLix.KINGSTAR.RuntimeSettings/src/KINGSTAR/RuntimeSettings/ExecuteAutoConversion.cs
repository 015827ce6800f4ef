/*
 * True is 0 and False is 1, so default(ExecuteAutoConversion) is True.
 */
namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public enum ExecuteAutoConversion
    {
        True,
        False
    }
}
