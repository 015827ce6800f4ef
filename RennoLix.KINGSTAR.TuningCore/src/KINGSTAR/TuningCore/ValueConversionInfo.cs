using System;
using RennoLix.KINGSTAR.ProjectLoader;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// How a variable's raw value is shown: A*x+B, or the raw range mapped onto Min..Max. Two
    /// instances with the same values are equal.
    /// </summary>
    public sealed class ValueConversionInfo : IEquatable<ValueConversionInfo>
    {
        public ValueConversionInfo(double a, double b, double min, double max, ValueConversionType type)
        {
            A = a;
            B = b;
            Min = min;
            Max = max;
            Type = type;
        }

        /// <summary>
        /// Project data without a conversion reads as no conversion.
        /// </summary>
        public ValueConversionInfo(ValueConversionData data)
            : this(data?.A ?? 0, data?.B ?? 0, data?.Min ?? 0, data?.Max ?? 0, data?.Type ?? ValueConversionType.None)
        {
        }

        public double A { get; }
        public double B { get; }
        public double Min { get; }
        public double Max { get; }
        public ValueConversionType Type { get; }

        public bool Equals(ValueConversionInfo other)
        {
            return other != null && A == other.A && B == other.B && Min == other.Min && Max == other.Max && Type == other.Type;
        }

        public override bool Equals(object obj) => Equals(obj as ValueConversionInfo);

        public override int GetHashCode() => (A, B, Min, Max, Type).GetHashCode();
    }
}
