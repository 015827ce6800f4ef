/*
 * Describes where one axis's signals live in I/O data. For each signal it records the module that
 * carries it and the offset within that module. The class only stores these settings and has no
 * behavior, so code that reads or writes the axis must consult these fields itself. Every module
 * starts unset and every offset, length and flag starts at zero or false.
 */
using System;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public class AxisSensors
    {
        public IIoModule PowerStatusModule = default(IIoModule);
        public Int32    PowerStatusOffset = 0;
        public Boolean  PowerStatusInvert = false;

        public IIoModule AlarmModule = default(IIoModule);
        public Int32    AlarmOffset = 0;
        public Boolean  AlarmInvert = false;

        public IIoModule PowerControlModule = default(IIoModule);
        public Int32    PowerControlOffset = 0;
        public Boolean  PowerControlInvert = false;

        public IIoModule ResetModule = default(IIoModule);
        public Int32    ResetOffset = 0;
        public Boolean  ResetInvert = false;

        /// <summary>
        /// From here on the invert flag gives way to a length, so each of the four value signals is
        /// found by module, offset and length and has no invert setting.
        /// </summary>
        public IIoModule EncoderModule = default(IIoModule);
        public Int32    EncoderOffset = 0;
        public Int32    EncoderLength = 0;

        public IIoModule TargetPositionModule = default(IIoModule);
        public Int32    TargetPositionOffset = 0;
        public Int32    TargetPositionLength = 0;

        public IIoModule TargetVelocityModule = default(IIoModule);
        public Int32    TargetVelocityOffset = 0;
        public Int32    TargetVelocityLength = 0;

        public IIoModule TargetTorqueModule = default(IIoModule);
        public Int32    TargetTorqueOffset = 0;
        public Int32    TargetTorqueLength = 0;
    }
}
