/*
 * Shared state of every command object: the Done, Busy, Active, CommandAborted and Error flags,
 * with the code in ErrorId. WaitAsync returns a Task, and one overload takes a millisecond timeout
 * and an abort-on-timeout flag.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IKsCommand : INotifyPropertyChanged
    {
        bool Done
        {
            get;
        }

        bool InSync
        {
            get;
        }

        bool InVelocity
        {
            get;
        }

        bool Busy
        {
            get;
        }

        bool Active
        {
            get;
        }

        bool CommandAborted
        {
            get;
        }

        bool Error
        {
            get;
        }

        KsError ErrorId
        {
            get;
        }

        Task WaitAsync(int millisecondsTimeout, bool abortOnTimeout);

        Task WaitAsync();

        void Abort();
    }
}
