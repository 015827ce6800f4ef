/*
 * Wraps an McProfileType in an immutable reference type that compares and hashes by the wrapped
 * value and shows it via ToTranslation, defaulting to profileUnitPerSecond.
 */
using RennoLix.KINGSTAR.Base;
using System;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class MotionProfileTypeWrapper : IEquatable<MotionProfileTypeWrapper>
    {
        public MotionProfileTypeWrapper() : this(McProfileType.profileUnitPerSecond) { }
        public MotionProfileTypeWrapper(McProfileType value) { Value = value; }

        public McProfileType Value { get; }

        /// <summary>
        /// A null argument returns false before Value is read, so it never throws.
        /// </summary>
        public bool Equals(MotionProfileTypeWrapper other)
        {
            if (other == null)
                return false;

            return Value == other.Value;
        }

        public override bool Equals(object obj) => Equals(obj as MotionProfileTypeWrapper);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString()
            => Value.ToTranslation();
    }
}
