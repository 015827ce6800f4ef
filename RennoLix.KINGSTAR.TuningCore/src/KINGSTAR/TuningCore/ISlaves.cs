/*
 * Central slave contract combining configuration access, selection state and property-change
 * notification with read-only observable axis and I/O collections, index lookup, and enumeration
 * of all or only online axis and I/O models.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
	public interface ISlaves : INotifyPropertyChanged, ISlaveConfigs, ISlavesSelection
	{
		ReadOnlyObservableCollection<AxisCamp> Axes { get; }
		ReadOnlyObservableCollection<IoCamp> IoModules { get; }

		AxisCamp GetAxis(int index);
		IoCamp GetIO(int index);

		IEnumerable<IAxisModel> GetAxisModels();
		IEnumerable<IIoModel> GetIoModels();
		IEnumerable<IAxisModel> GetOnlineAxes();
		IEnumerable<IIoModel> GetOnlineIoModules();
	}
}
