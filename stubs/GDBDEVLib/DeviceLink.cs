// Stand-in for GDBDEVLib, the type library of LogicLab's device link: the connection from the IDE to the PLC
// runtime's target, whose registers the plug-in reads by address and index. This link speaks to no target: every
// register reads 0 (nothing licensed, no locked devices).
namespace GDBDEVLib
{
    public interface IDeviceLink
    {
        int this[int address, int index] { get; }

        void Close();
    }

    public class DeviceLink : IDeviceLink
    {
        public int this[int address, int index]
        {
            get
            {
                if (IsClosed)
                    throw new System.InvalidOperationException("The device link is closed.");
                return 0;
            }
        }

        public bool IsClosed { get; private set; }

        public void Close() => IsClosed = true;
    }
}
