/*
 * Names bits 0 to 9 of the 16-bit PCI command register as [Flags], so several can be combined with
 * | into one ushort.
 */
using System;

namespace RennoLix.RTX64.RTAPI.IO
{
    [Flags]
    public enum PCICommand : ushort
    {
        EnableIOSpace = 0x0001,
        EnableMemorySpace = 0x0002,
        EnableBusMaster = 0x0004,
        EnableSpecialCycles = 0x0008,
        EnableWriteAndValidate = 0x0010,
        EnableVGACompatiblePalette = 0x0020,
        EnableParity = 0x0040,
        EnableWaitCycle = 0x0080,
        EnableSErr = 0x0100,
        EnableFastBackToBack = 0x0200
    }
}
