namespace RennoLix.RTX64.Config
{
	//
	// RDT Feature modes
	//
	public enum RDTFeatureMode
	{
		/// <summary>
		/// Values are numbered from zero in order, so reordering members changes stored numbers.
		/// </summary>
		RDT_FEATURE_MODE_FLAT = 0,
		RDT_FEATURE_MODE_PRIORITY,
		RDT_FEATURE_MODE_NOT_AVAILABLE
	};

	//
	// Values that control whether RDT technology is enabled or not
	//
	public enum RDTState
	{
		/// <summary>
		/// Zero means enabled, so a default-initialized value reads as enabled.
		/// </summary>
		RDT_ENABLED = 0,
		RDT_DISABLED,
		RDT_NOT_AVAILABLE
	};
	/// <summary>
	/// Subsystem configuration; most properties have a Reset method restoring the default value,
	/// and Reset restores the whole configuration.
	/// </summary>
	public interface IConfigSubsystem
	{
		/// <summary>
		/// Read only: denotes whether a configuration change requires the Subsystem to be restarted, or the OS to restart, to take effect
		/// </summary>
		RestartKind RestartNeeded { get; }

		/// <summary>
		/// Gets or sets the default time quantum for threads
		/// </summary>
		ulong DefaultTimeQuantum { get; set; }

		/// <summary>
		/// Determines if thread resources should be freed when a thread terminates
		/// </summary>
		bool FreeStackOnTerminateThread { get; set; }

		/// <summary>
		/// Determines if a faulting process on an exception should be frozen
		/// </summary>
		bool FreezeFaultingProcessOnException { get; set; }
				
		/// <summary>
		/// Sets the HAL timer period; warning receives any warning-like result of the change
		/// </summary>
		bool SetHALTimerPeriod(uint newHALTimerPeriod, out RTX64ErrorCode warning);

		/// <summary>
		/// Get or set the HAL timer period
		/// </summary>
		uint HALTimerPeriod { get; set; }

		/// <summary>
		/// Get or set a value that determines if RTSS should take memory locally
		/// </summary>
		bool EnableLocalMemory { get; set; }

		/// <summary>
		/// Get or set a value that determines if RTSS should disable SpeedStep
		/// </summary>
		bool DisableSpeedStep { get; set; }

		/// <summary>
		/// Get or set the extern memory pool size
		/// </summary>
		uint SystemExtMSpacePoolMinimumSize { get; set; }

		/// <summary>
		/// Get or set the internal memory pool size
		/// </summary>
		uint SystemIntMSpacePoolMinimumSize { get; set; }

		/// <summary>
		/// Get or set the process extern memory pool size
		/// </summary>
		uint ProcessExtMSpacePoolMinimumSize { get; set; }

		/// <summary>
		/// Get or set the process intern memory pool size
		/// </summary>
		uint ProcessIntMSpacePoolMinimumSize { get; set; }

		/// <summary>
		/// Gets or sets a value that determines if RTSS commits as it allocates memory
		/// </summary>
		bool SystemExtMSpacePoolCommit { get; set; }

		/// <summary>
		/// Get or set a value that determines if the process memory pool is shrinkable
		/// </summary>
		bool ProcessMSpacesPoolShrinkable { get; set; }

		/// <summary>
		/// Get or set a value that determines if RTSS zeros the memory given to an application
		/// </summary>
		bool ZeroMemoryAtAllocation { get; set; }

		/// <summary>
		/// Get or set the process memory pool expand size
		/// </summary>
		uint ProcessMSpacesPoolExpandSize { get; set; }

		/// <summary>
		/// Get or set a value which determines if a processes memory pool can be expanded
		/// </summary>
		bool ProcessMSpacesPoolExpandable { get; set; }

		/// <summary>
		/// Get or set value which determines if the RTSS memory pool is expandable
		/// </summary>
		bool SystemMSpacesPoolExpandable { get; set; }

		/// <summary>
		/// Get or set the RTSS system memory expand size
		/// </summary>
		uint SystemMSpacesPoolExpandSize { get; set; }

		/// <summary>
		/// Get or set a value which determines if SystemMSpacesPool is shrinkable
		/// </summary>
		bool SystemMSpacesPoolShrinkable { get; set; }

		/// <summary>
		/// Get or set a value that represents the driver's minimum extern memory pool size
		/// </summary>
		uint NALExtMSpacePoolMinimumSize { get; set; }

		/// <summary>
		/// Get or set a value that represents the TCPIP stack's minimum extern memory pool size
		/// </summary>
		uint TCPIPExtMSpacePoolMinimumSize { get; set; }

		/// <summary>
		/// Determine if the drivers' MSpace memory pool is expandable
		/// </summary>
		bool NALMSpacesPoolExpandable { get; set; }

		/// <summary>
		/// Determine if the TCPIP stack's MSpace memory pool is expandable
		/// </summary>
		bool TCPIPMSpacesPoolExpandable { get; set; }

		/// <summary>
		/// Get or set a value that represents the RTX drivers MSpaces memory pool expand size
		/// </summary>
		uint NALMSpacesPoolExpandSize { get; set; }

		/// <summary>
		/// Gets or sets a value that represents the TCPIP stacks' MSpaces memory pool expand size
		/// </summary>
		uint TCPIPMSpacesPoolExpandSize { get; set; }

		/// <summary>
		/// Gets or sets value that causes a crash to generate a minidump file
		/// </summary>
		bool Minidump { get; set; }

		/// <summary>
		/// Gets or sets the hard real-time exception behavior
		/// </summary>
		bool ExceptionBehavior { get; set; }

		/// <summary>
		/// Get a value that represents the Windows processors
		/// </summary>
		uint WindowsProcessors { get; }

		/// <summary>
		/// Get a value which represents the RTSS actual processors in use
		/// </summary>
		uint RtssProcessorsActual { get; }

		/// <summary>
		/// Get a value which represents the RTSS processors requested
		/// </summary>
		uint RtssProcessorsRequested { get; }

		/// <summary>
		/// Get a value that represents the processors which are currently enabled
		/// </summary>
		uint EnabledProcessors { get; }

		/// <summary>
		/// Get or set a value that represents the RTSS search path
		/// </summary>
		string[] SearchPath { get; set; }

		/// <summary>
		/// Get or set a value that represents whether priority inversion is enabled
		/// </summary>
		bool PriorityInversionEnabled { get; set; }

		/// <summary>
		/// Get or set a value that represents whether the RTSS Subsystem watchdog is enabled
		/// </summary>
		bool WatchdogEnabled { get; set; }

		/// <summary>
		/// Get or set a value that represents the Subsystem Watchdog Timeout
		/// </summary>
		uint WatchdogTimeout { get; set; }

		/// <summary>
		/// Get or set the start mode attribute of the Subsystem
		/// </summary>
		SubsystemStartMode StartMode { get; set; }

		/// <summary>
		/// Get or Set the mode of operation for MBA control
		/// </summary>
		RDTFeatureMode MBAMode { get; set; }

		/// <summary>
		/// Get or Set the mode of operation for CAT control
		/// </summary>
		RDTFeatureMode CATMode { get; set; }

		/// <summary>
		/// Gets or sets the RDT state
		/// </summary>
		RDTState RDT { get; set; }

		/// <summary>
		/// Get or set the value which controls whether the subsystem should use structured exception handling 
		/// to handle and capture exceptions
		/// </summary>
		bool UseStructuredExceptionHandling { get; set; }

		/// <summary>
		/// Set the Windows processors and the RTSS processors requested
		/// </summary>
		void SetWindowsAndRtssProcessorsRequested(uint windowsProcessorsRequested, uint rtssProcessorsRequested);

		/// <summary>
		/// Set the Windows processors and the RTSS processors requested, reporting any warning-like result
		/// </summary>
		/// <param name="warning"> out RTX64ErrorCode which will give the caller information about a "warning-like" event</param>
		void SetWindowsAndRtssProcessorsRequested(uint windowsProcessorsRequested, uint rtssProcessorsRequested, out RTX64ErrorCode warning);

		/// <summary>
		/// Add a scheduled process
		/// </summary>
		void AddScheduledProcess(string fileName, string parameters, uint idealProcessor, ulong affinityMask, uint mSpaceInitialSize, uint mSpaceExpandSize, int order = -1);

		/// <summary>
		/// Remove scheduled process on the given order
		/// </summary>
		void RemoveScheduledProcess(int order = -1);

		/// <summary>
		/// Get the current array of all scheduled processes
		/// </summary>
		IConfigScheduledProcess[] GetArrayOfScheduledProcesses();

		/// Reset function for UseStructuredExceptionHandling
		void ResetUseStructuredExceptionHandling();

		/// Reset function for NALExtMSpacePoolMinimumSize
		void ResetNALExtMSpacePoolMinimumSize();

		/// Reset function for NALMSpacesPoolExpandSize
		void ResetNALMSpacesPoolExpandSize();

		/// Reset function for NALMSpacesPoolExpandable
		void ResetNALMSpacesPoolExpandable();

		/// Reset function for TCPIPExtMSpacePoolMinimumSize
		void ResetTCPIPExtMSpacePoolMinimumSize();

		/// Reset function for TCPIPMSpacesPoolExpandSize
		void ResetTCPIPMSpacesPoolExpandSize();

		/// Reset function for TCPIPMSpacesPoolExpandable
		void ResetTCPIPMSpacesPoolExpandable();

		/// <summary>
		///	Method to reset default time quantum
		/// </summary>
		void ResetDefaultTimeQuantum();

		/// <summary>
		///	Method to reset FreeStackOnTerminateThread
		/// </summary>
		void ResetFreeStackOnTerminateThread();

		/// <summary>
		///	Method to reset FreezeFaultingProcessOnException
		/// </summary>
		void ResetFreezeFaultingProcessOnException();

		/// <summary>
		/// Method to reset HAL timer period
		/// </summary>
		void ResetHALTimerPeriod();

		/// <summary>
		/// Method to reset DisableSpeedStep
		/// </summary>
		void ResetDisableSpeedStep();

		/// <summary>
		/// Method to reset EnableLocalMemory
		/// </summary>
		void ResetEnableLocalMemory();

		/// <summary>
		/// Method to reset SystemExtMSpacePoolMinimumSize
		/// </summary>
		void ResetSystemExtMSpacePoolMinimumSize();

		/// <summary>
		/// Method to reset SystemIntMSpacePoolMinimumSize
		/// </summary>
		void ResetSystemIntMSpacePoolMinimumSize();

		/// <summary>
		/// Method to reset ProcessExtMSpacePoolMinimumSize
		/// </summary>
		void ResetProcessExtMSpacePoolMinimumSize();

		/// <summary>
		/// Method to reset ProcessIntMSpacePoolMinimumSize
		/// </summary>
		void ResetProcessIntMSpacePoolMinimumSize();

		/// <summary>
		/// Method to reset SystemExtMSpacePoolCommit
		/// </summary>
		void ResetSystemExtMSpacePoolCommit();

		/// <summary>
		/// Method to reset ProcessMSpacesPoolShrinkable
		/// </summary>
		void ResetProcessMSpacesPoolShrinkable();

		/// <summary>
		/// Method to reset ZeroMemoryAtAllocation
		/// </summary>
		void ResetZeroMemoryAtAllocation();

		/// <summary>
		/// Method to reset ProcessMSpacesPoolExpandSize
		/// </summary>
		void ResetProcessMSpacesPoolExpandSize();

		/// <summary>
		/// Method to reset ProcessMSpacesPoolExpandable
		/// </summary>
		void ResetProcessMSpacesPoolExpandable();

		/// <summary>
		/// Method to reset SystemMSpacesPoolExpandable
		/// </summary>
		void ResetSystemMSpacesPoolExpandable();

		/// <summary>
		/// Method to reset SystemMSpacesPoolExpandSize
		/// </summary>
		void ResetSystemMSpacesPoolExpandSize();

		/// <summary>
		/// Method to reset SystemMSpacesPoolShrinkable
		/// </summary>
		void ResetSystemMSpacesPoolShrinkable();

		/// <summary>
		/// Method to reset ExceptionBehavior
		/// </summary>
		void ResetExceptionBehavior();

		/// <summary>
		/// Method to reset SearchPath
		/// </summary>
		void ResetSearchPath();

		/// <summary>
		/// Method to reset PriorityInversionEnabled
		/// </summary>
		void ResetPriorityInversionEnabled();

		/// <summary>
		/// Method to reset Minidump
		/// </summary>
		void ResetMinidump();

		/// <summary>
		/// Method to reset WatchdogEnabled
		/// </summary>
		void ResetWatchdogEnabled();

		/// <summary>
		/// Method to reset WatchdogTimeout
		/// </summary>
		void ResetWatchdogTimeout();

		/// <summary>
		/// Method to reset StartMode
		/// </summary>
		void ResetStartMode();

		/// <summary>
		/// Method to reset MBAMode
		/// </summary>
		void ResetMBAMode();

		/// <summary>
		/// Method to reset CATMode
		/// </summary>
		void ResetCATMode();

		/// <summary>
		/// Method to reset the RDT state
		/// </summary>
		void ResetRDTDisableFlag();

		/// <summary>
		/// Method to reset the whole subsystem configuration
		/// </summary>
		void Reset();
	}
}
