using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using TMInternal;

namespace RTX64TaskManager
{
  /// <summary>
  /// Shared memory object to get RTSS subsytem Proccessors and threads and CPU utilization data
  /// </summary>
  internal class TMProcess : IDisposable
  {
    #region Constants
    /// If Microsoft Windows cannot allocate enough memory to run the program
    private const int ERROR_NOT_ENOUGH_MEMORY = 8;
    ///Max number of background threads to handle CPU data this way termination always work
    private const int MaxProcessEventThreads = 5;
    ///Max number of background threads to handle Process data this way termination always work
    private const int MaxCpuEventThreads = 5;
    #endregion Constants

    #region Static Variables
    /// List of CPU sockets and how RTSS cores map to those sockets
    private static readonly List<NativeMethods.GROUP_RELATIONSHIP> Groups;
    ///This event is set when agent side CPU data thread terminates
    public static ManualResetEvent CpuThreadTermintatedEvent = new(false);
    ///This event is set when agent side Process and thread data thread terminates
    public static ManualResetEvent ProcessThreadTermintatedEvent = new(false);

    ///This event is set when the general flag read enable, so other thread know agent is ready go inet
    public static ManualResetEvent AgentReadyEvent = new(false);
    ///List of threads being executed to update CPU data, used to count how many background threads are running at one time
    public static List<ThreadStart> CpuUpdateThreadList = new();
    ///List of threads being executed to updata Process and thread data, used to count how many background threads are running at one time
    public static List<ThreadStart> ProcUpdateThreadList = new();
    ///The the full path to the RTX64 4.0 Task manager Agent the Host side talks with
    private static readonly String AgentPath = System.Environment.GetEnvironmentVariable("RTX64Dir") + "bin\\RTX64TMAgent.rtss";
    /// Shared memory used to communicate with the Task Manager RTSS Agent
    private static RennoLix.RTX64.RTAPI.IO.RTSharedMemory _communicationSharedMemory = null;
    ///This is the internal managed version of the communication shared memory
    private static COMSM_DATA _managedComMemory;
    /// This is object is used to prevent access to the internal Processlist if multiple background threads needed to update the list
    public static readonly object ProcessListLockObject = new();
    /// This is object is used to prevent access to the communication shared memory if multiple background threads need to read it
    private static readonly object SharedMemoryLockObject = new();
    /// This is the Event used to trigger the Task Manager RTSS Agent to start reading process and thread data from the system
    private static readonly RennoLix.RTX64.RTAPI.Threading.RTEventWaitHandle PatDataEnableEvent = new(false, EventResetMode.ManualReset, "RTX64AGENT_PAT_ENABLED_EVENT");
    /// This is the Event used to trigger the Task Manager RTSS Agent to start reading CPU data from the system
    private static readonly RennoLix.RTX64.RTAPI.Threading.RTEventWaitHandle CpuDataEnableEvent = new(false, EventResetMode.AutoReset, "RTX64AGENT_CPU_ENABLED_EVENT");
    /// <summary>
    /// States missing here give a null display string. Process freezing is detected by comparing
    /// this text with "Frozen".
    /// </summary>
    private static readonly Dictionary<ERTSTATE, string> StateDict = new()
    {
      {ERTSTATE.RT_STATE_READY, "Running"},
      {ERTSTATE.RT_STATE_WAIT, "Running"},
      {ERTSTATE.RT_STATE_SUSPENDED, "Suspended"},
      {ERTSTATE.RT_STATE_SLEEP, "Running"},
      {ERTSTATE.RT_STATE_FROZEN, "Frozen"},
      {ERTSTATE.RT_STATE_DEBUGGED, "Running"}
    };
    #endregion Static Variables

    #region Static Properties

    /// Returns the number of windows cores on the system
    public static int NumWinProcessors { get; set; } = 0;

    /// Returns the total number of cpu cores on the system
    public static int NumCores { get; set; } = 0;

    /// Used by the GUI to show a message if the memory was not created by this app instance
    public static bool ReOpenedMemory { get; set; } = false;

    /// Lazy accessor for the communication shared memory between the Task Manager GUI and the Task Manager RTSS Agent
    private static RennoLix.RTX64.RTAPI.IO.RTSharedMemory CommunicationSharedMemory
    {
      get
      {
        // The communication memory is opened or created only once, on first use. ReOpenedMemory
        // tells StartAgent whether the existing contents are kept.
        if (TMProcess._communicationSharedMemory != null)
          return TMProcess._communicationSharedMemory;
        try
        {
          _communicationSharedMemory = RennoLix.RTX64.RTAPI.IO.RTSharedMemory.OpenExisting("RTX64TMAGENT_COMMSM");
          ReOpenedMemory = true;
        }
        catch (Exception)
        {
          // OpenExisting failing means no memory exists yet, so it is created at the size of
          // COMSM_DATA.
          _communicationSharedMemory = new(Marshal.SizeOf(typeof(COMSM_DATA)), "RTX64TMAGENT_COMMSM");
          ReOpenedMemory = false;
        }
          
        return TMProcess._communicationSharedMemory;
      }
    }

    /// Shared Memory object that stores Windows and RTSS process and thread data
    private static RennoLix.RTX64.RTAPI.IO.RTSharedMemory ProcessesAndThreadsSharedMemory { get; set; } = null;

    /// Shared Memory object that stores Windows and RTSS CPU core utilization data 
    private static RennoLix.RTX64.RTAPI.IO.RTSharedMemory CpuInfoSharedMemory { get; set; } = null;

    #endregion Static Properties

    #region Properties
    /// Object that is the Task manager RTSS Agent
    private RennoLix.RTX64.RTAPI.Diagnostics.RTProcess AgentProcess { get; set; } = null;
    #endregion Properties

    #region Events

    /// Delegate CPU data event handler, will fire once 
    public delegate void CpuDataReadyHandler(object sender, CpuDataReadyEventArgs args);
    /// Event that fires when there is new CPU Data form the Task Manager RTSS Agent
    public event CpuDataReadyHandler CpuDataReadyEvent;

    ///Delegate Process and thread data event handler, will fire once
    public delegate void ProcessDataReadyHandler(object sender, ProcessDataReadyEventArgs args);
    ///Event that fires when there is new Process adn thread Data form the Task Manager RTSS Agent
    public event ProcessDataReadyHandler ProcessDataReadyEvent;
    #endregion Events

    #region Event Arg class members
#pragma warning disable CA1815 // Override equals and operator equals on value types
    /// Stores sampling period in MS when the delegate is fired If the user changes the CPU sampling period in the GUI, we can us the value here instead of checking the GUI lable
    public class CpuDataReadyEventArgs : EventArgs
    {
      public CpuDataReadyEventArgs(CpuLoads cpuData, int samplingPeriodMs)
      {
        CpuData = cpuData;
        SamplingPeriodMs = samplingPeriodMs;
      }

      public CpuLoads CpuData { get; set; }

      ///Sample period in MS used to calculate the CPU cores loads
      public int SamplingPeriodMs { get; set; }

    };

    ///This is what we draw the the Donut Sectors
    public struct CpuLoads
    {
      /// <summary>
      /// SizeConst only affects marshaling; the array built for an event has NumCores elements.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
      public double[] CpuLoad;
    }

    ///Stores the general process data
    public class ProcessDataReadyEventArgs : EventArgs
    {
      public ProcessDataReadyEventArgs(ObservableCollection<TM_PROCESS> processList)
      {
        ProcessList = processList;
      }
      /// Process list containng thread subtree
      public ObservableCollection<TM_PROCESS> ProcessList { get; set; }

      ///Sample period in MS used to calculate the CPU cores loads
      public int SamplingPeriodMs { get; set; }
    };
#pragma warning restore CA1815 // Override equals and operator equals on value types
    #endregion  Event Arg class members

    static TMProcess()
    {

      // Groups is filled once here and used by GetCore to turn group-relative processor numbers
      // into flat core indexes.
      CpuInfo.GetCpuInfo(out _, out _, out _, out _, out Groups);
      using (var info = new RennoLix.RTX64.Config.Subsystem())
      {
          NumWinProcessors = (int)info.WindowsProcessors;
          // NumCores puts the Windows processors first and the RTSS processors after them, which
          // is the index split RaiseCpuDataReadyEvent relies on.
          NumCores = NumWinProcessors + (int)info.RtssProcessorsActual;
      }

      var winCpuCounter_worker = new Thread(() =>
      {
        // Counters are created on the dispatcher thread. Until that runs, WinCpuPerformanceCounter
        // is null and CPU events are not raised.
        MainWindow.This.Dispatcher.InvokeAsync(() =>
        {
          WinCpuPerformanceCounter = new PerformanceCounter[NumWinProcessors];
          for (var k = 0; k < NumWinProcessors; k++)
          {
            WinCpuPerformanceCounter[k] = new("Processor", "% Processor Time", $"{k}");

          }

          Thread.Sleep(1);

          // Baseline samples are taken here so the first CPU event has a previous sample to diff
          // against.
          WinCpuPerformanceCounterSample = new CounterSample[NumWinProcessors];
          for (var k = 0; k < NumWinProcessors; k++)
          {
            WinCpuPerformanceCounterSample[k] = WinCpuPerformanceCounter[k].NextSample();
          }

        });
      });
      winCpuCounter_worker.Start();

    }

    /// <summary>
    /// Finalizer
    /// </summary>
    ~TMProcess()
    {
      this.Dispose(false);
    }

    #region Event Raisers

    /// <summary>
    /// Event that fires with CPU data has updated SamplingPeriodMs is also passed to we can change the rate without bindings
    /// </summary>
    protected virtual void RaiseCpuDataReadyEvent(CPU_UTILIZATION_DATA cpuData, int samplingPeriodMs)
    {
        // Nothing is raised until the Windows counters exist, even if RTSS data is ready.
        if (this.CpuDataReadyEvent == null || TMProcess.WinCpuPerformanceCounter == null)
          return;
        var loads = new CpuLoads
        {
          CpuLoad = new double[TMProcess.NumCores]
        }; //The 64  max core count is set in RTX64TMAgent.h

        for (int k = 0; k < TMProcess.NumCores; k++)
        {
          double cpuLoad = 0;
          // Core indexes below NumWinProcessors are Windows cores measured by performance
          // counters; the rest come from the RTSS data.
          if (k < TMProcess.NumWinProcessors)
          {
            //Get the WIndows CPU load data out of the RTSS data
            if (k < WinCpuPerformanceCounter.Length && WinCpuPerformanceCounter[k] != null)
            {
              var sample = WinCpuPerformanceCounter[k].NextSample();
              // Load is the difference between the stored sample and this one; the new sample
              // becomes the baseline for the next call.
              cpuLoad = CounterSample.Calculate(WinCpuPerformanceCounterSample[k], sample);
              
              WinCpuPerformanceCounterSample[k] = sample;
            }
          }
          else
          {
            // RTSS cores report busy time in microseconds, so the period in ms is scaled by 1000.
            // Example: 250,000 us in a 1000 ms period is 25%, then stored as 0.25 after the clamp
            // below.
            cpuLoad = ((double)cpuData.CpuLoadUs[k] / ((double)samplingPeriodMs * 1000.0)) * 100.0;
          }

          //Normalized the value, so it pegs at 100
          var pf = Math.Max(0.0, Math.Min(cpuLoad, 100.0));
          loads.CpuLoad[k] = (pf / 100.0);

        }

        CpuDataReadyEvent?.Invoke(this, new CpuDataReadyEventArgs(loads, samplingPeriodMs));
    }

    /// <summary>
    /// Event that fires with CPU data has updated
    /// </summary>
    protected virtual void RaiseProcessDataReadyEvent(ObservableCollection<TM_PROCESS> processList) => ProcessDataReadyEvent?.Invoke(this, new ProcessDataReadyEventArgs(processList));
    #endregion Event Raisers

    #region Private Methods



    /// <summary>
    /// Stops the data collection and waits for the RTSS agent to terminate correctly 
    /// </summary>
    internal void KillAgent()
    {
      // The process and thread loop also reads Stop, but only the CPU thread's termination is
      // waited for here.
      this.Stop = true; //Set GatherCpudInfo thread to exit
      var start = DateTime.Now;
      // Both waits together bound the wait for the CPU thread to about 5 seconds; if the event is
      // already set, both return at once.
      CpuThreadTermintatedEvent.WaitOne(5000);

      var pastTime = DateTime.Now - start;
      CpuThreadTermintatedEvent.WaitOne(Math.Max(0, 5001 - (int)pastTime.TotalMilliseconds));

      {
        WaitForGeneralFlagsReady(60000);

        lock (SharedMemoryLockObject)
        {
          // Terminate goes out through the general flags, and both enable events are signaled so
          // the agent sees it from whichever wait it is in.
          _managedComMemory.GeneralFlags = _managedComMemory.GeneralFlags.Set(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_TERMINATE);
          ManagedCommMemoryToSharedCommMemory();
          CpuDataEnableEvent.Set();
          PatDataEnableEvent.Set();
          // The lock is held for this pause, so no other thread rewrites the communication memory
          // right after the terminate flag is written.
          Thread.Sleep(100);
        }
      }
    }

    /// <summary>
    /// Read data from the Processes and threads shared memory object
    /// </summary>
    private static void ReadProcessors_Threads_Data_Header(out PROCESSES_THREADS_DATA_HEADER header)
    {
      // Without the data memory the header stays default, so both record loops read nothing.
      header = new();
      if (ProcessesAndThreadsSharedMemory != null)
        header = (PROCESSES_THREADS_DATA_HEADER)Marshal.PtrToStructure(ProcessesAndThreadsSharedMemory.Address, typeof(PROCESSES_THREADS_DATA_HEADER));
    }

    /// <summary>
    /// Copies managed memory to the Task manager communications shared memory
    /// </summary>
    private static void ManagedCommMemoryToSharedCommMemory() => Marshal.StructureToPtr(_managedComMemory, CommunicationSharedMemory.Address, false);

    /// <summary>
    /// Copies the shared Memory Task to Managed memory
    /// </summary>
    private static void SharedCommMemoryToManagedComMemory() => _managedComMemory = (COMSM_DATA)Marshal.PtrToStructure(CommunicationSharedMemory.Address, typeof(COMSM_DATA));

    /// <summary>
    /// Waits until the SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY is set returns true is the agent is ready or false it it takes more then timeout ms
    /// </summary>
    /// <param name="timeout"></param>
    /// <returns></returns>
    internal static bool WaitForGeneralFlagsReady(int timeout)
    {
      var start = DateTime.Now;
      // This overwrites _managedComMemory with the shared copy, so callers must write any pending
      // managed changes before waiting, as GatherProcessesAndThreads does.
      SharedCommMemoryToManagedComMemory();
      var agentReady = _managedComMemory.GeneralFlags.IsSet(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY);
      if (!agentReady)
      {
        DateTime nTime;
        TimeSpan diff;
        do
        {
          // Polls every 100 ms, so the wait can run up to about 100 ms past timeout; a flag that
          // is already set returns true without sleeping.
          Thread.Sleep(100);
          SharedCommMemoryToManagedComMemory();
          nTime = DateTime.Now;
          agentReady = _managedComMemory.GeneralFlags.IsSet(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY);
          if (agentReady)
            break;
          diff = nTime - start;
        } while (diff.TotalMilliseconds < timeout);
      }
      return agentReady;
    }

    internal static byte GetCore(NativeMethods.PROCESSOR_NUMBER processNum)
    {
      byte ig = 0;
      byte coreCount = 0;

      // For group 0 the loop does not run and the processor number is returned unchanged.
      while(ig < processNum.Group){
        foreach (var infoStructure in Groups)
        {
          foreach (var group in infoStructure.GroupInfo)
          {
            coreCount += group.ActiveProcessorCount;
            ig++;
          }
        }
      }

      return (byte)(processNum.Number + coreCount);
    }
    #endregion Private Methods

    #region Public Background threads


    /// <summary>
    /// GatherProcessesAndThreads background thread collects process and thread data and fires an event when new data is read
    /// </summary>
    internal void GatherProcessesAndThreads() => new ThreadStart(() =>
    {
      AgentReadyEvent.WaitOne();

      lock (SharedMemoryLockObject)
      {
        // ENABLED and cleared READY are written before waiting, because the wait reloads the
        // managed copy from shared memory.
        _managedComMemory.ProcessesAndThreadControlFlags = _managedComMemory.ProcessesAndThreadControlFlags.Set(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_ENABLED);
        _managedComMemory.ProcessesAndThreadControlFlags = _managedComMemory.ProcessesAndThreadControlFlags.Clear(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY);
        ManagedCommMemoryToSharedCommMemory();

        //Sets this flag so it can clean up its memory correctly
        if (!WaitForGeneralFlagsReady(60000))
        {
          throw new Exception("GatherProcessesAndThreads Failed to get to ready state.");
        }

        PatDataEnableEvent.Set();
        // The data memory name comes from the communication memory, so it is opened only after the
        // agent reports ready.
        ProcessesAndThreadsSharedMemory =
        RennoLix.RTX64.RTAPI.IO.RTSharedMemory.OpenExisting(_managedComMemory.ProcessesAndThreadsDataSharedMemoryName);
      }

      var processRemap = new Dictionary<uint, int>();

        var binaryReader = new BinaryReader(ProcessesAndThreadsSharedMemory, Encoding.UTF8, true);
      var procList = new ObservableCollection<TM_PROCESS>();
      //CPU data is fired at a constant rate but this data is too much to send to the GUI thd at a constant rate
      // This variable stores how many time that the data has not been sent to the GUI thd because the user paused the GUI 
      // This is checked because we need to unlock the SharedMemory so it does not cause deadlock in the RTX64 rtss agent thread before it is paused
      var firePostponed = false; //if CPU data was skipped the GUI Thread we need to fire the data twice in a row to stop CPU data get behind
      while (!this.Stop)
      {
        // The event is set on every pass, including passes that find READY clear and loop again.
        PatDataEnableEvent.Set();
        MainWindow.ProcessRefresh = false;

        lock (SharedMemoryLockObject)
        {
          SharedCommMemoryToManagedComMemory();
          if (!_managedComMemory.ProcessesAndThreadControlFlags.IsSet(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY))
          {
            // continue leaves the lock statement, so the lock is released before the next pass.
            Thread.Sleep(100);
            continue;
          }
        }
        #region UpdateData
        var timeStart = DateTime.Now;

        //Shared Memory get resized code
        if (_managedComMemory.ProcessesAndThreadControlFlags.IsSet(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_RESIZE))
        {
          lock (SharedMemoryLockObject)
          {

            // The new memory is opened by the name read from the communication memory in this
            // pass.
            ProcessesAndThreadsSharedMemory.Close();
            ProcessesAndThreadsSharedMemory = RennoLix.RTX64.RTAPI.IO.RTSharedMemory.OpenExisting(_managedComMemory.ProcessesAndThreadsDataSharedMemoryName);
            _managedComMemory.ProcessesAndThreadControlFlags = _managedComMemory.ProcessesAndThreadControlFlags.Clear(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_RESIZE);
            ManagedCommMemoryToSharedCommMemory();
            PatDataEnableEvent.Reset();
          }
          
          binaryReader.Close();
          binaryReader = new(ProcessesAndThreadsSharedMemory, Encoding.UTF8, true);
          PatDataEnableEvent.Set();
        }
        var timeEndSharedMemResize = DateTime.Now;
        //Get ProcessesAndThreadsSharedMemory Header from the shared memory
        ReadProcessors_Threads_Data_Header(out PROCESSES_THREADS_DATA_HEADER header); //Read header, so we know the processors and number of threads

        processRemap.Clear();
                 
        //Processes access to the internal processList needs to be locked, so we do not corrupt it
        lock (ProcessListLockObject)
        {
          // The same procList instance goes to every event and is cleared and refilled under
          // ProcessListLockObject, so handlers reading it need that lock.
          procList.Clear();
          long headerSize = Marshal.SizeOf<PROCESSES_THREADS_DATA_HEADER>();

          //IDs for all the threads we have
          ThreadIdList.Clear();

          //Create Sturctures for read in the process data
          for (var i = 0; i < (long)(ulong)header.ActualProcessCount; i++)
          {
            // Each record is found by seeking to a fixed offset from the header, so read order
            // must match the RT_PROCOBJ layout, and any padding after the last field is skipped.
            long offset = headerSize + (i * Marshal.SizeOf<RT_PROCOBJ>());
            ProcessesAndThreadsSharedMemory.Seek(offset, SeekOrigin.Begin);

            TM_PROCESS tMProcess = new()
            {
              ProcessId = binaryReader.ReadUInt32(),
              NtProcessId = binaryReader.ReadUInt32(),
              ProcessState = (ERTSTATE)binaryReader.ReadInt32(),
              AffinedProcessorNum = binaryReader.ReadUInt32(),
              ProcessorAffinityMask = binaryReader.ReadUInt64(),
              ProcessCreationTime = { dwLowDateTime = binaryReader.ReadUInt32(), dwHighDateTime = binaryReader.ReadUInt32() },
              LocalMemoryUsage = binaryReader.ReadUInt64(),
              ProcessPath = binaryReader.ReadBytes(260).ToAnsiString(),
              ProcessArguments = binaryReader.ReadBytes(260).ToAnsiString(),
              NumOfHandles = binaryReader.ReadUInt32(),
              LocalMemoryExpandEnabled = binaryReader.ReadUInt32(),
              LocalPoolExternalMinimumSize = binaryReader.ReadUInt64(),
              LocalPoolExternalExpandSize = binaryReader.ReadUInt64(),
              TotalLocalPoolExternalSize = binaryReader.ReadUInt64(),
              ExtAllocateExtMSpaceAtStartup = binaryReader.ReadUInt32()
            };

            procList.Add(tMProcess);

            // No create a HashMap to remap what entry in the RTSS structure the process it
            if (tMProcess.ProcessId != 0)
            {
              // Both the RTSS id and the NT id map to the same list index, so a thread can find
              // its process by either. Dictionary.Add throws if an id is already mapped.
              processRemap.Add(tMProcess.ProcessId, i);
            }
            if (tMProcess.NtProcessId != 0)
            {
              processRemap.Add(tMProcess.NtProcessId, i);

              //For windows windows app not Microsoft Windows kernel, we need to convert the PID to something windows understands
              //We also add threads here to since we need them for proper affinity mask and process id 
              try
              {
                // Any failure in this block, such as the process having exited or its main module
                // being inaccessible, lands in the catch. Fields and threads already set before
                // the failure are kept.
                var process = System.Diagnostics.Process.GetProcessById((int)tMProcess.NtProcessId);
                tMProcess.ProcessPath = process.ProcessName + ".exe";
                tMProcess.ProcessId = (uint)process.Id;
                tMProcess.AffinedProcessorNum = 0;
                tMProcess.ProcessorAffinityMask = 0;
                tMProcess.ProcessorAffinityMask = (UInt64)(long)process.ProcessorAffinity;

                tMProcess.ProcessPath = process.MainModule.FileName;
                tMProcess.ProcessArguments = process.StartInfo.Arguments;

                foreach (ProcessThread thd in process.Threads)
                {
                  TM_THREAD tMThread = new()
                  {
                    ProcessId = tMProcess.NtProcessId,
                    ThreadId = (uint)thd.Id,
                    AffinedProcessorNum = ((UInt64)(long)process.ProcessorAffinity).GetFirstBit(),
                    ProcessorAffinityMask = tMProcess.ProcessorAffinityMask, //Windows CPU utilization is calculated on a lower level then this normally
                    CpuPerCent =  0, //This is calculate later
                    Priority = (int)thd.PriorityLevel,
                    WindowsThread = true
                  };
                  var threadHandle = NativeMethods.OpenThread(0x00020040, false, thd.Id);
                  // Only threads whose handle opens and whose times can be read are counted, added
                  // to ThreadIdList and attached to their process.
                  if (threadHandle != IntPtr.Zero)
                  {
                    if(NativeMethods.GetThreadIdealProcessorEx(threadHandle, out var idealProcessor))
                    {
                      tMThread.AffinedProcessorNum = GetCore(idealProcessor);
                    }

                    if (NativeMethods.GetThreadTimes(threadHandle, out var creation, out var exit, out var kernel, out var user))
                    {
                      tMThread.ThreadCreationTime = creation;
                      tMThread.ThreadExitTime = exit;


                      //store a totoal times, so we can get the diff on the next sample and calc the %utilization
                      //This normalizes the data, other wise if you stacked all windows CPU cores you could get up one way more then 100%
                      ulong totoal = (((ulong)user.dwHighDateTime << 32) | (ulong)user.dwLowDateTime) + (((ulong)kernel.dwHighDateTime << 32) | (ulong)kernel.dwLowDateTime);
                      tMThread.ThreadExecuteTime = new FILETIME
                      {
                        dwHighDateTime = (int)(totoal >> 32),
                        dwLowDateTime = (int)(totoal & 0xFFFFFFFF)
                      };
                      ThreadIdList.Add(tMThread.ThreadId);

                      if (RTX64TaskManager.TMProcess.ThreadCpuDict.TryGetValue(tMThread.ThreadId, out var lastSample))
                      {
                        // The low word is cast to uint so it is not sign-extended when combined
                        // with the high word.
                        ulong lastExecuteTime = (ulong)lastSample.dwHighDateTime << 32 | (uint)lastSample.dwLowDateTime;
                        // Windows thread times are in 100 ns units, so the sampling period in ms
                        // is scaled by 10000 to match. Example: with SamplingPeriod 1000 the
                        // divisor is 10,000,000, and a thread whose user+kernel time grew by
                        // 2,500,000 shows 25%. The result is not clamped and can exceed 100.
                        double cpuPer = (((double)(totoal - lastExecuteTime) / ((double)(_managedComMemory.SamplingPeriod * 10000))) * 100.0);
                        tMThread.CpuPerCent = cpuPer;

                        //Remove the old last sample
                        RTX64TaskManager.TMProcess.ThreadCpuDict.Remove(tMThread.ThreadId);
                      }
                      
                      //Store current sample, so we can get % next time
                      RTX64TaskManager.TMProcess.ThreadCpuDict.Add(tMThread.ThreadId, tMThread.ThreadExecuteTime);

                      if (processRemap.TryGetValue(tMThread.ProcessId, out int index))
                      {
                        procList[index].Threads.Add(tMThread);
                        procList[index].CpuPerCent += tMThread.CpuPerCent;
                      }

                    }
                    NativeMethods.CloseHandle(threadHandle);
                  }


                   //See TMCore
                  switch (thd.ThreadState)
                  {
                    case System.Diagnostics.ThreadState.Initialized:
                        tMThread.ThreadState = ERTSTATE.RT_STATE_READY;
                      break;
                    case System.Diagnostics.ThreadState.Ready:
                         tMThread.ThreadState = ERTSTATE.RT_STATE_READY;
                      break;
                    case System.Diagnostics.ThreadState.Running:
                         tMThread.ThreadState = ERTSTATE.RT_STATE_READY;
                      break;
                    case System.Diagnostics.ThreadState.Standby:
                        tMThread.ThreadState = ERTSTATE.RT_STATE_SLEEP;
                      break;
                    case System.Diagnostics.ThreadState.Terminated:
                         tMThread.ThreadState = ERTSTATE.RT_STATE_SUSPENDED;
                      break;
                    case System.Diagnostics.ThreadState.Wait:
                        tMThread.ThreadState = ERTSTATE.RT_STATE_WAIT;
                      break;
                    case System.Diagnostics.ThreadState.Transition:
                        tMThread.ThreadState = ERTSTATE.RT_STATE_WAIT;
                      break;
                    case System.Diagnostics.ThreadState.Unknown:
                        tMThread.ThreadState = ERTSTATE.RT_STATE_WAIT;
                      break;
                    default:
                      tMThread.ThreadState = ERTSTATE.RT_STATE_WAIT;
                      break;
                  }

                    StateDict.TryGetValue(tMThread.ThreadState, out string valueStr);
                    tMThread.ThreadStateDisplay = valueStr;
                }
              }
              catch (Exception)
              {
                // Execption occured due to the process being RTSS driver or process that does not exist on windows
                // However RTX64 sometimes hides processes by setting the PID to 2 or a number >1000
                if (tMProcess.NtProcessId < 1000 && tMProcess.NtProcessId % 2 > 0)
                {
                  tMProcess.ProcessPath = string.Format("Windows Driver Linked to RTK {0}", tMProcess.NtProcessId);
                  tMProcess.ProcessId = tMProcess.NtProcessId;

                }

              }
            }
          }

          //Create Sturctures for read in the thread data
          //Used later to Seek in Shared MEM
          long threadStartPtr = headerSize + header.ProcessesDataSize;
          for (var i = 0; i < (long)(ulong)header.ActualThreadsCount; i++)
          {
            long offset = threadStartPtr + (i * Marshal.SizeOf<RT_THREADOBJ>());

            ProcessesAndThreadsSharedMemory.Seek(offset, SeekOrigin.Begin);


            TM_THREAD tMThread = new()
            {
              ProcessId = binaryReader.ReadUInt32(),
              ThreadId = binaryReader.ReadUInt32(),
              ThreadState = (ERTSTATE)binaryReader.ReadInt32(),
              AffinedProcessorNum = binaryReader.ReadUInt32(),
              ProcessorAffinityMask = binaryReader.ReadUInt64(),
              Priority = binaryReader.ReadInt32(),
              ThreadCreationTime = { dwLowDateTime = binaryReader.ReadUInt32(), dwHighDateTime = binaryReader.ReadUInt32() },
              ThreadExitTime = { dwLowDateTime = binaryReader.ReadUInt32(), dwHighDateTime = binaryReader.ReadUInt32() },
              ThreadExecuteTime = { dwLowDateTime = (int)binaryReader.ReadUInt32(), dwHighDateTime = (int)binaryReader.ReadUInt32() },
              uNoStopCount = binaryReader.ReadUInt32()
            };


            // FREEZE Threads are actually ready(do not execute) if uNoStopCount != 0
            if (tMThread.ThreadState == ERTSTATE.RT_STATE_FROZEN && tMThread.uNoStopCount != 0)
              tMThread.ThreadState = ERTSTATE.RT_STATE_READY;

            //Get Display State from dictionary suspended awaiting freeze here
            StateDict.TryGetValue(tMThread.ThreadState, out string valueStr);
            tMThread.ThreadStateDisplay = valueStr;

            ThreadIdList.Add(tMThread.ThreadId); //For overall thread CPU usage
            //Calculate thread CPU load
            if (RTX64TaskManager.TMProcess.ThreadCpuDict.TryGetValue(tMThread.ThreadId, out var lastSample))
            {
              // Despite its name, lastExecuteTime is this sample's execute time; tAli is the
              // previous sample stored in ThreadCpuDict.
              ulong lastExecuteTime = (ulong)tMThread.ThreadExecuteTime.dwHighDateTime << 32 | (uint)tMThread.ThreadExecuteTime.dwLowDateTime;
              ulong tAli = (ulong)lastSample.dwHighDateTime << 32 | (uint)lastSample.dwLowDateTime;
              double cpuPer = 0;

              // When the header timestamps did not advance, the configured sampling period is the
              // divisor; otherwise the real gap between the two timestamps is. Example: execute
              // time up 3,000,000 while the timestamps moved 10,000,000 gives 30%.
              if (header.LastDataTimeStamp == header.CurrentDataTimeStamp || header.LastDataTimeStamp > header.CurrentDataTimeStamp)
              {
                cpuPer = ((double)(lastExecuteTime - tAli) / ((double)(_managedComMemory.SamplingPeriod * 10000))) * 100.0;
              }
              else
              {
                double commonNanosecondsPerSample = header.CurrentDataTimeStamp - header.LastDataTimeStamp;
                cpuPer = ((double)(lastExecuteTime - tAli) / commonNanosecondsPerSample) * 100;
              }
             
              tMThread.CpuPerCent = cpuPer;//Calc stuff

              RTX64TaskManager.TMProcess.ThreadCpuDict.Remove(tMThread.ThreadId);
            }
            RTX64TaskManager.TMProcess.ThreadCpuDict.Add(tMThread.ThreadId, tMThread.ThreadExecuteTime);

            //Create the process sub-tree
            if (tMThread.ProcessId != 0 && processRemap.TryGetValue(tMThread.ProcessId, out int index))
            {
              procList[index].Threads.Add(tMThread);
              procList[index].CpuPerCent += tMThread.CpuPerCent;
            }

          }
        }

        //Delete entries in CPU utilization dict if they no longer exist
        ThreadRemoveList.Clear();
        // Stale ids are gathered first and removed afterwards, because removing keys while
        // enumerating the dictionary throws.
        foreach (var threadId in RTX64TaskManager.TMProcess.ThreadCpuDict.Keys)
        {
          if (!ThreadIdList.Contains(threadId))
          {
            ThreadRemoveList.Add(threadId);
            
          }
        }

        foreach (var threadId in TMProcess.ThreadRemoveList)
          RTX64TaskManager.TMProcess.ThreadCpuDict.Remove(threadId);
          
#region ProccessState adjustment basied on Threads
        ThreadRemoveList.Clear();
        ThreadIdList.Clear();
        //Determine each process state by the threads states
        foreach (var proccess in procList)
        {
          var size = proccess.Threads.Count;
          // A process is marked Frozen only if it has at least one thread and every thread
          // displays Frozen; otherwise its state is left as read.
          var frozen = size > 0;
          for (var i = 0; frozen && i < size; i++)
          {
            if( string.Compare(proccess.Threads[i].ThreadStateDisplay, "Frozen", StringComparison.CurrentCultureIgnoreCase) != 0)
            {
              frozen = false;
            }
              
          }


          if (frozen)
            proccess.ProcessState = ERTSTATE.RT_STATE_FROZEN;

        }
#endregion ProccessState adjustment basied on Threads

        #endregion UpdateData
        var refreshTab = false;

        //If GUI is paused 
        if (!firePostponed)
        {
          while (!MainWindow.CpuRefresh && !this.Stop && RTX64TaskManager.Properties.Settings.Default.RefreshRatePause)
          {
            refreshTab = true;
            Thread.Sleep(100);
          }
        }


        //See if data should be sent to GUI if so fire new event FirePosposed is only used on start up since the constant data ready events
        //can sometimes fire to fast for the GUI and background thread to allocate memory when data is sent to the GUI
        //Firepostpose helps the GUI get data sooner then it would without it
        ThreadStart guiUpdateThread = null;
        // Example: while paused, refreshTab becomes true and this pass only sets firePostponed;
        // the following pass fires and clears it.
        if (!refreshTab || firePostponed)
        {
          guiUpdateThread = new(() =>
          {
            //Normal case after the previous data has been GUI has been handled
            RaiseProcessDataReadyEvent(procList);
          });

          firePostponed = false;
        }
        else
        {
          firePostponed = true;
        }

       //Account for scenario if we are sample faster then GUI can process
        while (ProcUpdateThreadList.Count > MaxCpuEventThreads && !this.Stop)
          Thread.Sleep(1000);


        if (!this.Stop)
        {
          if (guiUpdateThread != null)
          {
            ProcUpdateThreadList.Add(guiUpdateThread);


            //We are done with it when it finished
            guiUpdateThread.BeginInvoke((result =>
            {
              //We have finished if the GUI is still alive
              if (result.AsyncState is ThreadStart thd)
                ProcUpdateThreadList.Remove(thd);
            }), guiUpdateThread);

          }

          //After we copied all the data, we can safely set the enable back and it will not be corrupted
          lock (SharedMemoryLockObject)
          {
            // Clearing READY hands the buffer back to the agent; this happens only after all
            // records have been copied out.
            _managedComMemory.ProcessesAndThreadControlFlags =
                _managedComMemory.ProcessesAndThreadControlFlags.Clear(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY);
            ManagedCommMemoryToSharedCommMemory();
          }


          // Reset keeps the agent from producing again until the Set at the top of the next pass.
          PatDataEnableEvent.Reset();
          //Wait period - the propessinging time we just spent
          int waitPeriod = 5000;
          if (RTX64TaskManager.Properties.Settings.Default.RefreshRateHigh)
          {
            waitPeriod = 1000;
          }
          else if (RTX64TaskManager.Properties.Settings.Default.RefreshRateMedium)
          {
            waitPeriod = 3000;
          }
          else if (RTX64TaskManager.Properties.Settings.Default.RefreshRateLow)
          {
            waitPeriod = 5000;
          }

          // Only the time up to the resize check is subtracted. Example: with waitPeriod 3000 and
          // 200 ms elapsed, the thread sleeps 2800 ms, then re-measures.
          while (!this.Stop && (timeEndSharedMemResize - timeStart).TotalMilliseconds < waitPeriod)
          {
            Thread.Sleep(waitPeriod - (int)(timeEndSharedMemResize - timeStart).TotalMilliseconds);
            timeEndSharedMemResize = DateTime.Now;
          }
        }

        
        
      } 
      //After the agent Stop global is test we clean up and wait for the NativeMethods.GetOverlappedResult() timeout to abort reading it exit
      binaryReader.Close();
      binaryReader.Dispose();
      PatDataEnableEvent.Reset();

      //Lets the KillAgent fuction knew cleaning up process and thread data thread has finished, so the KillAGent can terminate the RTSS agent if needed
      ProcessThreadTermintatedEvent.Set();
    }).BeginInvoke(null, null);
#endregion Public Background threads
    /// <summary>
    /// GatherCpuInfo background thread collects CPU load for each core and fires an event when new data is read
    /// </summary>
    internal void GatherCpudInfo() => new ThreadStart(() =>
    {
      AgentReadyEvent.WaitOne();
      lock (SharedMemoryLockObject)
      {
        _managedComMemory.CPUDataControlFlags = _managedComMemory.CPUDataControlFlags.Set(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_ENABLED);
        _managedComMemory.CPUDataControlFlags = _managedComMemory.CPUDataControlFlags.Clear(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY);
        ManagedCommMemoryToSharedCommMemory();
        CpuDataEnableEvent.Set();

        if (!WaitForGeneralFlagsReady(60000))
        {
          throw new Exception("GatherCpudInfo Failed to get to ready state.");
        }

        CpuInfoSharedMemory = RennoLix.RTX64.RTAPI.IO.RTSharedMemory.OpenExisting(_managedComMemory.CpuUtilizationSharedMemoryName);
      }
      bool firstEvent = false;

      while (!this.Stop)
      {
        MainWindow.CpuRefresh = false;
        lock (SharedMemoryLockObject)
        {
          SharedCommMemoryToManagedComMemory();
          if (!_managedComMemory.CPUDataControlFlags.IsSet(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY))
          {
            //By having step out of the loop we can safe exit even if the Rtss agent does not sent new event
            //Since without this te NativeMethods.GetOverlappedResult could block forever and not allow the Rtss agent to terminal
            Thread.Sleep(100);
            // Only the managed copy changes here; it reaches shared memory with the next write by
            // any thread.
            _managedComMemory.CPUDataControlFlags = _managedComMemory.CPUDataControlFlags.Set(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_ENABLED);
            continue;
          }
        }

        // The record is copied into a managed struct, so the GUI handler works on this copy and
        // not on the shared memory.
        CPU_UTILIZATION_DATA cpuMemory =
          (CPU_UTILIZATION_DATA)Marshal.PtrToStructure(CpuInfoSharedMemory.Address, typeof(CPU_UTILIZATION_DATA));

        //If the CPU is paused reading the data since the user has to be firing the event too fast
        //For each skickedgui frame we need to update twice when it resumed since we might have sped up the sample rate
        var pass = false;
        // firstEvent plays the same role as firePostponed: a pass skipped while paused makes the
        // next pass fire without waiting.
        if (!firstEvent)
        {
          while (!MainWindow.CpuRefresh && RTX64TaskManager.Properties.Settings.Default.RefreshRatePause && !this.Stop)
          {
            pass = true;
            Thread.Sleep(1000); //Do not Sample anything while paused
          }
        }

        if (!pass || firstEvent)
        {

          ThreadStart guiUpdateThread = new(() =>
          {
            // SamplingPeriod is read when the handler runs, not when the data was copied.
            this.RaiseCpuDataReadyEvent(cpuMemory, _managedComMemory.SamplingPeriod);
            firstEvent = false;
          });


          //Account for scenario if we are sample faster then GUI can process
          //necessary if the GUI or CPU is very busy
          while (CpuUpdateThreadList.Count > MaxCpuEventThreads && !this.Stop)
            Thread.Sleep(1000);


          if (!this.Stop)
          {
            TMProcess.CpuUpdateThreadList.Add(guiUpdateThread);



            guiUpdateThread.BeginInvoke((result =>
            {
              if (result.AsyncState is ThreadStart thd)
                TMProcess.CpuUpdateThreadList.Remove(thd);
            }), guiUpdateThread);
          }
        }
        else
        {
          firstEvent = true;
        }

        // Every pass waits a fixed second, whatever the sampling period.
        Thread.Sleep(1000);

        //After we copied all the data, we can safely set the enable back and it will not be corrupted
        lock (SharedMemoryLockObject)
        {
          //Check SamplingPeriod code
          SetMangedSampleingRate(false);

          _managedComMemory.CPUDataControlFlags =
              _managedComMemory.CPUDataControlFlags.Clear(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_READY);
          ManagedCommMemoryToSharedCommMemory();
        }
      }
      CpuThreadTermintatedEvent.Set(); //Lets the KillAgent fuction knew cleaning up CPU thread has finished, so the KillAGent can terminate the RTSS agent if needed
    }).BeginInvoke(null, null);

    #region Sample Rate
    /// <summary>
    /// Checks the GUI for the Sample rate the set. If there is a change, it will apply the new sample rate to the RTSAgent.
    /// For Settings saving fpr the next time RTX64 opens
    /// </summary>
    /// <param name="startUp"></param>
    private static void SetMangedSampleingRate(bool startUp)
    {
      var samplingPeriod = _managedComMemory.SamplingPeriod;
      var tempSamplingPeriod = samplingPeriod;

      // High takes priority over Medium and Low; if none is set the current period is kept.
      if (RTX64TaskManager.Properties.Settings.Default.RefreshRateHigh)
      {
        tempSamplingPeriod = 1000;
      }
      else if (RTX64TaskManager.Properties.Settings.Default.RefreshRateMedium)
      {
        tempSamplingPeriod = 3000;
      }
      else if (RTX64TaskManager.Properties.Settings.Default.RefreshRateLow)
      {
        tempSamplingPeriod = 5000;
      }


      if (tempSamplingPeriod == samplingPeriod)
        return;

      // Stored execute times were taken under the old period, so they are dropped. The first pass
      // after a change then has no previous sample and reports 0%.
      ThreadCpuDict.Clear();
      _managedComMemory.SamplingPeriod = tempSamplingPeriod;

      // At startup only the managed copy changes; StartAgent writes it to shared memory itself.
      if (startUp)
        return;

      // Clearing ENABLED, signaling, waiting 1 s, then setting ENABLED again makes the agent
      // restart CPU sampling with the new period. The caller holds SharedMemoryLockObject through
      // this whole second.
      _managedComMemory.CPUDataControlFlags =
          _managedComMemory.CPUDataControlFlags.Clear(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_ENABLED);
      ManagedCommMemoryToSharedCommMemory();
      CpuDataEnableEvent.Set();
      Thread.Sleep(1000);

      _managedComMemory.CPUDataControlFlags =
          _managedComMemory.CPUDataControlFlags.Set(SYS_INFO_AGENT_CONTROL_FLAGS.SYS_INFO_AGENT_FLAG_ENABLED);
      ManagedCommMemoryToSharedCommMemory();
      CpuDataEnableEvent.Set();
    }
    #endregion Sample Rate

    /// <summary>
    /// Starts the Task Manager RTSS Agent and sets up the communication shared memory object
    /// </summary>
    public void StartAgent()
    {
      var thread = new Thread(() =>
      {
        lock (SharedMemoryLockObject)
        {
          SharedCommMemoryToManagedComMemory();

          //If Task manager is closed and ReOpen, we needed to delete the shared memory and let it delete naturaly via
          //After all handle are closed and the OS can delete them.
          //If we do not the object will be in use after Task Manager boots back up, but will fail due to our agent
          //deep shut down between durinmg Dispose. So we re-create the C# object at this point
          //Standard shutdown does not need to do this becasue Task Manager always recreate the object.
          //This also means that we do not need code to remove the shared memory.
          if (!ReOpenedMemory)
          {
            _managedComMemory = new()
            {
              ProcessesAndThreadsDataSharedMemoryName = "RTX64TMAGENT_PATSM",
              CpuUtilizationSharedMemoryName = "RTX64TMAGENT_CPUSM",
              PatDataEnableEventName = "RTX64AGENT_PAT_ENABLED_EVENT",
              CpuDataEnableEventName = "RTX64AGENT_CPU_ENABLED_EVENT",
              SamplingPeriod = 1000
                
            };
          }
          // The configured rate is applied to the managed copy before the single write that
          // follows.
          SetMangedSampleingRate(true);
          ManagedCommMemoryToSharedCommMemory();
        }

        //Run agent on GUI thd, since it is a closure function thread, since it is the host side to the rst agenth
        //This way the theread is not destroyed when the thd that allocated it is desotroys at shut down while it is still alive
        MainWindow.This.Dispatcher.BeginInvoke(new Action(() =>
        {
          lock (SharedMemoryLockObject)
          {
            try
            {
              // The agent receives the communication memory name as its only argument.
              this.AgentProcess = RennoLix.RTX64.RTAPI.Diagnostics.RTProcess.Start(AgentPath, "RTX64TMAGENT_COMMSM");


              if (!WaitForGeneralFlagsReady(60000))
              {
                throw new Exception("CommSharedmemory Failed to get to ready state.");
              }

              // AgentReadyEvent releases both gather threads. It is set only after the agent
              // reports ready, so on any failure they keep waiting.
              AgentReadyEvent.Set();
            }
            catch (RennoLix.RTX64.RTX64Win32Exception e)
            {
              ExceptionDialog dialog;

              if (e.ErrorCode == 0x20000001)
              {
                dialog = new()
                {
                  Owner = null,
                  DialogTitleText = "Task manager process list",
                  Message = "No Runtime license is available",
                  ErrorType = MessageBoxImage.Warning,
                  ExceptionToDisplay = null,
                  AdditionalText = "Click Yes to close or No to continue.",
                  StackTrace = "N/A"
                };
              }
              else
              {
                dialog = new()
                {
                  Owner = null,
                  DialogTitleText = "Task manager process list",
                  Message = e.Message,
                  ErrorType = MessageBoxImage.Warning,
                  ExceptionToDisplay = null,
                  AdditionalText = "Click Yes to close or No to continue.",
                  StackTrace = "N/A"
                };
              }

              var result = dialog.ShowDialog();

              // Yes in the dialog exits the application; No leaves it running without an agent.
              if (result.HasValue && result.Value)
                System.Environment.Exit(0);
            }
            catch (Exception e)
            {
              string errMsg = "It is recommended that you close RTX64 4.5 Task Manager ";

              // Only an out-of-memory Win32 error gets the advice about the external MSpace size.
              if (e is Win32Exception && (e as Win32Exception).NativeErrorCode == ERROR_NOT_ENOUGH_MEMORY)
              {
                errMsg += "and increase the Minimum size for external MSpace in the Control Panel. \n";
              }
              else
              {
                errMsg += "and reopen it. \n";
              }

              errMsg += "Click Yes to close or No to continue.";

              var result = new ExceptionDialog
              {
                Owner = null,
                DialogTitleText = "Task manager process list",
                Message = e.Message,
                ErrorType = MessageBoxImage.Warning,
                AdditionalText = errMsg,
                ExceptionToDisplay = null,
                StackTrace = "N/A"
              }.ShowDialog();

              if (result.HasValue && result.Value)
                System.Environment.Exit(0);
            }
          }
        }));
      });
      thread.Start();
    }
    
    #region IDisposable Support
    /// <summary>
    /// KIlls the agent if needed
    /// </summary>
    private void ReleaseUnmanagedResources() => this.KillAgent();


    /// <summary>
    /// Dispose the remaining resources
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
      // Stop is set before KillAgent so both gather loops see it while KillAgent waits.
      this.Stop = true;
      ReleaseUnmanagedResources();
      if (disposing)
      { 
        this.AgentProcess?.Dispose();
        // Only the CPU data memory is closed here.
        CpuInfoSharedMemory?.Close();
      }
    }
    
    /// <summary>
    /// Set stop to true to force all threads and fucntion terminate
    /// </summary>
    internal bool Stop { get; set; } = false;

    /// <summary>
    /// Dispose method
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion IDisposable Support

    #region Proccsing Data
    /// <summary>
    /// Last execute time per thread id from the previous pass; it is the baseline for the next CPU
    /// percentage.
    /// </summary>
    private static Dictionary<UInt32, FILETIME> ThreadCpuDict { get; } = new Dictionary<UInt32, FILETIME>();
    /// <summary>
    /// Thread ids seen in the current pass; any ThreadCpuDict key not in it is pruned.
    /// </summary>
    private static List<uint> ThreadIdList { get; } = new List<uint>();
    private static List<uint> ThreadRemoveList { get; } = new List<uint>();

    ///Used to get the windows processers data
    public static PerformanceCounter[] WinCpuPerformanceCounter { get; set; } = null;

    ///Used to get the windows processers data
    public static CounterSample[] WinCpuPerformanceCounterSample { get; set; } = null;
    #endregion Proccsing Data
  #region Logging helpers
    /// <summary>
    /// Debug helper to log flow
    /// </summary>
    /// <param name="name"></param>
    /// <param name="path"></param>
    /// <param name="line"></param>
    /// <param name="message"></param>
    [System.Diagnostics.Conditional("DEBUG")]
    internal static void LogEnter(
                    [System.Runtime.CompilerServices.CallerMemberName] string name = "",
                    [System.Runtime.CompilerServices.CallerFilePath] string path = "",
                    [System.Runtime.CompilerServices.CallerLineNumber] int line = 0,
                    string message = "[LogEnter]")
    {

      // The Conditional attribute removes calls to this method in builds without DEBUG. Indent
      // here pairs with Unindent in LogExit.
      var fi = new FileInfo(path);
      System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} {2} {3}", name, fi.Name, line, message));
      System.Diagnostics.Trace.Indent();
    }
    /// <summary>
    /// Debug helper to log flow
    /// </summary>
    /// <param name="name"></param>
    /// <param name="path"></param>
    /// <param name="line"></param>
    /// <param name="message"></param>
    [System.Diagnostics.Conditional("DEBUG")]
    internal static void LogExit(
                    [System.Runtime.CompilerServices.CallerMemberName] string name = "",
                    [System.Runtime.CompilerServices.CallerFilePath] string path = "",
                    [System.Runtime.CompilerServices.CallerLineNumber] int line = 0,
                    string message = "[LogExit]")
    {
      Trace.Unindent();
      var fi = new FileInfo(path);
      System.Diagnostics.Trace.WriteLine(string.Format("{0} {1} {2} {3}", name, fi.Name, line, message));
    }

    #endregion Logging helpers
  }
}
