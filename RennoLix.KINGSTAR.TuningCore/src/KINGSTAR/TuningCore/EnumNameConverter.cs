using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Converts between the project file's data type enums and the device model's, which name the
    /// same members.
    /// </summary>
    internal static class EnumNameConverter
    {
        public static TTo ByName<TTo>(this Enum value) where TTo : struct
        {
            return (TTo)Enum.Parse(typeof(TTo), value.ToString());
        }
    }
}
