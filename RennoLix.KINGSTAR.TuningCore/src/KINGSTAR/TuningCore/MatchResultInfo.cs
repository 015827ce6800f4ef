/*
 * Carries one DeviceMatcher.CompareDevice outcome together with its tooltip text.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class MatchResultInfo
    {
        public MatchResult Result { get; set; }
        public string Tooltip { get; set; }
    }
}
