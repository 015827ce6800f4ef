using System.ComponentModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// The digital I/O words of one axis (Axis.IoStatus), filled by Axis.UpdateStatus. As in
    /// ControlStatus, a value equal to the last one read from the device (the field ending in In)
    /// only updates the cache; any other value is sent: outputs are written, inputs are forced.
    /// </summary>
    internal class IoStatus : IIoStatus
    {
        private readonly Axis _axis;
        private readonly BaseSubsystem _container;
        private uint _digitalInputs;
        private uint _digitalOutputs;
        internal uint _digitalInputsIn;
        internal uint _digitalOutputsIn;

        internal IoStatus(Axis axis, BaseSubsystem container)
        {
            _axis = axis;
            _container = container;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public uint DigitalInputs
        {
            get => _digitalInputs;
            set
            {
                if (value == _digitalInputs)
                    return;
                if (value != _digitalInputsIn)
                {
                    KsError ret = _container.aPI.ForceAxisInputs(_axis.IndexAlias, value);
                    if (ret != KsError.errNoError)
                        throw new KsException("DigitalInputs", ret);
                    _digitalInputsIn = value;
                }
                _digitalInputs = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DigitalInputs"));
            }
        }

        public uint DigitalOutputs
        {
            get => _digitalOutputs;
            set
            {
                if (value == _digitalOutputs)
                    return;
                if (value != _digitalOutputsIn)
                {
                    KsError ret = _container.aPI.WriteAxisOutputs(_axis.IndexAlias, value);
                    if (ret != KsError.errNoError)
                        throw new KsException("DigitalOutputs", ret);
                    _digitalOutputsIn = value;
                }
                _digitalOutputs = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DigitalOutputs"));
            }
        }
    }
}
