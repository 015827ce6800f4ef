using System;

namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure holding a KING API return value
	/// </summary>
	/// <typeparam name="T">Type of data held be the structure</typeparam>
	public class KsReturn<T>
	{
		/// <summary>
		/// The Error code of a KING API command
		/// </summary>
		public KsError ErrorId { get; }
		/// <summary>
		/// The data value of type T
		/// </summary>
		public T Value { get; }

		/// <summary>
		/// Value is left at default(T), which for reference types is null.
		/// </summary>
		internal KsReturn(KsError error)
		{
			ErrorId = error;
		}

		internal KsReturn(KsError error, T value)
		{
			ErrorId = error;
			Value = value;
		}
	}
}
