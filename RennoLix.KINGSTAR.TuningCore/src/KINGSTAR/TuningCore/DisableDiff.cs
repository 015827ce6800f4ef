/*
 * Constant switches for a Setting: the Enable classes return false, so differences or input errors
 * are reported whenever present, and the Always classes return true, so they are suppressed.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class EnableDiff : PropertyChangedBase, IDisableDiffInfo
    {
        public bool DisableDiff { get { return false; } }
    }

    public class DisableDiffAlways : PropertyChangedBase, IDisableDiffInfo
    {
        public bool DisableDiff { get { return true; } }
    }

    public class EnableError : PropertyChangedBase, IDisableErrorInfo
    {
        public bool DisableError { get { return false; } }
    }

    public class DisableErrorAlways : PropertyChangedBase, IDisableErrorInfo
    {
        public bool DisableError { get { return true; } }
    }
}
