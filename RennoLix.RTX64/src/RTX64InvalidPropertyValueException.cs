using System;
using System.Security;

namespace RennoLix.RTX64
{
    /// <summary>
    /// Exception to expose an error happening on trying to access an object property value.
    /// </summary>
    public class RTX64InvalidPropertyValueException : RTX64Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public RTX64InvalidPropertyValueException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerExeption">The inner exception that is generating this exception.</param>
        public RTX64InvalidPropertyValueException(string message, Exception innerExeption)
            : base(message, innerExeption)
        {

        }
    }
}
