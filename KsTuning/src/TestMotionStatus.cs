/*
 * Carries a snapshot of motion values for IControlStatus, with actual and set pairs for position,
 * velocity and torque plus a few more readings. Each setter stores its value and calls
 * RaisePropertyChanged only when the value changed. No value is derived from another here, so
 * FollowingError, for example, stays in step with the positions only through whoever writes it.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestMotionStatus : PropertyChangedBase, IControlStatus
    {
        private double actualPosition;
        private double setPosition;
        private double actualvelocity;
        private double setVelocity;
        private double actualTorque;
        private double setTorque;
        /// <summary>
        /// Held as a short, so it spans -32768 to 32767; an int must be cast explicitly, and in an
        /// unchecked context the cast drops the high bits of out-of-range values.
        /// </summary>
        private short actualCurrent;
        private double secondPosition;
        private double followingError;

        public double ActualPosition
        {
            get { return actualPosition; }
            set
            {
                // Uses exact == comparison: 0.0 and -0.0 count as equal and raise nothing, while
                // NaN never equals itself, so writing NaN again raises a notification every time;
                // every double property below behaves the same way.
                if (actualPosition == value) return;
                actualPosition = value;
                RaisePropertyChanged(nameof(ActualPosition));
            }
        }
        public double SetPosition
        {
            get { return setPosition; }
            set
            {
                if (setPosition == value) return;
                setPosition = value;
                RaisePropertyChanged(nameof(SetPosition));
            }
        }
        public double ActualVelocity
        {
            get { return actualvelocity; }
            set
            {
                if (actualvelocity == value) return;
                actualvelocity = value;
                RaisePropertyChanged(nameof(ActualVelocity));
            }
        }
        public double SetVelocity
        {
            get { return setVelocity; }
            set
            {
                if (setVelocity == value) return;
                setVelocity = value;
                RaisePropertyChanged(nameof(SetVelocity));
            }
        }
        public double ActualTorque
        {
            get { return actualTorque; }
            set
            {
                if (actualTorque == value) return;
                actualTorque = value;
                RaisePropertyChanged(nameof(ActualTorque));
            }
        }
        public double SetTorque
        {
            get { return setTorque; }
            set
            {
                if (setTorque == value) return;
                setTorque = value;
                RaisePropertyChanged(nameof(SetTorque));
            }
        }
        public short ActualCurrent
        {
            get { return actualCurrent; }
            set
            {
                // Integer comparison, so unlike the double properties there is no NaN case here.
                if (actualCurrent == value) return;
                actualCurrent = value;
                RaisePropertyChanged(nameof(ActualCurrent));
            }
        }
        public double SecondPosition
        {
            get { return secondPosition; }
            set
            {
                if (secondPosition == value) return;
                secondPosition = value;
                RaisePropertyChanged(nameof(SecondPosition));
            }
        }
        public double FollowingError
        {
            get { return followingError; }
            set
            {
                // Any sign is stored as given; no absolute value or limit is applied.
                if (followingError == value) return;
                followingError = value;
                RaisePropertyChanged(nameof(FollowingError));
            }
        }
    }
}
