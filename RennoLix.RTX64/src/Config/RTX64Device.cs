using RennoLix.RTX64.Utility;
using Microsoft.Win32;
using System;

namespace RennoLix.RTX64.Config
{
	/// <summary>
	/// Used to configuring an RTX64 device.
	/// </summary>
	/// <seealso cref="RennoLix.RTX64.Config.Device" />
	/// <seealso cref="RennoLix.RTX64.Config.IConfigRtx64Device" />
	public class RTX64Device : Device, IConfigRtx64Device
	{
		private static readonly string RegValueFilterOutIOPortResource = "FilterOutIOPortResource";
		private static readonly string RegValueKeepLineBasedAvailable = "KeepLineBasedAvailable";
		private static readonly string RegValueIRQShareablePending = "IRQShareablePending";
		private static readonly string RegValueIRQNumberPending = "IRQNumberPending";
		private static readonly string RegValueIRQNumber = "IRQNumber";

		private bool _isDisposed = false;

		/// <summary>
		/// Indication of whether I/O port resources need to be filtered out during device installation.
		/// By default, RTX64 filters out I/O port resources for all devices (except IoTimer) in conjunction with resource arbitration. If a device is not filtered, the I/O port resource conflict detection provided by the INF may not work as expected.
		/// But for legay devices, the heuristic detection may be necessary, the line-based IRQ resource of the device is kept and the I/O port resource will be excluded.
		/// </summary>
		public bool FilterIOPortResources
		{
			get
			{
				try
				{
					// A missing value or one that cannot be read or converted is treated as not
					// filtered.
					object value = RTX64Registry.ReadRegistry(Registry.LocalMachine, DeviceParamsKey, RegValueFilterOutIOPortResource);
					if (value == null)
						return false;
					return Convert.ToBoolean(value);
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// <para>
		/// Retrieves the details of the IRQ resource information assigned to a legacy device, if heuristic detection is enabled.
		/// </para>
		/// <para>
		/// <b>Note</b> This method can be used only when <see cref="RennoLix.RTX64.Config.Device.HeuristicDetectMultipleIRQ"/> is <see langword="true"/> and <see cref="RennoLix.RTX64.Config.IConfigRtx64Device.FilterIOPortResources"/> is <see langword="false"/>.
		/// </para>
		/// </summary>
		/// <remarks>
		/// By default, RTX64 filters out I/O port resources for all devices (except IoTimer) in conjunction with resource arbitration. If a device is not filtered, the I/O port resource conflict detection provided by the INF may not work as expected.
		/// But for legay devices, the heuristic detection may be necessary, the line-based IRQ resource of the device is kept and the I/O port resource will be excluded. KeepLineBasedAvailable and IRQ number information will be written into the driver parameter registry subkey <c>Device Parameters</c>.
		/// </remarks>
		/// <param name="keepLineBased">When the method returns, contains a boolean value indicating whether the device line-based IRQ resource is kept. <see langword="true" /> if the device line-based IRQ resource is kept; otherwise, <see langword="false" />. This parameter is passed uninitialized.</param>
		/// <param name="irqRequested">When the method returns, contains the IRQ number requested in INF, and the default value is <c>-1</c>. This parameter is passed uninitialized.</param>
		/// <param name="irqActual">When the method returns, contains the actually assigned IRQ number, and the default value is <c>-1</c>. This parameter is passed uninitialized.</param>
		/// <param name="shared">When the method returns, contains a boolean value indicating whether the assigned IRQ is sharable. <see langword="true" /> if the assigned IRQ resource is sharable; otherwise, <see langword="false" />. This parameter is passed uninitialized.</param>
		public void GetKeepLineBasedInterrupts(out bool keepLineBased, out int irqRequested, out int irqActual, out bool shared)
		{
			// Each value is read in its own try block, so a failure on one value does not keep the
			// others from being reported.
			object value;

			try
			{
				value = RTX64Registry.ReadRegistry(Registry.LocalMachine, DeviceParamsKey, RegValueKeepLineBasedAvailable);
				if (value == null)
					keepLineBased = false;
				else
					keepLineBased = Convert.ToBoolean(value);
			}
			catch (Exception)
			{
				keepLineBased = false;
			}
			try
			{
				// The requested number comes from the pending value, while the actual number comes
				// from the non-pending value.
				value = RTX64Registry.ReadRegistry(Registry.LocalMachine, DeviceParamsKey, RegValueIRQNumberPending);
				if (value == null)
					irqRequested = -1;
				else
					irqRequested = Convert.ToInt32(value);
			}
			catch (Exception)
			{
				// -1 marks a value that is missing or could not be converted.
				irqRequested = -1;
			}
			try
			{
				value = RTX64Registry.ReadRegistry(Registry.LocalMachine, DeviceParamsKey, RegValueIRQNumber);
				if (value == null)
					irqActual = -1;
				else
					irqActual = Convert.ToInt32(value);
			}
			catch (Exception)
			{
				irqActual = -1;
			}
			try
			{
				// A missing value counts as shared, but a read or conversion failure counts as not
				// shared.
				value = RTX64Registry.ReadRegistry(Registry.LocalMachine, DeviceParamsKey, RegValueIRQShareablePending);
				// the value is write by the HAL as a CM_SHARE_DISPOSITION enumeration, CmResourceShareShared(3) is default and valid
				if (value == null || (int)value == 3)
				{
					// CmResourceShareShared
					shared = true;
				}
				else if ((int)value == 1)
				{
					// CmResourceShareDeviceExclusive
					shared = false;
				}
				else
				{
					// This exception is caught by the handler below and only sets shared to false,
					// so callers never see it.
					throw new RTX64Exception(string.Format("INTERNAL ERROR: Registry value {0} contains invalid value {1}!", DeviceParamsKey + "\\" + RegValueIRQShareablePending, (int)value));
				}
			}
			catch (Exception)
			{
				// A value stored as a type other than int fails the casts above and ends up here
				// as well.
				shared = false;
			}
		}

		#region Constructor/Destructor
		private object _disposedObject = new object();

		internal RTX64Device(string classGuid, string hardwareId, string deviceInstanceId, string pciBusLocation, string description)
		{
			OwnedByRTX64 = true;
			ClassGuid = classGuid;
			HardwareId = hardwareId;
			DeviceInstanceId = deviceInstanceId;
			PCIBusLocation = pciBusLocation;
			Description = description;
		}

		~RTX64Device()
		{
			Dispose(false);
		}

		internal override void Dispose(bool disposing)
		{
			// The lock ensures that the finalizer and an explicit dispose release the base
			// resources only once.
			lock (_disposedObject)
			{
				if (!_isDisposed)
				{
					// dispose all managed resources here
					base.Dispose(disposing);

					_isDisposed = true;
				}
			}
		}
		#endregion Constructor/Destructor

		private string DeviceParamsKey
		{
			get
			{
				// The key is the device's Enum registry entry plus its Device Parameters subkey,
				// for example SYSTEM\CurrentControlSet\Enum\<instance id>\Device Parameters.
				return string.Format("SYSTEM\\CurrentControlSet\\Enum\\{0}\\Device Parameters", DeviceInstanceId);
			}
		}
	}
}
