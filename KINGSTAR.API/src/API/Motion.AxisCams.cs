/*
 * Sends motion and cam commands to another process through the shared CmdMemory stream and returns
 * that process's answer. Each public method follows the same protocol. It checks that the
 * subsystem runs, takes the in-process lock on CmdMemory and then CmdMutex, and zeroes the whole
 * block. It then writes a 4-byte command code at offset 0 and its parameters from offset 8, resets
 * CmdAckEvt, sets CmdReqEvt and waits for the acknowledgement. Results and status are read back
 * from fixed byte offsets in the same block before the mutex is released, so these offsets are the
 * contract with the other side and must change on both ends together.
 */
using System;
using System.IO;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Motion : IMotion
    {
        /// <summary>
        /// Requests a continuous absolute move for one axis. Each double takes 8 bytes and each int
        /// or enum 4, giving Index at 8, Position 12, Velocity 20, EndVelocity 28, Acceleration 36,
        /// Deceleration 44, Jerk 52, Direction 60 and BufferMode 64, with the status read from 68,
        /// the first byte after the last field.
        /// </summary>
        public KsCommandStatus MoveAxisContinuousAbsolute(int Index, double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction, McBufferMode BufferMode)
        {

            // Checked before any lock is taken, so a stopped subsystem returns
            // errSubsystemNotRunning at once without touching the shared memory or the mutex.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            // The C# lock serializes this process's threads on the stream, whose position is
            // shared state between calls. Because one thread holds the lock from WaitOne to
            // ReleaseMutex, the mutex is always released by the thread that acquired it, which
            // Mutex requires.
            lock (_api.CmdMemory)
            {
                //Wait till lock is open
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // After one second without the mutex the call gives up with errLinkBusy;
                    // nothing has been written and the mutex is not held, so there is nothing to
                    // release.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Fill in command
                    byte[] bytes = BitConverter.GetBytes(131125);
                    // Clearing all APISMemSize bytes first means any field this command does not
                    // write, such as bytes 4 to 7, reads as zero rather than as a leftover from
                    // the previous command.
                    byte[] arr = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The command code goes in as a 4-byte int at offset 0 and identifies this
                    // request to the other side; each method in this class writes a different
                    // code.
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Write parameters
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Every field is placed with its own Seek rather than by sequential writes, so
                    // each offset can be read straight from the code; BitConverter produces the
                    // values in this machine's byte order.
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(EndVelocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    // Enums are cast to int so each occupies exactly 4 bytes: Direction fills 60
                    // to 63 and BufferMode 64 to 67.
                    bytes = BitConverter.GetBytes((int)Direction);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // The stream is rewound before signaling; the wait below gives the other side
                    // up to 10 seconds, and on timeout the mutex is released and errTimeout
                    // returned without reading any status.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    
                    // Signal KISMAIN.exe to do its work
                    _api.CmdAckEvt.Reset();
                    // The acknowledgement is reset before the request is raised so a signal left
                    // over from an earlier command cannot satisfy the wait; in the opposite order,
                    // an acknowledgement arriving between the two steps would be cleared and the
                    // wait would time out.
                    _api.CmdReqEvt.Set();

                    //Wait for KSMAIN.exe to finnish
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Make sure the command mutex is released
                        _api.CmdMutex.ReleaseMutex();
                        // Uknow how this happened, that acknowledge event did not receive a response.
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return the status
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 68);
                    // Release mutex
                    _api.CmdMutex.ReleaseMutex();
                    // The status was read from offset 68 before the mutex was released, so no
                    // other command could overwrite the block between the reply and the read.
                    return _Status;
                }
                catch (Exception e)
                {
                    // Exception, make sure the mutex is released
                    _api.CmdMutex.ReleaseMutex();
                    // An exception thrown inside the try ends here: the mutex is released and the
                    // caller gets errFailed, with the exception's details dropped.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }




        /// <summary>
        /// Same protocol as the absolute move, but Distance takes Position's slot and there is no
        /// Direction field. For example, Distance sits at 12, Jerk at 52, BufferMode at 60 to 63,
        /// and the status is read from 64.
        /// </summary>
        public KsCommandStatus MoveAxisContinuousRelative(int Index, double Distance, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            // A stopped subsystem is reported before any shared state is touched.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (_api.CmdMemory)
            {
                //Wait till lock is open
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // No mutex is held on this path, so returning without ReleaseMutex is correct.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Fill in command
                    byte[] bytes = BitConverter.GetBytes(131126);
                    byte[] arr = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Write parameters
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(EndVelocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    // Without Direction the buffer mode sits four bytes earlier than in the
                    // absolute move, and the status offset passed below moves with it to 64.
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    
                    
                    
                    // Signal KISMAIN.exe to do its work
                    _api.CmdAckEvt.Reset();
                    // Reset before Set, as in the absolute move, so only an acknowledgement to
                    // this request ends the wait.
                    _api.CmdReqEvt.Set();

                    //Wait for KSMAIN.exe to finnish
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Make sure the command mutex is released
                        _api.CmdMutex.ReleaseMutex();
                        // Uknow how this happened, that acknowledge event did not receive a response.
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return the status
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 64);
                    // Release mutex
                    _api.CmdMutex.ReleaseMutex();
                    // The status was taken from offset 64 while the mutex was still held.
                    return _Status;
                }
                catch (Exception e)
                {
                    // Exception, make sure the mutex is released
                    _api.CmdMutex.ReleaseMutex();
                    // Any exception in the try releases the mutex and reports errFailed.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }




        /// <summary>
        /// Reads back a cam table. It sends the table Index and a point capacity of 2048, then
        /// decodes the reply: the point count at 16 and four 4-byte values at 20, 24, 28 and 32.
        /// Three blocks of doubles follow, with master positions from byte 36, slave positions from
        /// 16420 and point parameters from 32804. Each block is 2048 doubles, or 16384 bytes, long,
        /// and the status comes from offset 4.
        /// </summary>
        public KsReturn<McCamTable> GetCamTable(int Index)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<McCamTable>(KsError.errSubsystemNotRunning);
            }
            lock (_api.CmdMemory)
            {
                //Wait till lock is open
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // Returned before the try, so the mutex is not held and is not released.
                    return new KsReturn<McCamTable>(KsError.errLinkBusy);
                }

                try
                {
                    // Fill in command
                    byte[] bytes = BitConverter.GetBytes(131127);
                    byte[] arr = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Write parameters
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // 2048 is the same point capacity that SetCamTable enforces and that sets the
                    // stride between the three position blocks below.
                    bytes = BitConverter.GetBytes(2048);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);


                    // Signal KISMAIN.exe to do its work
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    //Wait for KSMAIN.exe to finnish
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Make sure the command mutex is released
                        _api.CmdMutex.ReleaseMutex();
                        // Uknow how this happened, that acknowledge event did not receive a response.
                        return new KsReturn<McCamTable>(KsError.errTimeout);
                    }


                    // Return result
                    McCamTable toReturn = new McCamTable();
                    // One 8-byte buffer serves both 4-byte and 8-byte reads; after a 4-byte read
                    // its upper half keeps old bytes, which ToInt32 at index 0 never looks at.
                    bytes = new byte[8];
                    int count;
                    // Mumber of master and slave positions in the table
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    // A count of zero or less skips the position block, so MasterPositions,
                    // SlavePositions and PointParameters are not assigned by this method.
                    count = BitConverter.ToInt32(bytes, 0);
                    // Master absolute
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    // Each flag is true only when the stored int is exactly 1; 0 or any other
                    // value reads as false.
                    toReturn.MasterAbsolute = (BitConverter.ToInt32(bytes, 0) == 1);
                    // Slave absolute
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    toReturn.SlaveAbsolute = (BitConverter.ToInt32(bytes, 0) == 1);
                    // Periodic
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    toReturn.Periodic = (BitConverter.ToInt32(bytes, 0) == 1);
                    // Interpolation type
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    // The stored int is cast directly to McCamInterpolationType, so a value
                    // outside the enum's named members is kept as is.
                    toReturn.InterpolationType = (McCamInterpolationType)BitConverter.ToInt32(bytes, 0);
                    // Positions
                    if (count > 0)
                    {
                        toReturn.MasterPositions = new double[count];
                        toReturn.SlavePositions = new double[count];
                        // Only camPoly5 tables get a PointParameters array; for other
                        // interpolation types the third block is not read.
                        if (toReturn.InterpolationType == McCamInterpolationType.camPoly5)
                        {
                            toReturn.PointParameters = new double[count];
                        }
                        // Each block holds one 8-byte double per point, hence the stride of two
                        // 4-byte words. For point 1 the master is read at (9 + 2) * 4 = 44, the
                        // slave at (4096 + 11) * 4 = 16428 and the parameter at (8192 + 11) * 4 =
                        // 32812.
                        for (int point = 0; point < count; point++)
                        {
                            // Master
                            _api.CmdMemory.Seek((9 + point * 2) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(bytes, 0, 8);
                            toReturn.MasterPositions[point] = BitConverter.ToDouble(bytes, 0);
                            // Slave
                            _api.CmdMemory.Seek((2 * 2048 + 9 + point * 2) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(bytes, 0, 8);
                            toReturn.SlavePositions[point] = BitConverter.ToDouble(bytes, 0);
                            //parameters
                            if (toReturn.InterpolationType == McCamInterpolationType.camPoly5)
                            {
                                _api.CmdMemory.Seek((4 * 2048 + 9 + point * 2) * 4, SeekOrigin.Begin);
                                _api.CmdMemory.Read(bytes, 0, 8);
                                toReturn.PointParameters[point] = BitConverter.ToDouble(bytes, 0);
                            }
                        }
                    }


                    // Return status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Unlike the status-only commands, this reply carries its status as a 4-byte
                    // int at offset 4, cast straight to KsError below.
                    _api.CmdMemory.Read(bytes, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    // The decoded table is attached even when that status is an error, so the
                    // caller must check the status before trusting the table.
                    return new KsReturn<McCamTable>((KsError)BitConverter.ToInt32(bytes, 0), toReturn);
                }
                catch (Exception e)
                {
                    // Exception, make sure the mutex is released
                    _api.CmdMutex.ReleaseMutex();
                    // Any exception releases the mutex and returns errFailed with no table.
                    return new KsReturn<McCamTable>(KsError.errFailed);
                }
            }
        }







        /// <summary>
        /// Writes a whole cam table for the other side to store under Index. Validation runs first:
        /// both position arrays must be non-null, of equal length and at most 2048 entries long.
        /// Otherwise the method returns before checking the subsystem or touching shared memory. An
        /// empty table passes and sends a count of 0 with no points. The layout differs from the
        /// reply GetCamTable decodes: the count is at 12, the flags at 16, 20 and 24, the
        /// interpolation type at 28 and the first master position at 88.
        /// </summary>
        public KsCommandStatus SetCamTable(int Index, McCamTable Table)
        {
            if ((Table.MasterPositions == null) || (Table.SlavePositions == null))
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            if (Table.MasterPositions.Length != Table.SlavePositions.Length)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            // 2048 matches the size of each position block below; a larger table would run one
            // block into the next.
            if (Table.MasterPositions.Length > 2048)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }

            // The subsystem check comes after validation, so a malformed table reports its
            // parameter error even when the subsystem is stopped.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (_api.CmdMemory)
            {
                //Wait till lock is open
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Fill in command and parameters
                    byte[] bytes = BitConverter.GetBytes(131128);
                    byte[] arr = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Write parameters
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The count sent is the master array length, which the earlier check made
                    // equal to the slave length.
                    bytes = BitConverter.GetBytes(Table.MasterPositions.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    int positions;
                    // Master absolute
                    positions = 0;
                    // Each flag is sent as 1 for true and 0 for false, matching the == 1 test
                    // GetCamTable applies when decoding.
                    if (Table.MasterAbsolute) { positions = 1; }
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(positions);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Slave absolute
                    positions = 0;
                    if (Table.SlaveAbsolute) { positions = 1; }
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(positions);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Periodic
                    positions = 0;
                    if (Table.Periodic) { positions = 1; }
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(positions);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Interpolation type
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    // The enum is cast to a 4-byte int; nothing else is written between this field
                    // and the point blocks.
                    bytes = BitConverter.GetBytes((int)Table.InterpolationType);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Master/Slave positions
                    if (Table.MasterPositions.Length > 0)
                    {
                        // Point parameters are sent only for a camPoly5 table whose
                        // PointParameters array exists and has one entry per point. If any of
                        // these fails, 0.0 is written for every point instead and the call still
                        // proceeds, so an array of the wrong length is ignored rather than
                        // rejected.
                        bool usePointParameters = ((Table.PointParameters != null) && (Table.InterpolationType == McCamInterpolationType.camPoly5) && (Table.PointParameters.Length == Table.MasterPositions.Length));
                        // For point p the master goes to (22 + 2p) * 4, the slave 16384 bytes
                        // later and the parameter 16384 bytes after that. For p = 0 these are 88,
                        // 16472 and 32856. For p = 2047, the last point allowed, the parameter
                        // starts at (8192 + 22 + 4094) * 4 = 49232 and ends at byte 49240.
                        for (int point = 0; point < Table.MasterPositions.Length; point++)
                        {
                            // Master
                            _api.CmdMemory.Seek((22 + point * 2) * 4, SeekOrigin.Begin);
                            bytes = BitConverter.GetBytes(Table.MasterPositions[point]);
                            _api.CmdMemory.Write(bytes, 0, bytes.Length);
                            // Slave
                            _api.CmdMemory.Seek((2 * 2048 + 22 + point * 2) * 4, SeekOrigin.Begin);
                            bytes = BitConverter.GetBytes(Table.SlavePositions[point]);
                            _api.CmdMemory.Write(bytes, 0, bytes.Length);

                            if (usePointParameters)
                            {
                                _api.CmdMemory.Seek((4 * 2048 + 22 + point * 2) * 4, SeekOrigin.Begin);
                                bytes = BitConverter.GetBytes(Table.PointParameters[point]);
                                _api.CmdMemory.Write(bytes, 0, bytes.Length);
                            }
                            else
                            {
                                _api.CmdMemory.Seek((4 * 2048 + 22 + point * 2) * 4, SeekOrigin.Begin);
                                bytes = BitConverter.GetBytes(0d);
                                _api.CmdMemory.Write(bytes, 0, bytes.Length);
                            }
                        }
                    }
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    
                    // Signal KISMAIN.exe to do its work
                    _api.CmdAckEvt.Reset();
                    // The acknowledgement is cleared before the request is raised, as in every
                    // command here, so the wait below answers only this request.
                    _api.CmdReqEvt.Set();

                    //Wait for KSMAIN.exe to finnish
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Make sure the command mutex is released
                        _api.CmdMutex.ReleaseMutex();
                        // Uknow how this happened, that acknowledge event did not receive a response.
                        return new KsCommandStatus(KsError.errTimeout);
                        
                    }

                    // Return the status
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 32);
                    // Release mutex
                    _api.CmdMutex.ReleaseMutex();
                    // The status was read from offset 32, just after the interpolation type at 28,
                    // before the mutex was released.
                    return _Status;
                }
                catch (Exception e)
                {
                    // Exception, make sure the mutex is released
                    _api.CmdMutex.ReleaseMutex();
                    // Any exception, including one from a write past the stream's end, releases
                    // the mutex and reports errFailed.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }






        /// <summary>
        /// Sends the parameters that link a Master and a Slave axis index with the cam table number
        /// Cam. The layout is Master 8, Slave 12, Permanent 16, MasterOffset 20, SlaveOffset 28,
        /// MasterScaling 36, SlaveScaling 44, StartMode 52, StartParameter 56, MasterValueSource
        /// 64, Cam 68 and BufferMode 72, with the status read from 76.
        /// </summary>
        public KsCommandStatus SetAxisCam(int Master, int Slave, bool Permanent, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling, McCamStartMode StartMode, double StartParameter, McSource MasterValueSource, int Cam, McBufferMode BufferMode)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            lock (_api.CmdMemory)
            {
                //Wait till lock is open
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Fill in command
                    byte[] bytes = BitConverter.GetBytes(131129);
                    byte[] arr = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Write parameters
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Master);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Slave);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Permanent is sent as 1 or 0 so it fills a 4-byte int field.
                    int perm = 0;
                    if (Permanent) { perm = 1; }
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(perm);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(MasterOffset);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(SlaveOffset);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(MasterScaling);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(SlaveScaling);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)StartMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // StartParameter is a double placed right after the 4-byte StartMode, so it
                    // spans 56 to 63 and MasterValueSource starts at 64.
                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(StartParameter);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)MasterValueSource);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Cam);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(72, SeekOrigin.Begin);
                    // BufferMode occupies 72 to 75, which is why the status below is read from 76.
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal KISMAIN.exe to do its work
                    _api.CmdAckEvt.Reset();
                    // Reset before Set, so a stale acknowledgement cannot end the wait early.
                    _api.CmdReqEvt.Set();

                    //Wait for KSMAIN.exe to finnish
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Make sure the command mutex is released
                        _api.CmdMutex.ReleaseMutex();
                        // Uknow how this happened, that acknowledge event did not receive a response.
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return the status
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 76);
                    // Release mutex
                    _api.CmdMutex.ReleaseMutex();
                    // The status came from offset 76 while the mutex was still held.
                    return _Status;
                }
                catch (Exception e)
                {
                    // Exception, make sure the mutex is released
                    _api.CmdMutex.ReleaseMutex();
                    // Any exception releases the mutex and returns errFailed.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }






        /// <summary>
        /// Reads the cam state of one axis. It sends only Index at offset 8 and decodes the reply:
        /// InSync and EndOfProfile as 1-means-true flags at 12 and 16, RepetitionCount and RowIndex
        /// as ints at 20 and 24, and SlaveTargetPosition, MinimumSlavePosition and
        /// MaximumSlavePosition as doubles at 28, 36 and 44. The status comes from offset 4, as in
        /// GetCamTable.
        /// </summary>
        public KsReturn<McCamInfo> GetAxisCamInfo(int Index)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<McCamInfo>(KsError.errSubsystemNotRunning);
            }
            lock (_api.CmdMemory)
            {
                //Wait till lock is open
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<McCamInfo>(KsError.errLinkBusy);
                }

                try
                {
                    // Fill in command
                    byte[] bytes = BitConverter.GetBytes(131130);
                    byte[] arr = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Write parameters
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);


                    // Signal KISMAIN.exe to do its work
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    //Wait for KSMAIN.exe to finnish
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Make sure the command mutex is released
                        _api.CmdMutex.ReleaseMutex();
                        // Uknow how this happened, that acknowledge event did not receive a response.
                        return new KsReturn<McCamInfo>(KsError.errTimeout);
                    }


                    // Return result
                    McCamInfo toReturn = new McCamInfo();
                    // The 8-byte buffer serves both the 4-byte int reads and the 8-byte double
                    // reads below.
                    bytes = new byte[8];
                    // InSync
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    // Only a stored value of exactly 1 reads as true.
                    toReturn.InSync = (BitConverter.ToInt32(bytes, 0) == 1);
                    // EndOfProfile
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    toReturn.EndOfProfile = (BitConverter.ToInt32(bytes, 0) == 1);
                    // RepetitionCount
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    toReturn.RepetitionCount = BitConverter.ToInt32(bytes, 0);
                    // RowIndex
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    toReturn.RowIndex = BitConverter.ToInt32(bytes, 0);
                    // SlaveTargetPosition
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    // The doubles sit back to back from 28, each 8 bytes wide, so the next starts
                    // at 36 and the last at 44.
                    _api.CmdMemory.Read(bytes, 0, 8);
                    toReturn.SlaveTargetPosition = BitConverter.ToDouble(bytes, 0);
                    // MinimumSlavePosition
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 8);
                    toReturn.MinimumSlavePosition = BitConverter.ToDouble(bytes, 0);
                    // MaximumSlavePosition
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 8);
                    toReturn.MaximumSlavePosition = BitConverter.ToDouble(bytes, 0);

                    // Return status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // The status is the 4-byte int at offset 4 of the reply.
                    _api.CmdMemory.Read(bytes, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    // The info is returned alongside whatever status was read, even an error, so
                    // the caller must check the status first.
                    return new KsReturn<McCamInfo>((KsError)BitConverter.ToInt32(bytes, 0), toReturn);
                }
                catch (Exception e)
                {
                    // Exception, make sure the mutex is released
                    _api.CmdMutex.ReleaseMutex();
                    // Any exception releases the mutex and returns errFailed with no info.
                    return new KsReturn<McCamInfo>(KsError.errFailed);
                }
            }
        }
    }
}
