/*
 * Describes save-file state that notifies listeners of property changes, including whether a
 * database is open.
 */
using System.ComponentModel;

namespace ESIImport
{
    public interface ISaver : INotifyPropertyChanged
    {
        bool IsDBOpened { get; }
        string SaveFileName { get; set; }
        bool HasSaveFileName { get; }
        bool NoSaveFileName { get; }
        bool ValidSaveFileName { get; }
    }
}
