// Stands in for the EtherCAT runtime's direct access to an axis's drive: its CiA-402 control and status words, its
// actual position in encoder counts, and the drive settings that have functions of their own (torque polarity, home
// switch), kept as the axis parameters under which they are read back.
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class Axis
    {
        /// <summary>What the position offsets set on the axis (and its homing) add to its encoder's position, in units.</summary>
        public double Offset;
    }

    internal partial class Bus
    {
        /// <summary>CiA-402: a control word with bits 0-3 set (as enable operation, 0x0F) powers the drive; any other disables it.</summary>
        public KsError WriteControlWord(Axis axis, ushort word) => Power(axis, (word & 0x0F) == 0x0F).Error;

        /// <summary>CiA-402: operation enabled (0x27) while powered, else switch on disabled (0x40).</summary>
        public ushort StatusWord(Axis axis) => (ushort)(axis.Powered ? 0x27 : 0x40);

        /// <summary>
        /// The encoder's position in counts: the axis's position less its offsets, times the count-per-unit ratio
        /// (negated when reversed) while the unit conversion is on, else the position itself.
        /// </summary>
        public int ActualCounts(Axis axis, double t)
        {
            double position = axis.Position(t) - axis.Offset;
            if (GetParameter(axis, McAxisParameter.mcRealUnitConversion) == 1)
            {
                position *= GetParameter(axis, McAxisParameter.mcCountPerUnitNumerator) / GetParameter(axis, McAxisParameter.mcCountPerUnitDenominator);
                if (GetParameter(axis, McAxisParameter.mcCountPerUnitReverse) != 0)
                    position = -position;
            }
            return (int)Math.Round(position);
        }

        /// <summary>The home switch: an axis's input (module type 0) or an IO module's (1), its bit offset and inversion.</summary>
        public KsError SetHomeSwitch(Axis axis, bool axisSwitch, int module, int offset, bool invert)
        {
            SetParameter(axis, McAxisParameter.mcHomeSwitchModuleType, axisSwitch ? 0 : 1);
            SetParameter(axis, McAxisParameter.mcHomeSwitchModuleIndex, module);
            SetParameter(axis, McAxisParameter.mcHomeSwitchOffset, offset);
            return SetParameter(axis, McAxisParameter.mcHomeSwitchInvert, invert ? 1 : 0).Error;
        }
    }

    internal partial class K4Link
    {
        /// <summary>The drive functions of an axis (its index read): their arguments and answers from 12.</summary>
        private KsError ExecuteDrive(KsFunctions function, Axis axis, Frame f, double t)
        {
            switch (function)
            {
                case KsFunctions.fctReadAxisActualPosition:
                    f.Put(_bus.ActualCounts(axis, t));
                    return KsError.errNoError;
                case KsFunctions.fctReadAxisStatusWord:
                    f.Put((int)_bus.StatusWord(axis));
                    return KsError.errNoError;
                case KsFunctions.fctWriteAxisControlWord:
                    return _bus.WriteControlWord(axis, BitConverter.ToUInt16(f.Data, f.At));
                case KsFunctions.fctSetAxisTorquePolarity:
                    return _bus.SetParameter(axis, McAxisParameter.mcTorquePolarityReverse, f.Int()).Error;
                case KsFunctions.fctSetAxisHomeSwitch:
                    // Axis switch, module index, bit offset, invert.
                    bool axisSwitch = f.Int() == 1;
                    int module = f.Int(), offset = f.Int();
                    return _bus.SetHomeSwitch(axis, axisSwitch, module, offset, f.Int() == 1);
            }
            return KsError.errFeatureUnavailable;
        }
    }
}
