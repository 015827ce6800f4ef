using System;
using System.ComponentModel;

namespace RennoLix.RTX64
{
    /// <summary>
    /// A failed call into the subsystem, carrying its Win32 or subsystem error code.
    /// </summary>
    public class RTX64Win32Exception : Win32Exception, IDisposable
    {
        public RTX64Win32Exception(string message, int errorCode)
            : base(errorCode, message)
        {
        }

        /// <summary>
        /// The error code the subsystem returned (the same as NativeErrorCode).
        /// </summary>
        public override int ErrorCode => NativeErrorCode;

        public void Dispose()
        {
        }
    }
}
