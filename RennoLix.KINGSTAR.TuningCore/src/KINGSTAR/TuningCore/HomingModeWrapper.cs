/*
 * Wraps an McHomingMode in an immutable reference type that compares and hashes by the wrapped
 * value and displays it through ToTranslation, defaulting to homingOnPosition.
 */
using RennoLix.KINGSTAR.Base;
using System;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class HomingModeWrapper : IEquatable<HomingModeWrapper>
    {
        public HomingModeWrapper() : this(McHomingMode.homingOnPosition) { }
        public HomingModeWrapper(McHomingMode value) { Value = value; }

        public McHomingMode Value { get; }

        public bool Equals(HomingModeWrapper other)
        {
            if (other == null)
                return false;

            return Value == other.Value;
        }

        /// <summary>
        /// Null or an object of another type becomes null through the as cast, so it compares
        /// false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as HomingModeWrapper);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString()
            => Value.ToTranslation();
    }
}
