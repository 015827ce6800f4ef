/*
 * Declares two calls that write a performance frequency and a performance counter into ref Int64
 * arguments, each returning a bool.
 */
using System;

namespace RennoLix.RTX64.RTAPI.Diagnostics
{
    internal interface IRTPerformance
    {
        bool RtQueryPerformanceFrequency(ref Int64 lpFrequency);
        bool RtQueryPerformanceCounter(ref Int64 lpPerformanceCounter);
    }
}
