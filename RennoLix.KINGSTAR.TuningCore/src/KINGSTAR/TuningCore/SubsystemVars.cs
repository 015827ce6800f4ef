/*
 * String constants for subsystem variable names. They cover the settings from ksCycleTime through
 * ksDcReferenceIndex, per-axis values such as velocity, torque and following error, and the return
 * and device identity entries. Code refers to these constants instead of repeating the literals.
 */
namespace RennoLix.KINGSTAR.TuningCore {
	public static class SubsystemVars {
		/// <summary>
		/// Apart from the entries noted below, each value equals its constant's name.
		/// </summary>
		public const string ksCycleTime = "ksCycleTime";
		public const string ksAccessMode = "ksAccessMode";
		public const string ksServerLog = "ksServerLog";
		public const string ksAxisInput = "ksAxisInput";
		public const string ksAxisOutput = "ksAxisOutput";
		public const string ksSecondEncoder = "ksSecondEncoder";
		public const string ksSynchronizedControlMode = "ksSynchronizedControlMode";
		public const string ksAutoRestart = "ksAutoRestart";
		public const string ksAutoRepair = "ksAutoRepair";
		public const string ksDc = "ksDc";
		public const string ksDcMasterShift = "ksDcMasterShift";
		public const string ksDcCheck = "ksDcCheck";
		public const string ksConfiguredIoCount = "ksConfiguredIoCount";
		public const string ksConfiguredAxesCount = "ksConfiguredAxesCount";
		public const string ksAutoConfig = "ksAutoConfig";
		/// <summary>
		/// Value is "//ksAllowSimulatedDevices"; its "//" prefix, the same text as
		/// StConstants.COMMENT, makes it differ from the plain identifier.
		/// </summary>
		public const string ksAllowSimulatedDevices = "//" + "ksAllowSimulatedDevices";
		public const string ksRedundancy = "ksRedundancy";
		public const string ksHotConnect = "ksHotConnect";
		public const string ksDcReferenceIndex = "ksDcReferenceIndex";

		public const string ksActualVelocity = "ksActualVelocity";
		public const string ksActualTorque = "ksActualTorque";
		/// <summary>
		/// These verbatim strings contain no escapes, so the @ does not change the value.
		/// </summary>
		public const string ksActualCurrent = @"ksActualCurrent";
		public const string ksTorqueOffset = @"ksTorqueOffset";
		public const string ksProfilePosition = "ksProfilePosition";
		public const string ksFollowingError = "ksFollowingError";
		public const string ksMaxTorque = "ksMaxTorque";
		public const string ksMaxCurrent = "ksMaxCurrent";

		/// <summary>
		/// Constant name differs from its value, ksReturn.
		/// </summary>
		public const string var_Return = "ksReturn";
		/// <summary>
		/// This and each identity entry below start with "//"; var_EthercatAlias holds
		/// "//AliasAddress".
		/// </summary>
		public const string var_CustomName = "//" + "ksCustomName";
		public const string var_DeviceName = "//" + "DeviceName";
		public const string var_VendorId = "//" + "VendorId";
		public const string var_ProductCode = "//" + "ProductCode";
		public const string var_RevisionNumber = "//" + "RevisionNumber";
		public const string var_SerialNumber = "//" + "SerialNumber";
		public const string var_EthercatAlias = "//" + "AliasAddress";

	}
}
