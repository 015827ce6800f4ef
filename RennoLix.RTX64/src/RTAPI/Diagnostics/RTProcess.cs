using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTFW;
using Subsystem = RennoLix.RTX64.Control.Subsystem;

namespace RennoLix.RTX64.RTAPI.Diagnostics
{
    /// <summary>
    /// part of MSpace calls
    /// </summary>
    public class RTProcess : IDisposable, IDiagnosticsRtProcess
    {
        /// <summary>
        /// StartParameters enums
        /// </summary>
        public enum StartParameters
        {
            FileName = 0,
            Arguments,
            NoWaitThread,
            IdealProcessor,
            ProcessAffinityMask,
            ExternalMSpaceInitialSize,
            ExternalMSpaceExpandSize,
            AllocateExtMSpaceAtStartup
        }

        /// <summary>
        /// UseLocalMemory is marshalled as a 4-byte BOOL here but as a single byte in the EX
        /// record, so the two layouts differ. The record size also depends on padding before the
        /// 8-byte mask.
        /// </summary>
        public struct RTPROCESS_INFORMATION
        {
            [MarshalAs(UnmanagedType.U4)]
            public uint ProcessId;

            [MarshalAs(UnmanagedType.U8)]
            public UInt64 ProcessorAffinityMask;

            [MarshalAs(UnmanagedType.U4)]
            public uint AffinedProcessorNumber;

            [MarshalAs(UnmanagedType.Bool)]
            public bool UseLocalMemory;
        }

        public struct RTPROCESS_INFORMATIONEX
        {
            [MarshalAs(UnmanagedType.U4)]
            public uint ProcessId;

            [MarshalAs(UnmanagedType.U8)]
            public UInt64 ProcessorAffinityMask;

            [MarshalAs(UnmanagedType.U4)]
            public uint AffinedProcessorNumber;

            [MarshalAs(UnmanagedType.U1)]
            public bool UseLocalMemory;

            [MarshalAs(UnmanagedType.U4)]
            public uint ProcessFlags;
        }

       #region Proc Thread Attributes

		/// <summary>
		/// RtlProcThreadAttributeNum enums
		/// </summary>
		internal enum RtProcThreadAttributeNum : uint
		{
			RtProcThreadAttributeUseLocalMemory = 0x1008,
			RtProcThreadAttributeIdealProcessor = 0x1009,
			RtProcThreadAttributeProcessAffinity = 0x100A,
			RtProcThreadAttributeLocalPoolInitialSize = 0x100B,
			RtProcThreadAttributeLocalPoolExpandSize = 0x100C,
			RtProcThreadAttributeAllocExternalMspaceAtProcessStart = 0x100D,
			RtProcThreadAttributeMax = 0x100E
		};

		private const uint AttributeStart = (uint)RtProcThreadAttributeNum.RtProcThreadAttributeUseLocalMemory;
		private const UInt64 ProcThreadAttributeNumber = 0xFFFF;
		private const UInt64 ProcThreadAttributeThread = 0x10000;
		private const UInt64 ProcThreadAttributeInput = 0x20000;
		private const UInt64 ProcThreadAttributeAdditive = 0x40000;

		// A process thread attribute consists of a thread number and flags to indicate whether or not it's
		// Additive, Input, or Thread.
		private static nuint ProcThreadAttributeValue(RtProcThreadAttributeNum number, bool thread, bool input, bool additive)
		{
			if (UIntPtr.Size == 8)
			{
				// The attribute number keeps only its low 16 bits, and the thread, input and
				// additive flags sit in bits 16, 17 and 18. For example, 0x100B with input set
				// gives 0x100B | 0x20000 = 0x2100B.
				return (UIntPtr)((Convert.ToUInt64(number) & RTProcess.ProcThreadAttributeNumber) |
					(thread ? RTProcess.ProcThreadAttributeThread : 0) |
					(input ? RTProcess.ProcThreadAttributeInput : 0) |
					(additive ? RTProcess.ProcThreadAttributeAdditive : 0));
			}
			else
			{
				// The largest possible value is 0x7FFFF, so the result fits in a 32-bit UIntPtr.
				// The OR is done in UInt64 because the mask constants are UInt64.
				return (UIntPtr)((Convert.ToUInt32(number) & RTProcess.ProcThreadAttributeNumber) |
					(thread ? RTProcess.ProcThreadAttributeThread : 0) |
					(input ? RTProcess.ProcThreadAttributeInput : 0) |
					(additive ? RTProcess.ProcThreadAttributeAdditive : 0));
			}
		}

		/// <summary>
		/// All flags are clear, so each of these values equals its raw enum number. For example,
		/// process affinity is 0x100A.
		/// </summary>
		private static readonly nuint RtProcThreadAttributeIdealProcessor = ProcThreadAttributeValue(RtProcThreadAttributeNum.RtProcThreadAttributeIdealProcessor, false, false, false);
		private static readonly nuint RtProcThreadAttributeProcessAffinity = ProcThreadAttributeValue(RtProcThreadAttributeNum.RtProcThreadAttributeProcessAffinity, false, false, false);
		private static readonly nuint RtProcThreadAttributeCommitSize = ProcThreadAttributeValue(RtProcThreadAttributeNum.RtProcThreadAttributeLocalPoolInitialSize, false, false, false);
		private static readonly nuint RtProcThreadAttributeExpandSize = ProcThreadAttributeValue(RtProcThreadAttributeNum.RtProcThreadAttributeLocalPoolExpandSize, false, false, false);
		private static readonly nuint RtProcThreadAttributeExpandMspaceAtProcessStart = ProcThreadAttributeValue(RtProcThreadAttributeNum.RtProcThreadAttributeAllocExternalMspaceAtProcessStart, false, false, false);

		#endregion

		// Upper bound for real-time process IDs
		private const int MaxRtkProcessID = 1000; 

		/// <summary>
		/// Gets the time that the associated real-time process started.
		/// </summary>
		public DateTime StartTime { get; private set; }      

        /// <summary>
        /// Gets the time that the associated real-time process exited.
        /// </summary>
        public DateTime ExitTime { get; private set; }

        private ProcessStartInfo _mStartInfo;

        private bool _mDisposed;

        internal PROCESS_INFORMATION _mProcInfo;

        private object _disposelock = new object();
        private IntPtr _hTerminateWaitForExitEvent = IntPtr.Zero;

        private UInt64 _processAffinityMask;
        private UInt32 _idealProcessor;

        /// <summary>
        /// Volatile because the waiter thread writes this field while other threads read it.
        /// </summary>
        private volatile bool _HasExited;
        private Thread _exitCodeThreadHandle;

        /// <summary>
        /// Gets a value indicating whether the associated process has been terminated.
        /// </summary>
        public bool HasExited
        {
            get { return _HasExited; }
            private set { _HasExited = value; }
        }

        /// <summary>
        /// Gets the value that the associated process specified when it terminated.
        /// </summary>
        public int ExitCode { get; private set; }

        /// <summary>
        /// Indicates whether this instance of RTProcess is associated with a real-time process.
        /// </summary>
        public bool IsRtkProcess { get; private set; }

        /// <summary>
        /// Gets the name of the process
        /// </summary>
        public string ProcessName
        {
            get
            {
                if (IsRtkProcess)
                {
                    // RTK entries have no StartInfo, so their name is built from the ID.
                    return String.Format("Windows driver linked to RTK {0}", this.Id);
                }
                else
                {
                    return _mStartInfo.FileName;
                }
            }
        }

        /// <summary>
        /// Get or sets the processors where the first thread of a new process will run.
        /// </summary>
        public UInt64 ProcessAffinityMask
        {
            private set
            {
                _processAffinityMask = value;
            }
            get
            {
                // While a handle is open and the process is running, the live mask is returned. If
                // the query fails, or once the handle is gone, the last stored value is returned.
                if ((this._mProcInfo.hProcess != IntPtr.Zero) && !this.HasExited)
                {
                    UInt64 processAffinityMask;
                    UInt64 systemAffinityMask;
                    bool ok = RTFWNativeMethods.TrampRtGetProcessAffinityMask(this._mProcInfo.hProcess, out processAffinityMask, out systemAffinityMask);
                    if (ok)
                        return processAffinityMask;
                }

                return _processAffinityMask;
            }
        }

        /// <summary>
        /// Get or sets the processor that the operating system selects first when the thread runs. 
        /// </summary>
        public UInt32 IdealProcessor
        {
            private set
            {
                _idealProcessor = value;
            }
            get
            {
                // A successful live query also overwrites the stored value. A failed query returns
                // 0 and not the stored value.
                if ((this._mProcInfo.hProcess != IntPtr.Zero) && !this.HasExited)
                {
                    UInt32 idealProcessor;
                    if (RTFWNativeMethods.TrampRtGetProcessIdealProcessor(this._mProcInfo.hProcess, out idealProcessor))
                    {
                         _idealProcessor = idealProcessor;
                    }
                    else
                    {
                        return 0;
                    }
                }
                return _idealProcessor;
            }
        }

        private UInt32 _mSpaceInitialSize = UInt32.MaxValue; // UInt32.MaxValue indicates do not set this property.
        private UInt32 _mSpaceExpandSize = UInt32.MaxValue; // UInt32.MaxValue indicates do not set this property.
        private UInt32 ? _mSpaceInitialSizeMax = null;
        private UInt32 ? _mSpaceInitialSizeMin = null;
        private UInt32 ? _mSpaceExpandSizeMax = null;
        private UInt32 ? _mSpaceExpandSizeMin = null;

        /// <summary>
        /// The minimum initial amount of memory (in KB) that the MSpaces commits
        /// </summary>
        public UInt32 MSpaceInitialSize
        {
            get
            {
                return _mSpaceInitialSize;
            }
            private set
            {
                // The allowed range is read from the product configuration on the first assignment
                // and then kept for the life of the instance.
                if (((!_mSpaceInitialSizeMax.HasValue) || (!_mSpaceInitialSizeMin.HasValue)))
                {
                    object defaultValue, minValue, maxValue;

                    Product.GetConfigValues(Product.ConfigParameter.SS_PROCESSEXTMSPACEPOOLMINIMUMSIZE, null, null, out defaultValue, out minValue, out maxValue);
                    _mSpaceInitialSizeMax = (uint)maxValue;
                    _mSpaceInitialSizeMin = (uint)minValue;
                }

                if ((value >= _mSpaceInitialSizeMin.Value) && (value <= _mSpaceInitialSizeMax.Value))
                {
                    _mSpaceInitialSize = value;
                }
                else
                {
                    throw new RTX64InvalidArgumentException(String.Format("Invalid process external MSpace initial size ({0}). ", value) + 
                        String.Format("Valid range: {0} - {1}.", _mSpaceInitialSizeMin, _mSpaceInitialSizeMax));
                }
            }
        }

        /// <summary>
        /// The expand increment of memory (in KB) used when MSpaces must expand storage capacity.
        /// </summary>
        public UInt32 MSpaceExpandSize
        {
            get
            {
                return _mSpaceExpandSize;
            }
            private set
            {
                if (((!_mSpaceExpandSizeMax.HasValue) || (!_mSpaceExpandSizeMin.HasValue)))
                {
                    object defaultValue, minValue, maxValue;

                    Product.GetConfigValues(Product.ConfigParameter.SS_PROCESSMSPACESPOOLEXPANDSIZE, null, null, out defaultValue,
                        out minValue, out maxValue);
                    _mSpaceExpandSizeMax = (uint)maxValue;
                    _mSpaceExpandSizeMin = (uint)minValue;
                }
                // A value of 0 is always accepted, even when it lies outside the configured range.
                // The initial size has no such exception.
                if (((value == 0) || ((value >= _mSpaceExpandSizeMin.Value) && (value <= _mSpaceExpandSizeMax.Value))))
                {
                    _mSpaceExpandSize = value;
                }
                else
                {
                    throw new RTX64InvalidArgumentException(String.Format("Invalid process external MSpace expand size ({0}). Valid range: {1} - {2}.", 
                        value, _mSpaceExpandSizeMin, _mSpaceExpandSizeMax));
                }
            }
        }

        /// <summary>
        /// Whether memory for the MSpaces should be allocated when a process is started
        /// </summary>
        public bool AllocateExtMSpaceAtStartup { get; set; }

        public RTProcess()
        {
        }

        private RTProcess(ProcessStartInfo startInfo)
        {
            _mStartInfo = startInfo;
        }

        private void SpawnBackgroundWaiterThread()
        {
            // The unnamed event is created before the thread starts. Close sets it to wake a
            // WaitProc that is blocked in an infinite wait.
            this._hTerminateWaitForExitEvent = RTFWNativeMethods.TrampRtCreateEvent(IntPtr.Zero, false, false, (StringBuilder)null);
            if (this._hTerminateWaitForExitEvent.Equals(IntPtr.Zero))
                throw new RTX64Win32Exception("SpawnBackgroundWaiterThread: RtCreateEvent failed!", Marshal.GetLastWin32Error());

            // The thread is a background thread, so a waiter that is still blocked does not keep
            // the host process alive.
            _exitCodeThreadHandle = new Thread(this.WaitProc) { IsBackground = true };
            _exitCodeThreadHandle.Start();
        }

        private RTProcess(IntPtr hProcess)
        {
            _mProcInfo.hProcess = hProcess;
            this.SpawnBackgroundWaiterThread();
        }

        ~RTProcess()
        {
            Dispose(false);
        }

        private const uint ExtendedStartupInfoPresent = 0x00080000;

        public void Start()
        {
            Start(false);
        }

        /// <summary>
        /// Starts a new process
        /// </summary>
        public void Start(bool noWaitThread)
        {
            bool addExt = false;
            bool addEMPTY = false;
            string extension;

            // An RTK entry has no process handle to start, so starting it is refused.
            if (IsRtkProcess)
                throw new InvalidOperationException();

            if (_mStartInfo == null)
                throw new InvalidOperationException("StartInfo is null");
            else if (_mStartInfo.FileName == null)
                throw new InvalidOperationException("StartInfo.FileName is null");
            else if (_mProcInfo.dwProcessId != 0)
                throw new InvalidOperationException("Process is already running");

            string originalFileName = _mStartInfo.FileName;

            extension = Path.GetExtension(_mStartInfo.FileName);

            if (String.IsNullOrEmpty(extension))
            {
                addEMPTY = true;
            }
            else if (String.Compare(extension, ".rtss", true) != 0)
            {
                addExt = true;
            }

            if (addEMPTY | addExt)
            {
                // This writes into the caller's ProcessStartInfo. StartInfo and ProcessName
                // therefore show the name with the suffix after Start.
                _mStartInfo.FileName = _mStartInfo.FileName + ".rtss";
            }
            
            string strStartApp = _mStartInfo.FileName;

            // A path that contains a space is quoted so the command line parses it as a single
            // token.
            if (strStartApp.Contains(" "))
                strStartApp = string.Format("\"{0}\"", strStartApp);

            string strCommandLine = strStartApp;
            if (!string.IsNullOrEmpty(_mStartInfo.Arguments))
                strCommandLine = string.Format("{0} {1}", strStartApp, _mStartInfo.Arguments);

            STARTUPINFOEX strStartData = new STARTUPINFOEX(5);
            int attributeCount = 0;

            //
            // Calculate the number of attributes.
            //

            if (ProcessAffinityMask != 0)
                attributeCount += 1;

            if (IdealProcessor != 0)
                attributeCount += 1;

            // UInt32.MaxValue is the "not set" marker. Only a size that was assigned through the
            // range-checked setter produces an attribute.
            if (MSpaceInitialSize != UInt32.MaxValue)
            {
                attributeCount += 1;
            }
            if (MSpaceExpandSize != UInt32.MaxValue)
            {
                attributeCount += 1;
            }

            if (AllocateExtMSpaceAtStartup)
            {
                attributeCount += 1;
            }

            // The count always reserves one slot more than the number of attributes added below.
            attributeCount += 1;

            long attributeSize = 0;

            // This call passes no buffer and only fills attributeSize with the number of bytes the
            // list needs. Its return value is not checked.
            RTFWNativeMethods.TrampRtInitializeProcThreadAttributeList(IntPtr.Zero, attributeCount, 0, ref attributeSize);

            //
            // Allocate and initialize the attribute list.
            //

            strStartData.lpAttributeList = Marshal.AllocHGlobal((int)attributeSize);

            if (!RTFWNativeMethods.TrampRtInitializeProcThreadAttributeList(
                strStartData.lpAttributeList,
                attributeCount,
                0,
                ref attributeSize))
            {
                int errorCode = Marshal.GetLastWin32Error();
                throw new RTX64Win32Exception(
                    String.Format("Failed to initialize thread attribute: error = {0}!", errorCode), errorCode);
            }

            try
            {
                //
                // Initialize the attribute list with the processor affinity mask.
                //

                if (ProcessAffinityMask != 0)
                {
                    UInt64 processorAffinity = ProcessAffinityMask;

                    if (!RTFWNativeMethods.TrampRtUpdateProcThreadAttribute(
                        strStartData.lpAttributeList,
                        0,
                        RtProcThreadAttributeProcessAffinity,
                        ref processorAffinity,
                        (IntPtr)(Marshal.SizeOf(processorAffinity)),
                        IntPtr.Zero,
                        IntPtr.Zero))
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        throw new RTX64Win32Exception(
                            String.Format("Failed to initialize ProcessAffinityMask attribute: error = {0}!", errorCode), errorCode);
                    }
                }

                //
                // Initialize the attribute list with the ideal processor.
                //

                if (IdealProcessor != 0)
                {
                    UInt32 idealProcessorId = IdealProcessor;

                    if (!RTFWNativeMethods.TrampRtUpdateProcThreadAttribute(
                        strStartData.lpAttributeList,
                        0,
                        RtProcThreadAttributeIdealProcessor,
                        ref idealProcessorId,
                        (IntPtr)(Marshal.SizeOf(idealProcessorId)),
                        IntPtr.Zero,
                        IntPtr.Zero))
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        throw new RTX64Win32Exception(
                            String.Format("Failed to initialize ideal processor attribute: error = {0}!", errorCode), errorCode);
                    }
                }

                if (MSpaceInitialSize != UInt32.MaxValue)
                {
                    // The product is computed in unchecked uint arithmetic. For example, 64 KB
                    // becomes 65536 bytes, and 4194304 KB or more would wrap to a smaller value.
                    UInt32 commitSize = MSpaceInitialSize * 1024; // convert from KB to bytes

                    if (!RTFWNativeMethods.TrampRtUpdateProcThreadAttribute(
                        strStartData.lpAttributeList,
                        0,
                        RtProcThreadAttributeCommitSize,
                        ref commitSize,
                        (IntPtr)(Marshal.SizeOf(commitSize)),
                        IntPtr.Zero,
                        IntPtr.Zero))
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        throw new RTX64Win32Exception(
                            String.Format("Failed to initialize commit size attribute: error = {0}!", errorCode), errorCode);
                    }
                }
                if (MSpaceExpandSize != UInt32.MaxValue)
                {
                    UInt32 expandSize = MSpaceExpandSize * 1024; // convert from KB to bytes

                    if (!RTFWNativeMethods.TrampRtUpdateProcThreadAttribute(
                        strStartData.lpAttributeList,
                        0,
                        RtProcThreadAttributeExpandSize,
                        ref expandSize,
                        (IntPtr)(Marshal.SizeOf(expandSize)),
                        IntPtr.Zero,
                        IntPtr.Zero))
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        throw new RTX64Win32Exception(
                            String.Format("Failed to initialize expand size attribute: error = {0}!", errorCode), errorCode);
                    }
                }

                if (AllocateExtMSpaceAtStartup)
                {
                    // Inside this branch the flag is always true, so the value sent is always 1.
                    uint extMSpace = AllocateExtMSpaceAtStartup ? 1u : 0u;

                    if (!RTFWNativeMethods.TrampRtUpdateProcThreadAttribute(
                        strStartData.lpAttributeList,
                        0,
                        RtProcThreadAttributeExpandMspaceAtProcessStart,
                        ref extMSpace,
                        (IntPtr)(Marshal.SizeOf(extMSpace)),
                        IntPtr.Zero,
                        IntPtr.Zero))
                    {
                        int errorCode = Marshal.GetLastWin32Error();
                        throw new RTX64Win32Exception(
                            String.Format("Failed to initialize expand allocation startup type: error = {0}!", errorCode), errorCode);
                    }
                }

                if (!RTFWNativeMethods.TrampRtCreateProcess(
                    null,
                    strCommandLine,
                    IntPtr.Zero, // Process handle not inheritable.
                    IntPtr.Zero, // Thread handle not inheritable.
                    false, // Set handle inheritance to FALSE.
                    ExtendedStartupInfoPresent,
                    IntPtr.Zero, // Use parent's environment block.
                    IntPtr.Zero, // Use parent's starting directory.
                    ref strStartData,
                    out _mProcInfo))
                {
                    int errorCode = Marshal.GetLastWin32Error();
                    // After a file name was given a second extension, a missing file with the
                    // original name still on disk is reported as an unsupported file type rather
                    // than as a Win32 error.
                    if (errorCode == 2 /* ERROR_FILE_NOT_FOUND */ && addExt == true && File.Exists(originalFileName))
                    {
                        throw new InvalidOperationException(originalFileName + " is not a supported RTX64 real-time executable file type.");
                    }
                    else
                    {
                        throw new RTX64Win32Exception(
                            String.Format("RtCreateProcess failed with error {0} (0x{1:x}) when attempting to start an RTSS process!", errorCode, errorCode),
                            errorCode);
                    }
                }

				// StartTime is set only after the process was created successfully.
				StartTime = DateTime.Now;

				// With noWaitThread there is no waiter thread and no terminate event. ExitCode and
				// ExitTime then stay unset, and WaitForExitCode returns at once. The return still
				// runs the finally block that frees the attribute list.
				if (noWaitThread)
					return;

                SpawnBackgroundWaiterThread();
            }
            finally
            {
                // The list is deleted before its memory is freed. This runs on success, on an
                // early return and when an attribute or create call throws.
                RTFWNativeMethods.TrampRtDeleteProcThreadAttributeList(strStartData.lpAttributeList);
                Marshal.FreeHGlobal(strStartData.lpAttributeList);
            }
        }

        /// <summary>
        /// Stars a new process and passes the arguments in and returns an object of RTProcess  
        /// </summary>
        /// <param name="startInfo"></param>
        /// <returns></returns>
        public static RTProcess Start(ProcessStartInfo startInfo)
        {
            RTProcess process = new RTProcess(startInfo);
            process.Start();
            return process;
        }

        /// <summary>
        /// Stars a new process and passes the arguments in and returns an object of RTProcess  
        /// </summary>
        /// <param name="startParameters"></param>
        /// <returns></returns>
        public static RTProcess Start(Dictionary<StartParameters, object> startParameters)
        {
            ProcessStartInfo startInfo = null;
            object value;

            // FileName is required and must be a string that is not blank. A non-string value is
            // rejected with the same message as a blank one.
            if (!startParameters.TryGetValue(StartParameters.FileName, out value))
            {
                throw new RTX64Exception("Key StartParameters.FileName is missing from the dictionary!  It must be present with a value having type string.");
            }
            string fileName = value as string;
            if (String.IsNullOrWhiteSpace(fileName))
            {
                throw new RTX64Exception("The value for key StartParameters.FileName must have type string!");
            }

            startInfo = new ProcessStartInfo(fileName);
            if (startParameters.TryGetValue(StartParameters.Arguments, out value))
            {
                // A value that is not a string becomes null, and the command line is then just the
                // file name.
                startInfo.Arguments = value as string;
            }

            RTProcess process = new RTProcess(startInfo);
            // Configured defaults are applied before any overrides. The range-checked setters
            // validate them, so an out-of-range configured value throws here. Both MSpace sizes
            // are always assigned on this path.
            using (RennoLix.RTX64.Config.Subsystem product = new RennoLix.RTX64.Config.Subsystem())
            {
                process.MSpaceExpandSize = product.ProcessMSpacesPoolExpandSize;
                process.MSpaceInitialSize = product.ProcessExtMSpacePoolMinimumSize;
                process.ProcessAffinityMask = 0;
                process.IdealProcessor = 0;
            }

            foreach (KeyValuePair<StartParameters, object> item in startParameters)
            {
                switch (item.Key)
                {
                    case StartParameters.IdealProcessor:
                        try
                        {
                            // Convert accepts any IConvertible, such as the int 3 or the string
                            // "3". A negative or non-numeric value is wrapped in an
                            // RTX64Exception.
                            process.IdealProcessor = Convert.ToUInt32(item.Value);
                        }
                        catch (Exception e)
                        {
                               throw new RTX64Exception("The value for key StartParameters.IdealProcessor must have type uint!", e);
                        }
                        break;

                    case StartParameters.ProcessAffinityMask:
                        try
                        {
                            process.ProcessAffinityMask = Convert.ToUInt64(item.Value);
                        }
                        catch (Exception e)
                        {
                           throw new RTX64Exception("The value for key StartParameters.ProcessAffinityMask must have type ulong!", e);
                        }
                        break;

                    case StartParameters.ExternalMSpaceInitialSize:
                        try
                        {
                            process.MSpaceInitialSize = Convert.ToUInt32(item.Value);
                        }
                        catch (RTX64InvalidArgumentException e)
                        {
                           throw e;
                        }
                        catch (Exception e)
                        {
                           throw new RTX64Exception("The value for key StartParameters.ExternalMSpaceInitialSize must have type uint!", e);
                        }
                        break;

                    case StartParameters.ExternalMSpaceExpandSize:
                        try
                        {
                            process.MSpaceExpandSize = Convert.ToUInt32(item.Value);
                        }
                        catch (RTX64InvalidArgumentException e)
                        {
                           throw e;
                        }
                        catch (Exception e)
                        {
                           throw new RTX64Exception("The value for key StartParameters.ExternalMSpaceExpandSize must have type uint!", e);
                        }
                        break;
                    case StartParameters.AllocateExtMSpaceAtStartup:
                        // A value that is missing or not a bool becomes false.
                        bool? value1 = item.Value as bool?;
                        process.AllocateExtMSpaceAtStartup = value1.GetValueOrDefault();
                        break;
                }
            }

            object noWaitThread;
            startParameters.TryGetValue(StartParameters.NoWaitThread, out noWaitThread);
			// NoWaitThread is optional. A value that is missing or not a bool starts the process
			// with a waiter thread.
			bool? StartParamNoWaitThread = noWaitThread as bool?;
			process.Start(StartParamNoWaitThread.GetValueOrDefault());
            return process;
        }

        /// <summary>
        /// Used to determine if its possible to run a real-time application
        /// </summary>
        /// <param name="applicationPath">The path to the application</param>
        /// <param name="featureName">The name of the feature to check for Available options include Minifilter (case insentive)</param>
        /// <param name="majorVersion">The version of the feature to check for (see remarks for additional details)</param>
        /// <returns>Whether the application is runnable</returns>
        public static bool IsAppRunnable(string applicationPath, string featureName, uint majorVersion)
        {
            bool loadStatus = false;
            bool appIsRunnable = RTFWNativeMethods.TrampRtIsAppRunnable(applicationPath, featureName, majorVersion, out loadStatus);

            // A failed DLL load throws, whatever result the call returned.
            if (!loadStatus)
            {
                throw new RTX64Win32Exception("Rtapi.dll has failed to load.", Marshal.GetLastWin32Error());
            }

            return appIsRunnable;
        }

        /// <summary>
        /// Stars a new process and passes the arguments in and returns an object of RTProcess  
        /// </summary>
        /// <param name="startInfo"></param>
        /// <param name="processAffintyMask"></param>
        /// <param name="idealProcessor"></param>
        /// <returns></returns>
        public static RTProcess Start(ProcessStartInfo startInfo, UInt64 processAffintyMask, UInt32 idealProcessor)
        {
            RTProcess process = new RTProcess(startInfo);
            process.ProcessAffinityMask = processAffintyMask;
            process.IdealProcessor = idealProcessor;
            process.Start();
            return process;
        }

        /// <summary>
        /// Stars a new process and passes the arguments in and returns an object of RTProcess  
        /// </summary>
        /// <param name="startInfo"></param>
        /// <param name="processAffintyMask"></param>
        /// <param name="idealProcessor"></param>
        /// <param name="mSpaceInitialSize"></param>
        /// <param name="mSpaceExpandSize"></param>
        /// <returns></returns>
        public static RTProcess Start(ProcessStartInfo startInfo, UInt64 processAffintyMask, UInt32 idealProcessor,
            UInt32 mSpaceInitialSize, UInt32 mSpaceExpandSize)
        {
            RTProcess process = new RTProcess(startInfo);
            process.ProcessAffinityMask = processAffintyMask;
            process.IdealProcessor = idealProcessor;
            process.MSpaceInitialSize = mSpaceInitialSize;
            process.MSpaceExpandSize = mSpaceExpandSize;
            process.Start();
            return process;
        }

        /// <summary>
        /// Starts a new process specify filename  
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static RTProcess Start(string fileName)
        {
            return Start(new ProcessStartInfo(fileName));
        }

        /// <summary>
        /// Stars a new process and passes specified arguments and affinities 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="processAffintyMask"></param>
        /// <param name="idealProcessor"></param>
        /// <returns></returns>
        public static RTProcess Start(string fileName, UInt64 processAffintyMask, UInt32 idealProcessor)
        {
            return Start(new ProcessStartInfo(fileName), processAffintyMask, idealProcessor);
        }

        /// <summary>
        ///  Stars a new process and passes specified filename and arguments
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public static RTProcess Start(string fileName, string arguments)
        {
            return Start(new ProcessStartInfo(fileName, arguments));
        }

        /// <summary>
        ///  Stars a new process and passes specified filename, arguments andd processor mask and ideal proccessor
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        /// <param name="processAffintyMask"></param>
        /// <param name="idealProcessor"></param>
        /// <returns></returns>
        public static RTProcess Start(string fileName, string arguments, UInt64 processAffintyMask, UInt32 idealProcessor)
        {
            return Start(new ProcessStartInfo(fileName, arguments), processAffintyMask, idealProcessor);
        }

        /// <summary>
        /// Starts a new RTProcess, specifying file name, arguments, processor mask and ideal proccessor 
        /// and setting the initial and expand size of the MSpaces memory pool.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        /// <param name="processAffintyMask"></param>
        /// <param name="idealProcessor"></param>
        /// <param name="mSpaceInitialSize"></param>
        /// <param name="mSpaceExpandSize"></param>
        /// <returns></returns>
       public static RTProcess Start(string fileName, string arguments, UInt64 processAffintyMask, UInt32 idealProcessor,
            UInt32 mSpaceInitialSize, UInt32 mSpaceExpandSize)
        {
            return Start(new ProcessStartInfo(fileName, arguments), processAffintyMask, idealProcessor, mSpaceInitialSize, mSpaceExpandSize);
        }

        private void WaitProc()
        {
	        // This blocks until the process exits or Close sets the terminate event.
	        WaitForExit();

			// This check is to confirm the RTSSDLL.dll hasn't already shutdown, and disposed of hTerminateWaitForExitEvent.
			if (Subsystem.GetStateOfService() != SubsystemState.STARTED)
			{
				return;
			}

            ExitTime = DateTime.Now;
			RTFWNativeMethods.TrampRtGetExitCodeProcess(_mProcInfo.hProcess, out int pExitCode);
			ExitCode = pExitCode;
            HasExited = true;
            if (_mProcInfo.hThread != IntPtr.Zero)
                RTFWNativeMethods.TrampRtCloseHandle(_mProcInfo.hThread);
            if (_mProcInfo.hProcess != IntPtr.Zero)
                RTFWNativeMethods.TrampRtCloseHandle(_mProcInfo.hProcess);
            _mProcInfo.hProcess = IntPtr.Zero;
            _mProcInfo.hThread = IntPtr.Zero;
        }

        /// <summary>
        /// Releases all resources used by the RTProcess.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///  Releases the unmanaged resources used by the Process and optionally 
        ///  releases the managed resources.
        /// </summary>
        /// <param name="disposing">If true, releases both managed and unmanaged resources; 
        /// otherwise, releases only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The same lock guards Kill, so a process cannot be terminated while its handles are
            // being closed. The flag is set before Close, so a second Dispose call returns without
            // closing again.
            lock (_disposelock)
            {
				if (_mDisposed)
					return;

				_mDisposed = true;
                Close();
            }
        }

        private void Close()
        {
            // When the subsystem is not started, the handles are dropped without RtCloseHandle and
            // the waiter thread is not signaled.
            if (Subsystem.GetStateOfService() != SubsystemState.STARTED)
            {
				_mProcInfo.hProcess = IntPtr.Zero;
				_mProcInfo.hThread = IntPtr.Zero;
				return;
            }

            if (!this._hTerminateWaitForExitEvent.Equals(IntPtr.Zero))
            {
                RTFWNativeMethods.TrampRtSetEvent(this._hTerminateWaitForExitEvent);

                // Close waits up to 30 seconds for the waiter thread to leave WaitProc and then
                // throws. Because the disposed flag is already set, a later Dispose call will not
                // retry.
                if(!_exitCodeThreadHandle.Join(30000))
                    throw new RTX64Exception("Timeout in RTProcess.Close waiting for _hTerminateWaitForExitEvent!");

                RTFWNativeMethods.TrampRtCloseHandle(this._hTerminateWaitForExitEvent);
                this._hTerminateWaitForExitEvent = IntPtr.Zero;
            }

            if (_mProcInfo.hThread != IntPtr.Zero)
            {
                RTFWNativeMethods.TrampRtCloseHandle(_mProcInfo.hThread);
                _mProcInfo.hThread = IntPtr.Zero;
            }

            if (_mProcInfo.hProcess != IntPtr.Zero)
            {
                RTFWNativeMethods.TrampRtCloseHandle(_mProcInfo.hProcess);
                _mProcInfo.hProcess = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets the handle to the Associated process
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if(_mProcInfo.hProcess == IntPtr.Zero)
                    throw new InvalidOperationException("The associated real-time process is not running.");
                return _mProcInfo.hProcess;
            }
        }

        /// <summary>
        /// Gets the unique Id for the Associated process
        /// </summary>
        public int Id
        {
            get
            {
                if (_mProcInfo.hProcess == IntPtr.Zero)
                    throw new InvalidOperationException("The associated real-time process is not running.");
                return _mProcInfo.dwProcessId;
            }
        }


        /// <summary>
        /// Forcibly terminates the associated process.
        /// </summary>
        public void Kill()
        {
            lock (_disposelock)
            {
                bool isBeingDebugged; 
                bool loadStatus = false;
                // Id throws InvalidOperationException when there is no open handle. This happens
                // for RTK entries, after a WaitForExit that saw the process exit, and after Close.
                bool success = RTFWNativeMethods.TrampRtIsDebuggerPresent((uint)Id, out isBeingDebugged, out loadStatus);

                if (!loadStatus)
                {
                    throw new RTX64Win32Exception("Rtapi.dll has failed to load.", Marshal.GetLastWin32Error());
                }

                if (!success)
                {
                    throw new RTX64Exception("An internal error has occured.", null);
                }

                if(HasExited)
                {
                    throw new RTX64Exception("Process has already terminated.",null);
                }

                // A process with an attached debugger is not terminated. The exit code passed to
                // the terminate call is always 0.
                if (IsRtkProcess || this._mProcInfo.hProcess == IntPtr.Zero || this.HasExited || this._mDisposed || isBeingDebugged)
                    throw new InvalidOperationException();
                RTFWNativeMethods.TrampRtTerminateProcess(this._mProcInfo.hProcess, 0);
            }
        }

        /// <summary>
        /// Blocks the calling thread until the process has terminated.
        /// </summary>
        /// <returns></returns>
        public bool WaitForExit()
        {
            if (this.IsRtkProcess)
                throw new InvalidOperationException();
            return this.WaitForExit(-1);
        }

        /// <summary>
        /// Blocks the calling thread until the process has terminated or 
        /// maximum number of milliseconds has passed.
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <returns></returns>
        public bool WaitForExit(int milliseconds)
        {
            try
            {
                if (this._mDisposed)
                    return false;

                if (this.IsRtkProcess)
                    throw new InvalidOperationException();

                // The process handle must stay at index 0, because a return value of 0 is taken to
                // mean the process exited. The terminate event at index 1 lets Close end a wait
                // that has no timeout.
                IntPtr[] phBalls = { this._mProcInfo.hProcess, this._hTerminateWaitForExitEvent };
                int result = -1;

                // Without a waiter thread there is no terminate event, for example after
                // Start(true). Only the process handle is then waited on.
                if (!phBalls[1].Equals(IntPtr.Zero))
                {
                    result = RTFWNativeMethods.TrampRtWaitForMultipleObjects(2, phBalls, false, milliseconds);
                }
                else
                {
                    result = RTFWNativeMethods.TrampRtWaitForSingleObject(phBalls[0], milliseconds);
                }

                // A wait result of 0 means the process handle was signaled. A result of -1 means
                // the wait failed, and it is also reported as exited. Index 1 means the terminate
                // event woke the wait, and a timeout also leaves HasExited false.
                this.HasExited = (result == 0) || (result == -1); // "0" means the kernel object is signaled

                if (this.HasExited)
                {
                    return this.HasExited;
                }

                if (this._mDisposed)
                {
                    return false;
                }

                // Released CPU time to allow the kernel to exit processes.
                Thread.Sleep(1);

                return this.HasExited;
            }
            finally
            {
                // Close the handles on the way out once the process has exited, except on the
                // waiter thread, which closes them itself after it reads the exit code.
                if (Thread.CurrentThread == this._exitCodeThreadHandle || !this.HasExited)
                {
                    // WaitProc closes the handles; a process still running keeps them.
                }
                else if (Subsystem.GetStateOfService() != SubsystemState.STARTED)
                {
                    _mProcInfo.hProcess = IntPtr.Zero;
                    _mProcInfo.hThread = IntPtr.Zero;
                }
                else
                {
                    if (_mProcInfo.hThread != IntPtr.Zero)
                    {
                        RTFWNativeMethods.TrampRtCloseHandle(_mProcInfo.hThread);
                        _mProcInfo.hThread = IntPtr.Zero;
                    }

                    if (_mProcInfo.hProcess != IntPtr.Zero)
                    {
                        RTFWNativeMethods.TrampRtCloseHandle(_mProcInfo.hProcess);
                        _mProcInfo.hProcess = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread until the process has terminated 
        /// and the process exit code is returned
        /// </summary>
        /// <returns></returns>
        public int WaitForExitCode()
        {
            return WaitForExitCode(-1);
        }

        /// <summary>
        ///  Blocks the calling thread until the process has terminated and the exit code 
        ///  has been retrieved, or until the specified number of milliseconds passes.
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <returns></returns>
        public int WaitForExitCode(int milliseconds)
        {
            if (this.IsRtkProcess)
                throw new InvalidOperationException();

            // Join(-1) waits without a time limit. With no waiter thread, the current ExitCode is
            // returned at once, and it is 0 if it was never set.
            if ((this._exitCodeThreadHandle != null) && !this._exitCodeThreadHandle.Join(milliseconds))
            {
                throw new TimeoutException("Timed out waiting for exit code");
            }

            return this.ExitCode;
        }

        /// <summary>
        /// Gets the ProcessStartInfo for this process when it was started.
        /// </summary>
        public ProcessStartInfo StartInfo { get { return _mStartInfo; } set { _mStartInfo = value; } }

        /// <summary>
        /// Returns a new RtProcess component given the process identifier 
        /// for an process.
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public static RTProcess GetProcessById(int processId)
        {
            // An odd ID below MaxRtkProcessID that appears in the proxy enumeration becomes an RTK
            // entry with no handle. For example, 7 takes this path when listed, while 8 is opened
            // as a normal real-time process.
            if ((processId > 0) && ((processId % 2) > 0) && (processId < MaxRtkProcessID) && RTProcess.IsRtkProcessRunning(processId))
            {
                var result = new RTProcess
                {
                    IsRtkProcess = true,
                    _mProcInfo = new PROCESS_INFORMATION
                    {
                        dwProcessId = processId,
                        hProcess = IntPtr.Zero,
                        hThread = IntPtr.Zero,
                        dwThreadId = 0
                    }
                };

                return result;
            }

			// If the process cannot be opened, the result is null rather than an exception.
			IntPtr hProcess = RTFWNativeMethods.TrampRtOpenProcess(0, 0, processId);
			if (hProcess == IntPtr.Zero)
				return null;

			// This constructor also starts a waiter thread and creates its terminate event, just
			// as Start does.
			RTProcess result2 = new RTProcess(hProcess);
			result2._mProcInfo.dwProcessId = processId;

			RTProcess rtkProcess = result2;

            if (rtkProcess.StartInfo == null)
            {
                // get the module filename
                IntPtr pModuleFilename = Marshal.AllocHGlobal(1024);

                // A zero return leaves StartInfo null. ProcessName then throws for this instance,
                // because it reads StartInfo.FileName.
                if (RTFWNativeMethods.TrampRtGetModuleFileName(hProcess, IntPtr.Zero, pModuleFilename, 1024) != 0)
                {
                    // Auto is Unicode on Windows, so the buffer is read as a UTF-16 string ending
                    // in a null character.
                    rtkProcess.StartInfo = new ProcessStartInfo(Marshal.PtrToStringAuto(pModuleFilename));
                }

                Marshal.FreeHGlobal(pModuleFilename);
            }

            return rtkProcess;
        }

        /// <summary>
        /// Checks if a given process is an RTSS process.
        /// </summary>
        /// <param name="proxyProcessId"></param>
        /// <returns></returns>
        static bool IsRtkProcessRunning(Int32 proxyProcessId)
        {
            int pidSize = Marshal.SizeOf(typeof(Int32));
            // The buffer holds up to 1000 Int32 IDs, which is 4000 bytes.
            int bufferSize = pidSize * MaxRtkProcessID;
            IntPtr buffer = Marshal.AllocHGlobal(bufferSize);

            // Proxy Processes are even numbered.
            // RTX64 Processes are odd numbered.
            if ((proxyProcessId % 2) == 0)
            {
                return false;
            }

            if (RTFWNativeMethods.TrampRtEnumProxyProcesses(buffer, bufferSize, out int bytesReturned))
            {
                int count = bytesReturned / pidSize;
                int readPos = 0;

                for (int i = 0; i < count; ++i)
                {
                    int currentProcTestAgainst = Marshal.ReadInt32(buffer, readPos);
                    readPos += pidSize;

                    // Zero entries in the returned list are skipped.
                    if (currentProcTestAgainst == 0)
                    {
                        continue;
                    }

                    // Check if the current Real-Time Process ID is in the list of RTK Real-Time Processes.
                    if ((currentProcTestAgainst < MaxRtkProcessID) && (currentProcTestAgainst == proxyProcessId))
                    {
                        Marshal.FreeHGlobal(buffer);
                        return true;
                    }
                }
            }

            Marshal.FreeHGlobal(buffer);
            return false;
        }

        /// <summary>
        /// Determines whether the specified real-time process is being debugged.
        /// </summary>
        /// <param name="processId">A process identifier.</param>
        /// <returns>True if a debugger is present; otherwise, false.</returns>
        public static bool RtIsDebuggerPresent(UInt32 processId)
        {
            bool loadStatus = false;
            bool isBeingDebugged = false;
            bool success = RTFWNativeMethods.TrampRtIsDebuggerPresent(processId, out isBeingDebugged, out loadStatus);

            if (!loadStatus)
            {
                throw new RTX64Win32Exception("Rtapi.dll has failed to load.", Marshal.GetLastWin32Error());
            }

            if(!success)
            {
                int errorCode = Marshal.GetLastWin32Error();
                throw new RTX64Win32Exception(
                    String.Format("Failed to determine if process ({0}) is being debugged: error = {1}!", processId, errorCode), errorCode);
            }

            return isBeingDebugged;
        }

        /// <summary>
        /// Enumerate processes
        /// </summary>
        public static List<RTProcess> EnumerateProcesses()
        {
            // Room is made for 1000 records. With the sequential layout below, each record is 24
            // bytes (4, then 4 bytes of padding, then 8, 4 and 4), so the buffer is 24000 bytes.
            int structureSize = Marshal.SizeOf(typeof(RTPROCESS_INFORMATION)) * MaxRtkProcessID;
            IntPtr buffer = Marshal.AllocHGlobal(structureSize);
            int bytesReturned;
            RTList<RTProcess> processes = new RTList<RTProcess>();

            if (RTFWNativeMethods.TrampRtEnumProcessesEx(buffer, structureSize, out bytesReturned))
            {
                // Any trailing bytes that do not fill a whole record are ignored.
                int count = bytesReturned / Marshal.SizeOf(typeof(RTPROCESS_INFORMATION));

                int position = 0;

                for (int i = 0; i < count; ++i)
                {
                    RTPROCESS_INFORMATION currentProc = (RTPROCESS_INFORMATION)Marshal.PtrToStructure(
                        IntPtr.Add(buffer, position), typeof(RTPROCESS_INFORMATION));
                    position += Marshal.SizeOf(typeof(RTPROCESS_INFORMATION));

                    if (currentProc.ProcessId == 0)
                    {
                        continue;
                    }

                    // Confirmed to be an Real-Time process, down here have it initialised
                    RTProcess process = GetProcessById((int)currentProc.ProcessId);
                    // A process that has ended since the enumeration can no longer be opened: it is left out.
                    if (process == null)
                        continue;
                    // Every entry is marked as a non-RTK process here, even one that
                    // GetProcessById built as an RTK entry.
                    process.IsRtkProcess = false;
                    process._mProcInfo.dwProcessId = (int)currentProc.ProcessId;
                    // These setters only store the enumerated values. The getters still prefer
                    // live values while the handle is open.
                    process.ProcessAffinityMask = currentProc.ProcessorAffinityMask;
                    process.IdealProcessor = currentProc.AffinedProcessorNumber;
                    processes.Add(process);
                }
            }

            Marshal.FreeHGlobal(buffer);
            return processes;
        }

        /// <summary>
        /// Enumerates processes, but divides Windows and Real-Time processes into two separate Lists. 
        /// </summary>
        /// <returns>The rtkProcesses parameter is passed a List of the Real-Time processes an 
        /// the rest are returned as a List of System.Diagnostics.Process objects.</returns>
        public static List<System.Diagnostics.Process> EnumerateProxyProcesses()
        {
            // Real-time processes are counted but not returned, because no list is supplied.
            return EnumerateProxyProcesses(null);
        }

        /// <summary>
        /// Enumerates processes, but divides Windows and Real-Time processes into two separate Lists. 
        /// </summary>
        /// <param name="rtkProcesses">[out] Returns a List of the Real-Time processes.</param>
        /// <returns>Returns a List of System.Diagnostics.Process objects representing the Windows Proccesses</returns>

        public static List<System.Diagnostics.Process> EnumerateProxyProcesses(List<RTProcess> rtkProcesses)
        {
            int pidSize = Marshal.SizeOf(typeof(Int32));
            int bufferSize = pidSize * MaxRtkProcessID;
            IntPtr pBuffer = Marshal.AllocHGlobal(bufferSize);
            int bytesReturned;
            List<System.Diagnostics.Process> processes = new List<System.Diagnostics.Process>();

            if (RTFWNativeMethods.TrampRtEnumProxyProcesses(pBuffer, bufferSize, out bytesReturned))
            {
                int count = bytesReturned / pidSize;
                int readPos = 0;

                for (int i = 0; i < count; i++)
                {
                    int currentProcId = Marshal.ReadInt32(pBuffer, readPos);
                    readPos += pidSize;

                    if (currentProcId == 0)
                    {
                        continue;
                    }

                    // Check if the procID is in the list of Real-Time Processes, a mod 2 calculation and < MaxRtkProcessID check were added as an optimization measure.
                    if (((currentProcId % 2) > 0) && (currentProcId < MaxRtkProcessID))
                    {
                        // Then it's confirmed to be an Real-Time process, down here have it initialised
                        if (rtkProcesses != null)
                        {
                            rtkProcesses.Add(RTProcess.GetProcessById(currentProcId));
                        }
                    }
                    else
                    {
                        // Process.GetProcessById throws ArgumentException if that process is no
                        // longer running.
                        processes.Add(System.Diagnostics.Process.GetProcessById(currentProcId));
                    }
                }
            }

            Marshal.FreeHGlobal(pBuffer);
            return processes;
        }

        /// <summary>
        ///  Checks if the debugger is Active.
        /// </summary>
        /// <returns>Returns the whether a Debugger is active.</returns>
        public static bool IsRealTimeDebuggerActive()
        {
            // When the subsystem is not started, the result is false and no query is made.
            if (Subsystem.GetStateOfService() != SubsystemState.STARTED)
            {
                return false;
            }

            UInt32 throwaway1 = 0;
            UInt32 throwaway2 = 0;
            UInt32 throwaway3 = 0;
            UInt32 debuggerActive = 0;

            bool querySuccess = RTFWNativeMethods.TrampRtQueryRtssInformation(ref throwaway1, ref throwaway2,
                                                                              ref throwaway3, ref debuggerActive);

            if (!querySuccess)
            {
                int errorCode = Marshal.GetLastWin32Error();
                throw new RTX64Win32Exception(
                    String.Format("Failed to query subsystem, Error Returned: {0}", errorCode), errorCode);
            }

            // Only the fourth value returned by the query is used, and any non-zero value means a
            // debugger is active.
            return querySuccess && (debuggerActive > 0);
        }
    }
}
