using System;
using System.Runtime.InteropServices;
using RennoLix.RTX64.RTFW;
using RennoLix.RTX64.Utility;

namespace RennoLix.RTX64.Config
{
	/// <summary>
	/// A class used to manage the RTX64 remote debugger
	/// </summary>
	public class RemoteDebugger : RTX64Object, IConfigRtxRemoteDebugger
	{
		#region Public functions

		/// <summary>
		/// Initializes a new instance of the RemoteDebugger class.
		/// </summary>
		public RemoteDebugger() : base("Config.RtxRemoteDebugger") { }
		#endregion

		#region Properties

		/// <summary>
		/// Reads or sets remote debugger enable
		/// <para></para>
		/// Note: Requires a restart of the RTX64 subsystem
		/// </summary>
		public bool RemoteDebuggerEnable
		{
			get
			{
				RTFW_REMOTE_DEBUGGER_CONFIGURATION_W rdInfo = GetStructFromNative();
				return rdInfo.HostEnable;
			}
			set
			{
				// The comparison reads the native configuration once more, so setting the current
				// value makes no native call and raises no change notification.
				if (RemoteDebuggerEnable == value)
				{
					return;
				}

				// A fresh read is taken so the other fields keep their current values and only the
				// enable flag is changed in the write.
				RTFW_REMOTE_DEBUGGER_CONFIGURATION_W rdInfo = GetStructFromNative();
				rdInfo.HostEnable = value;
				IntPtr rdInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(rdInfo));
				try
				{
					// The buffer was just allocated and holds no old structure, so passing true
					// asks the marshaller to free fields of uninitialised memory.
					Marshal.StructureToPtr(rdInfo, rdInfoPtr, true);

					if (!RTFWNativeMethods.RtfwSetRemoteDebuggerConfigurationW(rdInfoPtr))
					{
						int ex = Marshal.GetLastWin32Error();
						throw new RTX64Win32Exception(Utility.Utility.ErrorCodeToString((uint)ex), ex);
					}
				}
				finally
				{
					if (rdInfoPtr != IntPtr.Zero)
						Marshal.FreeHGlobal(rdInfoPtr);
				}
				// The notification is raised only after the native write succeeds; a failed write
				// throws before reaching it.
				OnNotifyPropertyChanged(nameof(RemoteDebuggerEnable));
			}
		}

		/// <summary>
		/// Resets the RemoteDebuggerEnable.
		/// </summary>
		public void ResetEnable()
		{
			object val;
			object def;
			object restart;
			// The unpacking order here is value, default, restart, unlike ResetPort, which unpacks
			// value, restart, default; only the first value is used in either case.
			Product.GetConfigValues(Product.ConfigParameter.RD_ENABLE, string.Empty, string.Empty, out val, out def, out restart);
			RemoteDebuggerEnable = (bool)val;
		}

		/// <summary>
		/// Reads or sets remote debugger name
		/// <para></para>
		/// Note: Requires a restart of the RTX64 subsystem
		/// </summary>
		public string RemoteDebuggerName
		{
			get
			{
				RTFW_REMOTE_DEBUGGER_CONFIGURATION_W rdInfo = GetStructFromNative();
				return rdInfo.HostName;
			}
			set
			{
				// A null current name from the native side would throw here before any comparison
				// is made.
				if (RemoteDebuggerName.Equals(value))
				{
					return;
				}

				RTFW_REMOTE_DEBUGGER_CONFIGURATION_W rdInfo = GetStructFromNative();
				rdInfo.HostName = value;
				IntPtr rdInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(rdInfo));
				try
				{
					Marshal.StructureToPtr(rdInfo, rdInfoPtr, true);

					if (!RTFWNativeMethods.RtfwSetRemoteDebuggerConfigurationW(rdInfoPtr))
					{
						int ex = Marshal.GetLastWin32Error();
						throw new RTX64Win32Exception(Utility.Utility.ErrorCodeToString((uint)ex), ex);
					}
				}
				finally
				{
					if (rdInfoPtr != IntPtr.Zero)
						Marshal.FreeHGlobal(rdInfoPtr);
				}
				OnNotifyPropertyChanged(nameof(RemoteDebuggerName));
			}
		}

		/// <summary>
		/// Resets the RemoteDebugger name.
		/// </summary>
		public void ResetName()
		{
			// Unlike the enable flag and the port, the name is reset to a fixed loopback address
			// and not to a product configuration value.
			RemoteDebuggerName = "127.0.0.1";
		}

		/// <summary>
		/// Reads or sets remote debugger port
		/// <para></para>
		/// Note: Requires a restart of the RTX64 subsystem
		/// </summary>
		public uint RemoteDebuggerPort
		{
			get
			{
				RTFW_REMOTE_DEBUGGER_CONFIGURATION_W rdInfo = GetStructFromNative();
				return rdInfo.HostPort;
			}
			set
			{
				if (RemoteDebuggerPort.Equals(value))
				{
					return;
				}

				RTFW_REMOTE_DEBUGGER_CONFIGURATION_W rdInfo = GetStructFromNative();
				rdInfo.HostPort = value;
				IntPtr rdInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(rdInfo));
				try
				{
					Marshal.StructureToPtr(rdInfo, rdInfoPtr, true);

					if (!RTFWNativeMethods.RtfwSetRemoteDebuggerConfigurationW(rdInfoPtr))
					{
						int ex = Marshal.GetLastWin32Error();
						throw new RTX64Win32Exception(Utility.Utility.ErrorCodeToString((uint)ex), ex);
					}
				}
				finally
				{
					if (rdInfoPtr != IntPtr.Zero)
						Marshal.FreeHGlobal(rdInfoPtr);
				}
				OnNotifyPropertyChanged(nameof(RemoteDebuggerPort));
			}
		}

		/// <summary>
		/// Resets the RemoteDebuggerPort.
		/// </summary>
		public void ResetPort()
		{
			object value, def, restart;
			Product.GetConfigValues(Product.ConfigParameter.RD_PORT, string.Empty, string.Empty, out value, out restart, out def);
			RemoteDebuggerPort = (uint)value;
		}

		/// <summary>
		/// the URI String for the Remote Debugger in use by RTPID
		/// </summary>
		public string RemoteDebuggerUriInUse
		{
			get
			{
				RTFW_REMOTE_DEBUGGER_CONFIGURATION_W rdInfo = GetStructFromNative();
				return rdInfo.HostUrlInUse;
			}
		}

		/// <summary>
		/// Sets all the RemoteDebugger properties to default.
		/// </summary>
		public void Reset()
		{
			// Each reset goes through its own setter, so a value that already matches is skipped
			// and any native failure stops the remaining resets.
			ResetEnable();
			ResetName();
			ResetPort();
		}
		#endregion

		#region Internal functions

		private RTFW_REMOTE_DEBUGGER_CONFIGURATION_W GetStructFromNative()
		{
			if (IsDisposed)
				throw new ObjectDisposedException(nameof(RemoteDebugger));

			RTFW_REMOTE_DEBUGGER_CONFIGURATION_W rdInfo = new RTFW_REMOTE_DEBUGGER_CONFIGURATION_W();
			// The native call receives the structure size in its first field, so it must be set
			// before the structure is copied into the buffer.
			rdInfo.Size = (ulong)Marshal.SizeOf(rdInfo);
			// These placeholder values are overwritten by the native read on success; on failure
			// an exception is thrown and they are never returned.
			rdInfo.HostEnable = true;
			rdInfo.HostName = "test";
			rdInfo.HostPort = 12345;
			rdInfo.HostUrlInUse = "Hello World";

			IntPtr rdInfoPtr = Marshal.AllocHGlobal((int)rdInfo.Size);
			try
			{
				Marshal.StructureToPtr(rdInfo, rdInfoPtr, false);
				if (!RTFWNativeMethods.RtfwGetRemoteDebuggerConfigurationW(rdInfoPtr))
				{
					int ex = Marshal.GetLastWin32Error();
					string msg = Utility.Utility.ErrorCodeToString((uint)ex);
					using (RTX64Win32Exception e = new RTX64Win32Exception("Error during internal call to RtfwGetRemoteDebuggerConfigurationW.\n\n" + msg, ex))
					{
						throw e;
					}
				}
				// This copies the native result back into the same object, which only works if the
				// structure type is a class.
				Marshal.PtrToStructure(rdInfoPtr, rdInfo);
			}
			finally
			{
				Marshal.FreeHGlobal(rdInfoPtr);
			}
			return rdInfo;
		}
		#endregion
	}
}
