/*
 * Pairs a value with a has-value flag. The base class stores the value as object for callers that
 * don't know T, and the generic subclass also keeps it typed.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore
{
    public class KNullable
    {
        public KNullable(object value, bool hasValue)
        {
            this.ObjValue = value;
            this.HasValue = hasValue;
        }

        public object ObjValue { get; }

        public bool HasValue { get; }
    }

    public class KNullable<T> : KNullable where T : IEquatable<T>
    {
        public KNullable(T value, bool hasValue) : base(value, hasValue)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }
}
