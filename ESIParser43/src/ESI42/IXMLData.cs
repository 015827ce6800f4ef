namespace ESI42
{
    public interface IXMLData
    {
        string XmlData { get; set; }
    }

    /// <summary>
    /// This enum repeats the member order of the converter's own ObjectLookUps, so any code that
    /// casts between the two relies on that order.
    /// </summary>
    public enum ObjectLookUps
    {
        /// <summary>
        /// Output objects come first, from Control_Word to Homing_Method, with values zero to
        /// seven.
        /// </summary>
        Control_Word,                       // Управляющие байты
        Target_Position,                    // Требуемые положения
        Target_Velocity,                    // Заданная скорость
        Target_Torque,                      // Заданный вращательный момент
        Digital_Outputs,                    // Цифровые выходы
        Torque_Offset,                      // Смещение вращательного момента
        Modes_of_Operation,                 // Режимы работы
        Homing_Method,                      // Метод настройки "ноля"

        /// <summary>
        /// Input and profile objects start at eight with Status_Word.
        /// </summary>
        Status_Word,                        // Слова состояния
        Position_Actual_Value,              // Текущее положения
        Velocity_Actual_Value,              // Текущая скорость
        Torque_Actual_Value,                // Вращающий момент
        Current_Actual_Value,               // Электрический ток
        Digital_Inputs,                     // Цифровые входы
        Modes_of_Operation_Display,         // Режимы работы, фикс. значения
        Touch_Probe_Function,               // Щуп, измерительный датчик  
        Touch_Probe_Status,                 // Состояние щупа
        Additional_Position_Actual_Value,   // Дополнительное значение положения
        Max_Torque,                         // Максимальный вращательный момент
        Max_Current,                        // Максимальный электрический ток
        Profile_Velocity,                   // Скорость в установл. режиме
        Profile_Acceleration,               // Ускорение в уст. режиме
        Profile_Deceleration,               // Замедление в уст. режиме
        Following_Error_Actual_Value,       // Ошибка

        /// <summary>
        /// http://www.softing.com/home/en/industrial-automation/products/canopen/device-configuration-tools/object-factory-online/object-dictionary/manufacturer-specific-profile-area/touch-probe-1-positive-edge-p.html
        /// </summary>
        Touch_probe_1_positive_edge,        // Положительное значение измерительного датчика (щупа)
        /// <summary>
        /// http://www.softing.com/home/en/industrial-automation/products/canopen/device-configuration-tools/object-factory-online/object-dictionary/manufacturer-specific-profile-area/touch-probe-1-negative-edge-p.html
        /// </summary>
        Touch_probe_1_negative_edge,        // Отрицательное значение измерительного датчика (щупа)

        /// <summary>
        /// http://www.softing.com/home/en/industrial-automation/products/canopen/device-configuration-tools/object-factory-online/object-dictionary/manufacturer-specific-profile-area/custom-input-1-p.html
        /// </summary>
        Custom_Input_1,                     // Пользовательский входной регистр номер 1
        /// <summary>
        /// http://www.softing.com/home/en/industrial-automation/products/canopen/device-configuration-tools/object-factory-online/object-dictionary/manufacturer-specific-profile-area/custom-input-2-p.html
        /// </summary>
        Custom_Input_2,                     // Пользовательский входной регистр номер 2

        /// <summary>
        /// http://www.softing.com/home/en/industrial-automation/products/canopen/device-configuration-tools/object-factory-online/object-dictionary/manufacturer-specific-profile-area/custom-output-1-p.html
        /// </summary>
        Custom_Output_1,                    // Пользовательский выходной регистр номер 1
        /// <summary>
        /// http://www.softing.com/home/en/industrial-automation/products/canopen/device-configuration-tools/object-factory-online/object-dictionary/manufacturer-specific-profile-area/custom-output-2-p.html
        /// </summary>
        Custom_Output_2,                    // Пользовательский выходной регистр номер 2

    }
}
