using RennoLix.KINGSTAR.API;

namespace KsTuning
{
	/// <summary>
	/// Wraps a KINGSTAR CycleTime value in an immutable object with value equality and hashing.
	/// ToString returns the translated display text, so the wrapper can be compared and shown
	/// directly in UI lists.
	/// </summary>
	public class CycleTimeWrapper : System.IEquatable<CycleTimeWrapper>
	{
		/// <summary>
		/// The parameterless constructor defaults to CycleTime.US1000.
		/// </summary>
		public CycleTimeWrapper() : this(RennoLix.KINGSTAR.API.CycleTime.US1000) { }

		public CycleTimeWrapper(RennoLix.KINGSTAR.API.CycleTime value)
		{
			Value = value;
		}

		public RennoLix.KINGSTAR.API.CycleTime Value { get; }

		public bool Equals(CycleTimeWrapper other)
		{
			if(other is null)
			{
				return false;
			}
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CycleTimeWrapper);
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
