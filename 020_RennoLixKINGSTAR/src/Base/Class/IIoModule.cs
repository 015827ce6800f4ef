// Moved from 013's src/Class/IIoModule.cs into the Base library, where callers name it.
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Process data sizes of the module.
    /// </summary>
    public interface IIoModule : IModule, INotifyPropertyChanged
    {
        uint InputLength
        {
            get;
        }

        uint OutputLength
        {
            get;
        }
    }
}
