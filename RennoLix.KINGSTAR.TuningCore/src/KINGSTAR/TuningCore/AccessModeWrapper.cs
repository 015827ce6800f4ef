/*
 * Wraps a KsAccessMode in an immutable reference type whose equality and hash follow the wrapped
 * value, so two wrappers holding the same mode compare equal, and whose text comes from
 * ToTranslation.
 */
using RennoLix.KINGSTAR.Base;
using System;
using RennoLix.KINGSTAR.AppCore;
using ESIBase;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AccessModeWrapper : IEquatable<AccessModeWrapper>
    {
        /// <summary>
        /// The parameterless constructor defaults to accessPos.
        /// </summary>
        public AccessModeWrapper() : this(KsAccessMode.accessPos) { }
        public AccessModeWrapper(KsAccessMode value) { Value = value; }

        public KsAccessMode Value { get; }

        /// <summary>
        /// Null gives false; otherwise only the wrapped values are compared, never the references.
        /// </summary>
        public bool Equals(AccessModeWrapper other)
        {
            if (other == null)
                return false;

            return Value == other.Value;
        }

        public override bool Equals(object obj) => Equals(obj as AccessModeWrapper);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString()
            => Value.ToTranslation();
    }
}
