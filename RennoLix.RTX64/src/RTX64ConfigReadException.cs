using System;

namespace RennoLix.RTX64
{
    /// <summary>
    /// Exception class used to expose exceptions happening while working with system (RTSS) configuration files.
    /// </summary>
    public class RTX64ConfigReadException : RTX64Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message associated with this exception.</param>
        public RTX64ConfigReadException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message associated with this exception.</param>
        /// <param name="innerExeption">The inner exception associated with this exception.</param>
        public RTX64ConfigReadException(string message, Exception innerExeption)
            : base(message, innerExeption)
        {

        }
    }
}
