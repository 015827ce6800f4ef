/*
 * Wraps a KINGSTAR AccessMode value in an immutable object with value equality, so two wrappers
 * holding the same mode are equal and hash alike. ToString gives the translated display text for
 * that mode.
 */
using System;
using RennoLix.KINGSTAR.API;

namespace KsTuning
{
    public class AccessModeWrapper : System.IEquatable<AccessModeWrapper>
    {
        /// <summary>
        /// The parameterless constructor defaults to AccessMode.NA.
        /// </summary>
        public AccessModeWrapper() : this(RennoLix.KINGSTAR.API.AccessMode.NA) { }

        public AccessModeWrapper(RennoLix.KINGSTAR.API.AccessMode value)
        {
            Value = value;
        }

        public RennoLix.KINGSTAR.API.AccessMode Value { get; }

		public bool Equals(AccessModeWrapper other)
		{
			if(other is null)
			{
				return false;
			}
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as AccessModeWrapper);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return RennoLix.KINGSTAR.AppCore.TranslationHelper.ToTranslation(Value);
		}
    }
}
