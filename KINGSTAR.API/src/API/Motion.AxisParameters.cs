using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Motion : IMotion 
    {
        /**
         * Sets the PID parameter settings.
         *
         * Sets the PID parameters for an axis.  
         */    
        public KsError SetAxisTorquePid(int Index, McPidSettings Settings)
        {
            /* Check to see that the subsystem is running, abort */
            if (_api.SubsystemIsRunning().Value == false)
            {
                return KsError.errSubsystemNotRunning;
            }

            // The lock serialises callers inside this process, and the mutex below serialises
            // against the other side of the shared memory. Both must be held while the block is
            // written and read back.
            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // The mutex is not taken here, so it must not be released on this path.
                    return KsError.errLinkBusy;
                }

                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131088);
                    // The whole command block is zeroed first so that bytes left by an earlier,
                    // longer command are never read as fields of this one. Every command in this
                    // class starts this way.
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);

                    /* Set the function ID */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The layout written here is: function ID at offset 0, status at 4 (filled by
                    // the subsystem), axis index at 8, then the payload from 12. Each function ID
                    // in this class is one higher than the one before, 131088 through 131097.
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KP */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The PID gains are doubles and take 8 bytes each, which is why the offsets
                    // step by 8: 12, 20, 28 and so on up to 84, then the two flags at 92 and 96.
                    buf = BitConverter.GetBytes(Settings.KP);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KI */
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.KI);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KILimitPercent */
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.KILimitPercent);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KD */
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.KD);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KV */
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.KV);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KAA */
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.KAA);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    
                    /* KAD */
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.KAD);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KJ */
                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.KJ);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* ReducedGainsDelay */
                    _api.CmdMemory.Seek(76, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.ReducedGainsDelay);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* RGFactor */
                    _api.CmdMemory.Seek(84, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.RgFactor);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KIStoppedOnly */
                    _api.CmdMemory.Seek(92, SeekOrigin.Begin);
                    // The flag is sent as a 4-byte int, 1 for true and 0 for false, instead of a
                    // bool, so it takes offsets 92 to 95 and the next flag starts at 96.
                    int val = 0;
                    if (Settings.KIStoppedOnly)
                    {
                        val = 1;
                    }
                    buf = BitConverter.GetBytes(val);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* KDUseSecondEncoder  */
                    _api.CmdMemory.Seek(96, SeekOrigin.Begin);
                    val = 0;
                    if (Settings.KDUseSecondEncoder)
                    {
                        val = 1;
                    }
                    buf = BitConverter.GetBytes(val);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* MinimumOutput */
                    _api.CmdMemory.Seek(100, SeekOrigin.Begin);
                    // The output limits follow the two 4-byte flags, so they start at 100 and 108,
                    // and the last field ends at byte 116.
                    buf = BitConverter.GetBytes(Settings.MinimumOutput);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* MaximumOutput */
                    _api.CmdMemory.Seek(108, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Settings.MaximumOutput);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Setting the request event hands the block to the subsystem, and the
                    // acknowledge event tells us the reply is in place. The wait is capped at 10
                    // seconds.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        // The mutex is released before each early return because there is no
                        // finally block. Any new exit path from the try must release it as well.
                        return KsError.errTimeout;
                    }

                    /* Seek to the Status location */
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // The status is read into the last buffer written, which is 8 bytes here
                    // because MaximumOutput is a double, so only its first 4 bytes are overwritten
                    // and decoded.
                    _api.CmdMemory.Read(buf, 0, 4);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    // The subsystem's status code is returned as it stands, so any value it writes
                    // at offset 4 becomes the KsError value.
                    return (KsError)BitConverter.ToInt32(buf, 0);
                }
                catch
                {
                    // Any exception while writing or reading releases the mutex and falls through
                    // to errFailed, so the caller never sees the exception.
                    _api.CmdMutex.ReleaseMutex();
                }

                return KsError.errFailed;
            }
        }
        
        /**
         * Triggers a position offset.
         *
         * Uses the MC_SetPositionOffset function block to trigger a position offset of the specified axis. Even
         * synchronized axes can be positioned.
         */    
        public KsCommandStatus SetAxisPositionOffset(int Index, double Position, 
                                                     bool Relative, McExecutionMode ExecutionMode)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                // Each command gives up at once when the subsystem is not running, before it takes
                // the lock or the mutex.
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                
                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131089);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // From this point the function ID 131089 is at offset 0, and the index is
                    // written at 8.
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the position */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Position is an 8-byte double at 12 to 19, so the relative flag starts at 20.
                    buf = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set relative / absolute */
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    // Relative is sent as a 4-byte int, 1 for relative and 0 for absolute.
                    int relAbs = 0;
                    if (Relative)
                    {
                        relAbs = 1;
                    }

                    buf = BitConverter.GetBytes(relAbs);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the execution mode */
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    // The execution mode enum is sent as its int value at 24, so the fields end at
                    // byte 28, which is where the reply status block is read from.
                    buf = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    /* Command Status Structure */
                    KsCommandStatus AStatus = new KsCommandStatus(_api.CmdMemory, 28);

                    _api.CmdMutex.ReleaseMutex();

                    return AStatus;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return new KsCommandStatus(KsError.errFailed);
            }
        }
        
        /**
         * Returns the value of the specified parameter.
         *
         * Uses the MC_ReadParameter function block to return the value of an axis parameter. Refer to Axis Parameters
         * in Parameters for all parameters.
         */
        public KsReturn<double> GetAxisParameter(int Index, 
                                                 McAxisParameter ParameterNumber)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<double>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<double>(KsError.errLinkBusy);
                }
                
                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131090);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the parameter number */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The parameter number is sent as the int value of the enum at 12. The reply
                    // value then comes back at 16.
                    buf = BitConverter.GetBytes((int)ParameterNumber);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }

                    /* Seek to the value location */
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    buf = new byte[8];
                    _api.CmdMemory.Read(buf, 0, 8);

                    /* Seek to the status location */
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] status = new byte[4];
                    _api.CmdMemory.Read(status, 0, 4);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    
                    // The value is returned together with the status, even when the status reports
                    // an error, so callers must check the status before using the value.
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(status, 0), 
                                                BitConverter.ToDouble(buf, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return new KsReturn<double>(KsError.errFailed);
            }
        }
        
        /**
         * Sets the specified parameter to the specified value.
         *
         * Uses the MC_WriteParameter function block to assign values to the axis parameters. Refer to Axis Parameters
         * in Parameters for all parameters. 
         */
        public KsCommandStatus SetAxisParameter(int Index, McAxisParameter ParameterNumber, 
                                                double Value, McExecutionMode ExecutionMode)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                
                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131091);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the parameter number */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes((int)ParameterNumber);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the value */
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The value is a double at 16 to 23, and the execution mode follows at 24,
                    // which gives the same 28-byte request as SetAxisPositionOffset.
                    buf = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the execution mode */
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    /* Command Status Structure */
                    KsCommandStatus AStatus = new KsCommandStatus(_api.CmdMemory, 28);

                    _api.CmdMutex.ReleaseMutex();

                    return AStatus;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return new KsCommandStatus(KsError.errFailed);
            }
        }
        
        /**
         * Returns the current position of the specified axis.
         *
         * Uses the MC_ReadActualPosition function block to return the current position of an axis. Matrix axes
         * (axes with sequential interpolation) return the same value as actual axes.
         */    
        public KsReturn<double> GetAxisPosition(int Index, McSource Source)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<double>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<double>(KsError.errLinkBusy);
                }
                
                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131092);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the source */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The source enum is sent as its int value at 12, and the reply position comes
                    // back as a double at 16.
                    buf = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }

                    /* Seek to the position location */
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    buf = new byte[8];
                    _api.CmdMemory.Read(buf, 0, 8);

                    /* Seek to the status location */
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] status = new byte[4];
                    _api.CmdMemory.Read(status, 0, 4);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    
                    _api.CmdMutex.ReleaseMutex();

                    // As with GetAxisParameter, the position is paired with the status and has
                    // meaning only when the status reports success.
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(status, 0), 
                                                BitConverter.ToDouble(buf, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return new KsReturn<double>(KsError.errFailed);
            }
        }
                
        /**
         * Sets the actual position of the specified axis.
         *
         * This API will set the actual position of the specified axis.
         */    
        public KsError SetAxisPosition(int Index, double Position)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131093);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the position */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Position is an 8-byte double at 12. No further fields follow, and only the
                    // status is read back.
                    buf = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    /* Seek to the status location */
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // buf still holds the 8 bytes of Position, so reading 4 status bytes into it
                    // fits; ToInt32 below decodes only those first 4 bytes.
                    _api.CmdMemory.Read(buf, 0, 4);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(buf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return KsError.errFailed;
            }
        }
        
        /**
         * Returns the current velocity of the specified axis.
         *
         * Uses the MC_ReadActualVelocity function block to return the current velocity of an axis. Matrix axes
         * (axes with sequential interpolation) return the same value as actual axes.
         */    
        public KsReturn<double> GetAxisVelocity(int Index, McSource Source)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<double>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<double>(KsError.errLinkBusy);
                }

                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131094);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the source */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The source enum is sent as an int at 12, and the velocity comes back as a
                    // double at 16.
                    buf = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }

                    /* Seek to the velocity location */
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    buf = new byte[8];
                    _api.CmdMemory.Read(buf, 0, 8);

                    /* Seek to the status location */
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] status = new byte[4];
                    _api.CmdMemory.Read(status, 0, 4);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    
                    // The velocity is returned even when the status reports an error.
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(status, 0), 
                                                BitConverter.ToDouble(buf, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return new KsReturn<double>(KsError.errFailed);
            }

        }
        
        /**
         * Sets the actual velocity of the specified axis.
         *
         * This API will set the velocity settings of the specified axis.
         */    
        public KsError SetAxisVelocity(int Index, double Velocity)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131095);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the velocity */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Velocity is an 8-byte double at 12. No further fields follow, and only the
                    // status is read back.
                    buf = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    /* Seek to the status location */
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // buf still holds the 8 bytes of Velocity, so it is long enough for the 4-byte
                    // status; only its first 4 bytes are decoded below.
                    _api.CmdMemory.Read(buf, 0, 4);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(buf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return KsError.errFailed;
            }
        }
        
        /**
         * Returns the current torque setting of the specified axis.
         *
         * Uses the MC_ReadActualTorque function block to return the current torque of an axis. Virtual axes always
         * return zero as their return value.
         */    
        public KsReturn<double> GetAxisTorque(int Index, McSource Source)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<double>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<double>(KsError.errLinkBusy);
                }
                
                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131096);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the source */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The source enum is sent as an int at 12, and the torque comes back as a
                    // double at 16.
                    buf = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }

                    /* Seek to the torque location */
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    buf = new byte[8];
                    _api.CmdMemory.Read(buf, 0, 8);

                    /* Seek to the status location */
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] status = new byte[4];
                    _api.CmdMemory.Read(status, 0, 4);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    
                    _api.CmdMutex.ReleaseMutex();

                    // The torque is returned even when the status reports an error.
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(status, 0), 
                                                BitConverter.ToDouble(buf, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return new KsReturn<double>(KsError.errFailed);
            }
        }
        
        /**
         * Sets the torque of the specified axis.
         *
         * This API will set the torque of the specified axis.
         */    
        public KsError SetAxisTorque(int Index, double Torque)
        {
            /* Check to see that the subsystem is running, abort */
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                /* Check to see if the other thread is running, if so return KsError.errLinkBusy */
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    /* Place our data on the shared memory */
                    byte[] buf = BitConverter.GetBytes(131097);
                    byte[] blank = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the index */
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Set the torque */
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Torque is an 8-byte double at 12. No further fields follow, and only the
                    // status is read back.
                    buf = BitConverter.GetBytes(Torque);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    /* Issue command request */
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout waiting for command completion.
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    /* Seek to the status location */
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // buf still holds the 8 bytes of Torque, so it is long enough for the 4-byte
                    // status; only its first 4 bytes are decoded below.
                    _api.CmdMemory.Read(buf, 0, 4);

                    /* Reposition the stream */
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(buf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                }

                return KsError.errFailed;
            }
        }
    }
}
