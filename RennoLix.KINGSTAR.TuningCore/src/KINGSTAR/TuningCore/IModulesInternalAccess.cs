using System.Collections.ObjectModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModulesInternalAccess
    {
        /// <summary>
        /// Mutable collections behind the read-only Axes and IoModules views.
        /// </summary>
        ObservableCollection<AxisCamp> AxesInternal { get; }
        ObservableCollection<IoCamp> IoModulesInternal { get; }
    }
}
