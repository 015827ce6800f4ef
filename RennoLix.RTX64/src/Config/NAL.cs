using System;
using System.Runtime.InteropServices;
using System.Threading;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTFW;
using RennoLix.RTX64.Utility;

namespace RennoLix.RTX64.Config
{
	/// <summary>
	/// A class used to manage the network abstraction layer
	/// </summary>
	public class NAL : RTX64Object, IConfigNal
	{
		private const string _NAL_MUTEX = @"Global\RtNALMutex";
		private const int _NAL_MUTEX_TIMEOUT = 2000;// 2 seconds
		/// <summary>
		/// A named Global mutex is shared across sessions and processes, so every user of this name
		/// sees the same lock.
		/// </summary>
		private static Mutex ModifyingNALLock = new Mutex(false, _NAL_MUTEX);

		internal static string NALRegistryKeyPath
		{
			get { return Product.ProductRegistryKeyPath + @"RtNAL\"; }
		}

		#region Internal functions
		internal NAL()
		{
		}

		internal void GetNalInfo(out RTFW_NAL_CONFIGURATION nalInfo)
		{
			IntPtr nalInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<RTFW_NAL_CONFIGURATION>());
			try
			{
				RTFW_NAL_CONFIGURATION info = new RTFW_NAL_CONFIGURATION();
				// The buffer is filled with a default structure before the call so the native side
				// reads defined contents rather than random memory.
				Marshal.StructureToPtr(info, nalInfoPtr, true);
				if (!RTFWNativeMethods.RtfwGetNALConfiguration(nalInfoPtr))
				{
					int ex = Marshal.GetLastWin32Error();
					string msg = Utility.Utility.ErrorCodeToString((uint)ex);
					// Frame 1 is the caller, so the message names the property getter or setter
					// that triggered the read.
					using (RTX64Win32Exception e = new RTX64Win32Exception("Error getting the property " + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name + " in Network.\n\n" + msg, ex))
					{
						throw e;
					}
				}
				Marshal.PtrToStructure(nalInfoPtr, info);
				nalInfo = info;
			}
			finally
			{
				Marshal.FreeHGlobal(nalInfoPtr);
			}
		}

		internal void SetNalInfo(RTFW_NAL_CONFIGURATION nalInfo)
		{
			IntPtr nalInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<RTFW_NAL_CONFIGURATION>());
			try
			{
				Marshal.StructureToPtr(nalInfo, nalInfoPtr, true);
				if (!RTFWNativeMethods.RtfwSetNALConfiguration(nalInfoPtr))
				{
					int ex = Marshal.GetLastWin32Error();
					string msg = Utility.Utility.ErrorCodeToString((uint)ex);
					// This message says "getting" even though the path is a write; the caller's
					// name comes from frame 1.
					using (RTX64Win32Exception e = new RTX64Win32Exception("Error getting the property " + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name + " in Network.\n\n" + msg, ex))
					{
						throw e;
					}
				}
			}
			finally
			{
				Marshal.FreeHGlobal(nalInfoPtr);
			}
		}
		#endregion

		#region IConfigNal

		/// <summary>
		/// Reads or sets the Automatic Start of NAL. Setting the Automatic Start to <see cref="bool.true">true</see>, we will have NAL start after the RTX64 subsystem starts.
		/// </summary>
		public Boolean StartWithSubsystem
		{
			get
			{
				RTFW_NAL_CONFIGURATION nalInfo = null;
				GetNalInfo(out nalInfo);
				return nalInfo.AutoStart;
			}
			set
			{
				// Each setter rejects changes while the subsystem is starting or stopping, and it
				// does a read, compare and write to leave the other fields unchanged.
				Subsystem.ThrowIfSubsystemStartingStopping();
				RTFW_NAL_CONFIGURATION nalInfo = null;
				GetNalInfo(out nalInfo);
				if (nalInfo.AutoStart != value)
				{
					nalInfo.AutoStart = value;
					SetNalInfo(nalInfo);
					OnNotifyPropertyChanged(nameof(StartWithSubsystem));
				}
			}
		}

		/// <summary>
		/// Reads or sets the IdealProcessor for the NAL thread.
		/// Note: A value of <see cref="uint.MaxValue">uint.MaxValue</see> indicates there is no preferred processor.
		/// </summary>
		public UInt32 IdealProcessor
		{
			get
			{
				RTFW_NAL_CONFIGURATION nalInfo = null;
				GetNalInfo(out nalInfo);
				return nalInfo.IdealProcessor;
			}
			set
			{
				Subsystem.ThrowIfSubsystemStartingStopping();
				RTFW_NAL_CONFIGURATION nalInfo = null;
				GetNalInfo(out nalInfo);
				if (nalInfo.IdealProcessor != value)
				{
					nalInfo.IdealProcessor = value;
					SetNalInfo(nalInfo);
					OnNotifyPropertyChanged(nameof(IdealProcessor));
				}
			}
		}

		/// <summary>
		/// Reads or sets the ideal processor for the ioctl dispatch through NAL and the network interface.
		/// </summary>
		public UInt32 IoctlDispatchIdealProcessor
		{
			get
			{
				RTFW_NAL_CONFIGURATION nalInfo = null;
				GetNalInfo(out nalInfo);
				return nalInfo.IoctlDispatchIdealProcessor;
			}
			set
			{
				Subsystem.ThrowIfSubsystemStartingStopping();
				RTFW_NAL_CONFIGURATION nalInfo = null;
				GetNalInfo(out nalInfo);
				if (nalInfo.IoctlDispatchIdealProcessor != value)
				{
					nalInfo.IoctlDispatchIdealProcessor = value;
					SetNalInfo(nalInfo);
					OnNotifyPropertyChanged(nameof(IoctlDispatchIdealProcessor));
				}
			}
		}

		/// <summary>
		/// Reads or sets the priority for the ioctl dispatch through NAL and the network interface.
		/// </summary>
		public UInt32 IoctlDispatchPriority
		{
			get
			{
				RTFW_NAL_CONFIGURATION nalInfo = null;
				GetNalInfo(out nalInfo);
				return nalInfo.IoctlDispatchPriority;
			}
			set
			{
				Subsystem.ThrowIfSubsystemStartingStopping();
				RTFW_NAL_CONFIGURATION nalInfo = null;
				GetNalInfo(out nalInfo);
				if (nalInfo.IoctlDispatchPriority != value)
				{
					nalInfo.IoctlDispatchPriority = value;
					SetNalInfo(nalInfo);
					OnNotifyPropertyChanged(nameof(IoctlDispatchPriority));
				}
			}
		}

		/// <summary>
		/// Resets the Automatic Start to its default value.
		/// </summary>
		public void ResetAutoStart()
		{
			object value, def, restart;
			Product.GetConfigValues(Product.ConfigParameter.NAL_AUTOSTART, string.Empty, string.Empty, out value, out restart, out def);
			StartWithSubsystem = (bool)value;
		}

		/// <summary>
		/// Resets the IdealProcessor to its default value.
		/// </summary>
		public void ResetIdealProcessor()
		{
			object value, def, restart;
			Product.GetConfigValues(Product.ConfigParameter.NAL_IDEALPROCESSOR, string.Empty, string.Empty, out value, out restart, out def);
			IdealProcessor = (uint)value;
		}

		/// <summary>
		/// Resets the IoctlDispatchIdealProcessor to its default value.
		/// </summary>
		public void ResetIoctlDispatchIdealProcessor()
		{
			// These two resets use fixed values, not product configuration values, unlike the
			// auto-start and ideal processor resets.
			IoctlDispatchIdealProcessor = 0;
		}

		/// <summary>
		/// Resets the IoctlDispatchPriority to its default value.
		/// </summary>
		public void ResetIoctlDispatchPriority()
		{
			IoctlDispatchPriority = 40;
		}

		/// <summary>
		/// Resets all properties of NAL to its default values.
		/// </summary>
		public void ResetAll()
		{
			ResetAutoStart();
			ResetIdealProcessor();
			ResetIoctlDispatchIdealProcessor();
			ResetIoctlDispatchPriority();
		}

		/// <summary>
		/// Checks if RTX64 requires a restart due to a change in this class.
		/// </summary>
		public bool RestartNeeded
		{
			get
			{
				RTFW_RESTART_TYPE restartType = RTFW_RESTART_TYPE.RTRT_NONE;
				// The return value of the call is ignored, so if the call fails the result stays
				// RTRT_NONE and reports that no restart is needed.
				RTFWNativeMethods.RtfwRestartRequired(ref restartType, 0);
				// Only a network restart counts; any other restart type that is pending yields
				// false.
				return (restartType == RTFW_RESTART_TYPE.RTRT_NETWORK);
			}
		}

		/// <summary>
		/// Checks if NAL is already started or not.
		/// </summary>
		public bool Started
		{
			get
			{
				// The NAL status is queried only when the service is started, so a stopped
				// subsystem reports not started without that call.
				if (Subsystem.GetStateOfService() != SubsystemState.STARTED)
					return false;

				return isNALInitialized();
			}
		}

		internal static bool isNALInitialized()
		{
			uint nalStatus = 0;
			Subsystem subsystem = new Subsystem();

			if (subsystem.GetNALStatus(out nalStatus) == ComponentStatus.Started)
				return true;
			return false;
		}

		#endregion
	}
}
