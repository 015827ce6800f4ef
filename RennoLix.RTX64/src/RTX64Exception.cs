using System;
using System.ComponentModel;
using System.Text;
using RennoLix.RTX64.Config;

namespace RennoLix.RTX64
{
    /// <summary>
    /// Base of the library's exceptions; also maps the subsystem's own error codes to their text.
    /// </summary>
    public class RTX64Exception : Exception
    {
        public RTX64Exception()
        {
        }

        public RTX64Exception(string message)
            : base(message)
        {
        }

        public RTX64Exception(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// True when the code is one of the subsystem's own codes (0x20000001 onwards) that has a message.
        /// </summary>
        public static bool IsCustomError(int errorCode)
        {
            return GetCustomErrorMessage(errorCode) != null;
        }

        /// <summary>
        /// The message of one of the subsystem's own codes, or null for any other code.
        /// </summary>
        public static string GetCustomErrorMessage(int errorCode)
        {
            string message;
            return Config.RTX64ErrorCodes.ErrorCodeDict.TryGetValue((RTX64ErrorCode)errorCode, out message) ? message : null;
        }

        /// <summary>
        /// One paragraph per exception of the InnerException chain, outermost first; a subsystem code
        /// is shown by its message.
        /// </summary>
        public static string GetExtendedExceptionMessage(Exception exception)
        {
            var details = new StringBuilder();
            for (; exception != null; exception = exception.InnerException)
            {
                var win32 = exception as Win32Exception;
                details.AppendLine(win32 != null && IsCustomError(win32.NativeErrorCode) ? GetCustomErrorMessage(win32.NativeErrorCode) : exception.Message);
                details.AppendLine();
            }
            return details.ToString();
        }
    }
}
