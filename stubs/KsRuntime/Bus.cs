// Stands in for the EtherCAT runtime's master, the RTSS process that commands the machines on the bus: here a bus
// that a setting describes instead of real slaves. Its states follow the start, stop and state requests after a
// short simulated time, IO images and CoE objects keep what was written, and the axes follow their motion
// commands (Axes.cs). Protocol-neutral: the command links (KsRuntime.cs) decode and answer.
//
// The setting, ksbus.txt in the stand-in's state folder (ksbus_N.txt for instance N), one slave a line in bus
// order, '#' starts a comment:
//   kind name [key=value ...]                (name: one word)
//   kind    io (an IO module), axis (a drive), anything else (e.g. coupler) a plain slave
//   keys    vendor, product, revision, serial, alias (numbers, 0x for hex), in, out (process-image bytes),
//           resolution (an axis's counts per unit), CoE objects 0xIIII:S=bytes (hex, in wire order), and
//           the error counters that the diagnostics report (Diagnostics.cs): crc, phy, lost (frame, physical
//           layer and lost-link errors per port, e.g. crc=0,3), wc (working counter errors), notpresent,
//           abnormal (abnormal state changes)
// Each slave also holds its identity objects 0x1008:0 (name) and 0x1018:1-4, read-only.
// Two kinds of line describe the runtime rather than a slave: `master name` with the master's identity (vendor,
// product, revision, serial) and its lost frames (lost=cyclic,acyclic) for the diagnostics, and `group name
// [axes=i,j,...]`, one of the runtime's axis groups in order, with the axes (the runtime's axis indexes) in its
// slots from slot 0 (Groups.cs).
//
// When axes or IO modules were configured before the start (SetConfigured*Count, ConfigureAxis, ConfigureIo), the
// runtime's axes and IO modules are the configured ones, in their order: each takes the first slave of its kind on
// the bus, not yet taken, whose identity matches every field the configuration sets (a name, a non-zero vendor,
// product, revision, serial, alias or address, and for IO modules non-zero image sizes); one that finds none is
// simulated (slave id -1). Without a configuration they are the bus's axes and IO modules.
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
        public ushort Alias, Address;
        public int Resolution = 10000;
        public byte[] Inputs = new byte[0];
        public byte[] Outputs = new byte[0];
        public EthercatState State = EthercatState.ecatOffline;
        public EthercatState Requested = EthercatState.ecatOffline;
        public readonly Dictionary<int, byte[]> Objects = new Dictionary<int, byte[]>();
        public readonly HashSet<int> ReadOnly = new HashSet<int>();
        public byte[] FrameCrc = new byte[4], PhyCrc = new byte[4], LostLink = new byte[4];
        public uint CyclicWc, NotPresent, AbnormalState;

        /// <summary>The physical address: 0x1001 on for the slaves on the bus, none for a simulated one.</summary>
        public ushort PhysAddress => Id < 0 ? (ushort)0 : (ushort)(0x1001 + Id);

        /// <summary>True when this slave has every identity field that a configured one sets.</summary>
        public bool Matches(Slave wanted) =>
            (string.IsNullOrEmpty(wanted.Name) || wanted.Name == Name)
            && (wanted.Vendor == 0 || wanted.Vendor == Vendor) && (wanted.Product == 0 || wanted.Product == Product)
            && (wanted.Revision == 0 || wanted.Revision == Revision) && (wanted.Serial == 0 || wanted.Serial == Serial)
            && (wanted.Alias == 0 || wanted.Alias == Alias) && (wanted.Address == 0 || wanted.Address == PhysAddress)
            && (wanted.Inputs.Length == 0 || wanted.Inputs.Length == Inputs.Length)
            && (wanted.Outputs.Length == 0 || wanted.Outputs.Length == Outputs.Length);
    }

    /// <summary>A command's status record: busy until its simulated time has passed (or its axis ends it), then done.</summary>
    internal class Command
    {
        public ulong Handle;
        public long Due;
        public Action Complete;
        public Action Stopped;
        public bool Done, Aborted, Active, InVelocity, InSync;
        public KsError Error;
        public int ValueLength, InSyncLatch;
        /// <summary>The value a done command answers after its record (a touch probe's position).</summary>
        public byte[] Value;

        public bool Busy => !Done && !Aborted && Error == KsError.errNoError;
    }

    internal partial class Bus
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private readonly Dictionary<ulong, Command> _commands = new Dictionary<ulong, Command>();
        private ulong _lastHandle = 0x100;

        public static long Now => Clock.ElapsedMilliseconds;

        /// <summary>The time in seconds, which the axes' profiles are laid in.</summary>
        public static double Seconds => Clock.Elapsed.TotalSeconds;

        public readonly string SettingFile;
        public string LoadedFile;
        public List<Slave> Slaves = new List<Slave>();
        public List<Slave> IoModules = new List<Slave>();
        public List<Axis> Axes = new List<Axis>();
        public EthercatState State = EthercatState.ecatOffline;
        public EthercatState Requested = EthercatState.ecatOffline;
        public double CycleTime = 0.001;
        public int ConfiguredIoCount, ConfiguredAxesCount;
        public readonly Dictionary<int, Slave> ConfiguredIo = new Dictionary<int, Slave>();
        public readonly Dictionary<int, Slave> ConfiguredAxes = new Dictionary<int, Slave>();
        public readonly Dictionary<KsFeature, double> Features = new Dictionary<KsFeature, double>();
        public Messages Messages;

        /// <summary>Set by EnableAliases: axes and IO modules are then addressed by their slaves' aliases.</summary>
        public bool Aliases;

        public Bus(string settingFile)
        {
            SettingFile = settingFile;
        }

        /// <summary>Completes the commands whose time has come, then moves the axes on and records the log.</summary>
        public void Advance()
        {
            foreach (Command command in _commands.Values.Where(c => c.Busy && c.Due <= Now).ToList())
            {
                command.Done = true;
                command.Complete?.Invoke();
            }
            double t = Seconds;
            AdvanceAxes(t);
            AdvanceSignals(t);
            Record(t);
        }

        public static Command Immediate(KsError error) => new Command { Done = error == KsError.errNoError, Error = error };

        private Command Later(long milliseconds, Action complete)
        {
            var command = new Command { Handle = (1UL << 56) | ++_lastHandle, Due = Now + milliseconds, Complete = complete, Active = true };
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
                command.Active = false;
                command.Stopped?.Invoke();
            }
            return command;
        }

        #region the bus and its states

        private static uint Number(string text) =>
            text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? uint.Parse(text.Substring(2), NumberStyles.HexNumber) : uint.Parse(text);

        private static int Key(int index, int subIndex) => (index << 8) | subIndex;

        /// <summary>Four per-port counters from a list of up to four numbers, port 0 first.</summary>
        private static byte[] PortCounters(string text)
        {
            byte[] counters = new byte[4];
            string[] values = text.Split(',');
            for (int i = 0; i < values.Length && i < 4; i++)
                counters[i] = (byte)Number(values[i]);
            return counters;
        }

        /// <summary>Reads the bus from a setting file (see the head of this file).</summary>
        private KsError Load(string path)
        {
            if (!File.Exists(path))
                return KsError.errNoFile;
            var slaves = new List<Slave>();
            var groups = new List<(Group Group, string Axes)>();
            Slave master = null;
            foreach (string line in File.ReadAllLines(path).Select(l => l.Split('#')[0].Trim()).Where(l => l.Length > 0))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var slave = new Slave { Id = slaves.Count, Kind = words[0].ToLowerInvariant(), Name = words.Length > 1 ? words[1] : words[0] };
                if (slave.Kind == "group")
                {
                    groups.Add((new Group { Name = slave.Name }, words.Skip(2).Where(w => w.StartsWith("axes=")).Select(w => w.Substring(5)).FirstOrDefault()));
                    continue;
                }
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
                            case "crc": slave.FrameCrc = PortCounters(value); break;
                            case "phy": slave.PhyCrc = PortCounters(value); break;
                            case "lost": slave.LostLink = PortCounters(value); break;
                            case "wc": slave.CyclicWc = Number(value); break;
                            case "notpresent": slave.NotPresent = Number(value); break;
                            case "abnormal": slave.AbnormalState = Number(value); break;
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
                if (slave.Kind == "master")
                {
                    master = slave;
                    continue;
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
            IoModules = Assign(slaves.Where(s => s.Kind == "io").ToList(), ConfiguredIoCount, ConfiguredIo, "io");
            List<Slave> drives = Assign(slaves.Where(s => s.Kind == "axis").ToList(), ConfiguredAxesCount, ConfiguredAxes, "axis");
            Axes = drives.Select((s, i) => new Axis
            {
                Slave = s,
                Resolution = i < ConfiguredAxesCount && ConfiguredAxes.TryGetValue(i, out Slave wanted) && wanted.Resolution > 0 ? wanted.Resolution : s.Resolution,
                ControlMode = AvailableControlModes().Contains(McControlMode.modeMasterIntPos) ? McControlMode.modeMasterIntPos : AvailableControlModes().Last(),
            }).ToList();
            Groups = groups.Select(g => g.Group).ToList();
            try
            {
                foreach ((Group group, string axes) in groups.Where(g => g.Axes != null))
                    foreach ((int axis, int slot) in axes.Split(',').Select((a, i) => ((int)Number(a), i)))
                        group.Slots[slot] = axis >= 0 && axis < Axes.Count ? axis : throw new FormatException();
            }
            catch (Exception)
            {
                return KsError.errIncorrectFormat;
            }
            if (master != null)
            {
                Master.Name = master.Name;
                Master.Vendor = master.Vendor;
                Master.Product = master.Product;
                Master.Revision = master.Revision;
                Master.Serial = master.Serial;
                Master.LostLink = master.LostLink;
            }
            LoadedFile = path;
            return KsError.errNoError;
        }

        /// <summary>
        /// The runtime's axes or IO modules: the configured ones, each on the first free matching slave of the bus or
        /// simulated (id -1) where none matches; without a configuration, the slaves of that kind on the bus.
        /// </summary>
        private static List<Slave> Assign(List<Slave> found, int count, Dictionary<int, Slave> configured, string kind)
        {
            if (count == 0)
                return found;
            var assigned = new List<Slave>();
            for (int i = 0; i < count; i++)
            {
                Slave wanted = configured.TryGetValue(i, out Slave c) ? c : new Slave { Name = "" };
                Slave slave = found.FirstOrDefault(s => !assigned.Contains(s) && s.Matches(wanted));
                assigned.Add(slave ?? new Slave
                {
                    Id = -1, Kind = kind, Name = string.IsNullOrEmpty(wanted.Name) ? kind + i : wanted.Name,
                    Vendor = wanted.Vendor, Product = wanted.Product, Revision = wanted.Revision, Serial = wanted.Serial,
                    Resolution = wanted.Resolution > 0 ? wanted.Resolution : 10000,
                    Inputs = new byte[wanted.Inputs.Length], Outputs = new byte[wanted.Outputs.Length],
                });
            }
            return assigned;
        }

        /// <summary>Keeps an axis or IO module the runtime is to look for at the next start.</summary>
        public KsError Configure(bool axis, int index, Slave wanted)
        {
            if (State != EthercatState.ecatOffline)
                return KsError.errWrongSubsystemState;
            if (index < 0 || index >= (axis ? ConfiguredAxesCount : ConfiguredIoCount))
                return KsError.errWrongParameter;
            (axis ? ConfiguredAxes : ConfiguredIo)[index] = wanted;
            return KsError.errNoError;
        }

        /// <summary>The slaves whose states follow the bus: those on it and the simulated axes and IO modules.</summary>
        private IEnumerable<Slave> AllSlaves => Slaves.Concat(IoModules.Concat(Axes.Select(a => a.Slave)).Where(s => s.Id < 0)).Concat(new[] { Master });

        private void SetStates(EthercatState state)
        {
            if (State != state)
                Messages?.State(KsLogSource.logEthercat, 0, "EtherCAT state", (int)state);
            State = Requested = state;
            foreach (Slave slave in AllSlaves)
            {
                if (slave.State != state && slave.Id >= 0)
                    Messages?.State(KsLogSource.logSlave, slave.Id, slave.Name, (int)state);
                slave.State = slave.Requested = state;
            }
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
            foreach (Group group in Groups)
                group.Enabled = false;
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
            return Later(50, () =>
            {
                Messages?.State(KsLogSource.logSlave, slave.Id, slave.Name, (int)state);
                slave.State = state;
            });
        }

        public Slave SlaveAt(int id) => id >= 0 && id < Slaves.Count ? Slaves[id] : null;

        /// <summary>The IO module of an index, or of an alias while aliases are enabled.</summary>
        public Slave IoAt(int index) => Aliases ? IoModules.FirstOrDefault(m => m.Alias == index) : index >= 0 && index < IoModules.Count ? IoModules[index] : null;

        #endregion

        #region process images and objects

        /// <summary>
        /// One access to an IO module's image: op 0 writes the outputs, 1 reads them, 2 forces the inputs, 3 reads
        /// them; width 0 is a bit (offset in bits), else 1, 2 or 4 bytes.
        /// </summary>
        public KsError Io(int index, int op, int width, int offset, ref uint value)
        {
            Slave module = IoAt(index);
            if (module == null)
                return KsError.errWrongParameter;
            byte[] image = op < 2 ? module.Outputs : module.Inputs;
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
            if (write != null && slave == Master && key == Key(0xF200, 0x10) && write.Any(b => b != 0))
                ResetErrorCounters();
            Command done = Immediate(KsError.errNoError);
            done.ValueLength = value.Length;
            return done;
        }

        /// <summary>
        /// A CoE object dictionary list: type 0 the lengths of the five lists (all objects, RxPDO and TxPDO mappable,
        /// backup, settings), type 1 every object's index; the others are empty.
        /// </summary>
        public Command ObjectList(Slave slave, int listType, out ushort[] list)
        {
            list = new ushort[0];
            Command check = Sdo(slave, 0x1008, 0, null, out _);
            if (check.Error != KsError.errNoError && check.Error != KsError.errSdoObjectNotExist)
                return check;
            ushort[] all = slave.Objects.Keys.Select(k => (ushort)(k >> 8)).Distinct().OrderBy(i => i).ToArray();
            if (listType == 0)
                list = new[] { (ushort)all.Length, (ushort)0, (ushort)0, (ushort)0, (ushort)0 };
            else if (listType == 1)
                list = all;
            return Immediate(KsError.errNoError);
        }

        /// <summary>
        /// A CoE object's description (index, data type, highest sub-index, object code, name) or, with a sub-index, an
        /// entry's (index, sub-index, value info, data type, bit length, access): the data type follows the value's
        /// length (a visible string for the device name), the access is read in every state, and write too unless
        /// read-only; the stand-in keeps no names.
        /// </summary>
        public Command Describe(Slave slave, int index, int subIndex, out byte[] description)
        {
            description = new byte[74];
            Command check = Sdo(slave, index, Math.Max(0, subIndex), null, out byte[] value);
            if (check.Error != KsError.errNoError && (subIndex >= 0 || check.Error != KsError.errSdoObjectNotExist))
                return check;
            if (subIndex < 0)
            {
                int[] subs = slave.Objects.Keys.Where(k => k >> 8 == index).Select(k => k & 0xFF).ToArray();
                if (subs.Length == 0)
                    return check;
                value = slave.Objects[Key(index, subs.Min())];
                subIndex = subs.Max();
                description[5] = (byte)(subs.Length == 1 && subIndex == 0 ? 7 : 9);
            }
            ushort type = index == 0x1008 ? (ushort)0x0009 : value.Length == 1 ? (ushort)0x0005 : value.Length == 2 ? (ushort)0x0006
                : value.Length == 4 ? (ushort)0x0007 : value.Length == 8 ? (ushort)0x001B : (ushort)0x000A;
            ushort access = slave.ReadOnly.Contains(Key(index, subIndex)) ? (ushort)0x07 : (ushort)0x3F;
            byte[] fields = description[5] != 0
                ? BitConverter.GetBytes((ushort)index).Concat(BitConverter.GetBytes(type)).Concat(new[] { (byte)subIndex }).ToArray()
                : BitConverter.GetBytes((ushort)index).Concat(new[] { (byte)subIndex, (byte)0 }).Concat(BitConverter.GetBytes(type))
                    .Concat(BitConverter.GetBytes((ushort)(value.Length * 8))).Concat(BitConverter.GetBytes(access)).ToArray();
            Array.Copy(fields, description, fields.Length);
            return Immediate(KsError.errNoError);
        }

        #endregion

    }
}
