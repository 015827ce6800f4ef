using System;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Holds a length in bits, as given to the constructor.
    /// </summary>
    public class TypeLengthAttribute : Attribute
    {
        public TypeLengthAttribute(int lengthInBit)
        {
            Length = lengthInBit;
        }

        public int Length { get; set; }
    }
}
