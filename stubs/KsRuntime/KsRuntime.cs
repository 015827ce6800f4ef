// Stands in for the EtherCAT runtime, the RTSS process KSruntime.rtss that the local API (004) starts for an
// instance through the real-time subsystem (RTProcess.Start(...\bin\KSruntime.rtss, "<instance>")); here the
// real-time subsystem's stand-in starts this program for that image through its launch.txt. It holds the
// instance's singleton mutex, creates the command memory, events and mutex, signals KsRunning and answers each
// command written to the command memory from the bus of Bus.cs (its axes: Axes.cs and K4Motion.cs, their drives: Drives.cs,
// their test and tuning commands: AxisTests.cs, their digital I/O: AxisIo.cs; its slaves' files (FoE): Foe.cs; its axis groups:
// Groups.cs, with their splines and kinematics: Splines.cs, Kinematics.cs; touch probes, switches and triggers:
// Signals.cs; its user variables: Variables.cs; its data log: Log.cs; its diagnostics: Diagnostics.cs; its message
// logs: Messages.cs), until KsDestroy is set or it is killed.
// Command layout (as the API writes it): function id at 0, the answer's KsError at 4, the arguments from 8 and
// the answer right after them; a command's status record is 56 bytes (handle at +0, value length at +16, then
// done, in-sync, in-velocity, busy, active, aborted, error and error id, 4 bytes each).
// An unknown function answers errFeatureUnavailable, the runtime's "not available" answer (Unserved.cs).
// The older protocol of 013's EtherCATLink (ksm64link.rtss: KSMSpace, KSMAPICmd/KSMAPIAck, KSMAPIMutex) is meant
// to be a second link class beside K4Link over the same Bus, chosen by an argument that launch.txt gives for that
// image (ksm64link.rtss=.../KSruntime.exe ksm): KsmLink.cs.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Runtime
{
    /// <summary>A command's bytes, read and answered at a cursor that starts at the arguments.</summary>
    internal class Frame
    {
        public readonly byte[] Data;
        public int At = 8;

        /// <summary>The error of the last status record put, if it had one.</summary>
        public KsError CommandError;

        public Frame(byte[] data)
        {
            Data = data;
        }

        public int Int() => BitConverter.ToInt32(Data, (At += 4) - 4);
        public double Double() => BitConverter.ToDouble(Data, (At += 8) - 8);
        public ulong ULong() => BitConverter.ToUInt64(Data, (At += 8) - 8);

        public byte[] Bytes(int length)
        {
            byte[] bytes = new byte[Math.Max(0, Math.Min(length, Data.Length - At))];
            Array.Copy(Data, At, bytes, 0, bytes.Length);
            At += length;
            return bytes;
        }

        public string Text(int length) => Encoding.ASCII.GetString(Bytes(length)).TrimEnd('\0');

        public void Put(byte[] bytes, int length = -1)
        {
            Array.Copy(bytes, 0, Data, At, Math.Min(bytes.Length, length < 0 ? bytes.Length : length));
            At += length < 0 ? bytes.Length : length;
        }

        public void Put(int value) => Put(BitConverter.GetBytes(value));
        public void Put(uint value) => Put(BitConverter.GetBytes(value));
        public void Put(ushort value) => Put(BitConverter.GetBytes(value));
        public void Put(double value) => Put(BitConverter.GetBytes(value));
        public void Put(string text, int length) => Put(Encoding.ASCII.GetBytes(text), length);

        public void Put(Command command)
        {
            if (command.Error != KsError.errNoError)
                CommandError = command.Error;
            Put(BitConverter.GetBytes(command.Handle));
            At += 8;
            foreach (int value in new[] { command.ValueLength, command.Done ? 1 : 0, command.InSync ? 1 : command.InSyncLatch, command.InVelocity ? 1 : 0, command.Busy ? 1 : 0,
                                          command.Busy && command.Active ? 1 : 0, command.Aborted ? 1 : 0, command.Error != KsError.errNoError ? 1 : 0, (int)command.Error, 0 })
                Put(value);
            if (command.Done && command.Value != null)
                Put(command.Value);
        }

        /// <summary>Reads the identity of a slave's record (as Put(Slave, Bus) writes it) and its image sizes.</summary>
        public Slave Slave()
        {
            var slave = new Slave { Name = Text(64), Vendor = (uint)Int(), Product = (uint)Int(), Revision = (uint)Int(), Serial = (uint)Int() };
            At += 8;
            slave.Address = BitConverter.ToUInt16(Data, At);
            slave.Alias = BitConverter.ToUInt16(Data, At + 2);
            At += 16;
            slave.Inputs = new byte[Int()];
            slave.Outputs = new byte[Int()];
            return slave;
        }

        /// <summary>A slave's record: name, identity, addresses, states, image sizes and cycle (microseconds).</summary>
        public void Put(Slave slave, Bus bus)
        {
            Put(slave.Name, 64);
            foreach (uint value in new[] { slave.Vendor, slave.Product, slave.Revision, slave.Serial, (uint)slave.Id, 0u })
                Put(value);
            Put(slave.PhysAddress);
            Put(slave.Alias);
            Put((ushort)0);
            At += 2;
            foreach (int value in new[] { (int)slave.State, (int)slave.Requested, slave.Inputs.Length, slave.Outputs.Length, (int)Math.Round(bus.CycleTime * 1e6) })
                Put(value);
            Put((ushort)0);
        }
    }

    /// <summary>The command link of the K4 protocol that 004 and 013's Api speak.</summary>
    internal partial class K4Link
    {
        private const int CommandSize = 70000;
        private readonly RTSharedMemory _memory;
        private readonly RTSharedMemory _ksMemory;
        private readonly RTSharedMemory _license;
        private readonly RTEventWaitHandle _request;
        private readonly RTEventWaitHandle _acknowledge;
        private readonly Bus _bus;
        private readonly Messages _messages;
        private readonly string _suffix;

        public K4Link(string suffix, Bus bus)
        {
            _bus = bus;
            _suffix = suffix;
            _messages = bus.Messages = new Messages(suffix);
            _memory = new RTSharedMemory(CommandSize, "KsCmdMemory" + suffix);
            _ksMemory = new RTSharedMemory(1048576, "KsMemory" + suffix);
            // The licence the runtime found (customer id, fieldbus, cycle, redundancy, hot connect, multi-instance,
            // motion, axes, PLC: nine 4-byte fields), all zero: nothing is licensed.
            _license = new RTSharedMemory(36, "KsLicenseStatus" + suffix);
            new RTMutex(false, "KsCmdMutex" + suffix);
            _request = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KsCmdReqEvt" + suffix);
            _acknowledge = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KsCmdAckEvt" + suffix);
            _request.Reset();
            _acknowledge.Reset();
        }

        /// <summary>Answers the command waiting in the command memory, if one is.</summary>
        public void Serve()
        {
            _bus.Advance();
            if (!_request.WaitOne(0))
                return;
            var frame = new Frame(new byte[CommandSize]);
            _memory.Seek(0, SeekOrigin.Begin);
            _memory.Read(frame.Data, 0, CommandSize);
            var function = (KsFunctions)BitConverter.ToInt32(frame.Data, 0);
            KsLogSource source = SourceOf(function, frame.Data, out int index);
            string name = function.ToString().StartsWith("fct") ? function.ToString().Substring(3) : function.ToString();
            _messages.Trace(source, index, name);
            KsError error;
            try
            {
                error = Execute(function, frame);
            }
            catch (Exception)
            {
                error = KsError.errFailed;
            }
            if (error != KsError.errNoError || frame.CommandError != KsError.errNoError)
                _messages.Error(source, index, name, error != KsError.errNoError ? error : frame.CommandError);
            Array.Copy(BitConverter.GetBytes((int)error), 0, frame.Data, 4, 4);
            _memory.Seek(0, SeekOrigin.Begin);
            _memory.Write(frame.Data, 0, CommandSize);
            _acknowledge.Set();
        }

        private bool Configurable => _bus.State == EthercatState.ecatOffline;

        /// <summary>What a command addresses, for the message logs: a group, axis, cam table, IO module or slave (the index its first argument gives), else the bus.</summary>
        private static KsLogSource SourceOf(KsFunctions function, byte[] request, out int index)
        {
            index = BitConverter.ToInt32(request, 8);
            string name = function.ToString();
            if (function >= KsFunctions.fctAddAxisToGroup)
                return KsLogSource.logGroup;
            if (function == KsFunctions.fctSetCamTable || function == KsFunctions.fctGetCamTable)
                return KsLogSource.logCam;
            if (function >= KsFunctions.fctGetAxisAvailableControlModes && function != KsFunctions.fctUpdateCommand && function != KsFunctions.fctGetAxesStatus
                && function != KsFunctions.fctGetGroupsStatus
                || name.Contains("Axis") && function != KsFunctions.fctSetAxisAccessMode)
                return KsLogSource.logAxis;
            if (name.Contains("IO") || name.Contains("Output") || name.Contains("Input"))
                return KsLogSource.logModule;
            if (name.Contains("Slave") || name.StartsWith("fctCoe") || name.StartsWith("fctAoe") || name.StartsWith("fctFoe")
                || name.StartsWith("fctSoe") || name.StartsWith("fctVoe") || name.StartsWith("fctEoe"))
                return KsLogSource.logSlave;
            index = 0;
            return KsLogSource.logEthercat;
        }

        private KsError Execute(KsFunctions function, Frame f)
        {
            int io = function - KsFunctions.fctWriteOutputBit;
            if (io >= 0 && io < 16)
            {
                // Write outputs, read outputs, force inputs, read inputs; bit, byte, word, dword each.
                int index = f.Int(), offset = f.Int();
                uint value = io / 4 % 2 == 0 ? (io % 4 == 0 ? (uint)f.Int() : BitConverter.ToUInt32(f.Data, f.At)) : 0;
                KsError error = _bus.Io(index, io / 4, io % 4 == 0 ? 0 : 1 << (io % 4 - 1), offset, ref value);
                if (io / 4 % 2 == 1)
                    f.Put(value);
                return error;
            }
            string name = function.ToString();
            if (name.StartsWith("fctEnable") && Enum.TryParse("feature" + name.Substring(9), out KsFeature feature))
            {
                if (!Configurable)
                    return KsError.errWrongSubsystemState;
                _bus.Features[feature] = f.Int();
                return KsError.errNoError;
            }
            int at;
            switch (function)
            {
                case KsFunctions.fctSetCycleTime:
                    double cycle = f.Double();
                    if (!Configurable)
                        return KsError.errWrongSubsystemState;
                    if (cycle <= 0)
                        return KsError.errInvalidCycleTime;
                    _bus.CycleTime = cycle;
                    return KsError.errNoError;
                case KsFunctions.fctGetFeatureStatus:
                    var asked = (KsFeature)f.Int();
                    f.Put(asked == KsFeature.featureCycleTime ? _bus.CycleTime : _bus.Features.TryGetValue(asked, out double value) ? value : 0);
                    return KsError.errNoError;
                case KsFunctions.fctConfigureDc:
                case KsFunctions.fctSetAxisAccessMode:
                case KsFunctions.fctEnableSynchronizedControlMode:
                    // Settings kept under a feature named otherwise than the command. DC: active, check, master shift,
                    // then the reference slave, which no feature reads back.
                    if (!Configurable)
                        return KsError.errWrongSubsystemState;
                    if (function == KsFunctions.fctConfigureDc)
                        foreach (KsFeature dc in new[] { KsFeature.featureDc, KsFeature.featureDcCheck, KsFeature.featureDcMasterShift })
                            _bus.Features[dc] = f.Int();
                    else
                        _bus.Features[function == KsFunctions.fctSetAxisAccessMode ? KsFeature.featureAccessMode : KsFeature.featureSyncControlMode] = f.Int();
                    return KsError.errNoError;
                case KsFunctions.fctSetConfiguredIoCount:
                case KsFunctions.fctSetConfiguredAxesCount:
                    int count = f.Int();
                    if (!Configurable)
                        return KsError.errWrongSubsystemState;
                    if (count < 0)
                        return KsError.errWrongParameter;
                    if (function == KsFunctions.fctSetConfiguredIoCount)
                        _bus.ConfiguredIoCount = count;
                    else
                        _bus.ConfiguredAxesCount = count;
                    return KsError.errNoError;
                case KsFunctions.fctGetConfiguredIoCount:
                    f.Put(_bus.ConfiguredIoCount);
                    return KsError.errNoError;
                case KsFunctions.fctGetConfiguredAxesCount:
                    f.Put(_bus.ConfiguredAxesCount);
                    return KsError.errNoError;
                case KsFunctions.fctConfigureAxis:
                    // Index, resolution, custom motor and its library, then the slave record from 24.
                    at = f.Int();
                    int resolution = f.Int();
                    f.At = 24;
                    Slave wanted = f.Slave();
                    wanted.Resolution = resolution;
                    return _bus.Configure(true, at, wanted);
                case KsFunctions.fctConfigureIo:
                    at = f.Int();
                    return _bus.Configure(false, at, f.Slave());

                case KsFunctions.fctStart:
                    f.Put(_bus.Start(null));
                    return KsError.errNoError;
                case KsFunctions.fctStartFromConfiguration:
                    string file = f.Text(260);
                    f.Put(_bus.Start(file));
                    return KsError.errNoError;
                case KsFunctions.fctStop:
                    f.Put(_bus.Stop());
                    return KsError.errNoError;
                case KsFunctions.fctRestart:
                    f.Put(_bus.Restart());
                    return KsError.errNoError;
                case KsFunctions.fctRequestState:
                    var state = (EthercatState)f.Int();
                    f.Put(_bus.RequestState(state));
                    return KsError.errNoError;
                case KsFunctions.fctGetStatus:
                    PutStatus(f);
                    return KsError.errNoError;

                case KsFunctions.fctGetStatusEx:
                    PutStatusEx(f);
                    return KsError.errNoError;
                case KsFunctions.fctGetGroupsStatus:
                    return PutGroupsStatus(f);
                case KsFunctions.fctEnableAliases:
                    _bus.Aliases = f.Int() == 1;
                    return KsError.errNoError;
                case KsFunctions.fctGetAliasesStatus:
                    f.Put(_bus.Aliases ? 1 : 0);
                    return KsError.errNoError;

                case KsFunctions.fctReadAxisAlias:
                case KsFunctions.fctReadIOAlias:
                case KsFunctions.fctWriteAxisAlias:
                case KsFunctions.fctWriteIOAlias:
                    // Addressed by index even while aliases are enabled; the alias at 12, read or written.
                    at = f.Int();
                    bool ofAxis = function == KsFunctions.fctReadAxisAlias || function == KsFunctions.fctWriteAxisAlias;
                    Slave slave = at < 0 ? null : ofAxis ? (at < _bus.Axes.Count ? _bus.Axes[at].Slave : null) : at < _bus.IoModules.Count ? _bus.IoModules[at] : null;
                    if (slave == null)
                        return KsError.errWrongParameter;
                    if (function == KsFunctions.fctReadAxisAlias || function == KsFunctions.fctReadIOAlias)
                    {
                        f.Put((int)slave.Alias);
                        return KsError.errNoError;
                    }
                    int alias = f.Int();
                    if (alias < 0 || alias > ushort.MaxValue)
                        return KsError.errWrongParameter;
                    slave.Alias = (ushort)alias;
                    return KsError.errNoError;
                case KsFunctions.fctReadSlaveAlias:
                case KsFunctions.fctWriteSlaveAlias:
                    // Slave, the alias at 12 (two bytes), the status at 16.
                    slave = _bus.SlaveAt(f.Int());
                    if (slave != null && function == KsFunctions.fctWriteSlaveAlias)
                        slave.Alias = BitConverter.ToUInt16(f.Data, 12);
                    else if (slave != null)
                        f.Put(slave.Alias);
                    f.At = 16;
                    f.Put(Bus.Immediate(slave == null ? KsError.errUnknownSlave : KsError.errNoError));
                    return KsError.errNoError;
                case KsFunctions.fctGetSlaveById:
                case KsFunctions.fctGetIOByIndex:
                    at = f.Int();
                    slave = function == KsFunctions.fctGetSlaveById ? _bus.SlaveAt(at) : _bus.IoAt(at);
                    if (slave == null)
                        return KsError.errWrongParameter;
                    f.Put(slave, _bus);
                    return KsError.errNoError;
                case KsFunctions.fctGetAxisByIndex:
                    Axis axis = _bus.AxisAt(f.Int());
                    if (axis == null)
                        return KsError.errWrongParameter;
                    // Resolution, then the objects mapped to its inputs and outputs, a bit each.
                    _bus.Mapping(axis, out uint inputs, out uint outputs);
                    f.Put(axis.Resolution);
                    f.Put(inputs);
                    f.Put(outputs);
                    f.Put(axis.Slave, _bus);
                    return KsError.errNoError;
                case KsFunctions.fctRequestSlaveState:
                    slave = _bus.SlaveAt(f.Int());
                    f.Put(_bus.RequestSlaveState(slave, (EthercatState)f.Int()));
                    return KsError.errNoError;

                case KsFunctions.fctCoeReadSdoObject:
                case KsFunctions.fctCoeWriteSdoObject:
                case KsFunctions.fctReadIOSdoObject:
                case KsFunctions.fctWriteIOSdoObject:
                case KsFunctions.fctReadAxisSdoObject:
                case KsFunctions.fctWriteAxisSdoObject:
                    at = f.Int();
                    slave = function <= KsFunctions.fctCoeWriteSdoObject ? _bus.MailboxSlave(at)
                        : function <= KsFunctions.fctWriteIOSdoObject ? _bus.IoAt(at)
                        : _bus.AxisAt(at)?.Slave;
                    int index = f.Int(), subIndex = f.Int(), completeAccess = f.Int(), length = f.Int();
                    bool write = function == KsFunctions.fctCoeWriteSdoObject || function == KsFunctions.fctWriteIOSdoObject || function == KsFunctions.fctWriteAxisSdoObject;
                    int record = f.At;
                    f.At = record + 56;
                    Command sdo = _bus.Sdo(slave, index, subIndex, write ? f.Bytes(length) : null, out byte[] read);
                    f.At = record;
                    f.Put(sdo);
                    if (!write && sdo.Done)
                        f.Put(read, Math.Min(read.Length, length));
                    return KsError.errNoError;

                case KsFunctions.fctCoeReadSdoODList:
                    // Slave, list type, the room for the list; the list's length in bytes at 20, the status at 24, the list from 80.
                    slave = _bus.MailboxSlave(f.Int());
                    int listType = f.Int(), room = f.Int();
                    Command list = _bus.ObjectList(slave, listType, out ushort[] indexes);
                    int copied = Math.Min(indexes.Length * 2, Math.Max(0, room)) / 2;
                    f.Put(copied * 2);
                    f.Put(list);
                    f.At = 80;
                    foreach (ushort entry in indexes.Take(copied))
                        f.Put(entry);
                    return KsError.errNoError;
                case KsFunctions.fctCoeReadSdoObjectDescription:
                case KsFunctions.fctCoeReadSdoEntryDescription:
                    // Slave, the index at 68 (and the sub-index at 70); the status at 12, the description from 68.
                    slave = _bus.MailboxSlave(f.Int());
                    bool entryDescription = function == KsFunctions.fctCoeReadSdoEntryDescription;
                    Command described = _bus.Describe(slave, BitConverter.ToUInt16(f.Data, 68), entryDescription ? f.Data[70] : -1, out byte[] description);
                    f.At = 12;
                    f.Put(described);
                    f.Put(description);
                    return KsError.errNoError;

                case KsFunctions.fctAddVariable:
                case KsFunctions.fctGetVariable:
                case KsFunctions.fctGetVariables:
                case KsFunctions.fctRemoveVariable:
                case KsFunctions.fctGetDirectories:
                    return ExecuteVariable(function, f);
                case KsFunctions.fctReadAxisInputs:
                case KsFunctions.fctReadAxisOutputs:
                case KsFunctions.fctWriteAxisOutputs:
                    return ExecuteAxisIo(function, f);
                case KsFunctions.fctFoeReadFileToFile:
                case KsFunctions.fctFoeWriteFileFromFile:
                    return ExecuteFoe(function, f);
                case KsFunctions.fctSetTrigger:
                case KsFunctions.fctGetTrigger:
                case KsFunctions.fctGetTriggers:
                    return ExecuteTrigger(function, f);
                case KsFunctions.fctLog:
                    return Log(f);
                case KsFunctions.fctDebugMessage:
                    return _messages.User(f);
                case KsFunctions.fctSetCategoryName:
                    return _messages.SetCategoryName(f);
                case KsFunctions.fctGetCategoryName:
                    return _messages.GetCategoryName(f);

                case KsFunctions.fctGetCommandStatus:
                case KsFunctions.fctAbortCommand:
                    ulong handle = f.ULong();
                    f.At = 64;
                    f.Put(function == KsFunctions.fctAbortCommand ? _bus.Abort(handle) : _bus.Find(handle));
                    return KsError.errNoError;
            }
            return function >= KsFunctions.fctAddAxisToGroup ? ExecuteGroup(function, f) : ExecuteMotion(function, f);
        }

        /// <summary>The status answer at its fixed places: states and counts, then the diagnostics from 3100.</summary>
        private void PutStatus(Frame f)
        {
            foreach (int value in new[] { (int)_bus.State, (int)_bus.Requested, _bus.Slaves.Count, _bus.IoModules.Count, _bus.Axes.Count })
                f.Put(value);
            for (int i = 0; i < _bus.Slaves.Count && i < 256; i++)
                f.Put((int)_bus.Slaves[i].State);
            for (int i = 0; i < _bus.IoModules.Count && i < 256; i++)
            {
                f.At = (263 + i) * 4;
                f.Put((int)_bus.IoModules[i].State);
            }
            for (int i = 0; i < _bus.Axes.Count && i < 256; i++)
            {
                f.At = (519 + i) * 4;
                f.Put((int)_bus.StateOf(_bus.Axes[i]));
            }
            PutDiagnostics(f, 3100);
        }
    }

    internal static class Program
    {
        /// <summary>Arguments as the API starts the runtime: the instance number.</summary>
        private static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "ksm")
                return KsmLink.Run();
            int instance = args.Length > 0 && int.TryParse(args[args.Length - 1], out int n) ? n : 0;
            string suffix = instance > 0 ? "_" + instance : "";
            var singleton = new RTMutex(false, "KsRuntimeSingleton" + suffix);
            if (!singleton.WaitOne(0))
            {
                Console.Error.WriteLine("KSruntime: instance " + instance + " is already running");
                return 1;
            }
            var running = new RTEventWaitHandle(false, EventResetMode.ManualReset, "KsRunning" + suffix);
            var destroy = new RTEventWaitHandle(false, EventResetMode.ManualReset, "KsDestroy" + suffix);
            destroy.Reset();
            string folder = Environment.GetEnvironmentVariable("RTX64_STANDIN_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "rtx64-standin");
            var link = new K4Link(suffix, new Bus(Path.Combine(folder, "ksbus" + suffix + ".txt")));
            running.Set();
            while (!destroy.WaitOne(0))
            {
                link.Serve();
                Thread.Sleep(1);
            }
            running.Reset();
            singleton.ReleaseMutex();
            return 0;
        }
    }
}
