namespace RennoLix.RTX64
{
	/// <summary>
	/// Internal interface, so it is only visible within this assembly, unlike the public Config
	/// interfaces.
	/// </summary>
	interface IConfigNal
	{
		#region NAL Configuration Register Key Values

		//
		// Get Indicator to denote if NAL started
		//
		bool Started { get; }

		//
		// Set value to denote whether NAL autostarts with the subsystem.
		//
		bool StartWithSubsystem { get; set; }
		
		//
		// Get or Set the ideal processor for the NAL thread
		//
		uint IdealProcessor { get; set; }

		//
		// Get or Set the ideal processor for the IOCTL dispatch thread
		//
		uint IoctlDispatchIdealProcessor { get; set; }

		//
		// Get or Set the priority for the IOCTL dispatch thread
		//
		uint IoctlDispatchPriority { get; set; }

		//
		// Get Indicator to denote if NAL needs to be restarted or not to
		// apply any Configuration change
		//
		bool RestartNeeded { get; }

		//
		// Reset Method for value StartWithSubsystem
		//
		void ResetAutoStart();

		//
		// Reset Method for IdealProcessor
		//
		void ResetIdealProcessor();

		//
		// Reset Method for IoctlDispatchIdealProcessor.
		//
		void ResetIoctlDispatchIdealProcessor();

		//
		// Reset Method for IoctlDispatchPriority.
		//
		void ResetIoctlDispatchPriority();

		/// <summary>
		/// Method to reset entire configuration to the default settings
		/// </summary>
		void ResetAll();

		#endregion
	}
}
