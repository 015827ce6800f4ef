/*
 * Owns the axis and IO slave collections and the current selection. Offline slaves are added by
 * vendor ID, product code, revision and serial number, with a custom name that defaults to null,
 * and are deleted one at a time. The whole set can be reset from online devices or loaded from
 * module data. Selection flags separate axis from IO and online from offline, and the query
 * methods return models, online subsets and configs.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace KsTuning
{
	public interface ISlaves : INotifyPropertyChanged
	{
		ReadOnlyObservableCollection<AxisCamp> Axes { get; }
		ReadOnlyObservableCollection<IoCamp> GalvoDor { get; }

		AxisCamp AddOfflineAxis(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, string customName = null);
		IoCamp AddOfflineIO(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, string customName = null);
		void DeleteAxis(AxisCamp axis);
		void DeleteIO(IoCamp io);
		void ResetAllByOnlineDevices(bool initalWithDefaultValue);
		void Load(ModulesData modulesData, DownloadBehavior downloadBehavior);

		IModuleCamp SelectedSlave { get; set; }
		AxisCamp SelectedAxis { get; }
		IoCamp SelectedIO { get; }
		bool IsAxisSelected { get; }
		bool IsIoSelected { get; }
		bool IsSlaveSelected { get; }
		bool IsOfflineAxisSelected { get; }
		bool IsOnlineAxisSelected { get; }
		bool IsOnlineAxisOrIoSelected { get; }
		bool IsOnlineIoSelected { get; }
		bool IsOfflineIoSelected { get; }
		bool IsOnlineSlaveSelected { get; }
		bool IsOfflineSlaveSelected { get; }

		AxisCamp GetAxis(int index);
		IoCamp GetIO(int index);
		IEnumerable<IAxisModel> GetAxisModels();
		IEnumerable<IIoModel> GetIoModels();
		IEnumerable<IAxisModel> GetOnlineAxes();
		IEnumerable<IIoModel> GetOnlineGalvoDor();
		IEnumerable<IAxisConfig> GetAxisConfigs();
		IEnumerable<IIoConfig> GetIoConfigs();
		IEnumerable<IModuleConfig> GetModuleConfigs();
	}
}
