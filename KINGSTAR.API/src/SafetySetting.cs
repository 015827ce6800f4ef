/*
 * Settings for a safety device: its SafetyType, a controller index, a SafetyDataFirst flag, and
 * safety and standard input and output lengths.
 */
namespace RennoLix.KINGSTAR
{
    public class SafetySetting : ModuleConfiguration
    {
        public SafetyType Type { get; set; }

        public int ControllerIndex { get; set; }

        public bool SafetyDataFirst { get; set; }

        public int SafetyInputLength { get; set; }

        public int SafetyOutputLength { get; set; }

        public int StandardInputLength { get; set; }

        public int StandardOutputLength { get; set; }
    }
}
