/*
 * Records a type's size in bits and derives the whole bytes it needs, rounding up: 1 bit gives 1
 * byte, 24 bits give 3.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public sealed class TypeLengthAttribute : Attribute
    {
        public TypeLengthAttribute(int lengthInBit)
        {
            BitLength = lengthInBit;
        }

        public int BitLength { get; }
        public int ByteLength => (int) Math.Ceiling(BitLength / 8.0);
    }
}
