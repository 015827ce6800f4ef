/*
 * Wraps a KINGSTAR HomingMode value in an immutable object whose equality and hash depend only on
 * that value. ToString returns the translated display text for the mode.
 */
namespace KsTuning
{
	public class HomingModeWrapper : System.IEquatable<HomingModeWrapper>
	{
		/// <summary>
		/// The parameterless constructor defaults to HomingMode.NegEncIndex.
		/// </summary>
		public HomingModeWrapper() : this(RennoLix.KINGSTAR.API.HomingMode.NegEncIndex) { }

		public HomingModeWrapper(RennoLix.KINGSTAR.API.HomingMode value)
		{
			Value = value;
		}

		public RennoLix.KINGSTAR.API.HomingMode Value { get; }

		public bool Equals(HomingModeWrapper other)
		{
			if (other is null)
			{
				return false;
			}
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as HomingModeWrapper);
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
