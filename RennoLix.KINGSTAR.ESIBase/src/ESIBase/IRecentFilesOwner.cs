/*
 * Exposes an observable RecentFile collection so bound views see additions and removals as they
 * happen.
 */
using ESIParser;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using RennoLix.KINGSTAR.AppCore;

namespace ESIBase {
	public interface IRecentFilesOwner { 
		ObservableCollection<RecentFile> RecentFiles { get; }
	}
}
