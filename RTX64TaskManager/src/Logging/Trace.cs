/*
 * Times and logs a block of code. The constructor records the start time and writes a LogEnter
 * entry naming the calling method and its parameters, and Dispose writes the elapsed milliseconds;
 * both entries go through Log.WriteInternal at Trace severity. Used in a using block, Dispose runs
 * when the block ends, while the finalizer path writes nothing.
 */
using System;
using System.Runtime.CompilerServices;

namespace Logging
{
    public class Trace : IDisposable
    {
        /// <summary>
        /// Frame 3 resolves to the method that constructed or disposed this object, both in
        /// CreateTraceString and for the {method} token.
        /// </summary>
        const int FrameNumber = 3;
        bool _disposed;

        DateTime TimeStart { get; set; }

        DateTime TimeEnd { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Trace()
        {
            try
            {
                TimeStart = DateTime.Now;
                Log.Instance.WriteInternal(Utilities.CreateTraceString(true, FrameNumber), FrameNumber, "Trace LogEnter", Log.Severity.Trace);
            }
            catch (Exception)
            {
                // A failure while tracing disables logging instead of breaking the traced code.
                Log.Instance.Enabled = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Trace(params object[] parameters)
        {
            try
            {
                TimeStart = DateTime.Now;
                Log.Instance.WriteInternal(Utilities.CreateTraceString(true, FrameNumber, parameters), FrameNumber, "Trace LogEnter", Log.Severity.Trace);
            }
            catch (Exception)
            {
                Log.Instance.Enabled = false;
            }
        }

        ~Trace()
        {
            Dispose(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            try
            {
                TimeEnd = DateTime.Now;
                var elapsedTime = TimeEnd - TimeStart;
                Log.Instance.WriteInternal($"LogExit ElapedTime {elapsedTime.TotalMilliseconds} milliseconds", FrameNumber, "Trace LogExit", Log.Severity.Trace);
            }
            catch
            {
                TimeEnd = DateTime.Now;
            }

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }
    }
}
