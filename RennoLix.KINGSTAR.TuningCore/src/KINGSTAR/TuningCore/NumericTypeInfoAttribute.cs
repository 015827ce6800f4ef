/*
 * Marks an EsiBaseType member as numeric with its bit length and number type; EsiBaseTypeHelper
 * chooses IO and SDO types from both values.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public sealed class NumericTypeInfoAttribute : Attribute
    {
        public NumericTypeInfoAttribute(int lengthInBit, NumberType numberType)
        {
            BitLength = lengthInBit;
            NumberType = numberType;
        }

        public int BitLength { get; }
        public NumberType NumberType { get; }
    }
}
