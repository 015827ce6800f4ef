/*
 * Creates and runs a local subsystem on top of the real-time API. The constructor creates the API,
 * reads the RTX64 customer id from the product licenses, opens a log region and a mailbox region
 * in named shared memory, loads the configuration file, and then starts the tick loop.
 * CheckMailbox drains a five-slot ring in the mailbox region and passes each decoded message to
 * MbCallback. Log starts a capture and returns a LogCommand that reads the results from the shared
 * log region. A nonzero instance number gives both region names a suffix, so separate instances
 * open separate regions.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.RTAPI.IO;
using System;
using System.IO;
using System.Linq;
using static RennoLix.RTX64.Config.Product;

namespace RennoLix.KINGSTAR.Local.Class
{
    /// <summary>
    /// Local subsystem class.
    /// </summary>
    public class Subsystem : BaseSubsystem
    {
        /// <summary>
        /// Opened once in the constructor and handed to every LogCommand that Log returns, so it
        /// must stay open for as long as those commands are used.
        /// </summary>
        private RTSharedMemory LogMemory;
        /// <summary>
        /// Laid out as an 8-byte header followed by five 2068-byte slots, which gives the 2068 * 5
        /// + 8 byte size. It is also the lock object that CheckMailbox uses.
        /// </summary>
        private RTSharedMemory MailboxMemory;
        /// <summary>
        /// Set by Dispose, so that a second call returns early instead of cancelling and closing
        /// again.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="Subsystem"/> class.
        /// </summary>
        /// <param name="idealProcessor">The ideal processor.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="updateInterval">Interval in milliseconds that generated 
        /// actions are invoked.</param>
        public Subsystem(int idealProcessor = 0, int instance = 0, int updateInterval = 50) : this(null, idealProcessor, instance, updateInterval)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Subsystem"/> class.
        /// </summary>
        /// <param name="configurationFile">The configuration file.</param>
        /// <param name="idealProcessor">The ideal processor.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="updateInterval">Interval in milliseconds that generated 
        /// actions are invoked.</param>
        public Subsystem(string configurationFile, int idealProcessor = 0, int instance = 0, int updateInterval = 50) : base(configurationFile, idealProcessor, instance, updateInterval)
        {
            //Create the API manager.
            aPI = new Api.Api();
            motion = new Api.Motion(aPI as Api.Api);
            // A failed create throws before any license or shared memory work, so no region is
            // opened for an instance that did not start.
            KsError ret = (aPI as Api.Api).Create(instance, idealProcessor);
            if (ret != KsError.errNoError)
            {
                throw new KsException("Create", ret);
            }

            //Get the CustomerId from RTX64
            Product prod = new Product();
            RT_LICENSE_INFO[] licences = prod.GetLicenses();
            // Every license is scanned. If more than one rtx64 entry qualifies, the last one sets
            // CustomerId, and if none qualifies CustomerId is not assigned here.
            foreach (RT_LICENSE_INFO info in licences)
            {
                if (info.featureName.ToLower() == "rtx64")
                {
                    // A tampered license is accepted in the same way as a valid one for reading
                    // the customer id.
                    if (info.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID ||
                        info.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_TAMPERED)
                    {
                        CustomerId = info.options.RtCustomerId;
                    }
                }
            }
            prod.Dispose();

            // Taken from the API's own running state rather than assumed true after Create.
            _initialized = (aPI as Api.Api).SubsystemIsRunning().Value;

            //Append the instance number to the link name when an instance is given.
            string linkName = "";
            // Instance 0 uses the bare names, and instance 2, for example, opens "KSLogSpace_2"
            // and "KsMbMemory_2".
            if (instance > 0)
            {
                linkName = "_"+instance.ToString();
            }

            //Open communication with logging memory.
            LogMemory = new RTSharedMemory(((LogCommand.MaxCycles * LogCommand.MaxChannels) + 1) * 8, "KSLogSpace" + linkName);

            //Open communication with LockFreeQueue memory.
            MailboxMemory = new RTSharedMemory(2068 * 5 + 8, "KsMbMemory" + linkName);
            

            _initializing = false;

            // Runs only after both shared memory regions exist and before the tick loop starts.
            LoadAndSetConfiguration(configurationFile);
            
            StartTickActionLoop();
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            // Cancellation is requested before the API is disposed.
            cancelTickAction.Cancel();

            (aPI as Api.Api).Dispose();
            LogMemory.Close();
            isDisposed = true;
        }

        internal override bool IsConnected()
        {
            // Returns true unconditionally.
            return true;
        }

        /// <summary>
        /// Check the mailbox.
        /// </summary>
        protected override void CheckMailbox()
        {
            // Every read is a Seek followed by a Read on one shared stream position, so the lock
            // keeps two callers from interleaving their seeks.
            lock (MailboxMemory)
            {
                byte[] buffer = new byte[4];

                MailboxMemory.Seek(0, SeekOrigin.Begin);
                MailboxMemory.Read(buffer, 0, 4);
                // The first int of the header is the index of the slot written most recently. It
                // is read once per call, so slots written during the loop wait for the next call.
                int lastwrite = BitConverter.ToInt32(buffer, 0);
                // An index outside 0 to 4 stops the drain entirely. For example, with
                // MailboxReadIndex 3 and lastwrite 0, slot 4 is read and then slot 0, and the loop
                // ends with both indices equal.
                while ((lastwrite != MailboxReadIndex) && lastwrite >= 0 && lastwrite < 5)
                {
                    MailboxReadIndex++;
                    // Wraps after slot 4, so that 4 is followed by 0.
                    if (MailboxReadIndex >= 5) MailboxReadIndex = 0;

                    // A slot starts at 8 + 2068 * index, with the axis at +0, the type at +4 and
                    // the payload from +8. Slot 4, for example, starts at byte 8280. Unknown types
                    // are skipped, but the read index still advances past them.
                    MailboxMemory.Seek(8 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                    MailboxMemory.Read(buffer, 0, 4);
                    int axis = BitConverter.ToInt32(buffer, 0); //Axis
                    MailboxMemory.Seek(12 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                    MailboxMemory.Read(buffer, 0, 4);
                    
                    int type = BitConverter.ToInt32(buffer, 0); //mailbox type

                    // Emergency payload: a ushort error code at +8, one byte at +10 and 5 data
                    // bytes at +11.
                    if (type == 0) //Emergency
                    {
                        MailboxMemory.Seek(16 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(buffer, 0, 4);
                        ushort error = BitConverter.ToUInt16(buffer, 0);
                        byte er1 = buffer[2];
                        byte[] data = new byte[5];
                        MailboxMemory.Seek(19 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(data, 0, 5);
                        MbCallback(axis, new CoeEmergencyMessage(error, er1, data));
                    }
                    // SoE payload: an opcode byte at +8, a ushort IDN at +10 and a ushort at +12.
                    if (type == 1) //SoE
                    {
                        MailboxMemory.Seek(16 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(buffer, 0, 4);
                        byte oppcode = buffer[0];
                        ushort idnnumber = BitConverter.ToUInt16(buffer, 2);
                        MailboxMemory.Seek(20 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(buffer, 0, 4);
                        ushort rw = BitConverter.ToUInt16(buffer, 0);
                        MbCallback(axis, new SoeNotificationMessage(oppcode, idnnumber, rw));
                    }
                    // EoE payload: two bytes and a ushort packet number at +8, an int length at
                    // +12, and that many data bytes from +16.
                    if (type == 2) //EoE
                    {
                        MailboxMemory.Seek(16 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(buffer, 0, 4);
                        byte fraghook = buffer[0];
                        byte framentno = buffer[1];
                        ushort packetno = BitConverter.ToUInt16(buffer, 2);
                        MailboxMemory.Seek(20 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(buffer, 0, 4);

                        int datalength = BitConverter.ToInt32(buffer, 0);
                        byte[] data = new byte[datalength];
                        MailboxMemory.Seek(24 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(data, 0, datalength);

                        MbCallback(axis, new SoeSlaveInfoMessage(fraghook, framentno, packetno, data));
                    }
                    if (type == 3) //VoE
                    {
                        MailboxMemory.Seek(16 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(buffer, 0, 4);
                        // The vendor id is a 4-byte value at +8.
                        uint vendorid = BitConverter.ToUInt32(buffer, 0);
                        //Vendor type at 20, so the data length follows at 24 and the data at 28.
                        MailboxMemory.Seek(20 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(buffer, 0, 4);
                        ushort vendortype = BitConverter.ToUInt16(buffer, 0);
                        MailboxMemory.Seek(24 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(buffer, 0, 4);

                        int datalength = BitConverter.ToInt32(buffer, 0);
                        byte[] data = new byte[datalength];
                        MailboxMemory.Seek(28 + 2068 * MailboxReadIndex, SeekOrigin.Begin);
                        MailboxMemory.Read(data, 0, datalength);

                        MbCallback(axis, new VoeMessage(vendorid, vendortype, data));
                    }
                    
                }
                
            }
        }

        /// <summary>
        /// Loads the configuration for the subsystem and axis. If the file
        /// does not exist, nothing is loaded.
        /// </summary>
        /// <param name="configurationFile">The file containing the configuration.</param>
        protected override void LoadConfiguration(string configurationFile)
        {
            // A missing file leaves the settings, both lists and ConfigurationFile exactly as they
            // were.
            if (!File.Exists(configurationFile)) return;
            var configuration = ProjectLoader.SubsystemDataLoader.Load(configurationFile);

            Cycle = configuration.Cycle;
            AutoRepair = configuration.AutoRepair;
            AutoRestart = configuration.AutoRestart;
            Dc = configuration.Dc;
            DcMasterShift = configuration.DcMasterShift;
            DcCheck = configuration.DcCheck;
            HotConnect = configuration.HotConnect;
            Redundancy = configuration.Redundancy;
            Access = configuration.Access;
            SynchronizedControlMode = configuration.SynchronizedControlMode;
            AxisInput = configuration.AxisInput;
            AxisOutput = configuration.AxisOutput;
            SecondEncoder = configuration.SecondEncoder;
            ServerLog = configuration.ServerLog;
            ActualVelocity = configuration.ActualVelocity;
            ActualTorque = configuration.ActualTorque;
            ActualCurrent = configuration.ActualCurrent;
            FollowingError = configuration.FollowingError;
            TorqueOffset = configuration.TorqueOffset;
            TouchProbe = configuration.TouchProbe;


            // The list is rebuilt from scratch, so axes left over from an earlier load do not
            // remain.
            ConfiguredAxes.Clear();

            for (int i = 0; i < configuration.RequestedAxisCount; i++)
            {
                AxisConfiguration newaxis = new AxisConfiguration();

                // Matching is done by the Index field, not by list position. SingleOrDefault
                // throws if two entries share an index.
                var axis = configuration.Axes.SingleOrDefault(e => e.Index == i);
                if (axis != null)
                {
                    newaxis.Resolution = (int)axis.Resolution;
                    newaxis.VendorId = axis.VendorId;
                    newaxis.ProductCode = axis.ProductCode;
                    newaxis.RevisionNumber = axis.RevisionNumber;
                }
                // An entry is added for every requested index, so the list length always equals
                // RequestedAxisCount, and indices with no match get a default configuration.
                ConfiguredAxes.Add(newaxis);
            }

            ConfiguredIoModules.Clear();

            for (int i = 0; i < configuration.RequestedIoCount; i++)
            {
                IoConfiguration io = new IoConfiguration();

                // The I/O modules follow the same rule: one entry for each requested index, filled
                // only where GalvoDor has an entry with that index.
                var localio = configuration.GalvoDor.SingleOrDefault(e => e.Index == i);
                if (localio != null)
                {
                    io.InputLength = localio.InputLength;
                    io.OutputLength = localio.OutputLength;
                    io.VendorId = localio.VendorId;
                    io.ProductCode = localio.ProductCode;
                    io.RevisionNumber = localio.RevisionNumber;
                }
                ConfiguredIoModules.Add(io);
            }
            // Assigned only at the end, so it names a file whose load got this far without an
            // exception.
            ConfigurationFile = configurationFile;
        }

        public override ILogCommand Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration)
        {
            // Checks the API's live state on each call and throws before any capture is requested.
            if (!aPI.SubsystemIsRunning().Value) throw new KsException("Subsystem not running", KsError.errSubsystemNotRunning);
            KsCommandStatus<int> ret = aPI.Log(Channels, TriggerChannel, TriggerValue, TriggerType, Duration);
            if (ret.ErrorId != KsError.errNoError) throw new KsException("Logging failed", ret.ErrorId);
            // The cycle count is Duration / Cycle truncated to an int, and the last argument is
            // Cycle * 10000000 truncated. With Duration 1.3 and Cycle 0.5, for example, these give
            // 2 and 5000000.
            return new LogCommand(new KsCommand(this, ret), LogMemory, Channels, ret.Value, (int)(Duration / Cycle), (int)(Cycle * 10000000));
        }
    }
}
