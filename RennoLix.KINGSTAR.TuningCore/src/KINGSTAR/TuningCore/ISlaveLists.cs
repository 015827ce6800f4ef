/*
 * Exposes ordered read-only observable lists of axes and I/O modules, plus a collection-change
 * source for module bindings.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace RennoLix.KINGSTAR.TuningCore
{
	public interface ISlaveLists
	{
		ReadOnlyObservableCollection<AxisCamp> OrderedAxes { get; }
		ReadOnlyObservableCollection<IoCamp> OrderedIoModules { get; }
		INotifyCollectionChanged ModuleVmBindingList { get; }
	}
}
