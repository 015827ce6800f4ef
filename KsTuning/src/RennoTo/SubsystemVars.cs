/*
 * Constant names for subsystem-level variables. Unlike the axis keys, values do not match their
 * field names: they carry a ks prefix and, for several, a leading //.
 */
namespace KsTuning.RennoTo
{
    public class SubsystemVars
    {
        /// <summary>
        /// Period through AutoConfig follow one pattern: the value is ks plus the field name
        /// without var_, e.g. var_DcCheck is ksDcCheck.
        /// </summary>
        public const string var_Period = "ksPeriod";
        public const string var_AccessMode = "ksAccessMode";
        public const string var_Verbosity = "ksVerbosity";
        public const string var_ServoInput = "ksServoInput";
        public const string var_ServoOutput = "ksServoOutput";
        public const string var_InternalPosition = "ksInternalPosition";
        public const string var_TorqueControl = "ksTorqueControl";
        public const string var_SynchronizedControlMode = "ksSynchronizedControlMode";
        public const string var_AutoRestart = "ksAutoRestart";
        public const string var_AutoRepair = "ksAutoRepair";
        public const string var_DcMasterShift = "ksDcMasterShift";
        public const string var_DcCheck = "ksDcCheck";
        public const string var_RequestedIoCount = "ksRequestedIoCount";
        public const string var_RequestedAxesCount = "ksRequestedAxesCount";
        public const string var_AutoConfig = "ksAutoConfig";
        /// <summary>
        /// From here on, every value except var_Return begins with //, and the last six also lack
        /// the ks prefix.
        /// </summary>
        public const string var_AllowSimulatedDevices = "//ksAllowSimulatedDevices";
        public const string var_Return = "ksReturn";
        public const string var_CustomName = "//ksCustomName";
        public const string var_DeviceName = "//DeviceName";
        public const string var_VendorId = "//VendorId";
        public const string var_ProductCode = "//ProductCode";
        public const string var_RevisionNumber = "//RevisionNumber";
        public const string var_SerialNumber = "//SerialNumber";
        public const string var_EthercatAlias = "//EthercatAlias";
    }
}
