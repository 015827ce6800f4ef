/*
 * Maps each ObjectLookUps value to a display name. Each name is the same text used as the Name of
 * the matching item in PdoLookUps.PDO_LOOKUPS. SlotsProcessor uses the Control_Word name to find
 * control word objects by a case-insensitive substring match.
 */
using System;

namespace ESI42
{
    public static class ObjectLookUpsExtensions
    {
        public static string GetName(this ObjectLookUps value)
        {
            // Changing a string here changes which dictionary objects SlotsProcessor treats as
            // control words. The names in PDO_LOOKUPS are separate literals and do not follow such
            // a change.
            switch (value)
            {
                case ObjectLookUps.Control_Word:
                    return "Control Word";
                case ObjectLookUps.Target_Position:
                    return "Target Position";
                case ObjectLookUps.Target_Velocity:
                    return "Target Velocity";
                case ObjectLookUps.Target_Torque:
                    return "Target Torque";
                case ObjectLookUps.Digital_Outputs:
                    return "Digital Outputs";
                case ObjectLookUps.Torque_Offset:
                    return "Torque Offset";
                case ObjectLookUps.Modes_of_Operation:
                    return "Modes of Operation";
                case ObjectLookUps.Homing_Method:
                    return "Homing Method";
                case ObjectLookUps.Status_Word:
                    return "Status Word";
                case ObjectLookUps.Position_Actual_Value:
                    return "Position Actual Value";
                case ObjectLookUps.Velocity_Actual_Value:
                    return "Velocity Actual Value";
                case ObjectLookUps.Torque_Actual_Value:
                    return "Torque Actual Value";
                case ObjectLookUps.Current_Actual_Value:
                    return "Current Actual Value";
                case ObjectLookUps.Digital_Inputs:
                    return "Digital Inputs";
                case ObjectLookUps.Modes_of_Operation_Display:
                    return "Modes of Operation Display";
                case ObjectLookUps.Touch_Probe_Function:
                    return "Touch Probe Function";
                case ObjectLookUps.Touch_Probe_Status:
                    return "Touch Probe Status";
                case ObjectLookUps.Additional_Position_Actual_Value:
                    return "Additional Position Actual Value";
                case ObjectLookUps.Max_Torque:
                    return "Max Torque";
                case ObjectLookUps.Max_Current:
                    return "Max Current";
                case ObjectLookUps.Profile_Velocity:
                    return "Profile Velocity";
                case ObjectLookUps.Profile_Acceleration:
                    return "Profile Acceleration";
                case ObjectLookUps.Profile_Deceleration:
                    return "Profile Deceleration";
                case ObjectLookUps.Following_Error_Actual_Value:
                    return "Following Error Actual Value";
                case ObjectLookUps.Touch_probe_1_positive_edge:
                    return "Touch probe 1 positive edge";
                case ObjectLookUps.Touch_probe_1_negative_edge:
                    return "Touch probe 1 negative edge";
                // The four custom names have no fixed object index. In PDO_LOOKUPS they carry
                // 65535, so the updaters find them by name.
                case ObjectLookUps.Custom_Input_1:
                    return "Custom Input 1";
                case ObjectLookUps.Custom_Input_2:
                    return "Custom Input 2";
                case ObjectLookUps.Custom_Output_1:
                    return "Custom Output 1";
                case ObjectLookUps.Custom_Output_2:
                    return "Custom Output 2";
                // A value without a case, such as a number cast to the enum, throws
                // NotSupportedException.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
