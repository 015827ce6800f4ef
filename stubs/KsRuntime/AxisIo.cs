// Stands in for the EtherCAT runtime's axis digital I/O: an axis's digital inputs are its drive's object 0x60FD:00
// and its digital outputs the physical outputs 0x60FE:01, a 32-bit word each (0 where the drive has none; a bus line
// sets the inputs as any object, e.g. 0x60FD:0=04000000). ReadAxisInputs, ReadAxisOutputs and WriteAxisOutputs read
// and write them; the axis status record carries both (K4Motion.cs).
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class Bus
    {
        /// <summary>An axis's digital inputs (0x60FD:00) or outputs (0x60FE:01).</summary>
        public uint AxisIo(Axis axis, bool outputs)
        {
            byte[] word = new byte[4];
            if (axis.Slave.Objects.TryGetValue(outputs ? Key(0x60FE, 1) : Key(0x60FD, 0), out byte[] value))
                Array.Copy(value, word, Math.Min(4, value.Length));
            return BitConverter.ToUInt32(word, 0);
        }

        public void WriteAxisOutputs(Axis axis, uint value) => axis.Slave.Objects[Key(0x60FE, 1)] = BitConverter.GetBytes(value);
    }

    internal partial class K4Link
    {
        /// <summary>ReadAxisInputs, ReadAxisOutputs, WriteAxisOutputs: the axis at 8, the word read or written at 12.</summary>
        private KsError ExecuteAxisIo(KsFunctions function, Frame f)
        {
            Axis axis = _bus.AxisAt(f.Int());
            if (axis == null)
                return KsError.errWrongParameter;
            if (function == KsFunctions.fctWriteAxisOutputs)
                _bus.WriteAxisOutputs(axis, (uint)f.Int());
            else
                f.Put(_bus.AxisIo(axis, function == KsFunctions.fctReadAxisOutputs));
            return KsError.errNoError;
        }
    }
}
