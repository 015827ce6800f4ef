/*
 * Two-value enum that distinguishes input from output.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public enum IoType
    {
        Input,
        Output
    }
}
