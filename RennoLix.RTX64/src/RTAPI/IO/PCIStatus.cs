/*
 * Names bits of the 16-bit PCI status register as flags.
 */
using System;

namespace RennoLix.RTX64.RTAPI.IO
{
    [Flags]
    public enum PCIStatus : ushort
    {
        FastBackToBack = 0x0080,
        DataPartiyDetected = 0x0100,
        /// <summary>
        /// DevSel spans two bits (0x0200 and 0x0400), so HasFlag(DevSel) is true only when both are
        /// set; mask and compare instead.
        /// </summary>
        DevSel = 0x0600,
        SignaledTargetAbort = 0x0800,
        ReceivedTargetAbort = 0x1000,
        ReceivedMasterAbort = 0x2000,
        SignaledSystemError = 0x4000,
        DetectedParityError = 0x8000,
    }
}
