using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace ESIImport
{
    /// <summary>
    /// Provides <see cref="IIsDriveSetter.IsDrive"/>
    /// </summary>
    public interface IIsDriveInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// See <see cref="IIsDriveSetter.IsDrive"/>
        /// </summary>
        bool IsDrive { get; }
    }
}
