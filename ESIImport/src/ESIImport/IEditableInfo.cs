using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace ESIImport
{
    /// <summary>
    /// Contract to provide whether a mapped entry is editable information
    /// </summary>
    public interface IEditableInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// See <see cref="MappedEntry.IsEditable"/>
        /// </summary>
        bool IsEditable { get; }
    }
}
