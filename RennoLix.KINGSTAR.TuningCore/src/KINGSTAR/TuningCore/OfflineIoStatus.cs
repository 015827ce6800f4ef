/*
 * Keeps the digital input and output words as unsigned 32-bit values for IIoStatus, each written
 * through the base class's Set helper with its own backing field.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class OfflineIoStatus : PropertyChangedBase, IIoStatus
    {
        private uint _digitalInputs;
        public uint DigitalInputs { get => _digitalInputs; set => Set(ref _digitalInputs, value); }

        private uint _digitalOutputs;
        public uint DigitalOutputs { get => _digitalOutputs; set => Set(ref _digitalOutputs, value); }
    }
}
