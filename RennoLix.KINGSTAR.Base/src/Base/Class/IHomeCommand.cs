/*
 * Exposes the arguments given to IAxis.Home, along with the status, waiting and abort inherited
 * from IKsCommand. Position, Direction and HomingMode are fixed once the command exists, while
 * velocity, end velocity, acceleration, deceleration and jerk have setters.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Position is the value assigned at the home point found with HomingMode.
    /// </summary>
    public interface IHomeCommand : IKsCommand, INotifyPropertyChanged
    {
        double Position
        {
            get;
        }

        McDirection Direction
        {
            get;
        }

        McHomingMode HomingMode
        {
            get;
        }

        double Velocity
        {
            get; set;
        }

        double EndVelocity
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
