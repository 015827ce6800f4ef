/*
 * Wraps an McDirection in an immutable reference type that compares and hashes by the wrapped
 * value and shows it via ToTranslation, defaulting to mcPositiveDirection when built without an
 * argument.
 */
using RennoLix.KINGSTAR.Base;
using System;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class MC_DirectionWrapper : IEquatable<MC_DirectionWrapper>
    {
        public MC_DirectionWrapper() : this(McDirection.mcPositiveDirection) { }
        public MC_DirectionWrapper(McDirection value) { Value = value; }

        public McDirection Value { get; }

        public bool Equals(MC_DirectionWrapper other)
        {
            if (other == null)
                return false;

            return Value == other.Value;
        }

        public override bool Equals(object obj) => Equals(obj as MC_DirectionWrapper);

        /// <summary>
        /// Hashes the value alone, consistent with Equals.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString()
            => Value.ToTranslation();
    }
}
