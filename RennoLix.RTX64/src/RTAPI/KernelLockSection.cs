/*
 * Bit flags naming kernel lock sections; Executive (0x03) equals Data | Code, and All sets the low
 * 16 bits.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Timers;

namespace RennoLix.RTX64.RTAPI
{
    [Flags]
    public enum KernelLockSection
    {
        Data = 0x01,
        Code = 0x02,
        Executive = 0x03,
        Win32K = 0x04,
        Drivers = 0x08,
        All = 0xFFFF
    }
}
