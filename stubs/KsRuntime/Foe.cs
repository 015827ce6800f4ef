// Stands in for the EtherCAT runtime's file access over EtherCAT (FoE): each slave keeps the files downloaded to it,
// by name, until a start finds the bus anew. A download (FoeWriteFileFromFile) keeps the local file's bytes under the
// name; an upload (FoeReadFileToFile) writes the bytes kept under the name to the local file. A name the slave does
// not hold is refused as a slave refuses it: errSlaveRejected, with the FoE error "not found" in the in-sync field.
// The boot-state flag and the password are taken as given.
using System;
using System.Collections.Generic;
using System.IO;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class Bus
    {
        private readonly Dictionary<Slave, Dictionary<string, byte[]>> _files = new Dictionary<Slave, Dictionary<string, byte[]>>();

        /// <summary>Keeps the local file's bytes on the slave under the name.</summary>
        public Command FoeWrite(Slave slave, string name, string file)
        {
            if (slave == null)
                return Immediate(KsError.errUnknownSlave);
            if (!File.Exists(file))
                return Immediate(KsError.errNoFile);
            if (!_files.TryGetValue(slave, out Dictionary<string, byte[]> files))
                _files[slave] = files = new Dictionary<string, byte[]>();
            files[name] = File.ReadAllBytes(file);
            return Immediate(KsError.errNoError);
        }

        /// <summary>Writes the bytes the slave keeps under the name to the local file.</summary>
        public Command FoeRead(Slave slave, string name, string file)
        {
            if (slave == null)
                return Immediate(KsError.errUnknownSlave);
            if (!_files.TryGetValue(slave, out Dictionary<string, byte[]> files) || !files.TryGetValue(name, out byte[] bytes))
            {
                Command refused = Immediate(KsError.errSlaveRejected);
                refused.InSyncLatch = (int)FoeError.errFoeNotFound;
                return refused;
            }
            File.WriteAllBytes(file, bytes);
            return Immediate(KsError.errNoError);
        }
    }

    internal partial class K4Link
    {
        /// <summary>
        /// FoeReadFileToFile, FoeWriteFileFromFile: the slave at 8, the name's length at 16, the status at 24, the name
        /// from 80, the local file from 336. A local file that cannot be read or written fails in the status.
        /// </summary>
        private KsError ExecuteFoe(KsFunctions function, Frame f)
        {
            Slave slave = _bus.SlaveAt(f.Int());
            int length = BitConverter.ToInt32(f.Data, 16);
            f.At = 80;
            string name = f.Text(length);
            f.At = 336;
            string file = f.Text(260);
            Command command;
            try
            {
                command = function == KsFunctions.fctFoeWriteFileFromFile ? _bus.FoeWrite(slave, name, file) : _bus.FoeRead(slave, name, file);
            }
            catch (Exception)
            {
                command = Bus.Immediate(KsError.errFailed);
            }
            return Answer(f, 24, command);
        }
    }
}
