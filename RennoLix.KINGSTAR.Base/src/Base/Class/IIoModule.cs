/*
 * Declares a module that reports InputLength and OutputLength and raises property-change
 * notifications.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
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
