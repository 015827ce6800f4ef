/*
 * Holds the control values of an axis: actual position, velocity, torque and current are
 * read-only, while the set values for position, velocity and torque can be written. Second-encoder
 * position and following error are read-only too.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IControlStatus : INotifyPropertyChanged
    {
        double ActualPosition
        {
            get;
        }

        double SetPosition
        {
            get;
            set;
        }

        double ActualVelocity
        {
            get;
        }

        double SetVelocity
        {
            get;
            set;
        }

        double ActualTorque
        {
            get;
        }

        double SetTorque
        {
            get;
            set;
        }

        short ActualCurrent
        {
            get;
        }

        double SecondPosition
        {
            get;
        }

        double FollowingError
        {
            get;
        }
    }
}
