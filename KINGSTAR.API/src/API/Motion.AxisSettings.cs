/*
 * Sends axis configuration commands to a running subsystem through a shared command memory block,
 * with one command per public method of this part of the Motion class. Each method checks that the
 * subsystem is running and takes a lock on the command stream. It then waits up to one second for
 * the command mutex, zeroes the whole block, and writes a command code at offset 0, the axis index
 * at offset 8 and its own fields from offset 12 onward. Next it resets the acknowledge event, sets
 * the request event, waits up to ten seconds for the acknowledgement, and reads a four-byte status
 * from offset 4, which it returns as a KsError. The stream, mutex and both events belong to _api
 * and are shared by every method here, so the write, signal, wait and read steps must run in that
 * order while the mutex is held.
 */
using System;
using System.IO;
using System.Text;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Motion : IMotion
    {

        /// <summary>
        /// Enables or disables axis unit conversion
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Active">False  - Always disabled(default) 
        ///                      True  - Always enabled</param>
        public KsError EnableAxisUnitConversion(int Index, bool Active)
        {
            // Returns before taking any lock or touching memory when the subsystem is not running,
            // so a stopped subsystem leaves the command block as it was.
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            // The lock serializes callers in this process on the stream object. The mutex below is
            // a second gate, and its one-second limit turns contention into errLinkBusy instead of
            // an open-ended block.
            lock (_api.CmdMemory)
            {
                // Nothing has been written yet when this wait fails, so a caller that gets
                // errLinkBusy has left the block unchanged.
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                // Once the mutex is held, the timeout branch, the normal return and the catch each
                // call ReleaseMutex before returning.
                try
                {
                    // Command code for this request. It fills the first four bytes of the block,
                    // and each method in this file writes its own code in the same slot.
                    Byte[] Data = BitConverter.GetBytes(131081);
                    // A zero buffer as large as the block is written over it first. Bytes this
                    // command does not set, including the status slot at offset 4, then read as
                    // zero rather than as leftovers from an earlier command.
                    Byte[] DataClr = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(DataClr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(Data, 0, Data.Length);

                    // The axis index goes at offset 8 as a four-byte int in machine byte order, as
                    // BitConverter produces it. Offsets 4 to 7 stay zero until the status is read
                    // back after the acknowledgement.
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The flag is sent as an int, 1 for true and 0 for false. For example, Index 3
                    // with Active true gives bytes 8-11 holding 3 and bytes 12-15 holding 1.
                    int Value = 0;
                    if (Active == true) Value = 1;
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // Rewinds the stream so its position is back at the start when the command is
                    // handed over.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    
                    // Resetting the acknowledge event before raising the request keeps an
                    // acknowledgement left from an earlier command from satisfying the wait below.
                    // Swapping these two lines would let a fast reply be cleared by the reset.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Waits up to ten seconds. On timeout the mutex is released and errTimeout is
                    // returned without reading the status slot.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // The status comes back in bytes 4-7. Data is reused as the read buffer, and
                    // its last use left it four bytes long, the size of the read.
                    _api.CmdMemory.Seek(4,SeekOrigin.Begin);
                    _api.CmdMemory.Read(Data, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The int is cast straight to KsError, so whatever value sits in the slot
                    // becomes the result, whether or not KsError names it.
                    return (KsError)BitConverter.ToInt32(Data, 0);
                }
                catch
                {
                    // Any exception in the stream work ends here. The mutex is released and
                    // errFailed is returned, and whatever was partly written stays in the block.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }


        /// <summary>
        /// Configures the axis home switch
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="AxisSwitch">False - The shared switch is used. The selected module and offset are not used.
        ///                          True - The offset switch is used. The selected module and offset are used.</param>
        /// <param name="ModuleIndex">Module index. Used only if the AxisSwitch parameter is set to True</param>
        /// <param name="BitOffset">Bit offset on the module. Used only if the AxisSwitch parameter is set to True</param>
        /// <param name="Invert">False - Normal switch
        ///                      True - Inverted switch</param>
        public KsError SetAxisHomeSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert)
        {
           // Same running check as the other commands: it returns without locking when the
           // subsystem is stopped.
           if (_api.SubsystemIsRunning().Value == false)
           {
                    return KsError.errSubsystemNotRunning;
           }

           lock (_api.CmdMemory)
           {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }
                
                try
                {
                    // This command code selects the home switch command. The fields after the
                    // index follow the layout that this code belongs with.
                    Byte[] Data = BitConverter.GetBytes(131082);
                    Byte[] DataClr = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(DataClr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // The layout from offset 12 is the AxisSwitch flag, then ModuleIndex at 16,
                    // BitOffset at 20 and the Invert flag at 24, each four bytes wide.
                    int Value = 0;
                    if (AxisSwitch == true) Value = 1;
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // ModuleIndex and BitOffset are written whatever AxisSwitch is. This method
                    // passes them on unchanged and checks no ranges.
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(ModuleIndex);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(BitOffset);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // Example: Index 0, AxisSwitch true, module 2, bit 5 and Invert false fill
                    // bytes 8-27 with the ints 0, 1, 2, 5 and 0.
                    Value = 0;
                    if (Invert == true) Value = 1;
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Same handshake as the other commands: clear the acknowledgement, raise the
                    // request, then wait.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // The acknowledge event is cast to RTWaitHandle before the wait. The
                    // ten-second limit matches the other commands.
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // Data is four bytes here because its last write was the Invert int, so the
                    // four-byte status read fills it exactly.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(Data, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The status is returned as KsError after the mutex is released, so the block
                    // may be reused by the next caller from this point.
                    return (KsError)BitConverter.ToInt32(Data, 0);
                }
                catch
                {
                    // Exceptions release the mutex and report errFailed rather than propagating to
                    // the caller.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
           }
        }


        /// <summary>
        /// Configures the axis positive limit switch
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="AxisSwitch">False - The shared switch is used. The selected module and offset are not used.
        ///                          True - The offset switch is used. The selected module and offset are used.</param>
        /// <param name="ModuleIndex">Module index. Used only if the AxisSwitch parameter is set to True</param>
        /// <param name="BitOffset">Bit offset on the module. Used only if the AxisSwitch parameter is set to True</param>
        /// <param name="Invert">False - Normal switch
        ///                      True - Inverted switch</param>
        /// <param name="Enable">True - The limit switch positive is enabled.
        ///                      False -The limit switch positive is disabled.</param>
        public KsError SetAxisPositiveLimitSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert, bool Enable)
        {
           // Running check first: a stopped subsystem returns errSubsystemNotRunning before any
           // locking.
           if (_api.SubsystemIsRunning().Value == false)
           {
                    return KsError.errSubsystemNotRunning;
           }

           lock (_api.CmdMemory)
           {
                // A mutex still held after one second gives errLinkBusy, and the block has not
                // been touched yet.
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // This is a separate command code, but the first five payload fields share the
                    // home switch layout.
                    Byte[] Data = BitConverter.GetBytes(131083);
                    Byte[] DataClr = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(DataClr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(Data, 0, Data.Length);

                    // The index at 8, AxisSwitch at 12, ModuleIndex at 16, BitOffset at 20 and
                    // Invert at 24 mirror the home switch command. This command adds the Enable
                    // flag at 28, so the payload covers offsets 8 to 31.
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    int Value = 0;
                    if (AxisSwitch == true) Value = 1;
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(ModuleIndex);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(BitOffset);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    Value = 0;
                    if (Invert == true) Value = 1;
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // Example: Enable true with Invert true writes 1 at both 24 and 28. With
                    // Enable false, the module and bit fields are still sent.
                    Value = 0;
                    if (Enable == true) Value = 1;
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    
                    // Reset comes before Set so that only an acknowledgement raised after this
                    // request ends the wait.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // The status read uses the four-byte Data left by the Enable write.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(Data, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(Data, 0);
                }
                catch
                {
                    // A failure after the mutex was taken still releases it, so later commands are
                    // not locked out.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
           }
        }

        /// <summary>
        /// Configures the axis negative limit switch
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="AxisSwitch">False - The shared switch is used. The selected module and offset are not used.
        ///                          True - The offset switch is used. The selected module and offset are used.</param>
        /// <param name="ModuleIndex">Module index. Used only if the AxisSwitch parameter is set to True</param>
        /// <param name="BitOffset">Bit offset on the module. Used only if the AxisSwitch parameter is set to True</param>
        /// <param name="Invert">False - Normal switch
        ///                      True - Inverted switch</param>
        /// <param name="Enable">True - The limit switch negative is enabled.
        ///                      False -The limit switch negative is disabled.</param>
        public KsError SetAxisNegativeLimitSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert, bool Enable)
        {
           // Running check first, as in every command here.
           if (_api.SubsystemIsRunning().Value == false)
           {
                    return KsError.errSubsystemNotRunning;
           }

           lock (_api.CmdMemory)
           {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // This differs from the positive limit command only in this code. The two
                    // commands share the layout of bytes 8-31 field for field.
                    Byte[] Data = BitConverter.GetBytes(131084);
                    Byte[] DataClr = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(DataClr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    int Value = 0;
                    if (AxisSwitch == true) Value = 1;
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(ModuleIndex);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(BitOffset);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    Value = 0;
                    if (Invert == true) Value = 1;
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // The Enable flag at offset 28 is the last field and closes the payload at
                    // byte 31.
                    Value = 0;
                    if (Enable == true) Value = 1;
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Waits up to ten seconds for the acknowledgement. A timeout releases the
                    // mutex and skips the status read.
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // The status occupies bytes 4-7 and was zero before the request, because of
                    // the clearing write at the start.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(Data, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(Data, 0);
                }
                catch
                {
                    // Any exception ends as errFailed once the mutex has been released.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
           }
        }


        /// <summary>
        /// Configures the the axis motion profile
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Settings">McProfileSettings structure</param>
        public KsError SetAxisMotionProfile(int Index, McProfileSettings Settings)
        {
           // Running check first, before the lock or the mutex wait.
           if (_api.SubsystemIsRunning().Value == false)
           {
                    return KsError.errSubsystemNotRunning;
           }

           lock (_api.CmdMemory)
           {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Command code for the profile command, which carries the largest set of
                    // fields among the limit, home and profile commands.
                    Byte[] Data = BitConverter.GetBytes(131085);
                    Byte[] DataClr = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(DataClr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // ProfileType is an enum sent as its underlying int value, in four bytes at
                    // offset 12.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes((int)Settings.ProfileType);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // From offset 16 the profile fields sit eight bytes apart:
                    // MinimumFollowingError 16, MaximumFollowingError 24, MaximumVelocity 32,
                    // Acceleration 40, Deceleration 48, Jerk 56 and Jolt 64. Each write seeks to
                    // its own offset, so the offsets, not the order of the writes, define the
                    // layout.
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.MinimumFollowingError);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.MaximumFollowingError);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.MaximumVelocity);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.Acceleration);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.Deceleration);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.Jerk);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // Jolt at 64 is the last profile field written.
                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.Jolt);
                    _api.CmdMemory.Write(Data, 0, Data.Length);


                    // Rewinds the stream before the request is raised, as every command here does.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // The ten-second wait is the same for this larger payload as for the smaller
                    // commands.
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // Data last held the eight-byte Jolt value. The status read replaces only its
                    // first four bytes, and ToInt32 reads only those.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(Data, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(Data, 0);
                }
                catch
                {
                    // A failed stream operation releases the mutex and returns errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
           }
        }

        /// <summary>
        /// Overrides the position MC_MoveAbsolute/Relative or velocity MC_TorqueControl profile Factors.
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="VelocityFactor">Velocity factor. [Velocity factor = 1 - effective maximum current velocity]</param>
        /// <param name="AccelerationFactor">Acceleration factor. [Acceleration factor = 1 - effective maximum current acceleration]</param>
        /// <param name="JerkFactor">Jerk factor. [Jerk factor = 1 - effective maximum current deceleration]</param>
        public KsError SetAxisMotionProfileOverride(int Index, double VelocityFactor, double AccelerationFactor, double JerkFactor)
        {
           // Running check first, as in the other commands.
           if (_api.SubsystemIsRunning().Value == false)
           {
                    return KsError.errSubsystemNotRunning;
           }

           lock (_api.CmdMemory)
           {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Command code for the override command, whose payload is three doubles after
                    // the index.
                    Byte[] Data = BitConverter.GetBytes(131086);
                    Byte[] DataClr = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(DataClr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // The three factors are doubles, eight bytes each, packed right after the
                    // four-byte index: VelocityFactor at 12-19, AccelerationFactor at 20-27 and
                    // JerkFactor at 28-35.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // No range check happens here. For example, 0.5, 1.0 and 1.0 are written
                    // exactly as given.
                    Data = BitConverter.GetBytes(VelocityFactor);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(AccelerationFactor);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(JerkFactor);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Clears any earlier acknowledgement before raising the request for this
                    // command.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // Data is eight bytes from JerkFactor. The four-byte read overwrites only its
                    // first half, which is all that ToInt32 reads.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(Data, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(Data, 0);
                }
                catch
                {
                    // Exceptions release the mutex and report errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
           }
        }

        /// <summary>
        /// Configures the the axis velocity PID parameters.
        /// The parameters of this functions are only those used by actual drive PDO mapped objects.
        /// </summary>
        /// <param name="Index">Axis index</param>
        /// <param name="Settings">McPidSettings structure</param>
        public KsError SetAxisVelocityPid(int Index, McPidSettings Settings)
        {
           // Running check first, as in the other commands.
           if (_api.SubsystemIsRunning().Value == false)
           {
                    return KsError.errSubsystemNotRunning;
           }

           lock (_api.CmdMemory)
           {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Command code for the velocity PID command, which has the longest payload in
                    // this file.
                    Byte[] Data = BitConverter.GetBytes(131087);
                    Byte[] DataClr = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(DataClr, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // From offset 12 the ten gain and timing fields sit eight bytes apart: KP 12,
                    // KI 20, KILimitPercent 28, KD 36, KV 44, KAA 52, KAD 60, KJ 68,
                    // ReducedGainsDelay 76 and RgFactor 84.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.KP);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.KI);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.KILimitPercent);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.KD);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.KV);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.KAA);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.KAD);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.KJ);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(76, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.ReducedGainsDelay);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(84, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.RgFactor);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // The two booleans break the eight-byte pattern. Each is a four-byte int,
                    // KIStoppedOnly at 92 and KDUseSecondEncoder at 96, holding 1 for true and 0
                    // for false.
                    _api.CmdMemory.Seek(92, SeekOrigin.Begin);
                    int Value = 0;
                    if (Settings.KIStoppedOnly == true) Value = 1;
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(96, SeekOrigin.Begin);
                    Value = 0;
                    if (Settings.KDUseSecondEncoder == true) Value = 1;
                    Data = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    // MinimumOutput at 100 and MaximumOutput at 108 return to eight-byte spacing
                    // after the two flags, so MinimumOutput fills bytes 100-107.
                    _api.CmdMemory.Seek(100, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.MinimumOutput);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(108, SeekOrigin.Begin);
                    Data = BitConverter.GetBytes(Settings.MaximumOutput);
                    _api.CmdMemory.Write(Data, 0, Data.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Same handshake order: reset the acknowledgement, then raise the request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // Data last held MaximumOutput. The status read replaces its first four bytes,
                    // and only those are converted.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(Data, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(Data, 0);
                }
                catch
                {
                    // Any exception during the writes or the read releases the mutex and gives
                    // errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
           }
        }

    }
}
