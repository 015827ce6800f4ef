/*
 * Holds a halt command's buffer mode, deceleration and jerk as properties on top of TestKsCommand.
 * Each setter stores the new value and then calls RaisePropertyChanged with the property's name.
 * It returns early when the value equals the stored one, so assigning the same value again raises
 * nothing.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestHaltCommand : TestKsCommand, IHaltCommand
    {
        private McBufferMode _bufferMode;
        private double _deceleration;
        private double _jerk;

        public McBufferMode BufferMode
        {
            get => _bufferMode;
            set
            {
                if (_bufferMode == value)
                {
                    return;
                }

                _bufferMode = value;
                RaisePropertyChanged(nameof(BufferMode));
            }
        }

        public double Deceleration
        {
            get => _deceleration;
            set
            {
                // Doubles are compared with ==, so NaN never equals a stored NaN and each such
                // assignment notifies again.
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
