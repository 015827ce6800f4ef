// Stands in for the EtherCAT runtime's master, the RTSS process that commands the machines on the bus: here a bus
// that a setting describes instead of real slaves. Its states follow the start, stop and state requests after a
// short simulated time, IO images and CoE objects keep what was written, and an axis moves to the position it is
// sent to at the velocity it is given. Protocol-neutral: the command links (KsRuntime.cs) decode and answer.
//
// The setting, ksbus.txt in the stand-in's state folder (ksbus_N.txt for instance N), one slave a line in bus
// order, '#' starts a comment:
//   kind name [key=value ...]                (name: one word)
//   kind    io (an IO module), axis (a drive), anything else (e.g. coupler) a plain slave
//   keys    vendor, product, revision, serial, alias (numbers, 0x for hex), in, out (process-image bytes),
//           resolution (an axis's counts per unit), and CoE objects 0xIIII:S=bytes (hex, in wire order)
// Each slave also holds its identity objects 0x1008:0 (name) and 0x1018:1-4, read-only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal class Slave
    {
        public int Id;
        public string Kind;
        public string Name;
        public uint Vendor, Product, Revision, Serial;
        public ushort Alias;
        public int Resolution = 10000;
        public byte[] Inputs = new byte[0];
        public byte[] Outputs = new byte[0];
        public EthercatState State = EthercatState.ecatOffline;
        public EthercatState Requested = EthercatState.ecatOffline;
        public readonly Dictionary<int, byte[]> Objects = new Dictionary<int, byte[]>();
        public readonly HashSet<int> ReadOnly = new HashSet<int>();
    }

    internal class Axis
    {
        public Slave Slave;
        public bool Powered;
        public double From, Target;
        public long Begin, End;
        public Command Motion;

        public double Position(long now) => now >= End ? Target : From + (Target - From) * (now - Begin) / (End - Begin);
    }

    /// <summary>A command's status record: busy until its simulated time has passed, then done.</summary>
    internal class Command
    {
        public ulong Handle;
        public long Due;
        public Action Complete;
        public Action Stopped;
        public bool Done, Aborted;
        public KsError Error;
        public int ValueLength;

        public bool Busy => !Done && !Aborted && Error == KsError.errNoError;
    }

    internal class Bus
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private readonly Dictionary<ulong, Command> _commands = new Dictionary<ulong, Command>();
        private ulong _lastHandle = 0x100;

        public static long Now => Clock.ElapsedMilliseconds;

        public readonly string SettingFile;
        public string LoadedFile;
        public List<Slave> Slaves = new List<Slave>();
        public List<Slave> IoModules = new List<Slave>();
        public List<Axis> Axes = new List<Axis>();
        public EthercatState State = EthercatState.ecatOffline;
        public EthercatState Requested = EthercatState.ecatOffline;
        public double CycleTime = 1;
        public int ConfiguredIoCount, ConfiguredAxesCount;
        public readonly Dictionary<KsFeature, double> Features = new Dictionary<KsFeature, double>();

        public Bus(string settingFile)
        {
            SettingFile = settingFile;
        }

        /// <summary>Completes the commands whose time has come.</summary>
        public void Advance()
        {
            foreach (Command command in _commands.Values.Where(c => c.Busy && c.Due <= Now).ToList())
            {
                command.Done = true;
                command.Complete?.Invoke();
            }
        }

        public static Command Immediate(KsError error) => new Command { Done = error == KsError.errNoError, Error = error };

        private Command Later(long milliseconds, Action complete)
        {
            var command = new Command { Handle = (1UL << 56) | ++_lastHandle, Due = Now + milliseconds, Complete = complete };
            _commands[command.Handle] = command;
            return command;
        }

        public Command Find(ulong handle) => _commands.TryGetValue(handle, out Command command) ? command : Immediate(KsError.errInvalidHandle);

        public Command Abort(ulong handle)
        {
            Command command = Find(handle);
            if (command.Busy)
            {
                command.Aborted = true;
                command.Stopped?.Invoke();
            }
            return command;
        }

        #region the bus and its states

        private static uint Number(string text) =>
            text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? uint.Parse(text.Substring(2), NumberStyles.HexNumber) : uint.Parse(text);

        private static int Key(int index, int subIndex) => (index << 8) | subIndex;

        /// <summary>Reads the bus from a setting file (see the head of this file).</summary>
        private KsError Load(string path)
        {
            if (!File.Exists(path))
                return KsError.errNoFile;
            var slaves = new List<Slave>();
            foreach (string line in File.ReadAllLines(path).Select(l => l.Split('#')[0].Trim()).Where(l => l.Length > 0))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var slave = new Slave { Id = slaves.Count, Kind = words[0].ToLowerInvariant(), Name = words.Length > 1 ? words[1] : words[0] };
                try
                {
                    foreach (string[] pair in words.Skip(2).Select(w => w.Split(new[] { '=' }, 2)))
                    {
                        string value = pair.Length > 1 ? pair[1] : "";
                        switch (pair[0].ToLowerInvariant())
                        {
                            case "vendor": slave.Vendor = Number(value); break;
                            case "product": slave.Product = Number(value); break;
                            case "revision": slave.Revision = Number(value); break;
                            case "serial": slave.Serial = Number(value); break;
                            case "alias": slave.Alias = (ushort)Number(value); break;
                            case "in": slave.Inputs = new byte[Number(value)]; break;
                            case "out": slave.Outputs = new byte[Number(value)]; break;
                            case "resolution": slave.Resolution = (int)Number(value); break;
                            default:
                                string[] address = pair[0].Split(':');
                                slave.Objects[Key((int)Number(address[0]), (int)Number(address[1]))] =
                                    Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(2 * i, 2), 16)).ToArray();
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    return KsError.errIncorrectFormat;
                }
                slave.Objects[Key(0x1008, 0)] = Encoding.ASCII.GetBytes(slave.Name);
                uint[] identity = { slave.Vendor, slave.Product, slave.Revision, slave.Serial };
                for (int i = 0; i < 4; i++)
                    slave.Objects[Key(0x1018, i + 1)] = BitConverter.GetBytes(identity[i]);
                slave.ReadOnly.UnionWith(new[] { Key(0x1008, 0), Key(0x1018, 1), Key(0x1018, 2), Key(0x1018, 3), Key(0x1018, 4) });
                slaves.Add(slave);
            }
            if (slaves.Count == 0)
                return KsError.errNoSlave;
            Slaves = slaves;
            IoModules = slaves.Where(s => s.Kind == "io").ToList();
            Axes = slaves.Where(s => s.Kind == "axis").Select(s => new Axis { Slave = s }).ToList();
            LoadedFile = path;
            return KsError.errNoError;
        }

        private void SetStates(EthercatState state)
        {
            State = Requested = state;
            foreach (Slave slave in Slaves)
                slave.State = slave.Requested = state;
        }

        /// <summary>Finds the bus (from the given file, else the setting) and brings it to OP.</summary>
        public Command Start(string file)
        {
            if (State != EthercatState.ecatOffline)
                return Immediate(State == EthercatState.ecatOP ? KsError.errNoError : KsError.errWrongSubsystemState);
            KsError error = Load(file ?? SettingFile);
            if (error != KsError.errNoError)
                return Immediate(error);
            SetStates(EthercatState.ecatInit);
            Requested = EthercatState.ecatOP;
            return Later(100, () => SetStates(EthercatState.ecatOP));
        }

        public Command Stop()
        {
            foreach (Command command in _commands.Values.Where(c => c.Busy).ToList())
                Abort(command.Handle);
            foreach (Axis axis in Axes)
                axis.Powered = false;
            SetStates(EthercatState.ecatOffline);
            return Immediate(KsError.errNoError);
        }

        public Command Restart()
        {
            string file = LoadedFile;
            Stop();
            return Start(file);
        }

        public Command RequestState(EthercatState state)
        {
            if (State == EthercatState.ecatOffline)
                return Immediate(KsError.errWrongSubsystemState);
            Requested = state;
            return Later(50, () => SetStates(state));
        }

        public Command RequestSlaveState(Slave slave, EthercatState state)
        {
            if (slave == null)
                return Immediate(KsError.errUnknownSlave);
            if (State == EthercatState.ecatOffline)
                return Immediate(KsError.errWrongSubsystemState);
            slave.Requested = state;
            return Later(50, () => slave.State = state);
        }

        public Slave SlaveAt(int id) => id >= 0 && id < Slaves.Count ? Slaves[id] : null;

        #endregion

        #region process images and objects

        /// <summary>
        /// One access to an IO module's image: op 0 writes the outputs, 1 reads them, 2 forces the inputs, 3 reads
        /// them; width 0 is a bit (offset in bits), else 1, 2 or 4 bytes.
        /// </summary>
        public KsError Io(int index, int op, int width, int offset, ref uint value)
        {
            if (index < 0 || index >= IoModules.Count)
                return KsError.errWrongParameter;
            byte[] image = op < 2 ? IoModules[index].Outputs : IoModules[index].Inputs;
            int size = width == 0 ? 1 : width;
            int start = width == 0 ? offset >> 3 : offset;
            if (offset < 0 || start + size > image.Length)
                return KsError.errWrongParameter;
            if (width == 0 && op % 2 == 0)
                image[start] = (byte)(value != 0 ? image[start] | (1 << (offset & 7)) : image[start] & ~(1 << (offset & 7)));
            else if (width == 0)
                value = (uint)(image[start] >> (offset & 7)) & 1;
            else if (op % 2 == 0)
                Array.Copy(BitConverter.GetBytes(value), 0, image, start, size);
            else
            {
                byte[] bytes = new byte[4];
                Array.Copy(image, start, bytes, 0, size);
                value = BitConverter.ToUInt32(bytes, 0);
            }
            return KsError.errNoError;
        }

        /// <summary>Reads (write null) or writes a slave's CoE object; the mailbox works from PreOP on.</summary>
        public Command Sdo(Slave slave, int index, int subIndex, byte[] write, out byte[] value)
        {
            value = null;
            if (slave == null)
                return Immediate(KsError.errUnknownSlave);
            if (slave.State == EthercatState.ecatOffline || slave.State == EthercatState.ecatInit)
                return Immediate(KsError.errWrongSlaveState);
            int key = Key(index, subIndex);
            if (!slave.Objects.TryGetValue(key, out value))
                return Immediate(KsError.errSdoObjectNotExist);
            if (write != null && slave.ReadOnly.Contains(key))
                return Immediate(KsError.errSdoReadOnly);
            if (write != null)
                slave.Objects[key] = value = write;
            Command done = Immediate(KsError.errNoError);
            done.ValueLength = value.Length;
            return done;
        }

        #endregion

        #region axes

        public Axis AxisAt(int index) => index >= 0 && index < Axes.Count ? Axes[index] : null;

        public AxisState StateOf(Axis axis)
        {
            if (State != EthercatState.ecatOP || axis.Slave.State != EthercatState.ecatOP)
                return AxisState.axisOffline;
            if (!axis.Powered)
                return AxisState.axisDisabled;
            return axis.Motion != null && axis.Motion.Busy ? AxisState.axisDiscreteMotion : AxisState.axisStandStill;
        }

        private void Halt(Axis axis)
        {
            axis.From = axis.Target = axis.Position(Now);
            axis.Begin = axis.End = Now;
        }

        public Command Power(Axis axis, bool enable)
        {
            if (axis == null)
                return Immediate(KsError.errWrongParameter);
            if (StateOf(axis) == AxisState.axisOffline)
                return Immediate(KsError.errWrongSubsystemState);
            if (!enable && axis.Motion != null)
                Abort(axis.Motion.Handle);
            axis.Powered = enable;
            return Immediate(KsError.errNoError);
        }

        /// <summary>Moves at the given velocity (units per second) from where the axis is; a new move aborts the last.</summary>
        public Command Move(Axis axis, bool relative, double position, double velocity)
        {
            if (axis == null || velocity <= 0)
                return Immediate(KsError.errWrongParameter);
            if (StateOf(axis) != AxisState.axisStandStill && StateOf(axis) != AxisState.axisDiscreteMotion)
                return Immediate(KsError.errWrongAxisState);
            if (axis.Motion != null)
                Abort(axis.Motion.Handle);
            axis.From = axis.Position(Now);
            axis.Target = relative ? axis.From + position : position;
            axis.Begin = Now;
            axis.End = Now + (long)Math.Ceiling(Math.Abs(axis.Target - axis.From) / velocity * 1000);
            Command motion = axis.Motion = Later(axis.End - Now, null);
            motion.Stopped = () => Halt(axis);
            return motion;
        }

        #endregion
    }
}
