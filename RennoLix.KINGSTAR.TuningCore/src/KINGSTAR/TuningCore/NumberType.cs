/*
 * Three kinds of number used to tag the members of EsiBaseType.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public enum NumberType
    {
        SignedInt,
        UnsignedInt,
        Floating
    }
}
