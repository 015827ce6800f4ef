/*
 * Masks for a PCI base address register: bit 0, bits 1–2, bit 3.
 */
namespace RennoLix.RTX64.RTAPI.IO
{
    public enum PCIBaseAddress : uint
    {
        IOSpace = 0x00000001,
        MemoryTypeMask = 0x00000006,
        MemoryPrefetchable = 0x00000008
    }
}
