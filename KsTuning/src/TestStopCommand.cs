/*
 * Holds a stop command's deceleration and jerk as properties on top of TestKsCommand. Each setter
 * stores a changed value and then calls RaisePropertyChanged with the property's name.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestStopCommand : TestKsCommand, IStopCommand
    {
        private double _deceleration;
        private double _jerk;

        public double Deceleration
        {
            get => _deceleration;
            set
            {
                // An equal value returns early with no notification, but NaN never compares equal,
                // so it notifies on each assignment.
                if (_deceleration == value)
                {
                    return;
                }

                _deceleration = value;
                RaisePropertyChanged(nameof(Deceleration));
            }
        }

        public double Jerk
        {
            get => _jerk;
            set
            {
                if (_jerk == value)
                {
                    return;
                }

                _jerk = value;
                RaisePropertyChanged(nameof(Jerk));
            }
        }
    }
}
