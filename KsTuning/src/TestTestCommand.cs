/*
 * Holds a test command's amplitude as a property on TestKsCommand; the setter stores a changed
 * value and calls RaisePropertyChanged, and returns silently on an equal value.
 */
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestTestCommand : TestKsCommand, ITestCommand
    {
        private double _amplitude;

        public double Amplitude
        {
            get => _amplitude;
            set
            {
                if (_amplitude == value)
                {
                    return;
                }

                _amplitude = value;
                RaisePropertyChanged(nameof(Amplitude));
            }
        }
    }
}
