using System;

namespace RennoLix.RTX64
{
    /// <summary>
    /// Thrown where the subsystem has not been configured yet (no processors set aside for it).
    /// </summary>
    public class RTX64NotConfiguredException : RTX64Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message associated with this exception.</param>
        public RTX64NotConfiguredException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message associated with this exception.</param>
        /// <param name="innerExeption">The inner exception associated with this exception.</param>
        public RTX64NotConfiguredException(string message, Exception innerExeption)
            : base(message, innerExeption)
        {

        }
    }
}
