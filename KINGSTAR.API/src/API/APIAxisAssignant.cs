namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// The bits of the two masks in GetAxisByIndex's reply: the axis inputs mapped to the host (at 16) and
    /// the axis outputs mapped to the drive (at 20), one bit each in the order of AxisDetails' switches.
    /// </summary>
    internal enum APIAxisAssignant : uint
    {
        StatusWordEnable = 1,
        ActualPositionEnable = 2,
        SecondEncoderEnable = 4,
        ActualVelocityEnable = 8,
        ActualTorqueEnable = 16,
        TouchProbeStatusEnable = 32,
        MopDisplayEnable = 64,
        AxisInputsEnable = 128,

        ControlWordEnable = 1,
        TargetPositionEnable = 2,
        TargetVelocityEnable = 4,
        TargetTorqueEnable = 8,
        TorqueOffsetEnable = 16,
        TouchProbeControlEnable = 32,
        MopEnable = 64,
        AxisOutputsEnable = 128,
    }
}
