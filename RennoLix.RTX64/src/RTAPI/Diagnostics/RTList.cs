using System.Collections.Generic;
using System;

namespace RennoLix.RTX64.RTAPI.Diagnostics
{
    /// <summary>
    /// Items stay usable through the List&lt;T&gt; base until disposal.
    /// </summary>
    public class RTList<T> : List<T>, IDisposable
    {
        bool _mDispose;

        /// <summary>
        /// Disposes of the list, clearing its contents.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        /// Dispose of object.
        /// </summary>
        /// <param name="disposing"></param>
        void Dispose(bool disposing)
        {
            // Any call after the first returns here, so the contents are cleared at most once.
            if (_mDispose)
            {
                return;
            }
            if (disposing)
            {
                Clear();
            }

            _mDispose = true;
        }


        /// <summary>
        /// Finalize by GC
        /// </summary>
        ~RTList()
        {
            // The finalizer passes true as well, so Clear runs even during finalization.
            Dispose(true);
        }
    }
}
