using ESIParser;
using System.Collections.ObjectModel;

namespace ESIImport
{
    /// <summary>
    /// Provides an owner with a data object of import list
    /// </summary>
    public interface IImportListOwner
    {
        /// <summary>
        /// Import list
        /// </summary>
        ObservableCollection<EtherCATInfo> ImportList { get; }
    }
}
