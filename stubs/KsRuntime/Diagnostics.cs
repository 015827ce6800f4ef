// Stands in for the EtherCAT runtime's bus diagnostics (GetStatus with diagnostics, which 007's diagnostic tool
// reads): each slave's identity, states, mailbox sizes, its ports and their neighbours, and its error counters.
// The slaves of ksbus.txt form a line in bus order: port 0 of the first one is on the master's network adapter,
// port 0 of each other one on port 1 of the slave before it. The error counters are those the slave's line sets
// (Bus.cs); the master's object dictionary, slave address 0xFFFF for the mailbox commands, holds 0xF200:0x10, and
// a non-zero write to it resets every slave's error counters and the master's lost frames. The master's identity and
// lost frames are those of ksbus.txt's master line, if it has one.
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class Bus
    {
        /// <summary>The master's object dictionary, addressed as slave 0xFFFF by the mailbox commands.</summary>
        public readonly Slave Master = MasterDictionary();

        private static Slave MasterDictionary()
        {
            var master = new Slave { Id = -1, Kind = "master", Name = "master" };
            master.Objects[Key(0xF200, 0x10)] = new byte[1];
            return master;
        }

        /// <summary>The slave a mailbox command addresses: one on the bus, or the master at 0xFFFF.</summary>
        public Slave MailboxSlave(int id) => id == 0xFFFF ? Master : SlaveAt(id);

        private void ResetErrorCounters()
        {
            foreach (Slave slave in Slaves.Concat(new[] { Master }))
            {
                slave.FrameCrc = new byte[4];
                slave.PhyCrc = new byte[4];
                slave.LostLink = new byte[4];
                slave.CyclicWc = slave.NotPresent = slave.AbnormalState = 0;
            }
        }
    }

    internal partial class K4Link
    {
        /// <summary>
        /// From the given place (3100 for GetStatus, 15408 for GetStatusEx): the master's identity (vendor, product,
        /// revision, serial), its lost cyclic and acyclic frames, the slave count, then each slave's record of 51 words.
        /// </summary>
        private void PutDiagnostics(Frame f, int from)
        {
            f.At = from;
            foreach (uint value in new[] { _bus.Master.Vendor, _bus.Master.Product, _bus.Master.Revision, _bus.Master.Serial, _bus.Master.LostLink[0], _bus.Master.LostLink[1] })
                f.Put(value);
            f.Put(_bus.Slaves.Count);
            foreach (Slave slave in _bus.Slaves)
            {
                bool next = slave.Id + 1 < _bus.Slaves.Count;
                int at = from + 28 + 51 * 4 * slave.Id;
                f.At = at;
                f.Put(slave.PhysAddress);
                f.Put(slave.Kind, 64);
                f.At = at + 16 * 4 + 2;
                f.Put(slave.Name, 64);
                f.At = at + 33 * 4;
                bool mailbox = slave.Kind == "axis" || slave.Objects.Count > 5;
                uint deviceType = slave.Objects.TryGetValue(0x1000 << 8, out byte[] type) && type.Length >= 4 ? BitConverter.ToUInt32(type, 0)
                    : slave.Kind == "axis" ? 0x00020192u : 0u;
                foreach (uint value in new[] { deviceType, slave.Vendor, slave.Product, slave.Revision, slave.Serial })
                    f.Put(value);
                f.Put((ushort)(mailbox ? 128 : 0));
                f.Put((ushort)(mailbox ? 128 : 0));
                // Link on port 0, and on port 1 when a slave follows; the ports without one are closed.
                byte links = (byte)(next ? 3 : 1);
                byte preset = (byte)(next ? 0x11 : 0);
                f.Put(new[] { links, preset, (byte)0, (byte)0 });
                f.Put(slave.Alias);
                f.Put((ushort)(0x0210 | (next ? 0x0820 : 0x0400) | 0x5000));
                f.Put((ushort)slave.State);
                f.Put((ushort)slave.Requested);
                f.Put((ushort)0);
                byte slaveLinks = (byte)((slave.Id > 0 ? 1 : 0) | (next ? 2 : 0));
                f.Put(new[] { (byte)(slaveLinks | links << 4), (byte)0 });
                f.Put((ushort)(slave.Id > 0 ? slave.PhysAddress - 1 : 0));
                f.Put((ushort)(next ? slave.PhysAddress + 1 : 0));
                f.Put((ushort)0);
                f.Put((ushort)0);
                f.Put(slave.FrameCrc);
                f.Put(slave.PhyCrc);
                f.Put(slave.LostLink);
                f.At += 2;
                f.Put((ushort)slave.CyclicWc);
                f.Put((ushort)slave.NotPresent);
                f.At += 2;
                f.Put((ushort)slave.AbnormalState);
            }
        }
    }
}
