/*
 * Live axis values: actual position, torque and velocity are read-only, while the matching targets
 * can be set, with changes reported through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Class
{
    public interface IAxisLive : INotifyPropertyChanged
    {
        double ActualPosition { get; }

        double ActualTorque { get; }

        double ActualVelocity { get; }

        double TargetPosition { get; set; }

        double TargetTorque { get; set; }

        double TargetVelocity { get; set; }
    }
}
