/*
 * Marks an enum member with its NumberType; IoDataTypeExtensions reads it to decide sign and
 * integer kind.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public sealed class NumberTypeAttribute : Attribute
    {
        public NumberTypeAttribute(NumberType type)
        {
            NumberType = type;
        }

        public NumberType NumberType { get; }
    }
}
