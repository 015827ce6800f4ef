namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure containing a grouped axes values, position, feedback position, actual velocity ...  
	/// </summary>
	public class McGroupValue
	{
		/// <summary>
		/// Gets the value of the group path.
		/// </summary>
		public double PathValue { get; internal set; }

		/// <summary>
		/// Gets the value of the group axes.
		/// </summary>
		public double[] AxesValues { get; internal set; }

	}
}
