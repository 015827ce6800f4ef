/*
 * Enumerates the supported process-data entries, each tagged by EntryInfo with a direction flag,
 * an object index, a subindex and a numeric type. Every I_ member passes true and every O_ member
 * passes false. The two NotSupported members and the four custom slots use placeholder indices
 * above 0xFFFF, so they cannot equal any 16-bit object index. O_DriveDigitalOutputs is the only
 * entry given an extra fourth number.
 */
using System;

namespace ESIParser
{
    /// <summary>
    /// Implicit values start at I_ActualCurrent = 0 and count up by one in declaration order, so
    /// O_TargetPosition is 12 and O_CustomOutput2 is 29. Inserting or reordering members shifts
    /// these numbers for anything that keeps them as integers.
    /// </summary>
    [Serializable]
    public enum KSSupportedEntry {
        /// <summary>
        /// The NotSupported members take negative values so they sit apart from the 0-based run.
        /// Their EntryInfo uses NumericType.Unkown and a distinct placeholder index for each
        /// direction.
        /// </summary>
        [EntryInfo(true, 0xFFFFFFF1, 0x0000, NumericType.Unkown)]
        I_NotSupported = -1,

        /// <summary>
        /// Output counterpart, with direction flag false and placeholder index 0xFFFFFFF2.
        /// </summary>
        [EntryInfo(false, 0xFFFFFFF2, 0x0000, NumericType.Unkown)]
        O_NotSupported = -2,

        // input
        // 0x6078
        [EntryInfo(true, 0x6078, 0x0000, NumericType.SINT)]
        I_ActualCurrent = 0,

        // 0x6064
        [EntryInfo(true, 0x6064, 0x0000, NumericType.SINT)]
        I_ActualPosition,

        // 6077
        [EntryInfo(true, 0x6077, 0x0000, NumericType.SINT)]
        I_ActualTorque,

        // 0x606C
        [EntryInfo(true, 0x606C, 0x0000, NumericType.SINT)]
        I_ActualVelocity,

        // 0x6061
        [EntryInfo(true, 0x6061, 0x0000, NumericType.SINT)]
        I_MopDisplay,

        // 0x60BA
        [EntryInfo(true, 0x60BA, 0x0000, NumericType.SINT)]
        I_ProbePositiveEdge,

        // 0x60BB
        [EntryInfo(true, 0x60BB, 0x0000, NumericType.SINT)]
        I_ProbeNegativeEdge,

        // 0x60FD
        [EntryInfo(true, 0x60FD, 0x0000, NumericType.UINT)]
        I_DriveDigitalInputs,

        // 0x6063
        [EntryInfo(true, 0x6063, 0x0000, NumericType.SINT)]
        I_SecondEncode,

        // 0x6041
        [EntryInfo(true, 0x6041, 0x0000, NumericType.UINT)]
        I_StatusWord,

        // 0x60B9
        [EntryInfo(true, 0x60B9, 0x0000, NumericType.UINT)]
        I_TouchProbe,

        // 0x60F4
        [EntryInfo(true, 0x60F4, 0x0000, NumericType.SINT)]
        I_FollowingError,

        // output
        // 0x607A
        [EntryInfo(false, 0x607A, 0x0000, NumericType.SINT)]
        O_TargetPosition,

        // 0x6071
        [EntryInfo(false, 0x6071, 0x0000, NumericType.SINT)]
        O_TargetTorque,

        // 0x60FF
        [EntryInfo(false, 0x60FF, 0x0000, NumericType.SINT)]
        O_TargetVelocity,

        // 0x6060
        [EntryInfo(false, 0x6060, 0x0000, NumericType.SINT)]
        O_Mop,

        // 0x6040
        [EntryInfo(false, 0x6040, 0x0000, NumericType.UINT)]
        O_ControlWord,

        // 0x60FE
        [EntryInfo(false, 0x60FE, 0x0001, 0x20, NumericType.UINT)]
        O_DriveDigitalOutputs,

        // 0x60B8
        [EntryInfo(false, 0x60B8, 0x0000, NumericType.UINT)]
        O_TouchProbe,

        // 0x6072
        [EntryInfo(false, 0x6072, 0x0000, NumericType.UINT)]
        O_MaxTorque,

        // 0x6081
        [EntryInfo(false, 0x6081, 0x0000, NumericType.UINT)]
        O_ProfileVelocity,

        // 0x6083
        [EntryInfo(false, 0x6083, 0x0000, NumericType.UINT)]
        O_ProfileAcceleration,

        // 0x6084
        [EntryInfo(false, 0x6084, 0x0000, NumericType.UINT)]
        O_ProfileDeceleration,

        // 0x60B2
        [EntryInfo(false, 0x60B2, 0x0000, NumericType.SINT)]
        O_TorqueOffset,

        // 0x6073
        [EntryInfo(false, 0x6073, 0x0000, NumericType.UINT)]
        O_MaxCurrent,

        // 0x6098
        [EntryInfo(false, 0x6098, 0x0000, NumericType.SINT)]
        O_HomingMethod,

        // custom input
        // 0xFFFF1
        // Custom Input은 여기 내장 프로필에서 미리 정의하여 줍니다.
        [EntryInfo(true, 0xFFFF1, 0x0000, NumericType.Unkown)]
        I_CustomInput1,

        /// <summary>
        /// I_CustomInput2 has value 27 and, like the first custom input, has no fixed numeric type;
        /// its index is 0xFFFF2.
        /// </summary>
        [EntryInfo(true, 0xFFFF2, 0x0000, NumericType.Unkown)]
        I_CustomInput2,

        // custom output
        // 0xFFFF3
        [EntryInfo(false, 0xFFFF3, 0x0000, NumericType.Unkown)]
        O_CustomOutput1,

        /// <summary>
        /// O_CustomOutput2 is the last member, with value 29. Appending new members after it keeps
        /// every earlier value unchanged.
        /// </summary>
        [EntryInfo(false, 0xFFFF4, 0x0000, NumericType.Unkown)]
        O_CustomOutput2
    }
}
