using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace ESIImport
{
    /// <summary>
    /// Provides <see cref="MouseOverAccessModeAssignType"/>
    /// </summary>
    public interface IMouseOverAccessModeAssignType : INotifyPropertyChanged
    {
        /// <summary>
        /// PDO assignment type determined by mouse position over the access mode area
        /// </summary>
        PdoAssignmentType? MouseOverAccessModeAssignType { get; }
    }
}
