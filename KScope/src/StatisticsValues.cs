using System;

namespace KScope
{
    /// <summary>
    /// The statistics ScopeVM computes from a finished log, as flags that can be combined.
    /// </summary>
    [Flags]
    public enum StatisticsValues
    {
        None = 0,
        MaxFollowingError = 1,
        RMS_Torque = 2,
    }
}
