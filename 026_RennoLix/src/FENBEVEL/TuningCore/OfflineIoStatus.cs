using RennoLix.FENBEVEL.AppCore;
using RennoLix.FENBEVEL.Base.Class;

namespace RennoLix.FENBEVEL.TuningCore
{
    /// <summary>
    /// Digital input and output bits for an offline module. They are plain stored values that raise
    /// a change notification and are never read from hardware.
    /// </summary>
    public class OfflineIoStatus : PropertyChangedBase, IIoStatus
    {
        private uint _digitalInputs;
        public uint DigitalInputs { get => _digitalInputs; set => SetProperty(ref _digitalInputs, value); }

        private uint _digitalOutputs;
        public uint DigitalOutputs { get => _digitalOutputs; set => SetProperty(ref _digitalOutputs, value); }
    }
}
