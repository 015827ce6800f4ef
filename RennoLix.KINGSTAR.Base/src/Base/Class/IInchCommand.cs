/*
 * Returned by IAxis.Inch: the direction is fixed when the command is created, while distance,
 * velocity, acceleration, deceleration and jerk can all be changed afterwards.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IInchCommand : IKsCommand, INotifyPropertyChanged
    {
        McDirection Direction
        {
            get;
        }

        double Distance
        {
            get; set;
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
