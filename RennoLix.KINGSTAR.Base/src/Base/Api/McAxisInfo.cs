namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure used to gather axis details (i.e simulation, communication ready, homed...)
	/// </summary>
	public class McAxisInfo
	{
		/// <summary>
		/// Gets the boolean value of the status of the home switch
		/// </summary>
		public bool HomeAbsSwitch  { get; internal set; }
		/// <summary>
		/// Gets the boolean value of the status of the positive end of course switch
		/// </summary>
		public bool LimitSwitchPos { get; internal set; }
		/// <summary>
		/// Gets the boolean value of the status of the negative end of course switch
		/// </summary>
		public bool LimitSwitchNeg { get; internal set; }
		/// <summary>
		/// Gets the boolean, True if the axis is configured in simulation mode
		/// </summary>
		public bool Simulation { get; internal set; }
		/// <summary>
		/// Gets the boolean value of the status of the communication, true if the communication is ready
		/// </summary>
		public bool CommunicationReady { get; internal set; }
		/// <summary>
		/// Gets the boolean value indicating if the axis is ready for power on
		/// </summary>
		public bool ReadyForPowerOn { get; internal set; }
		/// <summary>
		/// Gets the boolean value indicating if the axis is powered on
		/// </summary>
		public bool PowerOn { get; internal set; }
		/// <summary>
		/// Gets the boolean value indicating if the axis is homed or not <see cref="HomeAbsSwitch"/>
		/// </summary>
		public bool IsHomed { get; internal set; }
		/// <summary>
		/// Gets the boolean, true if the axis raised a warning
		/// </summary>
		public bool AxisWarning { get; internal set; }

	}
}
