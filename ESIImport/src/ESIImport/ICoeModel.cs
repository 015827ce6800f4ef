using ESIParser;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.ComponentModel;

namespace ESIImport
{
    /// <summary>
    /// Contract for providing the device's COE information
    /// </summary>
    public interface ICoeModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The selected pdo configuration type
        /// </summary>
        PdoConfigType SelectedPdoConfigType { get; set; }
        /// <summary>
        /// The available pdo configuration types
        /// </summary>
        IEnumerable<PdoConfigType> AvailablePdoConfigTypes { get; }
        /// <summary>
        /// Is PDO assignment supported
        /// </summary>
        bool IsPdoAssignmentSupported { get; set; }
        /// <summary>
        /// Is PDO configuration supported
        /// </summary>
        bool IsPdoConfigurationSupported { get; set; }
        /// <summary>
        /// Is PDO entries selection by the application user allowed
        /// </summary>
        bool IsPdoEntriesSelectionByUserAllowed { get; }
        /// <summary>
        /// Is COE supported
        /// </summary>
        bool IsCoeSupported { get; }
        /// <summary>
        /// Is COE complete access supported
        /// </summary>
        bool IsCoeCompleteAccessSupported { get; }
        /// <summary>
        /// Is SDO information supported
        /// </summary>
        bool IsCoeSdoInfoSupported { get; }
    }
}
