/*
 * Attribute put on enum members to record an array element's size in bits and its number type;
 * EsiBaseTypeHelper's static constructor reads it by reflection.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public sealed class ArrayElementInfoAttribute : Attribute
    {
        public ArrayElementInfoAttribute(int lengthInBit, NumberType numberType)
        {
            Length = lengthInBit;
            NumberType = numberType;
        }

        /// <summary>
        /// Element size in bits, as passed to the constructor.
        /// </summary>
        public int Length { get; }

        public NumberType NumberType { get; }
    }
}
