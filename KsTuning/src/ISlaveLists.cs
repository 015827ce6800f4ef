/*
 * Exposes ordered, read-only views of axis and IO slaves, plus a change-notifying module list for
 * binding.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace KsTuning
{
	public interface ISlaveLists
	{
		ReadOnlyObservableCollection<AxisCamp> OrderedAxes { get; }
		ReadOnlyObservableCollection<IoCamp> OrderedGalvoDor { get; }

		INotifyCollectionChanged ModuleVmBindingList { get; }
	}
}
