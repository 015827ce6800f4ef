// Stands in for the KSM link, the RTSS process ksm64link.rtss of 013's older API (KINGSTAR.API's API.Subsystem):
// EtherCATLink.Initialize creates KSMSpace and KSMPlcMem, starts the link with RTSSrun (the real-time subsystem's
// stand-in runs this program for that image, launch.txt: ksm64link.rtss=<path>/KSruntime.exe ksm) and waits for
// KSMSpace's status byte 0 to read 1. The link then answers each command that KSMAPICmd signals, on KSMAPIAck, from
// the bus of Bus.cs (ksbus.txt in the state folder). The API block is KSMSpace from byte 2 (60000 bytes): the code of
// the link's function table (013's Subsystem.KSFunctions) at +0, the ReturnCode (or a call's flag) at +4, arguments
// and answers from +8 at the offsets 013's Subsystem*.cs use. A stop with byte 1 set (Dispose) ends the link and
// sets status byte 0 back to 0. A function it does not serve answers Failed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Runtime
{
    internal class KsmLink
    {
        private const int ApiOffset = 2, ApiSize = 60000;
        private const int NoError = 0, Failed = -1, WrongParam = -2, WrongEnv = -3;

        /// <summary>The functions served, by their codes in the link's table.</summary>
        private enum Fct
        {
            Create = 1, Start = 14, Started = 15, Restart = 17, Stop = 19, GetStatus = 20,
            ServoOn = 46, ServoOff = 47, MoveConfig = 56, MoveRelative = 77, MoveAbsolute = 78,
            GetPosition = 86, GetMotionStatus = 100, IoFirst = 108, IoLast = 125, SdoRead = 139, SdoWrite = 140,
        }

        private readonly RTSharedMemory _memory;
        private readonly RTEventWaitHandle _command;
        private readonly RTEventWaitHandle _acknowledge;
        private readonly Bus _bus;
        private readonly Dictionary<Axis, double> _velocity = new Dictionary<Axis, double>();
        private bool _created;
        private int _startCode;

        public KsmLink(Bus bus)
        {
            _bus = bus;
            _memory = new RTSharedMemory(ApiOffset + ApiSize, "KSMSpace");
            _command = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPICmd");
            _acknowledge = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KSMAPIAck");
            _command.Reset();
            _acknowledge.Reset();
            SetStatus(1);
        }

        public static int Run()
        {
            string folder = Environment.GetEnvironmentVariable("RTX64_STANDIN_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "rtx64-standin");
            var link = new KsmLink(new Bus(Path.Combine(folder, "ksbus.txt")));
            while (link.Serve())
                Thread.Sleep(1);
            return 0;
        }

        /// <summary>Status byte 0 (1: ready for commands) and the Dispose flag, byte 1.</summary>
        private void SetStatus(byte status)
        {
            _memory.Seek(0, SeekOrigin.Begin);
            _memory.Write(new[] { status, (byte)0 }, 0, 2);
        }

        /// <summary>Answers the command waiting in the API block, if one is; false once a Dispose has ended the link.</summary>
        public bool Serve()
        {
            _bus.Advance();
            if (!_command.WaitOne(0))
                return true;
            var frame = new Frame(new byte[ApiSize]);
            _memory.Seek(ApiOffset, SeekOrigin.Begin);
            _memory.Read(frame.Data, 0, ApiSize);
            var function = (Fct)BitConverter.ToInt32(frame.Data, 0);
            int result;
            try
            {
                result = Execute(function, frame);
            }
            catch (Exception)
            {
                result = Failed;
            }
            Array.Copy(BitConverter.GetBytes(result), 0, frame.Data, 4, 4);
            _memory.Seek(ApiOffset, SeekOrigin.Begin);
            _memory.Write(frame.Data, 0, ApiSize);
            _memory.Seek(1, SeekOrigin.Begin);
            bool end = function == Fct.Stop && _memory.ReadByte() == 1;
            _acknowledge.Set();
            if (end)
                SetStatus(0);
            return !end;
        }

        private static int Code(KsError error) =>
            error == KsError.errNoError ? NoError
            : error == KsError.errWrongParameter || error == KsError.errUnknownSlave ? WrongParam
            : error == KsError.errWrongSubsystemState || error == KsError.errWrongSlaveState || error == KsError.errWrongAxisState ? WrongEnv
            : Failed;

        private int Execute(Fct function, Frame f)
        {
            if (function >= Fct.IoFirst && function <= Fct.IoLast)
                return Io(function - Fct.IoFirst, f);
            Axis axis;
            switch (function)
            {
                case Fct.Create:
                    _created = true;
                    return NoError;
                case Fct.Start:
                    return _startCode = _created ? Code(_bus.Start(null).Error) : WrongEnv;
                case Fct.Started:
                    return _bus.State == EthercatState.ecatOP ? 1 : 0;
                case Fct.Restart:
                    return Code(_bus.Restart().Error);
                case Fct.Stop:
                    return Code(_bus.Stop().Error);
                case Fct.GetStatus:
                    // State, slave, IO and servo counts, lost frames, the last start's code.
                    foreach (int value in new[] { (int)_bus.State, _bus.Slaves.Count, _bus.IoModules.Count, _bus.Axes.Count, 0, _startCode })
                        f.Put(value);
                    return NoError;

                case Fct.ServoOn:
                case Fct.ServoOff:
                    return Code(_bus.Power(_bus.AxisAt(f.Int()), function == Fct.ServoOn).Error);
                case Fct.MoveConfig:
                    // Index, then minimum velocity at +12 and maximum velocity at +20: moves run at the maximum.
                    axis = _bus.AxisAt(f.Int());
                    if (axis == null)
                        return WrongParam;
                    f.At = 20;
                    _velocity[axis] = f.Double();
                    return NoError;
                case Fct.MoveRelative:
                case Fct.MoveAbsolute:
                    axis = _bus.AxisAt(f.Int());
                    double target = f.Double();
                    return Code(_bus.Move(axis, function == Fct.MoveRelative ? MoveKind.Relative : MoveKind.Absolute, target,
                        axis != null && _velocity.TryGetValue(axis, out double v) ? v : 0, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting).Error);
                case Fct.GetPosition:
                case Fct.GetMotionStatus:
                    axis = _bus.AxisAt(f.Int());
                    if (axis == null)
                        return WrongParam;
                    if (function == Fct.GetPosition)
                        f.Put(axis.Position(Bus.Seconds));
                    else
                        f.Put(axis.Motion != null && axis.Motion.Busy ? 3 : 0); // MotionStatus Moving, Stopped
                    return NoError;

                case Fct.SdoRead:
                case Fct.SdoWrite:
                    // Slave, index, subindex, length, then the data from +24.
                    Slave slave = _bus.SlaveAt(f.Int());
                    int index = f.Int(), subIndex = f.Int(), length = f.Int();
                    Command sdo = _bus.Sdo(slave, index, subIndex, function == Fct.SdoWrite ? f.Bytes(length) : null, out byte[] read);
                    if (function == Fct.SdoRead && sdo.Done)
                        f.Put(read, Math.Min(read.Length, length));
                    return Code(sdo.Error);
            }
            return Failed;
        }

        /// <summary>
        /// IO module index at +8, offset at +12, value at +16. Functions 108-112 write the outputs, 113-117 read them
        /// (bit, word, word at a byte offset, dword, dword at a byte offset), 118-120 force the inputs (bit, word and
        /// dword at byte offsets), 121-125 read them.
        /// </summary>
        private int Io(int n, Frame f)
        {
            int op = n < 5 ? 0 : n < 10 ? 1 : n < 13 ? 2 : 3;
            int kind = op == 2 ? new[] { 0, 2, 4 }[n - 10] : n - new[] { 0, 5, 10, 13 }[op];
            int index = f.Int(), offset = f.Int();
            int width = kind == 0 ? 0 : kind < 3 ? 2 : 4;
            if (kind == 1 || kind == 3)
                offset *= width;
            uint value = op % 2 == 0 ? BitConverter.ToUInt32(f.Data, f.At) : 0;
            int result = Code(_bus.Io(index, op, width, offset, ref value));
            if (op % 2 == 1)
                f.Put(value);
            return result;
        }
    }
}
