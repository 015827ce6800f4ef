using System;
using ESIBase;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Ties a NumberType to the member it decorates.
    /// </summary>
    public class NumberTypeAttribute : Attribute
    {
        public NumberTypeAttribute(NumberType type)
        {
            Type = type;
        }

        public NumberType Type { get; set; }
    }
}
