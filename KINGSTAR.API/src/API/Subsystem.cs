/*
 * Connects a client to a real-time EtherCAT link process through named shared memory, named events
 * and named mutexes. Initialize starts the real-time subsystem if it is not running and creates
 * the status/command memory and the PLC data memory. If the status byte at offset 0 is not yet 1,
 * it launches ksm64link.rtss through RTSSrun and waits for that byte to become 1. Each command
 * then follows one handshake: take the named API mutex, zero the command area, write a function
 * code at APIOffset and parameters at APIOffset+8, signal the command event, and wait up to 10 s
 * for the acknowledge event. The reply is read from the same area, with the ReturnCode at
 * APIOffset+4. A static in-process lock and the cross-process mutex together keep one exchange in
 * the shared area at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;
using RennoLix.RTX64.Control;
using System.Windows;
using System.Windows.Threading;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        /// <summary>
        /// Byte 0 of this area is the link status byte: Initialized and CheckLinkStatus treat 1 as
        /// ready, and Initialize returns WrongEnv when it reads 2.
        /// </summary>
        private static int StatusSMemSize = 2;           // 2 bytes for status functions

        /// <summary>
        /// Size of the command/response area; every command zeroes all of it first, so any
        /// parameter a command does not write reads as zero.
        /// </summary>
        private static int APISMemSize = 60000;
        private static int ScriptSMemSize = 0;

        /// <summary>
        /// Filled in by the constructor: 2 + 60000 + 0 = 60002 bytes, the size passed when creating
        /// "KSMSpace".
        /// </summary>
        private static int SMemSize = 0;

        /// <summary>
        /// These starting values are replaced in the constructor: APIOffset becomes 2 and
        /// ScriptOffset becomes 2 + 60000 = 60002.
        /// </summary>
        private static int APIOffset = 2;
        private static int ScriptOffset = 1026;

        /// <summary>
        /// Opened by name so they pair with the link process; the command event tells the link a
        /// request is ready and the acknowledge event tells this side the reply is written. Both
        /// are auto-reset.
        /// </summary>
        private static RTEventWaitHandle hAPICmdEvt = null;
        private static RTEventWaitHandle hAPIAckEvt = null;
        /// <summary>
        /// The named API mutex serializes command exchanges across processes; every command path
        /// takes it with a 1 s timeout and releases it on each exit it returns through.
        /// </summary>
        private static RTMutex hAPIMutex = null;
        private static RTMutex hPlcMutex = null;

        /// <summary>
        /// "KSMSpace" holds the status byte and the command area; "KSMPlcMem" is a 1 MiB PLC data
        /// area opened or created in Initialize.
        /// </summary>
        private static RTSharedMemory KSMSharedMem = null;
        private static RTSharedMemory KsmPlcMemory = null;

        private static string LogFileName = "DebugLog.txt";
        private static bool DoLog = false;

        /// <summary>
        /// Static, so every Subsystem instance and nested module shares the same lock and handles;
        /// it keeps threads of this process from interleaving Seek/Read/Write on the shared stream.
        /// </summary>
        internal static object MemoryLock = new Object();
        internal static object PlcLock = new Object();

        // Public API Definition Begin
        public Subsystem()
        {
            // Recomputes the static layout on each construction; all instances end up with the
            // same values because the inputs are fixed.
            SMemSize = StatusSMemSize + APISMemSize + ScriptSMemSize;
            APIOffset = StatusSMemSize;
            ScriptOffset = StatusSMemSize + APISMemSize;
        }

        public partial class EtherCATLink : IEtherCATLink
        {

            /// <summary>
            /// Creates or opens the four named handles, the same ones Initialize creates at its
            /// end, without checking the link state.
            /// </summary>
            private void WaitForProcess()
            {

                hAPICmdEvt = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPICmd");
                hAPIAckEvt = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPIAck");
                hAPIMutex = new RTMutex(false, "KSMAPIMutex");
                hPlcMutex = new RTMutex(false, "KSMPlcMutex");

                return;
            }

            /// <summary>
            /// True only when the real-time subsystem is started, the shared memory and command
            /// event exist, and the status byte is 1. A failure in any one check returns false
            /// without touching the link.
            /// </summary>
            public bool Initialized() {

                lock (MemoryLock)
                {
                    if (mRTX.State != SubsystemState.STARTED)
                        return false;

                    if (KSMSharedMem == null)
                        return false;

                    if (hAPICmdEvt == null)
                        return false;

                    byte[] bA = new byte[1];

                    // Offset 0 is the status byte; the command area starts after it, at APIOffset.
                    KSMSharedMem.Seek(0, SeekOrigin.Begin);
                    KSMSharedMem.Read(bA, 0, 1);

                    if (bA[0] != 1)
                        return false;

                    return true;
                }
            }

            /// <summary>
            /// Brings the link up in order: real-time subsystem, shared memory, optional wait for
            /// the EtherCAT frame memory, link process launch, then the named handles. It returns
            /// NoError when the status byte is 1 and the handles are made, WrongEnv if the byte
            /// reads 2, and Failed if the memory cannot be created or the link cannot start or
            /// become ready within about 20 s.
            /// </summary>
            public ReturnCode Initialize(int Affinity = 0, UIElement dispatcher = null) {
                string sLinkPath;
                lock (MemoryLock)
                {                
                    TextWriter debug = null;           
                    byte[] bA;
                    if (DoLog)
                    {
                        debug = new StreamWriter(Directory.GetCurrentDirectory() + "\\" + LogFileName);
                    }
                    try
                    {
                        // Start failures and the TCP/IP stack start are caught and ignored; the
                        // method goes on to create the shared memory regardless.
                        if (mRTX.State != SubsystemState.STARTED)
                            mRTX.Start();

                        // Polls once a second with no upper bound until the subsystem reports
                        // STARTED.
                        while (mRTX.State != SubsystemState.STARTED)
                            {
                            Thread.Sleep(1000);

                        }

                        try
                        {
                            mRTX.StartTcpipStack();
                        }
                        catch { }
                        // Fixed 3 s pause after the TCP/IP stack start attempt, whether or not
                        // that attempt threw.
                        Thread.Sleep(3000);
                    }
                    catch { }

                    try
                    {
                        // A failure here or while preparing the PLC memory returns Failed before
                        // any link process is launched.
                        KSMSharedMem = new RTSharedMemory(SMemSize, "KSMSpace");

                        // connection to Plc data memory area
                        try
                        {
                            // OpenExisting throwing leaves KsmPlcMemory null, which selects the
                            // create branch below.
                            KsmPlcMemory = RTSharedMemory.OpenExisting("KSMPlcMem");
                        }
                        catch
                        {
                        }

                        if (KsmPlcMemory == null)
                        {
                            // A newly created PLC area is zero-filled over its full 1048576 bytes;
                            // an existing one keeps its contents.
                            KsmPlcMemory = new RTSharedMemory(1048576, "KSMPlcMem");
                            byte[] plcbuff = new byte[1048576];
                            KsmPlcMemory.Seek(0, SeekOrigin.Begin);
                            KsmPlcMemory.Write(plcbuff, 0, 1048576);
                        }


                    }
                    catch
                    {
                        Console.Write("Can't open status shared memory\n");
                        return ReturnCode.Failed;
                    }
                    bool waitLink = false;

                    // Checks the 64-bit registry view for network interfaces rtnd00 to rtnd09; a
                    // missing value makes the cast throw, and the catch moves on to the next
                    // index.
                    RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    int enable = 0;
                    int enable2 = 0;
                    String filter = "";
                    for (int j = 0; j < 10; j++)
                    {
                        try
                        {
                            RegistryKey rk2 = rk.OpenSubKey("SOFTWARE\\RennoLix\\RTX64\\RTTCPIP\\TCPIP00\\rtnd0" + j);
                            if (rk2 != null)
                            {
                                enable = (int)rk2.GetValue("Enable");
                            }

                            rk2 = rk.OpenSubKey("SOFTWARE\\RennoLix\\RTX64\\RTTCPIP\\TCPIP00\\rtnd0" + j + "\\Filter0" + j);
                            if (rk2 != null)
                            {
                                enable2 = (int)rk2.GetValue("FilterState");
                                filter = (string)rk2.GetValue("Filter");
                            }
                        }
                        catch { }
                        // Waiting for the frame memory is only needed when an interface is
                        // enabled, its filter is on, and the filter string names
                        // ksio64filter.rtdll.
                        if (enable == 1 && enable2 == 1 && filter.Contains("ksio64filter.rtdll"))
                        {
                            waitLink = true;
                            // Setting j to 10 ends the loop at the first matching interface.
                            j = 10;
                        }

                    }
                    if (waitLink)
                    {
                        int counter = 0;

                        // Up to 600 attempts 100 ms apart, so about 60 s. The loop ends early as
                        // soon as "RtEcatFrameMem" can be opened; a timeout is not treated as an
                        // error.
                        while (waitLink == true && counter < 600)
                        {

                            try
                            {
                                RTSharedMemory KSMLinkSharedMem0 = RTSharedMemory.OpenExisting("RtEcatFrameMem");
                                waitLink = false;
                            }
                            catch
                            {
                            }
                            counter++;
                            Thread.Sleep(100);
                        }
                    }

                     bA = new byte[1];
                    KSMSharedMem.Seek(0, SeekOrigin.Begin);
                    KSMSharedMem.Read(bA, 0, 1);

                    // A status byte of 2 returns at once, before any process launch.
                    if (bA[0] == 2)
                    {

                        return ReturnCode.WrongEnv;
                    }

                    if (bA[0] != 1)
                    {

                        // The ksm64link.rtss in the current directory is preferred; otherwise the
                        // install path from the registry is used.
                        if (!System.IO.File.Exists(System.IO.Directory.GetCurrentDirectory() + "\\ksm64link.rtss"))
                        {
                            if (DoLog && debug != null)
                                debug.WriteLine("Opening from registry");
                            // Get KSMLink64 Path
                            try
                            {
                                // "bin\ksm64link.rtss" is appended directly, so the registry Path
                                // value is expected to end with a backslash.
                                sLinkPath = (string)rk.OpenSubKey("SOFTWARE\\RennoLix\\KingStar").GetValue("Path");
                                sLinkPath += "bin\\ksm64link.rtss";
                                if (DoLog && debug != null)
                                    debug.WriteLine("LinkPath: " + sLinkPath);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                                sLinkPath = null;
                                if (DoLog && debug != null)
                                    debug.WriteLine("Failed to read from registry");
                            }
                        }
                        else
                        {
                            sLinkPath = Directory.GetCurrentDirectory() + "\\ksm64link.rtss";
                            if (DoLog && debug != null)
                                debug.WriteLine("LinkPath: " + sLinkPath);
                        }

                        Process theLinkProc = new Process();
                        theLinkProc.StartInfo.FileName = "RTSSrun";

                        theLinkProc.StartInfo.CreateNoWindow = true;

                        theLinkProc.StartInfo.Arguments = "";

                        // For example, Affinity 2 gives the arguments: /a 2 /p 2 "<path>". Zero or
                        // a negative value adds no affinity switches.
                        if (Affinity > 0)
                        {
                            theLinkProc.StartInfo.Arguments += "/a " + Affinity + " " + "/p " + Affinity + " ";
                        }

                        theLinkProc.StartInfo.Arguments += "\"" + sLinkPath + "\"";

                        theLinkProc.StartInfo.UseShellExecute = false;
                        theLinkProc.StartInfo.RedirectStandardOutput = false;


                        if (DoLog && debug != null)
                            debug.Close();
                        try
                        {
                            if (!theLinkProc.Start())
                            {
                                Console.Write("could not start ksm64link\n");
                                return ReturnCode.Failed;
                            }

                        }
                        catch
                        {
                            Console.Write("could not start ksm64link exception\n");
                            return ReturnCode.Failed;
                        }

                        // wait at most 20 s for change to be ready
                        int iTimeAccum = 0;
                        // Polls the status byte every 100 ms; it gives up once iTimeAccum passes
                        // 200, after about 201 polls, roughly 20 s.
                        while (bA[0] != 1)
                        {
                            if (iTimeAccum > 200)
                                return ReturnCode.Failed;

                            Thread.Sleep(100);
                            KSMSharedMem.Seek(0, SeekOrigin.Begin);
                            KSMSharedMem.Read(bA, 0, 1);
                            iTimeAccum++;
                        }
                    }

                    if (DoLog && debug != null)
                        debug.Close();

                    Dispatcher dispatcherLocal = null;

                    // A dispatcher is used only when the calling thread does not own it. The
                    // caller's element is tried first, then the application's dispatcher. Invoke
                    // is synchronous, so the handles exist before the method returns.
                    if (dispatcher != null && dispatcher.Dispatcher != null && !dispatcher.Dispatcher.CheckAccess())
                        dispatcherLocal = dispatcher.Dispatcher;


                    if (Application.Current != null && dispatcherLocal == null && Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
                        dispatcherLocal = Application.Current.Dispatcher;


                    if (dispatcherLocal != null)
                        dispatcherLocal.Invoke((Action)(() =>
                        {
                            hAPICmdEvt = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPICmd");
                            hAPIAckEvt = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPIAck");
                            hAPIMutex = new RTMutex(false, "KSMAPIMutex");
                            hPlcMutex = new RTMutex(false, "KSMPlcMutex");
                        }));
                    else
                    {
                        hAPICmdEvt = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPICmd");
                        hAPIAckEvt = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPIAck");
                        hAPIMutex = new RTMutex(false, "KSMAPIMutex");
                        hPlcMutex = new RTMutex(false, "KSMPlcMutex");
                    }

                    return ReturnCode.NoError;
                }
            }

            /// <summary>
            /// True when Initialized holds and GetStatus returns NoError for a fresh MasterStatus.
            /// </summary>
            public Boolean Created()
            {
                if (!Initialized())
                    return false;

                lock(MemoryLock)
                {
                    MasterStatus mst = new MasterStatus();
                    if (GetStatus (ref mst) != ReturnCode.NoError)
                        return false;

                    return true;
                }
            }

            /// <summary>
            /// Sends eKSStarted and treats a nonzero 32-bit value at APIOffset+4 as started. A busy
            /// mutex, a bad link status, or no acknowledge within 10 s all give false.
            /// </summary>
            public Boolean Started()
            {
                if (!Initialized())
                    return false;

                lock(MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return false;

                    if (!CheckLinkStatus())
                    {
                        hAPIMutex.ReleaseMutex();
                        return false;
                    }

                    byte[] bCmd = BitConverter.GetBytes((Int32)KSFunctions.eKSStarted);

                    // The whole command area is zeroed before the 4-byte function code is written,
                    // so the link sees zeros in every parameter slot.
                    byte[] bClear = new byte[APISMemSize];

                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                    KSMSharedMem.Write(bClear, 0, APISMemSize);

                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                    KSMSharedMem.Write(bCmd, 0, bCmd.Length);

                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);


                    // Resetting the acknowledge event before signalling the command keeps an
                    // earlier acknowledge from satisfying the wait below.
                    hAPIAckEvt.Reset();
                    hAPICmdEvt.Set();

                    if (!hAPIAckEvt.WaitOne(10000))
                    {
                        hAPIMutex.ReleaseMutex();
                        return false;
                    }

                    KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                    KSMSharedMem.Read(bCmd, 0, 4);

                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                    hAPIMutex.ReleaseMutex();


                    // The 4-byte result slot at APIOffset+4 reuses bCmd, which GetBytes made
                    // exactly 4 bytes long.
                    if (BitConverter.ToInt32(bCmd, 0) == 0)
                        return false;

                    return true;
                }
            }

            /// <summary>
            /// Sends eScanBus with a device limit of 400 at APIOffset+8, then fills Network from
            /// the reply. Counts are at +16 and +20. Name tables of 400 entries of 64 bytes start
            /// at +56 for axes and +25656 for I/O. Length arrays of 400 Int32 start at +51256 for
            /// inputs and +52856 for outputs. The ReturnCode is read last.
            /// </summary>
            public ReturnCode ScanBus(ref ScannedNetwork Network) {
                lock(MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    if (!CheckLinkStatus())
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.WrongEnv;
                    }

                    byte[] bCmd = BitConverter.GetBytes((Int32)KSFunctions.eScanBus);

                    byte[] bString = new byte[64];

                    byte[] bClear = new byte[APISMemSize];

                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                    KSMSharedMem.Write(bClear, 0, APISMemSize);

                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                    KSMSharedMem.Write(bCmd, 0, bCmd.Length);

                    // Max Devices
                    bCmd = BitConverter.GetBytes(400);

                    // Parameters start 8 bytes into the command area, after the function code and
                    // the result slot.
                    KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                    KSMSharedMem.Write(bCmd, 0, bCmd.Length);


                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);


                    hAPIAckEvt.Reset();
                    hAPICmdEvt.Set();

                    if (!hAPIAckEvt.WaitOne(10000))
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }

                    // Get Scanned Network

                    // Read Axis Count
                    KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                    // bCmd is the 4-byte array from GetBytes(400), reused here as the read buffer.
                    KSMSharedMem.Read(bCmd, 0, 4);
                    Network.AxisCount = BitConverter.ToInt32(bCmd, 0);

                    // Read I/O Count
                    KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                    KSMSharedMem.Read(bCmd, 0, 4);
                    Network.IoCount = BitConverter.ToInt32(bCmd, 0);

                    Network.AxisNames = new List<string>();

                    // Axis Names
                    for (int i = 0; i < Network.AxisCount; i++)
                    {
                        // Offset is APIOffset + 56 + 64*i; for i = 2 that is 2 + 56 + 128 = 186.
                        // Trim removes the NUL padding from both ends of the ASCII text.
                        KSMSharedMem.Seek(APIOffset + 24 + 32 + 64 * i, SeekOrigin.Begin);
                        KSMSharedMem.Read(bString, 0, 64);

                        Network.AxisNames.Add(new string(Encoding.ASCII.GetChars(bString)).Trim('\0'));

                    }

                    Network.IoNames = new List<string>();
                    Network.InputLengths = new List<int>();
                    Network.OutputLengths = new List<int>();

                    // I/O Names
                    for (int i = 0; i < Network.IoCount; i++)
                    {
                        // The I/O name table follows the axis table: 400 entries times 64 bytes =
                        // 25600.
                        KSMSharedMem.Seek(APIOffset + 24 + 32 + 25600 + 64 * i, SeekOrigin.Begin);
                        KSMSharedMem.Read(bString, 0, 64);

                        Network.IoNames.Add(new string(Encoding.ASCII.GetChars(bString)).Trim('\0'));


                        // Expands to APIOffset + 51256 + 4*i; for i = 0 this is byte 51258.
                        KSMSharedMem.Seek(APIOffset + (6 + i) * 4 + 32 + 51200, SeekOrigin.Begin);
                        KSMSharedMem.Read(bCmd, 0, 4);
                        Network.InputLengths.Add(BitConverter.ToInt32(bCmd, 0));

                        // 400 entries past the input array, at APIOffset + 52856 + 4*i, so 1600
                        // bytes after each matching input length.
                        KSMSharedMem.Seek(APIOffset + (406 + i) * 4 + 32 + 51200, SeekOrigin.Begin);
                        KSMSharedMem.Read(bCmd, 0, 4);
                        Network.OutputLengths.Add(BitConverter.ToInt32(bCmd, 0));

                    }

                    // The reply's ReturnCode is read after the data and returned as the method's
                    // result.
                    KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                    KSMSharedMem.Read(bCmd, 0, 4);

                    KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);


                    hAPIMutex.ReleaseMutex();

                    return (ReturnCode)BitConverter.ToInt32(bCmd, 0);
                }
            }

            /// <summary>
            /// Runs the eTestDevice handshake with no parameters and returns the link's ReturnCode.
            /// LinkBusy means the mutex was not free within 1 s, and Failed means no acknowledge
            /// within 10 s or an exception, after which the mutex is released.
            /// </summary>
            public ReturnCode TestDevice()
            {
                lock(MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        byte[] bA = BitConverter.GetBytes((Int32)KSFunctions.eTestDevice);

                        byte[] bClear = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bA, 0, bA.Length);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);


                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bA, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(bA, 0);
                    }catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same handshake as TestDevice but with eKSCreate; its result comes only from the
            /// link's reply slot.
            /// </summary>
            public ReturnCode Create()
            {
                lock(MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        byte[] bA = BitConverter.GetBytes((Int32)KSFunctions.eKSCreate);

                        byte[] bClear = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bA, 0, bA.Length);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);


                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bA, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(bA,0);
                    }catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
        }

        /// <summary>
        /// Each Subsystem owns one instance of each module; the explicit interface properties below
        /// return these same objects.
        /// </summary>
        public EtherCATLink Link = new EtherCATLink();

        public IOModule IO = new IOModule();

        public ServoAmplifier Servo = new ServoAmplifier();

        public SdoObject SDO = new SdoObject();

        public PLCopen MC = new PLCopen();

        IEtherCATLink IApiSubsystem.Link
        {
            get
            {
                return Link;
            }
        }

        IIOModule IApiSubsystem.IO
        {
            get
            {
                return IO;
            }
        }

        IPLCopen IApiSubsystem.MC
        {
            get
            {
                return MC;
            }
        }

        ISdoObject IApiSubsystem.SDO
        {
            get
            {
                return SDO;
            }
        }

        IServoAmplifier IApiSubsystem.Servo
        {
            get
            {
                return Servo;
            }
        }

        /// <summary>
        /// Reads the status byte without taking any lock or mutex, so callers that need consistency
        /// call it while holding MemoryLock or the API mutex.
        /// </summary>
        private static Boolean CheckLinkStatus()
        {
            if (KSMSharedMem == null)
                return false;

            byte[] bA = new byte[1];

            KSMSharedMem.Seek(0, SeekOrigin.Begin);
            KSMSharedMem.Read(bA, 0, 1);

            if (bA[0] != 1)
            {
                // Writes the unexpected status value to the console before returning false.
                Console.WriteLine("Link Status Error: " + bA[0]);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Sends eSlaveGetByID with SlaveId at APIOffset+8 and fills Status from the reply. It
        /// takes neither MemoryLock nor a try/catch itself. It checks link status before the mutex,
        /// so a WrongEnv return leaves the mutex untouched.
        /// </summary>
        private ReturnCode SlaveGetByID(int SlaveId, ref SlaveStatus Status)
        {

            if (!CheckLinkStatus())
                return ReturnCode.WrongEnv;

            if (!hAPIMutex.WaitOne(1000))
                return ReturnCode.LinkBusy;

            byte[] bCmd = BitConverter.GetBytes((Int32)KSFunctions.eSlaveGetByID);

            byte[] bClear = new byte[APISMemSize];

            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            KSMSharedMem.Write(bClear, 0, APISMemSize);

            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            KSMSharedMem.Write(bCmd, 0, bCmd.Length);

            KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
            bCmd = BitConverter.GetBytes(SlaveId);
            KSMSharedMem.Write(bCmd, 0, bCmd.Length);

            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);


            hAPIAckEvt.Reset();
            hAPICmdEvt.Set();

            // On timeout the mutex is released and Status is left unchanged.
            if (!hAPIAckEvt.WaitOne(10000))
            {
                hAPIMutex.ReleaseMutex();
                return ReturnCode.Failed;
            }

            bCmd = new byte[64];

            // The reply overwrites the parameter area, starting with a 64-byte ASCII name at
            // APIOffset+8.
            KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 64);
            Status.Name = new string(Encoding.ASCII.GetChars(bCmd)).Trim('\0');

            bCmd = new byte[4];
            // The fixed fields begin at APIOffset+136: VendorId, ProductCode and SlaveId as UInt32
            // at +136, +140 and +144.
            KSMSharedMem.Seek(APIOffset + 8 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 4);
            Status.VendorId = BitConverter.ToUInt32(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 12 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 4);
            Status.ProductCode = BitConverter.ToUInt32(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 16 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 4);
            Status.SlaveId = BitConverter.ToUInt32(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 20 + 128, SeekOrigin.Begin);
            // The 2-byte fields at +148, +150, +152 and +154 are read into the 4-byte buffer;
            // ToUInt16 uses only its first two bytes.
            KSMSharedMem.Read(bCmd, 0, 2);
            Status.AliasAddress = BitConverter.ToUInt16(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 20 + 2 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 2);
            Status.PhysAddress = BitConverter.ToUInt16(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 20 + 4 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 2);
            Status.SlaveState = (EcatState)BitConverter.ToUInt16(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 20 + 6 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 2);
            Status.Status = BitConverter.ToUInt16(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 20 + 8 + 128, SeekOrigin.Begin);
            // Pitch is an 8-byte double at +156, followed by EncoderRes at +164, InputLength at
            // +168 and OutputLength at +172.
            bCmd = new byte[8];
            KSMSharedMem.Read(bCmd, 0, 8);
            Status.Pitch = BitConverter.ToDouble(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 20 + 8 + 8 + 128, SeekOrigin.Begin);
            bCmd = new byte[4];
            KSMSharedMem.Read(bCmd, 0, 4);
            Status.EncoderRes = BitConverter.ToUInt32(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 24 + 8 + 8 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 4);
            Status.InputLength = BitConverter.ToUInt32(bCmd, 0);

            KSMSharedMem.Seek(APIOffset + 28 + 8 + 8 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 4);
            Status.OutputLength = BitConverter.ToUInt32(bCmd, 0);

            // CycleTime is at APIOffset+180, skipping the 4 bytes at +176.
            KSMSharedMem.Seek(APIOffset + 40 + 8 + 8 + 128, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 4);
            Status.CycleTime = BitConverter.ToUInt32(bCmd, 0);

            // The link's ReturnCode at APIOffset+4 becomes the method result, read after all the
            // status fields.
            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
            KSMSharedMem.Read(bCmd, 0, 4);



            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

            hAPIMutex.ReleaseMutex();

            return (ReturnCode)BitConverter.ToInt32(bCmd, 0);
        }

    }
}
