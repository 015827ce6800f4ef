/*
 * Wraps an McControlMode in an immutable reference type that compares and hashes by the wrapped
 * value, defaulting to modeManual.
 */
using RennoLix.KINGSTAR.Base;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class McControlModeWrapper : IEquatable<McControlModeWrapper>
    {
        public McControlModeWrapper() : this(McControlMode.modeManual) { }
        public McControlModeWrapper(McControlMode value) { Value = value; }

        public McControlMode Value { get; }

        public bool Equals(McControlModeWrapper other)
        {
            if (other == null)
                return false;

            return Value == other.Value;
        }

        public override bool Equals(object obj) => Equals(obj as McControlModeWrapper);

        public override int GetHashCode() => Value.GetHashCode();

        /// <summary>
        /// Unlike the sibling wrappers, the text is the enum's own name from ToString, not a
        /// translation.
        /// </summary>
        public override string ToString()
            => Value.ToString();
    }
}
