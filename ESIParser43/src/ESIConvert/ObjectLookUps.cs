/*
 * Names drive objects in the same order as ESI42.ObjectLookUps, so a value cast between the two
 * enums keeps its meaning. Members take implicit values from zero, Control_Word being 0.
 */
namespace ESIConvert
{
    public enum ObjectLookUps
    {
        Control_Word,
        Target_Position,
        Target_Velocity,
        Target_Torque,
        Digital_Outputs,
        Torque_Offset,
        Modes_of_Operation,
        Homing_Method,

        /// <summary>
        /// Status_Word starts this group at value 8, running to Following_Error_Actual_Value at 23;
        /// Custom_Output_2 ends the enum at 29.
        /// </summary>
        Status_Word,
        Position_Actual_Value,
        Velocity_Actual_Value,
        Torque_Actual_Value,
        Current_Actual_Value,
        Digital_Inputs,
        Modes_of_Operation_Display,
        Touch_Probe_Function,
        Touch_Probe_Status,
        Additional_Position_Actual_Value,
        Max_Torque,
        Max_Current,
        Profile_Velocity,
        Profile_Acceleration,
        Profile_Deceleration,
        Following_Error_Actual_Value,

        Touch_probe_1_positive_edge,
        Touch_probe_1_negative_edge,

        Custom_Input_1,
        Custom_Input_2,

        Custom_Output_1,
        Custom_Output_2,
    }
}
