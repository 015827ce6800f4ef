/*
 * Gives an enum member inclusive minimum and maximum values, read by IoDataTypeExtensions for
 * range checks and MinValue/MaxValue.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public sealed class ValueRangeAttribute : Attribute
    {
        public ValueRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }

        public double Max { get; }
    }
}
