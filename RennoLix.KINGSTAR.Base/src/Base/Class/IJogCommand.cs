/*
 * Returned by IAxis.Jog: the direction is fixed at creation, while velocity, acceleration,
 * deceleration and jerk remain writable on the command.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IJogCommand : IKsCommand, INotifyPropertyChanged
    {
        McDirection Direction
        {
            get;
        }

        double Velocity
        {
            get; set;
        }

        double Acceleration
        {
            get; set;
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
