/*
 * Central set of string keys for per-axis settings, grouped as software and hardware limits,
 * homing, motion profile and output bounds, unit conversion, Velocity and Torque loop parameters,
 * and device identity. Every constant is built with nameof on itself, so its value is exactly its
 * identifier. Renaming a constant with a refactoring tool therefore changes the key text too, and
 * any stored data or lookup that matched the old text will no longer match. Because the values are
 * const, they are copied into calling assemblies when those compile, so those assemblies must be
 * rebuilt after a change.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public static class AxisVars
    {
        /// <summary>
        /// Software limit keys come in value and enable pairs, one pair per direction.
        /// </summary>
        public const string SoftwareLimitPositive = nameof(SoftwareLimitPositive);
        public const string SoftwareLimitNegative = nameof(SoftwareLimitNegative);
        public const string EnableSoftwareLimitPositive = nameof(EnableSoftwareLimitPositive);
        public const string EnableSoftwareLimitNegative = nameof(EnableSoftwareLimitNegative);
        /// <summary>
        /// Both hardware limit switches and the home switch use the same suffixes, ModuleType,
        /// ModuleIndex, Offset and Invert; the two limit switches also have an Enable key, but the
        /// home switch has none.
        /// </summary>
        public const string NegativeLimitSwitchModuleType = nameof(NegativeLimitSwitchModuleType);
        public const string NegativeLimitSwitchModuleIndex = nameof(NegativeLimitSwitchModuleIndex);
        public const string NegativeLimitSwitchOffset = nameof(NegativeLimitSwitchOffset);
        public const string NegativeLimitSwitchInvert = nameof(NegativeLimitSwitchInvert);
        public const string EnableNegativeLimitSwitch = nameof(EnableNegativeLimitSwitch);
        public const string PositiveLimitSwitchModuleType = nameof(PositiveLimitSwitchModuleType);
        public const string PositiveLimitSwitchModuleIndex = nameof(PositiveLimitSwitchModuleIndex);
        public const string PositiveLimitSwitchOffset = nameof(PositiveLimitSwitchOffset);
        public const string PositiveLimitSwitchInvert = nameof(PositiveLimitSwitchInvert);
        public const string EnablePositiveLimitSwitch = nameof(EnablePositiveLimitSwitch);
        public const string EnableFollowingErrorMonitoring = nameof(EnableFollowingErrorMonitoring);
        public const string HomeSwitchModuleType = nameof(HomeSwitchModuleType);
        public const string HomeSwitchModuleIndex = nameof(HomeSwitchModuleIndex);
        public const string HomeSwitchOffset = nameof(HomeSwitchOffset);
        public const string HomeSwitchInvert = nameof(HomeSwitchInvert);
        public const string SlaveHomeOffset = nameof(SlaveHomeOffset);
        public const string SlaveHomingMode = nameof(SlaveHomingMode);
        public const string SlaveControlLimit = nameof(SlaveControlLimit);
        public const string MotionProfileType = nameof(MotionProfileType);
        public const string TorqueMinimumOutput = nameof(TorqueMinimumOutput);
        public const string TorqueMaximumOutput = nameof(TorqueMaximumOutput);
        public const string VelocityMinimumOutput = nameof(VelocityMinimumOutput);
        public const string VelocityMaximumOutput = nameof(VelocityMaximumOutput);
        public const string MaximumVelocity = nameof(MaximumVelocity);
        public const string Acceleration = nameof(Acceleration);
        public const string Deceleration = nameof(Deceleration);
        public const string Jerk = nameof(Jerk);
        public const string Jolt = nameof(Jolt);
        public const string InterpolationTime = nameof(InterpolationTime);
        public const string ControlMode = nameof(ControlMode);
        /// <summary>
        /// Following error has both a maximum and a minimum key; its on/off switch is
        /// EnableFollowingErrorMonitoring, which sits further up among the limit keys.
        /// </summary>
        public const string MaximumFollowingError = nameof(MaximumFollowingError);
        public const string MinimumFollowingError = nameof(MinimumFollowingError);
        /// <summary>
        /// Conversion keys form a primary set and a Secondary set, each made of Numerator,
        /// Denominator and Reverse, plus RealUnitConversion, TorquePolarityReverse and
        /// PosToVelRatio.
        /// </summary>
        public const string RealUnitConversion = nameof(RealUnitConversion);
        public const string CountPerUnitNumerator = nameof(CountPerUnitNumerator);
        public const string CountPerUnitDenominator = nameof(CountPerUnitDenominator);
        public const string CountPerUnitReverse = nameof(CountPerUnitReverse);
        public const string TorquePolarityReverse = nameof(TorquePolarityReverse);
        public const string SecondaryCountPerUnitNumerator = nameof(SecondaryCountPerUnitNumerator);
        public const string SecondaryCountPerUnitDenominator = nameof(SecondaryCountPerUnitDenominator);
        public const string SecondaryCountPerUnitReverse = nameof(SecondaryCountPerUnitReverse);
        public const string PosToVelRatio = nameof(PosToVelRatio);

        /// <summary>
        /// FeedbackDelay is the only loop key without a Velocity or Torque prefix; Constants has a
        /// DEFAULT_FEEDBACKDELAY of 3 under a similar name, but nothing here links the two.
        /// </summary>
        public const string FeedbackDelay = nameof(FeedbackDelay);
        /// <summary>
        /// The Velocity group runs KP, KI, KILimitPercent, KD, KV, KAA, KAD and KJ, followed by
        /// ReducedGainsDelay, RgFactor, KIStoppedOnly and KDUseSecondEncoder.
        /// </summary>
        public const string VelocityKP = nameof(VelocityKP);
        public const string VelocityKI = nameof(VelocityKI);
        public const string VelocityKILimitPercent = nameof(VelocityKILimitPercent);
        public const string VelocityKD = nameof(VelocityKD);
        public const string VelocityKV = nameof(VelocityKV);
        public const string VelocityKAA = nameof(VelocityKAA);
        public const string VelocityKAD = nameof(VelocityKAD);
        public const string VelocityKJ = nameof(VelocityKJ);

        public const string VelocityReducedGainsDelay = nameof(VelocityReducedGainsDelay);
        public const string VelocityRgFactor = nameof(VelocityRgFactor);
        public const string VelocityKIStoppedOnly = nameof(VelocityKIStoppedOnly);
        public const string VelocityKDUseSecondEncoder = nameof(VelocityKDUseSecondEncoder);
        
        /// <summary>
        /// The Torque group mirrors the Velocity group suffix for suffix and in the same order, so
        /// a key added to one group has no counterpart in the other until it is added there too.
        /// </summary>
        public const string TorqueKP = nameof(TorqueKP);
        public const string TorqueKI = nameof(TorqueKI);
        public const string TorqueKILimitPercent = nameof(TorqueKILimitPercent);
        public const string TorqueKD = nameof(TorqueKD);
        public const string TorqueKV = nameof(TorqueKV);
        public const string TorqueKAA = nameof(TorqueKAA);
        public const string TorqueKAD = nameof(TorqueKAD);
        public const string TorqueKJ = nameof(TorqueKJ);

        public const string TorqueReducedGainsDelay = nameof(TorqueReducedGainsDelay);
        public const string TorqueRgFactor = nameof(TorqueRgFactor);
        public const string TorqueKIStoppedOnly = nameof(TorqueKIStoppedOnly);
        public const string TorqueKDUseSecondEncoder = nameof(TorqueKDUseSecondEncoder);

        /// <summary>
        /// The naming and device identity keys come after all loop keys and carry no Velocity or
        /// Torque prefix.
        /// </summary>
        public const string CustomName = nameof(CustomName);

        public const string DeviceName = nameof(DeviceName);

        public const string VendorId = nameof(VendorId);

        public const string ProductCode = nameof(ProductCode);

        public const string RevisionNumber = nameof(RevisionNumber);

        public const string SerialNumber = nameof(SerialNumber);

        public const string AliasAddress = nameof(AliasAddress);
    }
}
