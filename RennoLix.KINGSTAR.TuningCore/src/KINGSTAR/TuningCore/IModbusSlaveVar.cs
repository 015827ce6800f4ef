/*
 * Observable Modbus slave variable with a block, an address, an IEC type, array info, a name and
 * type text input, and a name-change event.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModbusSlaveVar : INotifyPropertyChanged
    {
        ModbusBlock Block { get; set; }

        int ModbusAddress { get; set; }

        /// <summary>
        /// Address has no setter, unlike the int ModbusAddress, so callers cannot assign it
        /// directly.
        /// </summary>
        string Address { get; }

        IEC_Type Type { get; set; }

        PlcArrayInfo ArrayInfo { get; set; }

        /// <summary>
        /// BitSize has no setter; callers change Type or ArrayInfo rather than the size itself.
        /// </summary>
        int BitSize { get; }

        string Name { get; set; }

        string TypeInput { get; set; }

        event NameChangedEventHandler NameChanged;
    }
}
