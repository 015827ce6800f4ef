namespace KsTuning
{
	/// <summary>
	/// Wraps a ModuleType value in an immutable object whose equality and hash depend only on that
	/// value. It defaults to ModuleType.Axis. It has no ToString override, so it shows the type
	/// name.
	/// </summary>
	public class ModuleTypeWrapper : System.IEquatable<ModuleTypeWrapper>
	{
		public ModuleTypeWrapper() : this(ModuleType.Axis) { }

		public ModuleTypeWrapper(ModuleType value)
		{
			Value = value;
		}

		public ModuleType Value { get; }

		public bool Equals(ModuleTypeWrapper other)
		{
			if (other is null)
			{
				return false;
			}
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ModuleTypeWrapper);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}
}
