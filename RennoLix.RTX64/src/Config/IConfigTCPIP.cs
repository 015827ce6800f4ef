using System;
using System.Collections.Generic;

namespace RennoLix.RTX64.Config
{
	/// <summary>
	/// TCP/IP stack configuration for one stack instance; call SetInstanceId before reading or
	/// changing keys so they apply to the intended instance.
	/// </summary>
	public interface IConfigTCPIP
	{
		//
		// Set the instance ID to configure.
		//
		void SetInstanceId(uint instance);

		#region TCPIP Stack Configuration Register Key Values

		/// <summary>
		/// This key indicates whether the TCP/IP Stack started
		/// </summary>
		bool Started { get; }

		/// <summary>
		/// Indicates whether the TCP/IP stack is to start with NAL or not
		/// </summary>
		bool StartWithNAL { get; }

		/// <summary>
		/// Get or set the Memory
		/// </summary>
		uint Memory { get; set; }

		/// <summary>
		/// Get the restart needed flag for the stack. Users should check this value after
		/// changing TCPIP configuration keys.
		/// </summary>
		bool RestartNeeded { get; }

		/// <summary>
		/// Get or set the tick interval
		/// </summary>
		uint TickInterval { get; set; }

		//
		// Use this key to set the maximum number of sockets on the TCP/IP stack.
		//
		uint MaxSockets { get; set; }

		//
		// The number of Arp entries the stack supports is determined by this key
		//
		uint MaxArpEntries { get; set; }

		//
		// Set the IP re-assembly timeout with this key
		//
		uint IPReassemblyTimeout { get; set; }

		//
		// Set the ideal processor for the TCP/IP Timer thread with this key
		//
		uint TimerIdealProcessor { get; set; }

		//
		// Get or Set the Priority for the Timer thread
		//
		uint TimerPriority { get; set; }

		/// <summary>
		/// Priority used when timer work executes, separate from the timer thread's own
		/// TimerPriority.
		/// </summary>
		uint TimerExecutePriority { get; set; }

		/// <summary>
		/// Ideal processor for the stack itself, separate from TimerIdealProcessor.
		/// </summary>
		uint IdealProcessor { get; set; }

		//
		// Set the maximum level of concurrency the stack will support with this key
		//
		uint MaxConcurrency { get; set; }

		/// <summary>
		/// Reset function for StartWithNAL
		/// </summary>
		void ResetStartWithNal();

		/// <summary>
		/// Reset function for Memory
		/// </summary>
		void ResetMemory();

		/// <summary>
		/// Reset function for Ip re-assembly timeout
		/// </summary>
		void ResetIpReassemblyTimeout();

		/// <summary>
		/// Reset function for TickInterval
		/// </summary>
		void ResetTickInterval();

		/// <summary>
		/// Reset function for MaxSockets
		/// </summary>
		void ResetMaxSockets();

		/// <summary>
		/// Reset function for MaxArpEntries
		/// </summary>
		void ResetMaxArpEntries();

		/// <summary>
		/// Reset function for TimerIdealProcessor
		/// </summary>
		void ResetTimerIdealProcessor();

		/// <summary>
		/// Reset function for TimerPriority
		/// </summary>
		void ResetTimerPriority();

		/// <summary>
		/// Reset function for TimerExecutePriority
		/// </summary>
		void ResetTimerExecutePriority();

		/// <summary>
		/// Reset function for IdealProcessor
		/// </summary>
		void ResetIdealProcessor();

		/// <summary>
		/// Reset function for MaxConcurrency
		/// </summary>
		void ResetMaxConcurrency();

		/// <summary>
		/// Reset the whole stack Config to Factory settings
		/// </summary>
		void Reset();
		#endregion
	}
}
