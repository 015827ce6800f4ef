namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure used when creating a virtual axis <see cref="API.McCreateVirtualAxis"/>
	/// </summary>
	public class McVirtualAxis
	{
		/// <summary>
		/// Gets or sets the module index of the virtual axis servo status command
		/// </summary>
		public int PowerStatusModule { get; set; }
		/// <summary>
		/// Gets or sets the offset of the virtual axis servo status command
		/// </summary>
		public int PowerStatusOffset { get; set; }
		/// <summary>
		/// Gets or sets the status of the virtual axis servo status command
		/// </summary>
		public bool PowerStatusInvert { get; set; }

		/// <summary>
		/// Gets or sets the module index of the virtual axis alarm command
		/// </summary>
		public int AlarmModule { get; set; }
		/// <summary>
		/// Gets or sets the offset of the virtual axis alarm command
		/// </summary>
		public int AlarmOffset { get; set; }
		/// <summary>
		/// Gets or sets the status of the virtual axis alarm command
		/// </summary>
		public bool AlarmInvert { get; set; }

		/// <summary>
		/// Gets or sets the module index of the virtual axis servo command
		/// </summary>
		public int PowerControlModule { get; set; }
		/// <summary>
		/// Gets or sets the offest of the virtual axis servo command
		/// </summary>
		public int PowerControlOffset { get; set; }
		/// <summary>
		/// Gets or sets the value indicating if the virtual axis servo command is inverted
		/// </summary>
		public bool PowerControlInvert { get; set; }

		/// <summary>
		/// Gets or sets the module index of the virtual axis reset command
		/// </summary>
		public int ResetModule { get; set; }
		/// <summary>
		/// Gets or sets the offset of the virtual axis reset command
		/// </summary>
		public int ResetOffset { get; set; }
		/// <summary>
		/// Gets or sets the value indicating of the virtual axis reset command is inverted
		/// </summary>
		public bool ResetInvert { get; set; }

		/// <summary>
		/// Gets or sets the module index of the virtual axis encoder value (actual position)
		/// </summary>
		public int EncoderModule { get; set; }
		/// <summary>
		/// Gets or sets the offset of the virtual axis encoder value
		/// </summary>
		public int EncoderOffset { get; set; }
		/// <summary>
		/// Gets or sets the length encoder value of the virtual axis
		/// </summary>
		public int EncoderLength { get; set; }

		/// <summary>
		/// Gets or sets the module index of the virtual axis target position
		/// </summary>
		public int TargetPositionModule { get; set; }
		/// <summary>
		/// Gets or sets the offset of the virtual axis target position
		/// </summary>
		public int TargetPositionOffset { get; set; }
		/// <summary>
		/// Gets or sets the length of the virtual axis target position
		/// </summary>
		public int TargetPositionLength { get; set; }

		/// <summary>
		/// Gets or sets the module index of the virtual axis target velocity
		/// </summary>
		public int TargetVelocityModule { get; set; }
		/// <summary>
		/// Gets or sets the offset of the virtual axis target velocity
		/// </summary>
		public int TargetVelocityOffset { get; set; }
		/// <summary>
		/// Gets or sets the length of the virtual axis target velocity
		/// </summary>
		public int TargetVelocityLength { get; set; }

		/// <summary>
		/// Gets or sets the module index of the virtual axis target torque
		/// </summary>
		public int TargetTorqueModule { get; set; }
		/// <summary>
		/// Gets or sets the offset of the virtual axis target torque 
		/// </summary>
		public int TargetTorqueOffset { get; set; }
		/// <summary>
		/// Gets or sets the length of the virtual axis target torque
		/// </summary>
		public int TargetTorqueLength { get; set; }

	}
}
