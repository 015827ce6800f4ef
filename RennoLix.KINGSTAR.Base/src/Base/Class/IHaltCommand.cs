/*
 * Returned by both IAxis.Halt and IGroup.Halt; the buffer mode is fixed, while deceleration and
 * jerk stay writable.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IHaltCommand : IKsCommand, INotifyPropertyChanged
    {
        McBufferMode BufferMode
        {
            get;
        }

        double Deceleration
        {
            get; set;
        }

        double Jerk
        {
            get; set;
        }
    }
}
