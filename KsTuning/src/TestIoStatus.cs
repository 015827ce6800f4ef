/*
 * Holds digital input and output bit masks behind IIoStatus; each setter calls
 * RaisePropertyChanged only when the new value differs from the stored one.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class TestIoStatus : PropertyChangedBase, IIoStatus
    {
        public uint DigitalInputs
        {
            get { return digitalInputs; }
            set
            {
                if (digitalInputs == value) return;
                digitalInputs = value;
                RaisePropertyChanged(nameof(DigitalInputs));
            }
        }
        public uint DigitalOutputs
        {
            get { return digitalOutputs; }
            set
            {
                if (digitalOutputs == value) return;
                digitalOutputs = value;
                RaisePropertyChanged(nameof(DigitalOutputs));
            }
        }

        /// <summary>
        /// Inputs start with bits 0, 2, 4 and 6 set (85) and outputs with bits 1, 3, 5 and 7 (170),
        /// so no bit is set in both masks.
        /// </summary>
        uint digitalInputs = 0b_0101_0101;
        uint digitalOutputs = 0b_1010_1010;

    }
}
