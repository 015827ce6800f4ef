/*
 * Clock choices; Fastest equals UInt16.MaxValue, 65535.
 */
using System;

namespace RennoLix.RTX64.RTAPI.Threading
{
    public enum Clock
    {
        System = 1,
        RealTimeHAL = 2,
        Clock3 = 3,
        Fastest = UInt16.MaxValue,
    }
}
