/*
 * Plain data classes for device settings, with no behavior of their own. SdoCommand entries are
 * gathered by both CanOpenSetting and EcatMdpSetting, and CanOpenSetting also holds RxPdos and
 * TxPdos arrays of CanPdo. Each array sits beside its own count field. SdoObjectDescription and
 * SdoEntryDescription each describe one object or entry. VirtualAxis records where each axis
 * signal lives as a module and offset, plus a length for the encoder and target values.
 */
using System;
using RennoLix.KINGSTAR.API;

namespace RennoLix.KINGSTAR.API
{
    public class SdoCommand
    {
        /// <summary>
        /// Index and SubIndex address the object entry. Length and Data are separate fields, and
        /// nothing here keeps Length equal to Data.Length.
        /// </summary>
        public UInt16 Index;
        public byte SubIndex;
        public int Length;
        public byte[] Data;
    };

    public class CanPdo
    {
        public bool Enable;
        public Int32 Length;
        public UInt16 Index;
        public byte Trigger;
    };

    public class CanOpenSetting
    {
        /// <summary>
        /// Each count is stored apart from its array, and nothing in this class keeps the two in
        /// agreement.
        /// </summary>
        public Int32 RxPdoCount;
        public CanPdo[] RxPdos;
        public Int32 TxPdoCount;
        public CanPdo[] TxPdos;
        public Int32 SdoCommandCount;
        public SdoCommand[] SdoCommands;
    }

    public class EcatMdpSetting
    {
        public Int32 InputLength;                 // read data length.
        public Int32 OutputLength;                // write data length.
        public Int32 SdoCommandCount;
        public SdoCommand[] SdoCommands;
    };

    public class IoLinkSetting
    {
        public byte Revision;
        public byte Spdu;
        public Int32 InputLength;                 // read data length.
        public Int32 OutputLength;                // write data length.
        public UInt16 Control;
    }

    public class SdoObjectDescription
    {
        public UInt16 Index;
        public UInt16 DataType;
        public byte MaxSubIndex;
        public byte ObjectCode;
        public string Name;
    };

    public class SdoEntryDescription
    {
        public UInt16 Index;
        public byte SubIndex;
        public byte ValueInfo;
        public UInt16 DataType;
        public UInt16 BitLength;
        public UInt16 ObjectAccess;
        public byte[] Data;
    };

    public class VirtualAxis
    {
        /// <summary>
        /// Each signal is located by a module number and an offset. Each Invert flag belongs to the
        /// signal named before it, and the encoder and target entries also carry a length.
        /// </summary>
        public Int32 PowerStatusModule;
        public Int32 PowerStatusOffset;
        public bool PowerStatusInvert;
        public Int32 AlarmModule;
        public Int32 AlarmOffset;
        public bool AlarmInvert;
        public Int32 PowerControlModule;
        public Int32 PowerControlOffset;
        public bool PowerControlInvert;
        public Int32 ResetModule;
        public Int32 ResetOffset;
        public bool ResetInvert;
        public Int32 EncoderModule;
        public Int32 EncoderOffset;
        public Int32 EncoderLength;
        public Int32 TargetPositionModule;
        public Int32 TargetPositionOffset;
        public Int32 TargetPositionLength;
        public Int32 TargetVelocityModule;
        public Int32 TargetVelocityOffset;
        public Int32 TargetVelocityLength;
        public Int32 TargetTorqueModule;
        public Int32 TargetTorqueOffset;
        public Int32 TargetTorqueLength;
    }
}
