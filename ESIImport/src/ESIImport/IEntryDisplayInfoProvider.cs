using System.Windows;

namespace ESIImport
{
    /// <summary>
    /// A contract to expose <see cref="EntryDisplayInfo"/>
    /// </summary>
    public interface IEntryDisplayInfoProvider
    {
        /// <summary>
        /// Display information of the entry
        /// </summary>
        EntryDisplayInfo Info { get; }
    }
}
