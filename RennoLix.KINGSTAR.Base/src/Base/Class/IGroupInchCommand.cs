/*
 * Returned by IGroup.Inch: the distance and velocity arrays are fixed at creation, while
 * acceleration, deceleration, jerk and the Cancel flag can still be written.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IGroupInchCommand : IKsCommand, INotifyPropertyChanged
    {
        double[] Distance
        {
            get;
        }

        double[] Velocity
        {
            get;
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

        bool Cancel
        {
            get; set;
        }
    }
}
