/*
 * Subclasses UserLogSelection and adds nothing; new instances start with both maps at zero.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class UserLogFilter : UserLogSelection
    {
        public UserLogFilter()
        {
        }
    }
}
