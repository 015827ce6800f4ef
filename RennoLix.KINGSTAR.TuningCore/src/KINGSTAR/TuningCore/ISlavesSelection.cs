/*
 * Selection-state contract with change notification: one settable SelectedSlave, read-only typed
 * views of it as an axis or I/O module, and boolean flags telling whether the selection is an axis
 * or I/O module, online or offline, motion or manual.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
	public interface ISlavesSelection : INotifyPropertyChanged
	{
		IModuleCamp SelectedSlave { get; set; }
		AxisCamp SelectedAxis { get; }
		IoCamp SelectedIO { get; }
		bool IsAxisSelected { get; }
		bool IsIoSelected { get; }
		bool IsSlaveSelected { get; }
		bool IsOfflineAxisSelected { get; }
		bool IsOnlineAxisSelected { get; }
		bool IsMotionAxisSelected { get; }
		bool IsOpMotionAxisSelected { get; }
		bool IsOnlineMotionAxisSelected { get; }
		bool IsOnlineManualAxisSelected { get; }
		bool IsOfflineManualAxisSelected { get; }
		bool IsOnlineIoSelected { get; }
		bool IsOfflineIoSelected { get; }
		bool IsOnlineSlaveSelected { get; }
		bool IsOfflineSlaveSelected { get; }
		bool IsOpAxisOrIoSelected { get; }
	}
}
