/*
 * PCI header type byte: layout codes 0x00 or 0x01, plus the 0x80 bit.
 */
namespace RennoLix.RTX64.RTAPI.IO
{
    public enum PCIHeaderType : byte
    {
        Device = 0x00,
        Bridge = 0x01,
        Multifunction = 0x80
    }
}
