using RennoLix.KINGSTAR.API;

namespace KsTuning
{
    /// <summary>
    /// SimpleControlMode have more abstract concept. This class is the Extensions for SimpleControlModeHelper
    /// </summary>
    public static class SimpleControlModeHelper
    {
        /// <summary>
        /// Convert ControlMode to a more abstract concept, SimpleControlMode
        /// </summary>
        /// <example>
        /// ControlMode.Csp -> SimpleControlMode.Position
        /// </example>
        public static SimpleControlMode ToSimpleControlMode(this ControlMode mode)
        {
            // Csp and PP map to Position; every mode not listed in one of the three groups reaches
            // the exception at the end.
            if(mode == ControlMode.Csp || mode == ControlMode.PP)
            {
                return SimpleControlMode.Position;
            }
            else if(mode == ControlMode.Csv || mode == ControlMode.Pv || mode == ControlMode.Synchronization)
            {
                return SimpleControlMode.Velocity;
            }
            else if(mode == ControlMode.Cst || mode == ControlMode.Hm || mode == ControlMode.Tq)
            {
                return SimpleControlMode.Torque;
            }
            else
            {
                // There is no fallback mode: an unmapped ControlMode throws, so a newly added mode
                // must be placed in one of the groups above.
                throw new System.Exception("ToSimpleControlMode failed");
            }
        }
    }


}
