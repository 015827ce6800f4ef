using System;

namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Structure containing current configuration of the axis input variables.
	/// </summary>
	internal class SubsystemConfiguration
	{
		/// <summary>
		/// Gets or sets the current timestamp of the current configuration
		/// </summary>
		internal UInt64 TimeStamp { get; set; }
		/// <summary>
		///Gets or sets the frequency of the communication with the MMC.
		/// </summary>				
		internal double Cycle { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the runtime log has been enabled.
		/// </summary>	
		internal bool ServerLog { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the restart mode is on.
		/// </summary>			
		internal bool AutoRestart { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the reapair mode is on.
		/// </summary>
		internal bool AutoRepair { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the auto configuration mode is on.
		/// </summary>		
		internal bool AutoConfig { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the Distrubued Clock mode is on.
		/// </summary>	
		internal bool Dc { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the Distrubued Clock check mode is on.
		/// </summary>	
		internal bool DcCheck { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the Distrubued Clock Master Time Shift is on.
		/// </summary>	
		internal bool DcMasterShift { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the Redundancy  mode is on.
		/// </summary>		
		internal bool Redundancy { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the Hot Connect mode is on.
		/// </summary>		
		internal bool HotConnect { get; set; }
		/// <summary>
		///Gets or sets the access mode to the IO memory.
		/// </summary>
		internal KsAccessMode AccessMode { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis har inputs
		/// </summary>
		internal bool AxisInput { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the axis has outputs.
		/// </summary>			
		internal bool AxisOutput { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the axis has a second encoder.
		/// </summary>		
		internal bool SecondEncoder { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the axis has a torque offset.
		/// </summary>		
		internal bool TorqueOffset { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the axis has a sync control mode.
		/// </summary>	
		internal bool SyncControlMode { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis has an actual velocity.
		/// </summary>	
		internal bool ActualVelocity { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis has an actual torque.
		/// </summary>	
		internal bool ActualTorque { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis has an actual current.
		/// </summary>	
		internal bool ActualCurrent { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis has a Following error.
		/// </summary>	
		internal bool FollowingError { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis has a touch probe.
		/// </summary>	
		internal bool TouchProbe { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the axis has a max torque.
		/// </summary>	
		internal bool MaxTorque { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the axis has a max current .
		/// </summary>	
		internal bool MaxCurrent { get; set; }
		/// <summary>
		///Gets or sets the boolean value true if the axis is on profile position mode.
		/// </summary>		
		internal bool ProfilePosition { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis is on shutdown handler mode.
		/// </summary>		
		internal bool ShutdownHandler { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis has a bulk sync .
		/// </summary>	
		internal bool BulkSynchronization { get; set; }
		/// <summary>
		/// Gets or sets the boolean value true if the axis has an alias.
		/// </summary>	
		internal bool Alias { get; set; }
		/// <summary>
		///Gets or sets the configured axis count.
		/// </summary>	
		internal int ConfiguredAxisCount { get; set; }
		/// <summary>
		/// Gets or sets the configured IO count.
		/// </summary>	
		internal int ConfiguredIoCount { get; set; }
		/// <summary>
		/// Gets or sets the configured module count.
		/// </summary>	
		internal int ConfiguredModuleCount { get; set; }
	}
}
