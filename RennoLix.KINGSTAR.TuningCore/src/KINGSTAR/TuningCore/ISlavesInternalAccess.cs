using System.Collections.ObjectModel;

namespace RennoLix.KINGSTAR.TuningCore
{
	/// <summary>
	/// Allow internal classes to access invariant collection
	/// </summary>
	public interface ISlavesInternalAccess
	{
		/// <summary>
		/// Writable backing collections behind the read-only Axes and IoModules views.
		/// </summary>
		ObservableCollection<AxisCamp> AxesInternal { get; }
		ObservableCollection<IoCamp> IoModulesInternal { get; }
	}
}
