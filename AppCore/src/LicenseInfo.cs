/*
 * Holds the set of runtime features a machine is licensed for and turns it into values a view can
 * bind to, plus a readable list. Plain flags and counts are stored in fields whose setters ignore
 * repeated values and raise PropertyChanged. The motion level and axis package setters also raise
 * change events for the computed properties that read them, since those properties have no setters
 * of their own. MaxMotionAxisCount and IsMotionAxisLicensed combine the two motion inputs, and
 * ValidLicenses builds one display line per granted feature each time it is enumerated.
 * GetUnlimitedLicense builds an instance with every feature granted.
 */
using System.Collections.Generic;
using KsLanguage;

namespace RennoLix.KINGSTAR.AppCore
{
    public class LicenseInfo : PropertyChangedBase
    {
        #region MotionLevel

        /// <summary>
        /// Axis count granted by a motion level above zero when no axis package value is set;
        /// MaxMotionAxisCount falls back to it.
        /// </summary>
        public const int AXIS_COUNT_FOR_MOTION_LICENSE = 8;

        /// <summary>
        /// Axis package sizes. ValidLicenses compares MaxMotionAxisCount with the first three to
        /// pick its text, and shows any count above AXIS_PACKAGE_LV3, such as
        /// AXIS_PACKAGE_UNLIMITED, as unlimited.
        /// </summary>
        public const int AXIS_PACKAGE_LV1 = 8;
        public const int AXIS_PACKAGE_LV2 = 16;
        public const int AXIS_PACKAGE_LV3 = 32;
        public const int AXIS_PACKAGE_UNLIMITED = 256;
        /// <summary>
        /// True only when both an axis count and a motion level exist. A 16-axis package with
        /// MotionLevel 0 gives MaxMotionAxisCount 16 but false here, while MotionLevel 2 with no
        /// package gives 8 and true.
        /// </summary>
        public bool IsMotionAxisLicensed => MaxMotionAxisCount > 0 && IsMotionLevelLargerThanZero;
        int _motionLevel;
        public int MotionLevel
        {
            get { return _motionLevel; }
            set
            {
                // Equal values return early, so no event is raised for a value that did not
                // change; every other setter here follows the same rule.
                if (_motionLevel == value) return;

                _motionLevel = value;
                // Each computed property that reads MotionLevel is announced as well, so bindings
                // on IsMotionAxisLicensed, the two level checks and MaxMotionAxisCount refresh
                // with it.
                RaisePropertyChanged(nameof(IsMotionAxisLicensed));
                RaisePropertyChanged(nameof(MotionLevel));
                RaisePropertyChanged(nameof(IsMotionLevelLargerThanZero));
                RaisePropertyChanged(nameof(IsMotionLevelLargerThanOne));
                RaisePropertyChanged(nameof(MaxMotionAxisCount));
            }
        }
        /// <summary>
        /// An axis package value wins over the motion level. Package 32 gives 32 at any level,
        /// package 0 with MotionLevel 3 gives 8, and both at 0 give 0.
        /// </summary>
        public int MaxMotionAxisCount
        {
            get
            {
                if (AxisCountInAxisPackage > 0) return AxisCountInAxisPackage;
                if (IsMotionLevelLargerThanZero) return AXIS_COUNT_FOR_MOTION_LICENSE;
                return 0;
            }
        }


        int _axisCountInAxisPackage;
        public int AxisCountInAxisPackage
        {
            get { return _axisCountInAxisPackage; }
            set
            {
                if (_axisCountInAxisPackage == value) return;

                _axisCountInAxisPackage = value;
                // IsMotionAxisLicensed and MaxMotionAxisCount read this value, so their bindings
                // are notified too; the level checks do not depend on it and are not raised.
                RaisePropertyChanged(nameof(IsMotionAxisLicensed));
                RaisePropertyChanged(nameof(AxisCountInAxisPackage));
                RaisePropertyChanged(nameof(MaxMotionAxisCount));
            }
        }
        #endregion

        /// <summary>
        /// Number of real-time cores granted; 0 means none and adds no core line to ValidLicenses.
        /// </summary>
        int _coreCount;
        public int CoreCount
        {
            get { return _coreCount; }
            set
            {
                if (_coreCount == value) return;

                _coreCount = value;
                RaisePropertyChanged(nameof(CoreCount));
            }
        }

        bool _highSpeed;
        public bool IsHighSpeedLicensed
        {
            get { return _highSpeed; }
            set
            {
                if (_highSpeed == value) return;

                _highSpeed = value;
                RaisePropertyChanged(nameof(IsHighSpeedLicensed));
            }
        }

        bool _multiMaster;
        public bool IsMultiMasterLicensed
        {
            get { return _multiMaster; }
            set
            {
                if (_multiMaster == value) return;

                _multiMaster = value;
                RaisePropertyChanged(nameof(IsMultiMasterLicensed));
            }
        }
        
        bool _fieldBus;
        public bool IsFieldBusLicensed
        {
            get { return _fieldBus; }
            set
            {
                if (_fieldBus == value) return;

                _fieldBus = value;
                RaisePropertyChanged(nameof(IsFieldBusLicensed));
            }
        }

        bool _PLC;
        public bool IsPLCLicensed
        {
            get { return _PLC; }
            set
            {
                if (_PLC == value) return;

                _PLC = value;
                RaisePropertyChanged(nameof(IsPLCLicensed));
            }
        }



        bool _HMI;
        public bool IsHMILicensed
        {
            get { return _HMI; }
            set
            {
                if (_HMI == value) return;

                _HMI = value;
                RaisePropertyChanged(nameof(IsHMILicensed));
            }
        }

        bool _hotConnect;
        public bool IsHotConnectLicensed
        {
            get { return _hotConnect; }
            set
            {
                if (_hotConnect == value) return;

                _hotConnect = value;
                RaisePropertyChanged(nameof(IsHotConnectLicensed));
            }
        }

        bool _cableRedundancy;
        public bool IsCableRedundancyLicensed
        {
            get { return _cableRedundancy; }
            set
            {
                if (_cableRedundancy == value) return;

                _cableRedundancy = value;
                RaisePropertyChanged(nameof(IsCableRedundancyLicensed));
            }
        }



        bool _vision;
        public bool IsVisionLicensed
        {
            get { return _vision; }
            set
            {
                if (_vision == value) return;

                _vision = value;
                RaisePropertyChanged(nameof(IsVisionLicensed));
            }
        }

        bool _tcp;
        public bool IsTcpLicensed
        {
            get { return _tcp; }
            set
            {
                if (_tcp == value) return;

                _tcp = value;
                RaisePropertyChanged(nameof(IsTcpLicensed));
            }
        }

        bool _sdk;
        public bool IsSdkLicensed
        {
            get { return _sdk; }
            set
            {
                if (_sdk == value) return;

                _sdk = value;
                RaisePropertyChanged(nameof(IsSdkLicensed));
            }
        }

        /// <summary>
        /// Level 0 means no motion license. Levels above 1 cover synchronization and upward, as
        /// named in ValidLicenses.
        /// </summary>
        public bool IsMotionLevelLargerThanZero => MotionLevel > 0;
        public bool IsMotionLevelLargerThanOne => MotionLevel > 1;

        /// <summary>
        /// Every flag is true, the core count is 63 and both motion values are int.MaxValue.
        /// MaxMotionAxisCount therefore returns int.MaxValue, and ValidLicenses reports the axes as
        /// unlimited with no disabled text, since MotionLevel is not 0.
        /// </summary>
        public static LicenseInfo GetUnlimitedLicense()
        {
            return new LicenseInfo()
            {
                MotionLevel = int.MaxValue,
                AxisCountInAxisPackage = int.MaxValue,

                CoreCount = 63,
                IsHighSpeedLicensed = true,
                IsMultiMasterLicensed = true,
                IsFieldBusLicensed = true,
                IsPLCLicensed = true,
                IsHMILicensed = true,
                IsHotConnectLicensed = true,
                IsCableRedundancyLicensed = true,
                IsVisionLicensed = true,
                IsTcpLicensed = true,
                IsSdkLicensed = true,
            };
        }

        /// <summary>
        /// An iterator: nothing is computed until it is enumerated, and each enumeration reads the
        /// current values again. Lines come out in a fixed order with axes first; a false flag or a
        /// count of 0 adds no line.
        /// </summary>
        public IEnumerable<string> ValidLicenses
        {
            get
            {
                // Only exact package sizes or counts above 32 give an axis line, so a count such
                // as 20 gives none. The suffix marks axes that are present without a motion level.
                if (MaxMotionAxisCount == AXIS_PACKAGE_LV1) yield return "Axis: 8 axes " + GetDisabledMessageIfNoMotionLicense();
                else if (MaxMotionAxisCount == AXIS_PACKAGE_LV2) yield return "Axis: 16 axes " + GetDisabledMessageIfNoMotionLicense();
                else if (MaxMotionAxisCount == AXIS_PACKAGE_LV3) yield return "Axis: 32 axes " + GetDisabledMessageIfNoMotionLicense();
                else if (MaxMotionAxisCount > AXIS_PACKAGE_LV3) yield return "Axis: unlimited " + GetDisabledMessageIfNoMotionLicense();

                if (IsCableRedundancyLicensed) yield return "Cable redundancy";
                if (IsFieldBusLicensed) yield return "Fieldbus runtime";
                if (IsHighSpeedLicensed) yield return "High speed timer";
                if (IsHMILicensed) yield return "HMI";
                if (IsHotConnectLicensed) yield return "Hot connect";
                // Only levels 1 to 4 have text; any other level adds no motion line.
                if (MotionLevel == 1) yield return "Motion: Point to point (level 1)";
                else if (MotionLevel == 2) yield return "Motion: Synchronization (level 2)";
                else if (MotionLevel == 3) yield return "Motion: Blending (level 3)";
                else if (MotionLevel == 4) yield return "Motion: Kinematics (level 4)";
                if (IsMultiMasterLicensed) yield return "Multiple master";
                if (IsPLCLicensed) yield return "PLC";
                // Each positive count is printed with its number; for example, 3 gives "Real-time
                // core: 3 cores".
                if (CoreCount == 1) yield return $"Real-time core: {CoreCount} cores";
                else if (CoreCount == 2) yield return $"Real-time core: {CoreCount} cores";
                else if (CoreCount == 3) yield return $"Real-time core: {CoreCount} cores";
                else if (CoreCount == 7) yield return $"Real-time core: {CoreCount} cores";
                else if (CoreCount > 0) yield return $"Real-time core: {CoreCount} cores";
                if (IsTcpLicensed) yield return "RT-TCP/IP stack";
                if (IsSdkLicensed) yield return "SDK";
                if (IsVisionLicensed) yield return "Vision";
            }
        }

        /// <summary>
        /// Returns an empty string when any motion level is set, and the
        /// LAN.DISABLED_FOR_NO_MOTION_LICENSE text when MotionLevel is 0. An axis package without a
        /// motion license is therefore still listed, but flagged.
        /// </summary>
        string GetDisabledMessageIfNoMotionLicense()
        {
            if (MotionLevel != 0) return "";

            return LAN.DISABLED_FOR_NO_MOTION_LICENSE;
        }
    }

}
