using System;
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    /// <summary>
    /// Monitor Event Data IST Handler
    /// </summary>
    public class MonitorEventIstHandler : MonitorEvent
    {
        /// <summary>
        /// Handler Function Address
        /// </summary>
        public UInt64 HandlerFunctionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Context
        /// </summary>
        public UInt64 Context
        {
            get;
            internal set;
        }

        /// <summary>
        /// Thread ID
        /// </summary>
        public UInt32 ThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Vector
        /// </summary>
        public UInt32 Vector
        {
            get;
            internal set;
        }

        /// <summary>
        /// Mask
        /// </summary>
        public UInt32 Mask
        {
            get;
            internal set;
        }

        /// <summary>
        /// Shared
        /// </summary>
        public Boolean Shared
        {
            get;
            internal set;
        }

        /// <summary>
        /// MSI-X Table Address
        /// </summary>
        public UInt64 MsixTableAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Affined Processor Number
        /// </summary>
        public UInt32 AffinedProcessorNumber
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventIstHandler()
            : base()
        {
            // These values match the type defaults. The origin constructor does not set them and
            // relies on those defaults.
            HandlerFunctionAddress = 0;
            Context = 0;
            ThreadID = 0;
            Vector = 0;
            Mask = 0;
            Shared = false;
            MsixTableAddress = 0;
            AffinedProcessorNumber = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventIstHandler(MonitorEvent origin)
            : base(origin)
        {
        }


        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // All eight fields go on one indented line after the base text. Addresses go through
            // FormatHexAddress, and the vector, mask and processor number are printed in decimal.
            stringBuilder.AppendFormat("  Function Address: {0}, Context: {1}, TID: {2}, Vector: {3}, Mask: {4}, Shared: {5}, MSI-X Table Address: {6}, Processor: {7}",
                MonitorEvent.FormatHexAddress(HandlerFunctionAddress),
                MonitorEvent.FormatHexAddress(Context),
                ThreadID,
                Vector,
                Mask,
                Shared,
                MonitorEvent.FormatHexAddress(MsixTableAddress),
                AffinedProcessorNumber
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Critical Section Enter
    /// </summary>
    public class MonitorEventCriticalSectionEnter : MonitorEvent
    {
        /// <summary>
        /// Critical Section Address
        /// </summary>
        public UInt64 CriticalSectionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Mutex Handler
        /// </summary>
        public UInt64 MutexHandle
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventCriticalSectionEnter()
            : base()
        {
            // Only the address is set here. MutexHandle keeps its default of zero.
            CriticalSectionAddress = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventCriticalSectionEnter(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The address and mutex parts are appended with no separator between them, so both
            // appear on the same line.
            stringBuilder.AppendFormat("  Critical Section: {0}",
                MonitorEvent.FormatHexAddress(CriticalSectionAddress)
                );

            stringBuilder.AppendFormat("  Critical Section Mutex: {0}",
                MonitorEvent.FormatHexAddress(MutexHandle)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Critical Section Init
    /// </summary>
    public class MonitorEventCriticalSectionInit : MonitorEvent
    {
        /// <summary>
        /// Critical Section Address
        /// </summary>
        public UInt64 CriticalSectionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Mutex Handler
        /// </summary>
        public UInt64 MutexHandle
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventCriticalSectionInit()
            : base()
        {
            // MutexHandle is not assigned and stays at its default of zero until it is set.
            CriticalSectionAddress = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventCriticalSectionInit(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Critical Section: {0}",
                MonitorEvent.FormatHexAddress(CriticalSectionAddress)
                );
            stringBuilder.AppendFormat("  Critical Section Mutex: {0}",
                MonitorEvent.FormatHexAddress(MutexHandle)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Critical Section Leave
    /// </summary>
    public class MonitorEventCriticalSectionLeave : MonitorEvent
    {
        /// <summary>
        /// Critical Section Address
        /// </summary>
        public UInt64 CriticalSectionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Mutex Handler
        /// </summary>
        public UInt64 MutexHandle
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventCriticalSectionLeave()
            : base()
        {
            // MutexHandle is not assigned and stays at its default of zero until it is set.
            CriticalSectionAddress = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventCriticalSectionLeave(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Critical Section: {0}",
                MonitorEvent.FormatHexAddress(CriticalSectionAddress)
                );
            stringBuilder.AppendFormat("  Critical Section Mutex: {0}",
                MonitorEvent.FormatHexAddress(MutexHandle)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Critical Section Delete
    /// </summary>
    public class MonitorEventCriticalSectionDelete : MonitorEvent
    {
        /// <summary>
        /// Critical Section Address
        /// </summary>
        public UInt64 CriticalSectionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Mutex Handle
        /// </summary>
        public UInt64 MutexHandle
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventCriticalSectionDelete()
            : base()
        {
            // MutexHandle is not assigned and stays at its default of zero until it is set.
            CriticalSectionAddress = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventCriticalSectionDelete(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Critical Section: {0}",
                MonitorEvent.FormatHexAddress(CriticalSectionAddress)
                );
            stringBuilder.AppendFormat("  Critical Section Mutex: {0}",
                MonitorEvent.FormatHexAddress(MutexHandle)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Fast Semaphore Init
    /// </summary>
    public class MonitorEventFastSemaphoreInit : MonitorEvent
    {
        /// <summary>
        /// Fast Semaphore Address
        /// </summary>
        public UInt64 FastSemaphoreAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventFastSemaphoreInit()
            : base()
        {
            FastSemaphoreAddress = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventFastSemaphoreInit(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Fast Semaphore: {0}",
                MonitorEvent.FormatHexAddress(FastSemaphoreAddress)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Fast Semaphore Acquire
    /// </summary>
    public class MonitorEventFastSemaphoreAcquire : MonitorEvent
    {
        /// <summary>
        /// Fast Semaphore Address
        /// </summary>
        public UInt64 FastSemaphoreAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventFastSemaphoreAcquire()
            : base()
        {
            FastSemaphoreAddress = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventFastSemaphoreAcquire(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Fast Semaphore: {0}",
                MonitorEvent.FormatHexAddress(FastSemaphoreAddress)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Fast Semaphore Release
    /// </summary>
    public class MonitorEventFastSemaphoreRelease : MonitorEvent
    {
        /// <summary>
        /// Fast Semaphore Address
        /// </summary>
        public UInt64 FastSemaphoreAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Count
        /// </summary>
        public UInt32 Count
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventFastSemaphoreRelease()
            : base()
        {
            FastSemaphoreAddress = 0;
            Count = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventFastSemaphoreRelease(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The count is printed in decimal next to the semaphore address.
            stringBuilder.AppendFormat("  Fast Semaphore: {0}, Count: {1}",
                MonitorEvent.FormatHexAddress(FastSemaphoreAddress),
                Count
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Fast Semaphore Release All
    /// </summary>
    public class MonitorEventFastSemaphoreReleaseAll : MonitorEvent
    {
        /// <summary>
        /// Fast Semaphore Address
        /// </summary>
        public UInt64 FastSemaphoreAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventFastSemaphoreReleaseAll()
            : base()
        {
            FastSemaphoreAddress = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventFastSemaphoreReleaseAll(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Fast Semaphore: {0}",
                MonitorEvent.FormatHexAddress(FastSemaphoreAddress)
                );

            return stringBuilder.ToString();
        }
    }

}
