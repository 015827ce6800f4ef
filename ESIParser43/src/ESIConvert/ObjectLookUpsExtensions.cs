/*
 * Converts ObjectLookUps values in three ways with plain switch statements and no shared state:
 * GetName gives a display string, GetLookUp turns that string back into the value, and
 * GetSupportedEntry gives the matching KSSupportedEntry flag. GetName and GetSupportedEntry are
 * extension methods on the enum, while GetLookUp is an ordinary static method that takes a string.
 * All three switches list the same 30 members in the same order, so GetLookUp(x.GetName()) returns
 * x for each of them. A new enum member needs a case in all three switches, or GetName and
 * GetSupportedEntry throw for it and GetLookUp never produces it.
 */
using ESIParser;
using System;

namespace ESIConvert
{
    /// <summary>
    /// Maps between the object lookup enum, its display names and its supported-entry flags.
    /// </summary>
    public static class ObjectLookUpsExtensions
    {
        /// <summary>
        /// Throws NotSupportedException for any value without a case, so each new enum member needs
        /// a case here.
        /// </summary>
        public static string GetName(this ObjectLookUps value)
        {
            // Each display name is the enum identifier with its underscores turned into spaces and
            // its letter case kept, so Modes_of_Operation becomes "Modes of Operation" and
            // Touch_probe_1_positive_edge keeps its lowercase "probe".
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
                // These two names use a lowercase "probe", unlike "Touch Probe Function" and
                // "Touch Probe Status", so text written to match the other touch probe names does
                // not find them in GetLookUp.
                case ObjectLookUps.Touch_probe_1_positive_edge:
                    return "Touch probe 1 positive edge";
                case ObjectLookUps.Touch_probe_1_negative_edge:
                    return "Touch probe 1 negative edge";
                case ObjectLookUps.Custom_Input_1:
                    return "Custom Input 1";
                case ObjectLookUps.Custom_Input_2:
                    return "Custom Input 2";
                case ObjectLookUps.Custom_Output_1:
                    return "Custom Output 1";
                case ObjectLookUps.Custom_Output_2:
                    return "Custom Output 2";
                default:
                    // Any value cast into the enum that has no case above ends up here, for
                    // example an integer outside the named members, and the exception carries no
                    // message.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// This is the exact inverse of GetName, including letter case, so the strings in both
        /// methods must stay identical.
        /// </summary>
        public static ObjectLookUps? GetLookUp(string name)
        {
            // A C# string switch compares with ordinal, case-sensitive equality, so "control
            // word", or "Control Word" with a trailing space, does not match any case and falls
            // through to the default.
            switch (name)
            {
                case "Control Word":
                    return ObjectLookUps.Control_Word;
                case "Target Position":
                    return ObjectLookUps.Target_Position;
                case "Target Velocity":
                    return ObjectLookUps.Target_Velocity;
                case "Target Torque":
                    return ObjectLookUps.Target_Torque;
                case "Digital Outputs":
                    return ObjectLookUps.Digital_Outputs;
                case "Torque Offset":
                    return ObjectLookUps.Torque_Offset;
                case "Modes of Operation":
                    return ObjectLookUps.Modes_of_Operation;
                case "Homing Method":
                    return ObjectLookUps.Homing_Method;
                case "Status Word":
                    return ObjectLookUps.Status_Word;
                case "Position Actual Value":
                    return ObjectLookUps.Position_Actual_Value;
                case "Velocity Actual Value":
                    return ObjectLookUps.Velocity_Actual_Value;
                case "Torque Actual Value":
                    return ObjectLookUps.Torque_Actual_Value;
                case "Current Actual Value":
                    return ObjectLookUps.Current_Actual_Value;
                case "Digital Inputs":
                    return ObjectLookUps.Digital_Inputs;
                case "Modes of Operation Display":
                    return ObjectLookUps.Modes_of_Operation_Display;
                case "Touch Probe Function":
                    return ObjectLookUps.Touch_Probe_Function;
                case "Touch Probe Status":
                    return ObjectLookUps.Touch_Probe_Status;
                case "Additional Position Actual Value":
                    return ObjectLookUps.Additional_Position_Actual_Value;
                case "Max Torque":
                    return ObjectLookUps.Max_Torque;
                case "Max Current":
                    return ObjectLookUps.Max_Current;
                case "Profile Velocity":
                    return ObjectLookUps.Profile_Velocity;
                case "Profile Acceleration":
                    return ObjectLookUps.Profile_Acceleration;
                case "Profile Deceleration":
                    return ObjectLookUps.Profile_Deceleration;
                case "Following Error Actual Value":
                    return ObjectLookUps.Following_Error_Actual_Value;
                // Only the lowercase "probe" spelling that GetName produces matches here; "Touch
                // Probe 1 positive edge" returns null.
                case "Touch probe 1 positive edge":
                    return ObjectLookUps.Touch_probe_1_positive_edge;
                case "Touch probe 1 negative edge":
                    return ObjectLookUps.Touch_probe_1_negative_edge;
                case "Custom Input 1":
                    return ObjectLookUps.Custom_Input_1;
                case "Custom Input 2":
                    return ObjectLookUps.Custom_Input_2;
                case "Custom Output 1":
                    return ObjectLookUps.Custom_Output_1;
                case "Custom Output 2":
                    return ObjectLookUps.Custom_Output_2;
                default:
                    // Unknown or null names return null instead of throwing, unlike the other two
                    // mappings.
                    return null;
            }
        }

        /// <summary>
        /// Output objects map to the O_ flags and input objects to the I_ flags;
        /// Touch_Probe_Function is an output and Touch_Probe_Status is an input.
        /// </summary>
        public static KSSupportedEntry GetSupportedEntry(this ObjectLookUps value)
        {
            // The flag names do not follow the display names, so each pairing has to be read from
            // its own case; for example, Digital_Outputs gives O_DriveDigitalOutputs and
            // Modes_of_Operation gives O_Mop.
            switch (value)
            {
                case ObjectLookUps.Control_Word:
                    return KSSupportedEntry.O_ControlWord;

                case ObjectLookUps.Target_Position:
                    return KSSupportedEntry.O_TargetPosition;

                case ObjectLookUps.Target_Velocity:
                    return KSSupportedEntry.O_TargetVelocity;

                case ObjectLookUps.Target_Torque:
                    return KSSupportedEntry.O_TargetTorque;

                case ObjectLookUps.Digital_Outputs:
                    return KSSupportedEntry.O_DriveDigitalOutputs;

                case ObjectLookUps.Torque_Offset:
                    return KSSupportedEntry.O_TorqueOffset;

                case ObjectLookUps.Modes_of_Operation:
                    return KSSupportedEntry.O_Mop;

                case ObjectLookUps.Homing_Method:
                    return KSSupportedEntry.O_HomingMethod;

                // Status_Word begins the input cases, and the Actual_Value members that follow
                // swap their word order, so Position_Actual_Value gives I_ActualPosition.
                case ObjectLookUps.Status_Word:
                    return KSSupportedEntry.I_StatusWord;

                case ObjectLookUps.Position_Actual_Value:
                    return KSSupportedEntry.I_ActualPosition;

                case ObjectLookUps.Velocity_Actual_Value:
                    return KSSupportedEntry.I_ActualVelocity;

                case ObjectLookUps.Torque_Actual_Value:
                    return KSSupportedEntry.I_ActualTorque;

                case ObjectLookUps.Current_Actual_Value:
                    return KSSupportedEntry.I_ActualCurrent;

                case ObjectLookUps.Digital_Inputs:
                    return KSSupportedEntry.I_DriveDigitalInputs;

                case ObjectLookUps.Modes_of_Operation_Display:
                    return KSSupportedEntry.I_MopDisplay;

                case ObjectLookUps.Touch_Probe_Function:
                    return KSSupportedEntry.O_TouchProbe;

                case ObjectLookUps.Touch_Probe_Status:
                    return KSSupportedEntry.I_TouchProbe;

                case ObjectLookUps.Additional_Position_Actual_Value:
                    // The additional position value is reported as the second encoder.
                    return KSSupportedEntry.I_SecondEncode;

                // The maximum and profile values after the touch probe cases are outputs again, so
                // the case order does not group inputs and outputs.
                case ObjectLookUps.Max_Torque:
                    return KSSupportedEntry.O_MaxTorque;

                case ObjectLookUps.Max_Current:
                    return KSSupportedEntry.O_MaxCurrent;

                case ObjectLookUps.Profile_Velocity:
                    return KSSupportedEntry.O_ProfileVelocity;

                case ObjectLookUps.Profile_Acceleration:
                    return KSSupportedEntry.O_ProfileAcceleration;

                case ObjectLookUps.Profile_Deceleration:
                    return KSSupportedEntry.O_ProfileDeceleration;

                // Following_Error_Actual_Value does not follow the I_Actual pattern of the earlier
                // actual values and gives I_FollowingError.
                case ObjectLookUps.Following_Error_Actual_Value:
                    return KSSupportedEntry.I_FollowingError;

                // Only the edges of probe 1 have cases, and both of them are inputs.
                case ObjectLookUps.Touch_probe_1_positive_edge:
                    return KSSupportedEntry.I_ProbePositiveEdge;

                case ObjectLookUps.Touch_probe_1_negative_edge:
                    return KSSupportedEntry.I_ProbeNegativeEdge;

                // The custom cases keep their number and their direction, so Custom_Input_2 gives
                // I_CustomInput2 and Custom_Output_1 gives O_CustomOutput1.
                case ObjectLookUps.Custom_Input_1:
                    return KSSupportedEntry.I_CustomInput1;

                case ObjectLookUps.Custom_Input_2:
                    return KSSupportedEntry.I_CustomInput2;

                case ObjectLookUps.Custom_Output_1:
                    return KSSupportedEntry.O_CustomOutput1;

                case ObjectLookUps.Custom_Output_2:
                    return KSSupportedEntry.O_CustomOutput2;

                default:
                    // Like GetName, this throws for any value without a case, so an enum member
                    // that is missing here fails only when its flag is first asked for.
                    throw new NotSupportedException();
            }
        }
    }
}
