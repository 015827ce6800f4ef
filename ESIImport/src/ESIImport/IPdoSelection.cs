using ESIParser;
using System;
using System.ComponentModel;
using System.Linq;

namespace ESIImport
{
    /// <summary>
    /// Provides pdo selection. NOTE that <see cref="SelectedPdoChanged"/> is used for programmatic changes
    /// </summary>
    public interface IPdoSelection : INotifyPropertyChanged
    {
        /// <summary>
        /// Selected pdo for change notification from the owner
        /// </summary>
        KSPdo SelectedPdo { get; }
        /// <summary>
        /// Is the selected pdo a fixed one
        /// </summary>
        bool IsSelectedPdoFixed { get; }
        /// <summary>
        /// Is pdo entries selection by user allowed for the selected pdo
        /// </summary>
        bool IsPdoEntriesSelectionByUserAllowedForSelectedPdo { get;}
        /// <summary>
        /// The notification about the selected pdo change
        /// </summary>
        event Action<PdoSelectionChangedEventArgs> SelectedPdoChanged;
    }
}
