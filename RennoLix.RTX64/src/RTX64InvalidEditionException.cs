using System;
using System.Security;

namespace RennoLix.RTX64
{
    /// <summary>
    /// Exception to expose an error caused by an invalid edition.
    /// </summary>
    public class RTX64InvalidEditionException : RTX64Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public RTX64InvalidEditionException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerExeption">The inner exception that is generating this exception.</param>
        public RTX64InvalidEditionException(string message, Exception innerExeption)
            : base(message, innerExeption)
        {

        }
    }
}
