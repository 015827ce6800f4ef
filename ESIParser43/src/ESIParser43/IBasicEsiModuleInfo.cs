/*
 * Read-only module name and identifier, with change notification through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace ESIParser43
{
    public interface IBasicEsiModuleInfo : INotifyPropertyChanged
    {
        string Name { get; }
        uint ModuleIdent { get; }
    }
}
