namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure holding the cartesian transformation parameters
	/// </summary>
	public class McCartTransParams
	{
		/// <summary>
		/// Gets the value of the offset on the X axis, defines the frame's X axis position within the user coordinate system.
		/// </summary>
		public double TransX { get; internal set; }
		/// <summary>
		/// Gets the value of the offset on the Y axis, defines the frame's Y axis position within the user coordinate system.
		/// </summary>
		public double TransY { get; internal set; }
		/// <summary>
		/// Gets the value of the offset on the Z axis, defines the frame's Z axis position within the user coordinate system.
		/// </summary>
		public double TransZ { get; internal set; }
		/// <summary>
		/// The angle of rotation around the X axis of the frame with respect to the machine coordinate system.
		/// </summary>
		public double RotAngle1 { get; internal set; }
		/// <summary>
		/// The angle of rotation around the Y axis of the frame with respect to the frame after rotation around the X axis has been applied.
		/// </summary>
		public double RotAngle2 { get; internal set; }
		/// <summary>
		/// The angle of rotation around the Z axis of the frame with respect to the frame after rotation around the X and Y axis has been applied.
		/// </summary>
		public double RotAngle3 { get; internal set; }

	}
}
