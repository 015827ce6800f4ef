/*
 * Two-value option; its zero default is AskUser, not DoNotAskUser.
 */
namespace KsTuning
{
    public enum ExecutePreviousAction
    {
        AskUser,
        DoNotAskUser
    }
}
