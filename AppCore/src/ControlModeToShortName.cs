/*
 * One-way converter that turns an McControlMode into a short localized label from LAN. It
 * collapses the direct, PID and master-interpolated variants of each kind into one word such as
 * POSITION, VELOCITY or TORQUE.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.AppCore
{
    public class ControlModeToShortName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes the bound value, so anything other than an McControlMode throws, including
            // null.
            var controlMode = (McControlMode)value;

            switch (controlMode)
            {
                case McControlMode.modeNotSet:
                    {
                        return LAN.UNKNOWN;
                    }
                case McControlMode.modeManual:
                    {
                        return LAN.MANUAL;
                    }
                case McControlMode.modeDirectPos:
                case McControlMode.modeMasterIntPos:
                    {
                        return LAN.POSITION;
                    }
                case McControlMode.modeDirectVel:
                case McControlMode.modePidVel:
                case McControlMode.modeMasterIntVel:
                    {
                        return LAN.VELOCITY;
                    }
                case McControlMode.modeDirectTor:
                case McControlMode.modePidTor:
                case McControlMode.modeMasterIntTor:
                    {
                        return LAN.TORQUE;
                    }
                case McControlMode.modeSlaveInt:
                    {
                        return LAN.SLAVE;
                    }
                default:
                    {
                        // An unlisted mode goes through KDebugger.ThrowExceptionIfDebugOrUnitTest
                        // first and, if that returns, falls back to the enum member's unlocalized
                        // name.
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        var m = (McControlMode)value;
                        return m.ToString();
                    }
            }
        }

        /// <summary>
        /// Returns null, so no mode is recovered from a label.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
