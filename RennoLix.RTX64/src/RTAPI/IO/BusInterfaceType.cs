/*
 * Lists bus interface kinds, numbered consecutively from Internal = 0 to PNPISA = 14, with
 * Undefined = -1 outside that range.
 */
namespace RennoLix.RTX64.RTAPI.IO
{
    public enum BusInterfaceType
    {
        Undefined = -1,
        Internal = 0,
        ISA = 1,
        EISA = 2,
        MicroChannel = 3,
        TurboChannel = 4,
        PCI = 5,
        VME = 6,
        NuBus = 7,
        PCMCIA = 8,
        CBus = 9,
        MPI = 10,
        MPSA = 11,
        ProcessorInternal = 12,
        InternalPower = 13,
        PNPISA = 14,
    }
}
