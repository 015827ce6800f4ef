using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace ESIImport
{
    /// <summary>
    /// Contract to set a property IsDrive
    /// </summary>
    public interface IIsDriveSetter : INotifyPropertyChanged
    {
        /// <summary>
        /// If it is true, the device is a drive; otherwise, false.
        /// </summary>
        bool IsDrive { get; set; }
    }
}
