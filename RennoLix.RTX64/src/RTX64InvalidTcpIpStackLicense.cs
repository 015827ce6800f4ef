using System;

namespace RennoLix.RTX64
{
    /// <summary>
    /// Class to expose an exception for an invalid TCP/IP stack license.
    /// </summary>
    public class RTX64InvalidTcpIpStackLicense : RTX64Exception
    {
        /// <summary>
        /// Substituted for a null or empty message by every constructor, so the base message is
        /// never empty.
        /// </summary>
        private const string DefaultExceptionString = "Argument Exception";

        /// <summary>
        /// Message for this exception.
        /// </summary>
        public override string Message
        {
            get
            {
                // With no parameter name the message is the base message alone, e.g. "Argument
                // Exception".
                if (String.IsNullOrEmpty(this.ParamName))
                {
                    return base.Message;
                }
                else
                {
                    // Example: message "Expired" with ParamName "stack" gives "Expired: Invalid
                    // Parameter: stack".
                    return String.Format("{0}: Invalid Parameter: {1}", base.Message, this.ParamName);
                }

            }
        }

        /// <summary>
        /// The argument name associated with this exception.
        /// </summary>
        public virtual string ParamName
        {
            get;
            private set;
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        /// <param name="message">Message associated with this exception.</param>
        public RTX64InvalidTcpIpStackLicense(string message)
            : base(String.IsNullOrEmpty(message) ? DefaultExceptionString : message)
        {
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        /// <param name="message">Message associated with this exception.</param>
        /// <param name="innerException">The inner exception associated with this exception.</param>
        public RTX64InvalidTcpIpStackLicense(string message, Exception innerException)
            : base(String.IsNullOrEmpty(message) ? DefaultExceptionString : message, innerException)
        {
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        /// <param name="message">Message associated with this exception.</param>
        /// <param name="paramName">Parameter name associated with this exception.</param>
        public RTX64InvalidTcpIpStackLicense(string message, string paramName) :
            base(String.IsNullOrEmpty(message) ? DefaultExceptionString : message)
        {
            // Only the paramName constructors set this; the others leave it null, so Message adds
            // no suffix.
            this.ParamName = paramName;
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        /// <param name="message">Message associated with this exception.</param>
        /// <param name="paramName">Parameter name associated with this exception.</param>
        /// <param name="innerException">The inner exception associated with this exception.</param>
        public RTX64InvalidTcpIpStackLicense(string message, string paramName, Exception innerException)
            : base(String.IsNullOrEmpty(message) ? DefaultExceptionString : message, innerException)
        {
            this.ParamName = paramName;
        }
    }
}
