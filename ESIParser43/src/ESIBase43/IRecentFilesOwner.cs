/*
 * Exposes an observable RecentFile collection whose changes raise collection notifications.
 */
using System.Collections.ObjectModel;

namespace ESIBase43
{
    public interface IRecentFilesOwner
    {
        ObservableCollection<RecentFile> RecentFiles { get; }
    }
}
