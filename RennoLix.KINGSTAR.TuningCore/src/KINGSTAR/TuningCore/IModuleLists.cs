using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleLists
    {
        /// <summary>
        /// Read-only lists of axes and IoModules in their display order.
        /// </summary>
        ReadOnlyObservableCollection<AxisCamp> OrderedAxes { get; }
        ReadOnlyObservableCollection<IoCamp> OrderedIoModules { get; }
        /// <summary>
        /// Combined collection of module view models for UI binding.
        /// </summary>
        INotifyCollectionChanged ModuleVmBindingList { get; }
    }
}
