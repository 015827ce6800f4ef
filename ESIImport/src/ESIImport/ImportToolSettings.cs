using System.Collections.ObjectModel;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// The user's settings kept between runs.
    /// </summary>
    public class ImportToolSettings : ISettings
    {
        /// <summary>
        /// The folder the last database was saved to, offered first by the next Save As.
        /// </summary>
        public string lastSaveAsDir { get; set; }

        /// <summary>
        /// The databases last opened or saved, the latest first.
        /// </summary>
        public ObservableCollection<RecentFile> RecentFiles { get; set; } = new ObservableCollection<RecentFile>();
    }
}
