/*
 * Live axis values with change notification: actual position, torque, velocity and following error
 * are read-only, while the three targets are settable.
 */
using System.ComponentModel;
namespace RennoLix.KINGSTAR.AppCore
{
    public interface IAxisLive : INotifyPropertyChanged
	{
		double ActualPosition { get; }
		double ActualTorque { get; }
		double ActualVelocity { get; }
		double FollowingError { get; }
		double TargetPosition { get; set; }
		double TargetTorque { get; set; }
		double TargetVelocity { get; set; }
	}
}
