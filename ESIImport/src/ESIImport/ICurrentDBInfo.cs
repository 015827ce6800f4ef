using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace ESIImport
{
    /// <summary>
    /// Provides the current db state information
    /// </summary>
    public interface ICurrentDBInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Whether any database has been opened
        /// </summary>
        bool IsDBOpened { get; }
        /// <summary>
        /// Whether the database openned is a user db
        /// </summary>
        bool IsUserDBOpened { get; }
        /// <summary>
        /// The save file name of the database. If the save file name is not set for user db or builtin db, this would be new.
        /// </summary>
        string SaveFileName { get; set; }
        /// <summary>
        /// Whether save file name is "new"
        /// </summary>
        bool NoSaveFileName { get; }
        /// <summary>
        /// Whether save file name is valid
        /// </summary>
        bool ValidSaveFileName { get; }
    }
}
