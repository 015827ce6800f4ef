using RennoLix.KINGSTAR.API;

namespace KsTuning
{
	/// <summary>
	/// Wraps a KINGSTAR MotionProfileType value in an immutable object with value equality and
	/// hashing. ToString returns the translated display text, so wrappers with the same profile
	/// compare equal and display identically.
	/// </summary>
	public class MotionProfileTypeWrapper : System.IEquatable<MotionProfileTypeWrapper>
	{
		/// <summary>
		/// The parameterless constructor defaults to MotionProfileType.ST4SP3.
		/// </summary>
		public MotionProfileTypeWrapper() : this(RennoLix.KINGSTAR.API.MotionProfileType.ST4SP3) { }

		public MotionProfileTypeWrapper(RennoLix.KINGSTAR.API.MotionProfileType value)
		{
			Value = value;
		}

		public RennoLix.KINGSTAR.API.MotionProfileType Value { get; }

		public bool Equals(MotionProfileTypeWrapper other)
		{
			if(other is null)
			{
				return false;
			}
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as MotionProfileTypeWrapper);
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
