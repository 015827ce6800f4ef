using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Maps a control mode to a short localized label for display. Torque feed-forward and cyclic
    /// sync variants share the label of their base mode.
    /// </summary>
    public class ControlModeToShortName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-McControlMode value throws InvalidCastException here.
            var controlMode = (McControlMode)value;

            switch (controlMode)
            {
                case McControlMode.MC_CM_UNKNOWN:
                    {
                        return LAN.UNKNOWN;
                    }
                case McControlMode.MC_CM_MANUAL:
                    {
                        return LAN.MANUAL;
                    }
                case McControlMode.MC_CM_POSITION:
                case McControlMode.MC_CM_POSITION_TORQUE_FEED_FORWARD:
                    {
                        return LAN.POSITION;
                    }
                case McControlMode.MC_CM_VELOCITY:
                case McControlMode.MC_CM_VELOCITY_TORQUE_FEED_FORWARD:
                case McControlMode.MC_CM_CYCLIC_SYNC_VELOCITY:
                    {
                        return LAN.VELOCITY;
                    }
                case McControlMode.MC_CM_TORQUE:
                case McControlMode.MC_CM_TORQUE_PROFIL:
                case McControlMode.MC_CM_CYCLIC_SYNC_TORQUE:
                    {
                        return LAN.TORQUE;
                    }
                case McControlMode.MC_CM_SLAVE:
                    {
                        return LAN.SLAVE;
                    }
                default:
                    {
                        // Unmapped modes are reported by exception in debug or unit-test runs.
                        // Otherwise the raw enum name is shown.
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        var m = (McControlMode)value;
                        return m.ToString();
                    }
            }
        }

        /// <summary>
        /// One-way only. Returning null leaves no usable value for a TwoWay binding.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
