namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Strucutre used when setting the motor library parameter <see cref="API.McSetMotorLibraryMsl"/>
	/// </summary>
	public class McMotorLibraryParam
	{
		/// <summary>
		/// Gets or sets the value indicating path to library file.
		/// </summary>
		public string FilePath  { get; set; }

	}
}
