/*
 * Exchanges cam commands with a separate runtime through one shared command memory area. Each
 * method checks that the subsystem runs, takes the in-process lock on CmdMemory and then CmdMutex
 * with a one-second limit, zeroes the whole area, and writes a function code at byte 0 and its
 * parameters at fixed byte offsets. It then sets the request event and waits up to ten seconds for
 * the acknowledge event before reading results from fixed offsets in the same area. Each return
 * path taken after the mutex is acquired releases it first, so the lock and mutex together keep
 * exchanges from overlapping.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Fetches cam table number Index from the runtime. The header comes back at bytes 16 to
        /// 35, four bytes later than SetCamTable writes its header, and the rows come from three
        /// arrays of doubles. The error code in the result is read from byte 4, while timeouts,
        /// busy links and exceptions produce their own codes without data.
        /// </summary>
        public KsReturn<McCamTable> GetCamTable(int Index)
        {
            // Checked before any locking, so a stopped subsystem returns at once without touching
            // the shared memory.
            if (!this._api.SubsystemIsRunning().Value)
            {
                return new KsReturn<McCamTable>(KsError.errSubsystemNotRunning);
            }
            // The lock serializes callers inside this process on the stream, whose position is
            // shared state. The mutex below then guards the exchange with the runtime.
            lock (this._api.CmdMemory)
            {
                // If the mutex is not obtained within 1000 ms the call gives up with errLinkBusy;
                // nothing has been written yet, so the area is left as the previous holder left
                // it.
                if (!this._api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<McCamTable>(KsError.errLinkBusy);
                }
                try
                {
                    byte[] value = BitConverter.GetBytes((int)KsFunctions.fctGetCamTable);
                    // The whole area of APISMemSize bytes is cleared first, so no field left over
                    // from an earlier command can be read as part of this one.
                    byte[] zeros = new byte[this._api.APISMemSize];
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(zeros, 0, this._api.APISMemSize);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // Bytes 4 to 7 stay zero in the request; the runtime's error code is read from
                    // there after the acknowledgement.
                    this._api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // Passes 2048 in the field after the index, the same row limit SetCamTable
                    // enforces, so the reply arrays below fit that many rows.
                    value = BitConverter.GetBytes(2048);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // Rewinds the stream before signalling, leaving it at the start for the other
                    // side and for later calls.
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // A zero-timeout wait takes any acknowledge signal still pending. If the event
                    // resets on its own, the wait below then returns only on an acknowledgement
                    // for this request.
                    this._api.CmdAckEvt.WaitOne(0);
                    this._api.CmdReqEvt.Set();
                    // After 10000 ms without acknowledgement the call releases the mutex and
                    // reports errTimeout; the reply area is not read.
                    if (!this._api.CmdAckEvt.WaitOne(10000))
                    {
                        this._api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McCamTable>(KsError.errTimeout);
                    }
                    McCamTable mcCamTable = new McCamTable();
                    // One 8-byte buffer serves all reads; 4-byte fields fill only its first half,
                    // and ToInt32 reads just those four bytes.
                    value = new byte[8];
                    this._api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    int pointCount = BitConverter.ToInt32(value, 0);
                    this._api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    // A flag counts as true only when the stored integer is exactly 1; any other
                    // value, including 2 or -1, reads as false.
                    mcCamTable.MasterAbsolute = (BitConverter.ToInt32(value, 0) == 1);
                    this._api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    mcCamTable.SlaveAbsolute = (BitConverter.ToInt32(value, 0) == 1);
                    this._api.CmdMemory.Seek(28L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    mcCamTable.Periodic = (BitConverter.ToInt32(value, 0) == 1);
                    this._api.CmdMemory.Seek(32L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    mcCamTable.InterpolationType = (McCamInterpolationType)BitConverter.ToInt32(value, 0);
                    // With a count of zero or less the three arrays stay null and only the header
                    // fields of the table are set.
                    if (pointCount > 0)
                    {
                        mcCamTable.MasterPositions = new double[pointCount];
                        mcCamTable.SlavePositions = new double[pointCount];
                        // PointParameters is allocated only for camPoly5 tables; for any other
                        // interpolation type it stays null.
                        if (mcCamTable.InterpolationType == McCamInterpolationType.camPoly5)
                        {
                            mcCamTable.PointParameters = new double[pointCount];
                        }
                        for (int i = 0; i < pointCount; i++)
                        {
                            // Shift binds looser than addition, so the offset is (9 + 2*i) << 2 =
                            // 36 + 8*i. Row 0 is at byte 36 and row 1 at byte 44: one double per
                            // row.
                            this._api.CmdMemory.Seek(9 + 2 * i << 2, SeekOrigin.Begin);
                            this._api.CmdMemory.Read(value, 0, 8);
                            mcCamTable.MasterPositions[i] = BitConverter.ToDouble(value, 0);
                            // (4105 + 2*i) << 2 = 16420 + 8*i. That is 36 + 2048*8, so slave
                            // positions begin right after room for 2048 master positions.
                            this._api.CmdMemory.Seek(4105 + 2 * i << 2, SeekOrigin.Begin);
                            this._api.CmdMemory.Read(value, 0, 8);
                            mcCamTable.SlavePositions[i] = BitConverter.ToDouble(value, 0);
                            if (mcCamTable.InterpolationType == McCamInterpolationType.camPoly5)
                            {
                                // (8201 + 2*i) << 2 = 32804 + 8*i, again 2048 doubles past the
                                // start of the slave array.
                                this._api.CmdMemory.Seek(8201 + 2 * i << 2, SeekOrigin.Begin);
                                this._api.CmdMemory.Read(value, 0, 8);
                                mcCamTable.PointParameters[i] = BitConverter.ToDouble(value, 0);
                            }
                        }
                    }
                    // The runtime's result code sits at bytes 4 to 7; it is read only after the
                    // rows, into the same buffer.
                    this._api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMutex.ReleaseMutex();
                    // The table is returned together with whatever error code the runtime wrote,
                    // so a caller must check the code before trusting the data.
                    return new KsReturn<McCamTable>((KsError)BitConverter.ToInt32(value, 0), mcCamTable);
                }
                catch
                {
                    this._api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McCamTable>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends cam table number Index with its header and rows. The arguments are checked before
        /// the subsystem state: both position arrays must be set, of equal length and at most 2048
        /// rows long. The status comes back through KsCommandStatus, read from the area after the
        /// acknowledgement.
        /// </summary>
        public KsCommandStatus SetCamTable(int Index, McCamTable Table)
        {
            // Only the two position arrays are required; PointParameters may be null and then
            // zeros are sent in its place.
            if (Table.MasterPositions == null || Table.SlavePositions == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            if (Table.MasterPositions.Length != Table.SlavePositions.Length)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            // 2048 rows is the capacity of each array in the shared area; with 8 bytes per row a
            // longer table would run into the next array.
            if (Table.MasterPositions.Length > 2048)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            // The argument checks above run even when the subsystem is stopped, so invalid tables
            // are reported as parameter errors first.
            if (!this._api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (this._api.CmdMemory)
            {
                if (!this._api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    byte[] value = BitConverter.GetBytes((int)KsFunctions.fctSetCamTable);
                    byte[] zeros = new byte[this._api.APISMemSize];
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(zeros, 0, this._api.APISMemSize);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // The row count goes at byte 12, and the header follows at 16 (master
                    // absolute), 20 (slave absolute), 24 (periodic) and 28 (interpolation type).
                    value = BitConverter.GetBytes(Table.MasterPositions.Length);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // Each boolean is sent as the integer 1 or 0, matching the == 1 test used when
                    // tables are read back.
                    int flagValue = 0;
                    if (Table.MasterAbsolute)
                    {
                        flagValue = 1;
                    }
                    this._api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(flagValue);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    flagValue = 0;
                    if (Table.SlaveAbsolute)
                    {
                        flagValue = 1;
                    }
                    this._api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(flagValue);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    flagValue = 0;
                    if (Table.Periodic)
                    {
                        flagValue = 1;
                    }
                    this._api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(flagValue);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(28L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes((int)Table.InterpolationType);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // An empty table sends only the header; the row arrays in the area keep the
                    // zeros written above.
                    if (Table.MasterPositions.Length != 0)
                    {
                        // Parameters are sent only when all three conditions hold. A camPoly5
                        // table with 10 positions but 9 parameters therefore sends 0.0 in every
                        // parameter slot instead of a partial array.
                        bool sendPointParameters = Table.PointParameters != null && Table.InterpolationType == McCamInterpolationType.camPoly5 && Table.PointParameters.Length == Table.MasterPositions.Length;
                        for (int i = 0; i < Table.MasterPositions.Length; i++)
                        {
                            // (22 + 2*i) << 2 = 88 + 8*i, so master positions start at byte 88 and
                            // each row takes one double.
                            this._api.CmdMemory.Seek(22 + 2 * i << 2, SeekOrigin.Begin);
                            value = BitConverter.GetBytes(Table.MasterPositions[i]);
                            this._api.CmdMemory.Write(value, 0, value.Length);
                            // (4118 + 2*i) << 2 = 16472 + 8*i, which is 88 + 2048*8: the slave
                            // array follows a full-capacity master array.
                            this._api.CmdMemory.Seek(4118 + 2 * i << 2, SeekOrigin.Begin);
                            value = BitConverter.GetBytes(Table.SlavePositions[i]);
                            this._api.CmdMemory.Write(value, 0, value.Length);
                            if (sendPointParameters)
                            {
                                // (8214 + 2*i) << 2 = 32856 + 8*i, 2048 doubles past the start of
                                // the slave array.
                                this._api.CmdMemory.Seek(8214 + 2 * i << 2, SeekOrigin.Begin);
                                value = BitConverter.GetBytes(Table.PointParameters[i]);
                                this._api.CmdMemory.Write(value, 0, value.Length);
                            }
                            else
                            {
                                // The parameter slot is written with 0.0 explicitly in every case
                                // where sendPointParameters is false. That covers non-B-spline tables
                                // and a PointParameters array that is null or of the wrong length. Every
                                // row therefore carries a defined value in the parameter slot.
                                this._api.CmdMemory.Seek(8214 + 2 * i << 2, SeekOrigin.Begin);
                                value = BitConverter.GetBytes(0.0);
                                this._api.CmdMemory.Write(value, 0, value.Length);
                            }
                        }
                    }
                    // Rewinds the stream, takes any stale acknowledgement and raises the request,
                    // in the same order GetCamTable uses.
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdAckEvt.WaitOne(0);
                    this._api.CmdReqEvt.Set();
                    if (!this._api.CmdAckEvt.WaitOne(10000))
                    {
                        this._api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status is built from the area starting at byte 32, the first byte after
                    // the interpolation type field at 28 to 31.
                    KsCommandStatus result = new KsCommandStatus(this._api.CmdMemory, 32);
                    this._api.CmdMutex.ReleaseMutex();
                    return result;
                }
                catch
                {
                    this._api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Starts a cam coupling between axes Master and Slave using cam table Cam. It packs its
        /// parameters into the area as 4-byte integers and 8-byte doubles laid end to end from byte
        /// 8 to byte 75, then reads the command status back from byte 76.
        /// </summary>
        public KsCommandStatus SetAxisCam(int Master, int Slave, bool Permanent, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling, McCamStartMode StartMode, double StartParameter, McSource MasterValueSource, int Cam, McBufferMode BufferMode)
        {
            if (!this._api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (this._api.CmdMemory)
            {
                if (!this._api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    byte[] value = BitConverter.GetBytes((int)KsFunctions.fctSetAxisCam);
                    byte[] zeros = new byte[this._api.APISMemSize];
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(zeros, 0, this._api.APISMemSize);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Master);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Slave);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // Permanent goes to byte 16 as 1 or 0; it is the last integer field before the
                    // run of doubles.
                    int permanentValue = 0;
                    if (Permanent)
                    {
                        permanentValue = 1;
                    }
                    this._api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(permanentValue);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // Offsets and scalings take 8 bytes each: 20, 28, 36 and 44, so StartMode
                    // lands at 52.
                    this._api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(MasterOffset);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(28L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(SlaveOffset);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(36L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(MasterScaling);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(44L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(SlaveScaling);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // Enum values are sent as their underlying integers; StartMode at 52 is
                    // followed by the double StartParameter at 56 to 63.
                    this._api.CmdMemory.Seek(52L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes((int)StartMode);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // MasterValueSource, Cam and BufferMode follow as integers at 64, 68 and 72,
                    // ending at byte 75.
                    this._api.CmdMemory.Seek(56L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(StartParameter);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(64L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes((int)MasterValueSource);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(68L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Cam);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(72L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes((int)BufferMode);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdAckEvt.WaitOne(0);
                    this._api.CmdReqEvt.Set();
                    if (!this._api.CmdAckEvt.WaitOne(10000))
                    {
                        this._api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status read starts at 76, directly after the last request field, so it
                    // cannot overlap any parameter written above.
                    KsCommandStatus result = new KsCommandStatus(this._api.CmdMemory, 76);
                    this._api.CmdMutex.ReleaseMutex();
                    return result;
                }
                catch
                {
                    this._api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads the state of the cam coupling selected by Index. Only the index is sent at byte 8;
        /// the reply fields begin at byte 12, just past it, and the error code comes from byte 4.
        /// </summary>
        public KsReturn<McCamInfo> GetAxisCamInfo(int Index)
        {
            if (!this._api.SubsystemIsRunning().Value)
            {
                return new KsReturn<McCamInfo>(KsError.errSubsystemNotRunning);
            }
            lock (this._api.CmdMemory)
            {
                if (!this._api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<McCamInfo>(KsError.errLinkBusy);
                }
                try
                {
                    byte[] value = BitConverter.GetBytes((int)KsFunctions.fctGetAxisCamInfo);
                    byte[] zeros = new byte[this._api.APISMemSize];
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(zeros, 0, this._api.APISMemSize);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // The request carries no other parameter, so everything after byte 11 is still
                    // zero when the runtime receives it.
                    this._api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdAckEvt.WaitOne(0);
                    this._api.CmdReqEvt.Set();
                    if (!this._api.CmdAckEvt.WaitOne(10000))
                    {
                        this._api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McCamInfo>(KsError.errTimeout);
                    }
                    McCamInfo mcCamInfo = new McCamInfo();
                    value = new byte[8];
                    // Two flags at 12 and 16 and two integers at 20 and 24 are followed by three
                    // doubles at 28, 36 and 44.
                    this._api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    // As in GetCamTable, only the stored value 1 gives true.
                    mcCamInfo.InSync = (BitConverter.ToInt32(value, 0) == 1);
                    this._api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    mcCamInfo.EndOfProfile = (BitConverter.ToInt32(value, 0) == 1);
                    this._api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    mcCamInfo.RepetitionCount = BitConverter.ToInt32(value, 0);
                    this._api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    mcCamInfo.RowIndex = BitConverter.ToInt32(value, 0);
                    this._api.CmdMemory.Seek(28L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 8);
                    mcCamInfo.SlaveTargetPosition = BitConverter.ToDouble(value, 0);
                    this._api.CmdMemory.Seek(36L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 8);
                    mcCamInfo.MinimumSlavePosition = BitConverter.ToDouble(value, 0);
                    this._api.CmdMemory.Seek(44L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 8);
                    mcCamInfo.MaximumSlavePosition = BitConverter.ToDouble(value, 0);
                    // The error code is read last, after all data fields; the info object is
                    // returned with it regardless of its value.
                    this._api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McCamInfo>((KsError)BitConverter.ToInt32(value, 0), mcCamInfo);
                }
                catch
                {
                    this._api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McCamInfo>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Asks the runtime for cam values at MasterPosition for table Index with the given offsets
        /// and scalings, without starting a coupling. The reply uses the same fields as
        /// GetAxisCamInfo, placed after the longer request.
        /// </summary>
        public KsReturn<McCamInfo> SimulateAxisCam(int Index, double MasterPosition, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling)
        {
            if (!this._api.SubsystemIsRunning().Value)
            {
                return new KsReturn<McCamInfo>(KsError.errSubsystemNotRunning);
            }
            lock (this._api.CmdMemory)
            {
                if (!this._api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<McCamInfo>(KsError.errLinkBusy);
                }
                try
                {
                    byte[] value = BitConverter.GetBytes((int)KsFunctions.fctSimulateAxisCam);
                    byte[] zeros = new byte[this._api.APISMemSize];
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(zeros, 0, this._api.APISMemSize);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    // MasterPosition and the four offsets and scalings are doubles at 12, 20, 28,
                    // 36 and 44, so the request ends at byte 51.
                    this._api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(MasterPosition);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(MasterOffset);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(28L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(SlaveOffset);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(36L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(MasterScaling);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(44L, SeekOrigin.Begin);
                    value = BitConverter.GetBytes(SlaveScaling);
                    this._api.CmdMemory.Write(value, 0, value.Length);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdAckEvt.WaitOne(0);
                    this._api.CmdReqEvt.Set();
                    if (!this._api.CmdAckEvt.WaitOne(10000))
                    {
                        this._api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McCamInfo>(KsError.errTimeout);
                    }
                    McCamInfo mcCamInfo = new McCamInfo();
                    value = new byte[8];
                    // Reply fields start at 52, right after the last request double. InSync and
                    // EndOfProfile are not read here and keep the values a new McCamInfo has.
                    this._api.CmdMemory.Seek(52L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    mcCamInfo.RepetitionCount = BitConverter.ToInt32(value, 0);
                    this._api.CmdMemory.Seek(56L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    mcCamInfo.RowIndex = BitConverter.ToInt32(value, 0);
                    this._api.CmdMemory.Seek(60L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 8);
                    mcCamInfo.SlaveTargetPosition = BitConverter.ToDouble(value, 0);
                    this._api.CmdMemory.Seek(68L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 8);
                    mcCamInfo.MinimumSlavePosition = BitConverter.ToDouble(value, 0);
                    this._api.CmdMemory.Seek(76L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 8);
                    mcCamInfo.MaximumSlavePosition = BitConverter.ToDouble(value, 0);
                    // The runtime's error code at bytes 4 to 7 is read after the reply fields and
                    // returned along with the filled McCamInfo.
                    this._api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    this._api.CmdMemory.Read(value, 0, 4);
                    this._api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    this._api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McCamInfo>((KsError)BitConverter.ToInt32(value, 0), mcCamInfo);
                }
                catch
                {
                    this._api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McCamInfo>(KsError.errFailed);
                }
            }
        }
    }
}
