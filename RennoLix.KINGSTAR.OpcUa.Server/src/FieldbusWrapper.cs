/*
 * Connects OPC UA method calls to per-session Api instances. Each OPC UA session id maps to one
 * Api object, kept in a list that is created on first use and guarded by ClientsLock. Every method
 * handler first checks that the caller's user identity has API access and then looks up the
 * session's Api. SubsystemIsRunning is the handler that creates the entry; the other handlers
 * answer with BadNodeIdInvalid or a false result when no entry exists yet. Results go into
 * outputArguments, and configuration records are packed into fixed-offset byte blobs with
 * BitConverter in host byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Opc.Ua;
using RennoLix.RTX64;
using RennoLix.RTX64.Control;
using log4net;
using RennoLix.KINGSTAR.Local.Api;

using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.OpcUa.Server
{

    partial class FieldbusWrapper
    {
        /// <summary>
        /// Maps sessions to their Api. It stays null until the first GetClientBySession call, and
        /// it is only read or changed while ClientsLock is held. Lookups scan the list linearly by
        /// session id.
        /// </summary>
        private List<ApiClient> Clients;

        /// <summary>
        /// Guards creation of and access to the client list across server threads
        /// </summary>
        private readonly object ClientsLock = new object();

        /// <summary>
        /// The owning server. It supplies CreationLock to RemoveSession, and SubsystemIsRunning
        /// hands it the session registration and sets its LinkedToRtx flag.
        /// </summary>
        KingstarServer _server;

        public FieldbusWrapper(KingstarServer server)
        {
            _server = server;
        }

        /// <summary>
        /// Returns the Api bound to sessionId, or null when there is none and create is false. With
        /// create true, a missing entry gets a new Api, which is added and logged, so repeated
        /// calls for one session return the same instance. The lookup and the insert both run under
        /// ClientsLock, so two threads cannot both add an entry for the same session.
        /// </summary>
        public Api GetClientBySession(NodeId sessionId, bool create = false)
        {
            lock (ClientsLock)
            {
                // Creating the list inside the lock keeps concurrent first calls from building it
                // twice.
                if (Clients == null)
                {
                    Clients = new List<ApiClient>();
                }

                // Find returns the first match or null. Every add here comes after this lookup
                // under the same lock, so a session has at most one entry.
                ApiClient client = Clients.Find(x => x.Key == sessionId);
                if (client == null)
                {
                    if(create)
                    {
                        client = new ApiClient()
                        {
                            Key = sessionId,
                            Value = new Api(),
                        };

                        Clients.Add(client);
                        _logger.Info(string.Format("ApiClient created. Key = {0}. Clients count = {1}", sessionId, Clients.Count));
                    }
                    else
                    {
                        return null;
                    }
                }
            
                return client.Value;
            }
        }

        /// <summary>
        /// Copies eleven status fields into consecutive output slots starting at index, so the list
        /// must hold at least index + 11 entries. For example, index 2 fills slots 2 through 12,
        /// with Handle in slot 2 and ErrorId in slot 12. Readers of the output depend on this
        /// order.
        /// </summary>
        public void WriteCommandStatus(KsCommandStatus status, IList<object> outputArguments, int index)
        {
            outputArguments[index] = status.Handle;
            outputArguments[index + 1] = status.ValueLength;
            outputArguments[index + 2] = status.InSyncLatch;
            outputArguments[index + 3] = status.Done;
            outputArguments[index + 4] = status.InSync;
            outputArguments[index + 5] = status.InVelocity;
            outputArguments[index + 6] = status.Busy;
            outputArguments[index + 7] = status.Active;
            outputArguments[index + 8] = status.CommandAborted;
            outputArguments[index + 9] = status.Error;
            outputArguments[index + 10] = status.ErrorId;
        }

        public void RemoveSession(NodeId sessionId)
        {
            // Takes the server's CreationLock before ClientsLock. Any other code that holds both
            // locks must take them in this same order, or it can deadlock with this method.
            lock (_server.CreationLock)
            lock (ClientsLock)
            {
                // A null id, a list that was never created, and an empty list all mean there is
                // nothing to remove, so the call returns without doing anything.
                if (sessionId == null)
                {
                    return;
                }

                if (Clients == null)
                {
                    return; 
                }

                if (Clients.Count == 0)
                {
                    return;
                }
                
                // An exception from Dispose or Remove is swallowed and the method returns
                // normally. If Dispose throws, Remove is never reached and the entry stays in the
                // list.
                try
                { 
                    ApiClient client = Clients.Find(x => x.Key == sessionId);
                    // The null-conditional check skips sessions that have no entry, so removing an
                    // unknown session has no effect.
                    if (client?.Key == sessionId)
                    {
                        // Dispose runs while ClientsLock is still held, so no concurrent lookup
                        // can hand out this Api during its teardown.
                        client.Value.Dispose();
                        Clients.Remove(client);
                        _logger.Info(string.Format("ApiClient disposed. Key = {0}. Clients count = {1}", sessionId, Clients.Count));
                        // Clearing Value after removal drops this method's last reference to the
                        // disposed Api.
                        client.Value = null;
                        Console.WriteLine(string.Format("Session removed {0}", Clients.Count));
                    }

                    return;
                }
                catch
                {
                    return;
                }
            }
        }

        public void UnloadRtApi()
        {
        }

        /// <summary>
        /// Writes an error id to outputArguments[0] and whether the subsystem runs to [1]. It is
        /// the handler that creates the session's Api entry. If the Api already reports running,
        /// that answer is returned directly. Otherwise the method probes the subsystem, and only
        /// when both it and its NAL component are started does it register the session, mark the
        /// server as linked and ask the Api again.
        /// </summary>
        public ServiceResult SubsystemIsRunning(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            // Access is checked before any Api is created, so a denied user never gets a session
            // entry.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(
                    StatusCodes.BadUserAccessDenied,
                    new LocalizedText("Bad User : Access Denied"));
            }

            Api api = GetClientBySession(context.SessionId, true);
            if (api == null)
            {
                outputArguments[0] = 0;
                outputArguments[1] = false;
                return ServiceResult.Good;
            }

            KsReturn<bool> ret = api.SubsystemIsRunning();
            // A true answer skips the subsystem probe and the registration below. Registration
            // therefore only happens on a call where the Api first reported not running.
            if (ret.Value == true)
            {
                outputArguments[0] = (int)ret.ErrorId;
                outputArguments[1] = ret.Value;
                return ServiceResult.Good;
            }

            // The Subsystem object is disposed on every exit path below, including the exception
            // path.
            Subsystem subsystem = new Subsystem();
            // A subsystem that is not STARTED produces error 0 and false rather than a failure
            // status; the OPC UA call itself still succeeds.
            if (subsystem.State != SubsystemState.STARTED)
            {
                subsystem.Dispose();
                outputArguments[0] = 0;
                outputArguments[1] = false;
                return ServiceResult.Good;
            }

            try
            {
                uint status;
                // GetNALStatus fills status, but only the ComponentStatus it returns decides the
                // outcome. An exception from this probe is treated the same as not started.
                if (subsystem.GetNALStatus(out status)!= ComponentStatus.Started)
                {
                    subsystem.Dispose();
                    outputArguments[0] = 0;
                    outputArguments[1] = false;
                    return ServiceResult.Good;
                }
            }
            catch
            {
                subsystem.Dispose();
                outputArguments[0] = 0;
                outputArguments[1] = false;
                return ServiceResult.Good;
            }

            subsystem.Dispose();

            // The session registration and LinkedToRtx are set only after the subsystem and its
            // NAL component are both confirmed started.
            _server.ClientManager.AddApiSession(context.SessionId);         
            _server.LinkedToRtx = true;


            // The Api is asked again so the reply reflects the state after linking, not the
            // earlier not-running answer.
            ret = api.SubsystemIsRunning();
            outputArguments[0] = (int)ret.ErrorId;
            outputArguments[1] = ret.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the session Api's Linked result without creating an entry. A session with no Api
        /// gets error 0 and false, so a client needs an earlier SubsystemIsRunning call for a real
        /// answer.
        /// </summary>
        public ServiceResult Linked(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(
                    StatusCodes.BadUserAccessDenied,
                    new LocalizedText("Bad User : Access Denied"));
            }

            Api api = GetClientBySession(context.SessionId, false);
            if (api == null)
            {
                outputArguments[0] = 0;
                outputArguments[1] = false;
                return ServiceResult.Good;
            }

            KsReturn<bool> ret = api.Linked();

            outputArguments[0] = ret.ErrorId;
            outputArguments[1] = ret.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the log timestamp and, for each module, the 8-byte records from index from to
        /// index to. The log memory starts with an 8-byte timestamp and then holds rows of module
        /// 8-byte slots, so record i of module m sits at byte (module * i + m + 1) * 8. At most the
        /// first eight modules are copied, into outputArguments[2] to [9], but module still sets
        /// the row stride.
        /// </summary>
        public ServiceResult ReadLogData(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(
                    StatusCodes.BadUserAccessDenied,
                    new LocalizedText("Bad User : Access Denied"));
            }

            // Like the configuration readers below, this needs an entry created earlier by
            // SubsystemIsRunning. Without one the call fails with BadNodeIdInvalid.
            Api api = GetClientBySession(context.SessionId, false);
            if (api == null)
            {
                return new ServiceResult(
                    StatusCodes.BadNodeIdInvalid,
                    new LocalizedText("Create not called"));
            }

            System.IO.Stream memlog = api.GetLogMemory();

            // The inputs arrive boxed and are unboxed as Int32, so an argument of any other type
            // throws InvalidCastException.
            Int32 module = (Int32)inputArguments[0];
            Int32 from = (Int32)inputArguments[1];
            Int32 to = (Int32)inputArguments[2];

            //Date and time of logging write module first
            memlog.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] dt = new byte[8];
            memlog.Read(dt, 0, 8);
            // The first 8 bytes are read from position 0 whatever the stream's earlier position
            // was. A fixed offset is added to that value to give the timestamp that is returned.
            long datetime = BitConverter.ToInt64(dt, 0) + 504911232000000000L;
            // Status 0 and the timestamp are written before validation, so a rejected request
            // still returns the timestamp along with the error code set below.
            outputArguments[0] = 0;//Valid can read
            outputArguments[1] = datetime;//Time stamp

            //Check arguments
            if ((to < from) || (from < 0) || (module <= 0))
            {
                // A reversed range, a negative start, or a module count of zero or less gets
                // status code 4097 together with ServiceResult.Good, not a bad OPC UA status.
                outputArguments[0] = 4097;
                return ServiceResult.Good;
            }

            //Requested records must lie inside the log memory
            long lastEnd = ((long)module * to + Math.Min(module, 8) + 1) * 8;
            // lastEnd is where the final read ends: the row for index to, its last copied module
            // min(module, 8) - 1, plus 8 bytes. For module 3 and to 1 it is (3 * 1 + 3 + 1) * 8 =
            // 56, which is where the read at offset 48 ends. The long cast keeps module * to from
            // overflowing Int32.
            if (lastEnd > memlog.Length)
            {
                outputArguments[0] = 4097;
                return ServiceResult.Good;
            }

            if (to >= from)
            {
                for (int i = 0; i < module && i < 8; i++)
                {
                    // Each module's output is a byte array with 8 bytes per requested record. For
                    // from 2 and to 4 that is 24 bytes.
                    outputArguments[2 + i] = new byte[8 * (to - from + 1)];
                }
                for (int i = from; i <= to; i++)
                {
                    for (int m = 0; m < module && m < 8; m++)
                    {
                        // The loop seeks for every record because slots of the same module lie
                        // module * 8 bytes apart. With module 3 and from 0, module 0 reads offsets
                        // 8 and 32 for records 0 and 1.
                        memlog.Seek(((long)module * i + m + 1) * 8, System.IO.SeekOrigin.Begin);//Skip
                        // (i - from) * 8 places record i at its position in the module's output
                        // array, so the first requested record lands at byte 0.
                        memlog.Read((byte[])outputArguments[2 + m], (i - from) * 8, 8);
                    }
                }
            }


            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the error id in [0], the timestamp in [1], the blob size 128 in [2] and the blob
        /// in [3]. Boolean settings become 4-byte ints holding 1 or 0. The layout leaves 8 bytes
        /// for Cycle, and the three configured counts start at 112, 116 and 120. When Value is
        /// null, only the error id is written.
        /// </summary>
        public ServiceResult GetSubsystemConfiguration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(
                    StatusCodes.BadUserAccessDenied,
                    new LocalizedText("Bad User : Access Denied"));
            }

            Api api = GetClientBySession(context.SessionId, false);
            if (api == null)
            {
                return new ServiceResult(
                    StatusCodes.BadNodeIdInvalid,
                    new LocalizedText("Create not called"));
            }

            // The configuration getters are reached through the IApiInternal cast, so the Api
            // instance must implement that interface or the cast throws.
            KsReturn<SubsystemConfiguration> cfg = ((IApiInternal)api).GetSubsystemConfiguration();
            outputArguments[0] = (int)cfg.ErrorId;

            if (cfg.Value != null)
            {
                outputArguments[1] = cfg.Value.TimeStamp;
                // The size is sent separately from the array, so a layout change must update both
                // this value and the array length.
                outputArguments[2] = 128; //blob size
                outputArguments[3] = new byte[128];
                BitConverter.GetBytes(cfg.Value.Cycle).CopyTo((byte[])outputArguments[3], 0);
                BitConverter.GetBytes((cfg.Value.ServerLog) ? 1 : 0).CopyTo((byte[])outputArguments[3], 8);
                BitConverter.GetBytes((cfg.Value.AutoRestart) ? 1 : 0).CopyTo((byte[])outputArguments[3], 12);
                BitConverter.GetBytes((cfg.Value.AutoRepair) ? 1 : 0).CopyTo((byte[])outputArguments[3], 16);
                BitConverter.GetBytes((cfg.Value.AutoConfig) ? 1 : 0).CopyTo((byte[])outputArguments[3], 20);
                BitConverter.GetBytes((cfg.Value.Dc) ? 1 : 0).CopyTo((byte[])outputArguments[3], 24);
                BitConverter.GetBytes((cfg.Value.DcCheck) ? 1 : 0).CopyTo((byte[])outputArguments[3], 28);
                BitConverter.GetBytes((cfg.Value.DcMasterShift) ? 1 : 0).CopyTo((byte[])outputArguments[3], 32);
                BitConverter.GetBytes((cfg.Value.Redundancy) ? 1 : 0).CopyTo((byte[])outputArguments[3], 36);
                BitConverter.GetBytes((cfg.Value.HotConnect) ? 1 : 0).CopyTo((byte[])outputArguments[3], 40);
                // AccessMode is an enum and is stored as its int value.
                BitConverter.GetBytes((int)cfg.Value.AccessMode).CopyTo((byte[])outputArguments[3], 44);
                BitConverter.GetBytes((cfg.Value.AxisInput) ? 1 : 0).CopyTo((byte[])outputArguments[3], 48);
                BitConverter.GetBytes((cfg.Value.AxisOutput) ? 1 : 0).CopyTo((byte[])outputArguments[3], 52);
                BitConverter.GetBytes((cfg.Value.SecondEncoder) ? 1 : 0).CopyTo((byte[])outputArguments[3], 56);
                BitConverter.GetBytes((cfg.Value.TorqueOffset) ? 1 : 0).CopyTo((byte[])outputArguments[3], 60);
                BitConverter.GetBytes((cfg.Value.SyncControlMode) ? 1 : 0).CopyTo((byte[])outputArguments[3], 64);
                BitConverter.GetBytes((cfg.Value.ActualVelocity) ? 1 : 0).CopyTo((byte[])outputArguments[3], 68);
                BitConverter.GetBytes((cfg.Value.ActualTorque) ? 1 : 0).CopyTo((byte[])outputArguments[3], 72);
                BitConverter.GetBytes((cfg.Value.ActualCurrent) ? 1 : 0).CopyTo((byte[])outputArguments[3], 76);
                BitConverter.GetBytes((cfg.Value.FollowingError) ? 1 : 0).CopyTo((byte[])outputArguments[3], 80);
                BitConverter.GetBytes((cfg.Value.TouchProbe) ? 1 : 0).CopyTo((byte[])outputArguments[3], 84);
                BitConverter.GetBytes((cfg.Value.MaxTorque) ? 1 : 0).CopyTo((byte[])outputArguments[3], 88);
                BitConverter.GetBytes((cfg.Value.MaxCurrent) ? 1 : 0).CopyTo((byte[])outputArguments[3], 92);
                BitConverter.GetBytes((cfg.Value.ProfilePosition) ? 1 : 0).CopyTo((byte[])outputArguments[3], 96);
                BitConverter.GetBytes((cfg.Value.ShutdownHandler) ? 1 : 0).CopyTo((byte[])outputArguments[3], 100);
                BitConverter.GetBytes((cfg.Value.BulkSynchronization) ? 1 : 0).CopyTo((byte[])outputArguments[3], 104);
                BitConverter.GetBytes((cfg.Value.Alias) ? 1 : 0).CopyTo((byte[])outputArguments[3], 108);
                BitConverter.GetBytes(cfg.Value.ConfiguredAxisCount).CopyTo((byte[])outputArguments[3], 112);
                BitConverter.GetBytes(cfg.Value.ConfiguredIoCount).CopyTo((byte[])outputArguments[3], 116);
                BitConverter.GetBytes(cfg.Value.ConfiguredModuleCount).CopyTo((byte[])outputArguments[3], 120);
            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the error id in [0], the trigger count in [1] and, in [2], one 40-byte blob per
        /// trigger. Each blob holds source type and type as ints at 0 and 4, the value as a double
        /// at 8, the source handle at 16, the index at 24, the bit offset at 28, and data type and
        /// variable as ints at 32 and 36. An empty list yields count 0 and an empty array.
        /// </summary>
        public ServiceResult GetTriggers(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(
                    StatusCodes.BadUserAccessDenied,
                    new LocalizedText("Bad User : Access Denied"));
            }

            Api api = GetClientBySession(context.SessionId, false);
            if (api == null)
            {
                return new ServiceResult(
                    StatusCodes.BadNodeIdInvalid,
                    new LocalizedText("Create not called"));
            }

            KsReturn<IList<McTriggerSource>> triggers = ((IApiInternal)api).GetTriggers();
            outputArguments[0] = (int)triggers.ErrorId;

            // A null list skips outputs 1 and 2, which keep whatever the caller supplied.
            if (triggers.Value != null)
            {
                outputArguments[1] = triggers.Value.Count;

                outputArguments[2] = new byte[triggers.Value.Count][];
                for (int i = 0; i < triggers.Value.Count; i++)
                {
                    ((byte[][])outputArguments[2])[i] = new byte[40];//Elements Blob
                    BitConverter.GetBytes((int)triggers.Value[i].SourceType).CopyTo(((byte[][])outputArguments[2])[i], 0);
                    BitConverter.GetBytes((int)triggers.Value[i].Type).CopyTo(((byte[][])outputArguments[2])[i], 4);
                    // Value is converted to double first, so it always takes 8 bytes whatever its
                    // declared type.
                    BitConverter.GetBytes((Double)(triggers.Value[i].Value)).CopyTo(((byte[][])outputArguments[2])[i], 8);
                    // The layout leaves 8 bytes for SourceHandle before SourceIndex at 24.
                    BitConverter.GetBytes(triggers.Value[i].SourceHandle).CopyTo(((byte[][])outputArguments[2])[i], 16);
                    BitConverter.GetBytes(triggers.Value[i].SourceIndex).CopyTo(((byte[][])outputArguments[2])[i], 24);
                    BitConverter.GetBytes(triggers.Value[i].SourceBitOffset).CopyTo(((byte[][])outputArguments[2])[i], 28);
                    BitConverter.GetBytes((int)triggers.Value[i].DataType).CopyTo(((byte[][])outputArguments[2])[i], 32);
                    BitConverter.GetBytes((int)triggers.Value[i].Variable).CopyTo(((byte[][])outputArguments[2])[i], 36);
                }
            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the error id in [0], the group count in [1] and, in [2], one 264-byte blob per
        /// group. Each blob holds the ulong key in bytes 0 to 7, then 64 ints from byte 8. Each
        /// group's int array needs at least 64 entries or the indexing throws, and entries past 64
        /// are not sent.
        /// </summary>
        public ServiceResult GetGroupsConfiguration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(
                    StatusCodes.BadUserAccessDenied,
                    new LocalizedText("Bad User : Access Denied"));
            }

            Api api = GetClientBySession(context.SessionId, false);
            if (api == null)
            {
                return new ServiceResult(
                    StatusCodes.BadNodeIdInvalid,
                    new LocalizedText("Create not called"));
            }

            KsReturn<IList<KeyValuePair<ulong, int[]>>> groups = ((IApiInternal)api).GetGroupsConfiguration();
            outputArguments[0] = (int)groups.ErrorId;

            if (groups.Value != null)
            {
                outputArguments[1] = groups.Value.Count;

                outputArguments[2] = new byte[groups.Value.Count][];
                for (int i = 0; i < groups.Value.Count; i++)
                {
                    ((byte[][])outputArguments[2])[i] = new byte[4 * 64 + 8];//Elements Blob
                    BitConverter.GetBytes(groups.Value[i].Key).CopyTo(((byte[][])outputArguments[2])[i], 0);
                    // Slot j goes to offset 8 + 4 * j, so j = 63 lands at 260 and fills the blob
                    // through its last byte, 263.
                    for (int j = 0; j < 64; j++)
                    {
                        BitConverter.GetBytes(groups.Value[i].Value[j]).CopyTo(((byte[][])outputArguments[2])[i], 8 + 4 * j);
                    }
                }
            }

            return ServiceResult.Good;
        }

        /// <summary>
        /// Returns the error id in [0], the timestamp in [1], the blob size in [2] and the blob in
        /// [3] for the axis whose index is unboxed from inputArguments[0]. Booleans are packed as
        /// 4-byte ints holding 1 or 0. The gaps between offsets show which fields take 4 bytes and
        /// which take 8; for example, the soft limits sit at 80 and 88. When Value is null, only
        /// the error id is written.
        /// </summary>
        public ServiceResult GetAxisConfiguration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(
                    StatusCodes.BadUserAccessDenied,
                    new LocalizedText("Bad User : Access Denied"));
            }

            Api api = GetClientBySession(context.SessionId, false);
            if (api == null)
            {
                return new ServiceResult(
                    StatusCodes.BadNodeIdInvalid,
                    new LocalizedText("Create not called"));
            }

            KsReturn<AxisConfiguration> configuration = ((IApiInternal)api).GetAxisConfiguration((Int32)inputArguments[0]);
            outputArguments[0] = (int)configuration.ErrorId;

            if (configuration.Value != null)
            {
                outputArguments[1] = configuration.Value.TimeStamp;
                // 488 is where the last field, EnableModulo, ends: offset 484 plus 4 bytes. The
                // allocated array is longer, and its extra bytes stay zero.
                outputArguments[2] = 488; //blob size
                outputArguments[3] = new byte[490];
                BitConverter.GetBytes(configuration.Value.Interpolation).CopyTo((byte[])outputArguments[3], 0);
                BitConverter.GetBytes(configuration.Value.Alias).CopyTo((byte[])outputArguments[3], 8);
                BitConverter.GetBytes(configuration.Value.ControlMode).CopyTo((byte[])outputArguments[3], 12);
                BitConverter.GetBytes(configuration.Value.AvailableModes).CopyTo((byte[])outputArguments[3], 16);
                BitConverter.GetBytes((configuration.Value.HomeSwitchType) ? 1 : 0).CopyTo((byte[])outputArguments[3], 20);
                BitConverter.GetBytes(configuration.Value.HomeSwitchIndex).CopyTo((byte[])outputArguments[3], 24);
                BitConverter.GetBytes(configuration.Value.HomeSwitchOffset).CopyTo((byte[])outputArguments[3], 28);
                BitConverter.GetBytes((configuration.Value.HomeSwitchInvert) ? 1 : 0).CopyTo((byte[])outputArguments[3], 32);
                BitConverter.GetBytes((configuration.Value.PositiveLimitSwitchType) ? 1 : 0).CopyTo((byte[])outputArguments[3], 36);
                BitConverter.GetBytes(configuration.Value.PositiveLimitSwitchIndex).CopyTo((byte[])outputArguments[3], 40);
                BitConverter.GetBytes(configuration.Value.PositiveLimitSwitchOffset).CopyTo((byte[])outputArguments[3], 44);
                BitConverter.GetBytes((configuration.Value.PositiveLimitSwitchInvert) ? 1 : 0).CopyTo((byte[])outputArguments[3], 48);
                BitConverter.GetBytes((configuration.Value.PositiveLimitSwitchEnable) ? 1 : 0).CopyTo((byte[])outputArguments[3], 52);
                BitConverter.GetBytes((configuration.Value.NegativeLimitSwitchType) ? 1 : 0).CopyTo((byte[])outputArguments[3], 56);
                BitConverter.GetBytes(configuration.Value.NegativeLimitSwitchIndex).CopyTo((byte[])outputArguments[3], 60);
                BitConverter.GetBytes(configuration.Value.NegativeLimitSwitchOffset).CopyTo((byte[])outputArguments[3], 64);
                BitConverter.GetBytes((configuration.Value.NegativeLimitSwitchInvert) ? 1 : 0).CopyTo((byte[])outputArguments[3], 68);
                BitConverter.GetBytes((configuration.Value.NegativeLimitSwitchEnable) ? 1 : 0).CopyTo((byte[])outputArguments[3], 72);
                BitConverter.GetBytes((configuration.Value.PositiveLimitSoftEnable) ? 1 : 0).CopyTo((byte[])outputArguments[3], 76);
                // PositiveLimitSoft and NegativeLimitSoft each have 8 bytes, and
                // NegativeLimitSoftEnable follows them at 96.
                BitConverter.GetBytes(configuration.Value.PositiveLimitSoft).CopyTo((byte[])outputArguments[3], 80);
                BitConverter.GetBytes(configuration.Value.NegativeLimitSoft).CopyTo((byte[])outputArguments[3], 88);
                BitConverter.GetBytes((configuration.Value.NegativeLimitSoftEnable) ? 1 : 0).CopyTo((byte[])outputArguments[3], 96);
                BitConverter.GetBytes((configuration.Value.PositionLagMonitoringEnable) ? 1 : 0).CopyTo((byte[])outputArguments[3], 100);
                BitConverter.GetBytes(configuration.Value.CountPerUnitNumerator).CopyTo((byte[])outputArguments[3], 104);
                BitConverter.GetBytes(configuration.Value.CountPerUnitDenominator).CopyTo((byte[])outputArguments[3], 112);
                BitConverter.GetBytes((configuration.Value.CountPerUnitInvert) ? 1 : 0).CopyTo((byte[])outputArguments[3], 120);
                BitConverter.GetBytes((configuration.Value.SecCountPerUnitInvert) ? 1 : 0).CopyTo((byte[])outputArguments[3], 124);
                BitConverter.GetBytes(configuration.Value.SecCountPerUnitNumerator).CopyTo((byte[])outputArguments[3], 128);
                BitConverter.GetBytes(configuration.Value.SecCountPerUnitDenominator).CopyTo((byte[])outputArguments[3], 136);
                BitConverter.GetBytes(configuration.Value.PosToVelRatio).CopyTo((byte[])outputArguments[3], 144);
                BitConverter.GetBytes(configuration.Value.TorquePolarityReverse).CopyTo((byte[])outputArguments[3], 152);
                BitConverter.GetBytes((configuration.Value.RealUnitConversion) ? 1 : 0).CopyTo((byte[])outputArguments[3], 156);
                BitConverter.GetBytes(configuration.Value.MotionProfileType).CopyTo((byte[])outputArguments[3], 160);
                BitConverter.GetBytes(configuration.Value.MinimumFollowingError).CopyTo((byte[])outputArguments[3], 164);
                BitConverter.GetBytes(configuration.Value.MaximumFollowingError).CopyTo((byte[])outputArguments[3], 172);
                BitConverter.GetBytes(configuration.Value.MaximumVelocity).CopyTo((byte[])outputArguments[3], 180);
                BitConverter.GetBytes(configuration.Value.Acceleration).CopyTo((byte[])outputArguments[3], 188);
                BitConverter.GetBytes(configuration.Value.Deceleration).CopyTo((byte[])outputArguments[3], 196);
                BitConverter.GetBytes(configuration.Value.Jerk).CopyTo((byte[])outputArguments[3], 204);
                BitConverter.GetBytes(configuration.Value.Jolt).CopyTo((byte[])outputArguments[3], 212);
                BitConverter.GetBytes(configuration.Value.FeedbackDelay).CopyTo((byte[])outputArguments[3], 220);
                BitConverter.GetBytes(configuration.Value.VelocityKP).CopyTo((byte[])outputArguments[3], 228);
                BitConverter.GetBytes(configuration.Value.VelocityKI).CopyTo((byte[])outputArguments[3], 236);
                BitConverter.GetBytes(configuration.Value.VelocityKILimitPercent).CopyTo((byte[])outputArguments[3], 244);
                BitConverter.GetBytes(configuration.Value.VelocityKD).CopyTo((byte[])outputArguments[3], 252);
                BitConverter.GetBytes(configuration.Value.VelocityKV).CopyTo((byte[])outputArguments[3], 260);
                BitConverter.GetBytes(configuration.Value.VelocityKAA).CopyTo((byte[])outputArguments[3], 268);
                BitConverter.GetBytes(configuration.Value.VelocityKAD).CopyTo((byte[])outputArguments[3], 276);
                BitConverter.GetBytes(configuration.Value.VelocityKJ).CopyTo((byte[])outputArguments[3], 284);
                BitConverter.GetBytes(configuration.Value.VelocityReducedGainsDelay).CopyTo((byte[])outputArguments[3], 292);
                BitConverter.GetBytes(configuration.Value.VelocityRgFactor).CopyTo((byte[])outputArguments[3], 300);
                // The two stopped-only and second-encoder flags in each gain block are the only
                // booleans there; the gains between them are laid out in 8-byte steps.
                BitConverter.GetBytes((configuration.Value.VelocityKIStoppedOnly) ? 1 : 0).CopyTo((byte[])outputArguments[3], 308);
                BitConverter.GetBytes((configuration.Value.VelocityKDUseSecondEncoder) ? 1 : 0).CopyTo((byte[])outputArguments[3], 312);
                BitConverter.GetBytes(configuration.Value.VelocityMinimumOutput).CopyTo((byte[])outputArguments[3], 316);
                BitConverter.GetBytes(configuration.Value.VelocityMaximumOutput).CopyTo((byte[])outputArguments[3], 324);
                BitConverter.GetBytes(configuration.Value.TorqueKP).CopyTo((byte[])outputArguments[3], 332);
                BitConverter.GetBytes(configuration.Value.TorqueKI).CopyTo((byte[])outputArguments[3], 340);
                BitConverter.GetBytes(configuration.Value.TorqueKILimitPercent).CopyTo((byte[])outputArguments[3], 348);
                BitConverter.GetBytes(configuration.Value.TorqueKD).CopyTo((byte[])outputArguments[3], 356);
                BitConverter.GetBytes(configuration.Value.TorqueKV).CopyTo((byte[])outputArguments[3], 364);
                BitConverter.GetBytes(configuration.Value.TorqueKAA).CopyTo((byte[])outputArguments[3], 372);
                BitConverter.GetBytes(configuration.Value.TorqueKAD).CopyTo((byte[])outputArguments[3], 380);
                BitConverter.GetBytes(configuration.Value.TorqueKJ).CopyTo((byte[])outputArguments[3], 388);
                BitConverter.GetBytes(configuration.Value.TorqueReducedGainsDelay).CopyTo((byte[])outputArguments[3], 396);
                BitConverter.GetBytes(configuration.Value.TorqueRgFactor).CopyTo((byte[])outputArguments[3], 404);
                BitConverter.GetBytes((configuration.Value.TorqueKIStoppedOnly) ? 1 : 0).CopyTo((byte[])outputArguments[3], 412);
                BitConverter.GetBytes((configuration.Value.TorqueKDUseSecondEncoder) ? 1 : 0).CopyTo((byte[])outputArguments[3], 416);
                BitConverter.GetBytes(configuration.Value.TorqueMinimumOutput).CopyTo((byte[])outputArguments[3], 420);
                BitConverter.GetBytes(configuration.Value.TorqueMaximumOutput).CopyTo((byte[])outputArguments[3], 428);
                BitConverter.GetBytes(configuration.Value.SlaveHomeOffset).CopyTo((byte[])outputArguments[3], 436);
                BitConverter.GetBytes(configuration.Value.SlaveHomingMode).CopyTo((byte[])outputArguments[3], 444);
                BitConverter.GetBytes((configuration.Value.SlaveControlLimit) ? 1 : 0).CopyTo((byte[])outputArguments[3], 448);
                BitConverter.GetBytes(configuration.Value.VelocityFactor).CopyTo((byte[])outputArguments[3], 452);
                BitConverter.GetBytes(configuration.Value.AccelerationFactor).CopyTo((byte[])outputArguments[3], 460);
                BitConverter.GetBytes(configuration.Value.JerkFactor).CopyTo((byte[])outputArguments[3], 468);
                BitConverter.GetBytes(configuration.Value.ModuloValue).CopyTo((byte[])outputArguments[3], 476);
                // EnableModulo is the final field; anything added after it must move the reported
                // blob size past its end.
                BitConverter.GetBytes((configuration.Value.EnableModulo) ? 1 : 0).CopyTo((byte[])outputArguments[3], 484);
            }


            return ServiceResult.Good;
        }
    }
}
