// Stand-in for GDBDEVLib, the type library of LogicLab's device link: the connection from the IDE to the PLC
// runtime's target, whose registers the plug-in reads by address and index. This link speaks to no target: every
// register it was not given reads 0 (nothing licensed, no locked devices).
using System.Collections.Generic;

namespace GDBDEVLib
{
    public interface IDeviceLink
    {
        int this[int address, int index] { get; set; }

        void Close();
    }

    public class DeviceLink : IDeviceLink
    {
        private readonly Dictionary<(int, int), int> _registers = new Dictionary<(int, int), int>();

        public int this[int address, int index]
        {
            get
            {
                if (IsClosed)
                    throw new System.InvalidOperationException("The device link is closed.");
                return _registers.TryGetValue((address, index), out var value) ? value : 0;
            }
            set => _registers[(address, index)] = value;
        }

        public bool IsClosed { get; private set; }

        public void Close() => IsClosed = true;
    }
}
