using System;
using RennoLix.KINGSTAR.API;

namespace KsTuning
{
	/// <summary>
	/// Wraps a KINGSTAR MC_Direction value in an immutable object with value-based Equals and
	/// GetHashCode. ToString returns the translated text for the direction, ready for display.
	/// </summary>
	public class MC_DirectionWrapper : System.IEquatable<MC_DirectionWrapper>
	{
		/// <summary>
		/// The parameterless constructor defaults to MC_Direction.Both.
		/// </summary>
		public MC_DirectionWrapper() : this(RennoLix.KINGSTAR.API.MC_Direction.Both) { }

		public MC_DirectionWrapper(RennoLix.KINGSTAR.API.MC_Direction value)
		{
			Value = value;
		}

		public RennoLix.KINGSTAR.API.MC_Direction Value { get; }

		public bool Equals(MC_DirectionWrapper other)
		{
			if (other is null)
			{
				return false;
			}
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as MC_DirectionWrapper);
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
