/*
 * Declares a command yielding a typed Value, read directly or awaited via GetValueAsync,
 * optionally with timeout and abort.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IKsCommand<T> : IKsCommand, INotifyPropertyChanged
    {
        T Value
        {
            get;
        }

        Task<T> GetValueAsync(int millisecondsTimeout, bool abortOnTimeout);

        Task<T> GetValueAsync();
    }
}
