namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure used when creating a Cam Table <see cref="API.McCreateCamTable"/>
	/// </summary>
	public class McCamTable
	{
		/// <summary>
		/// Gets or sets the boolean value indicating master value are absolute or not.
		/// </summary>
		public bool MasterAbsolute { get; set; }
		/// <summary>
		/// Gets or sets the boolean value indicating slave value are absolute or not.
		/// </summary>
		public bool SlaveAbsolute { get; set; }
		/// <summary>
		/// Gets or sets the boolean value indicating the cam table is periodic or not.
		/// </summary>
		public bool Periodic { get; set; }
		/// <summary>
		/// Gets or sets the type of interpolation to be used during profile generation.
		/// </summary>
		public McCamInterpolationType InterpolationType { get; set; }
		/// <summary>
		/// Gets or sets the master values of the cam table.
		/// </summary>
		public double[] MasterPositions { get; set; }
		/// <summary>
		/// Gets or sets the slave values of the cam table.
		/// </summary>
		public double[] SlavePositions { get; set; }
		/// <summary>
		/// Gets or sets the coefficient for a given point in the cam-table curve.
		/// </summary>
		public double[] PointParameters { get; set; }

	}
}
