/*
 * Links a client to a local real-time runtime and sends it commands through a shared-memory area.
 * A command takes one path: LockExecute checks that the link is live, takes a process lock and the
 * command mutex, and clears the area. It then writes a 4-byte function id at the start and the
 * caller's parameters after it, signals the request event and waits for the acknowledge event.
 * Last it reads a status word and, when that is zero, the caller's results. The public setters and
 * getters only pack and unpack bytes around this path, sharing one MemoryOffset between their
 * write and read callbacks.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Class;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Timers;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal, IAction, IDisposable
    {
        /// <summary>
        /// Size in bytes of the command area. LockExecute zeroes exactly this many bytes, and
        /// GetParam and SetParam reject any access that would end past it.
        /// </summary>
        internal int APISMemSize = 70000;
        internal RTEventWaitHandle CmdReqEvt = null;
        internal RTEventWaitHandle CmdAckEvt = null;
        internal RTMutex CmdMutex = null;
        internal RTSharedMemory CmdMemory = null;
        internal RTSharedMemory KsMemory = null;
        internal RTMutex KsSingleton = null;
        internal RTEventWaitHandle KsRunning = null;
        internal RTEventWaitHandle KsDestroy = null;
        internal RTEventWaitHandle KsLicense = null;
        /// <summary>
        /// Selects which runtime's named objects are used. At 0 the plain names are used; any value
        /// above 0 appends "_" and the number, so instance 2 maps to "KSLogSpace_2" and
        /// "KsRuntimeSingleton_2".
        /// </summary>
        internal int instance = 0;
        private DuplexChannelFactory<IWcfServiceClient> channelFactory;
        private IWcfServiceClient serviceClient;
        private System.Timers.Timer heartbeatTimer = null;
        private bool isDisposed;
        private bool Destroying = false;
        internal RTSharedMemory LogMemory = null;


        /// <summary>
        /// Creates the log shared memory on first use and returns that same stream on later calls.
        /// Its size is one more 8-byte slot than cycles times channels, so it is (MaxCycles *
        /// MaxChannels + 1) * 8 bytes.
        /// </summary>
        internal Stream GetLogMemory()
        {
            if (this.LogMemory == null)
            {
                var n = "";
                if (this.instance > 0)
                    n = "_" + this.instance.ToString();
                this.LogMemory = new RTSharedMemory((LogCommand.MaxCycles *
                                                            LogCommand.MaxChannels + 1) * 8, "KSLogSpace" + n);
            }
            return this.LogMemory;
        }

        /// <summary>
        /// Api Local
        /// </summary>
        public Api()
        {
        }

        /// <summary>
        /// Exceptions from the heartbeat call are swallowed so that a failed call on the service
        /// client does not escape the timer callback.
        /// </summary>
        private void HeartbeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                this.serviceClient.Heartbeat();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A second call returns at once because isDisposed is set at the end. Unlink runs first,
        /// before the heartbeat timer is stopped and before the service client is torn down.
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
                return;

            this.Unlink();
            if (this.heartbeatTimer != null)
            {
                this.heartbeatTimer.Stop();
                this.heartbeatTimer.Close();
                this.heartbeatTimer.Dispose();
            }

            // The client is closed only when it is Opened. Errors while closing are ignored so
            // that Dispose finishes and sets isDisposed. Once the callback is deleted the session
            // has nothing left to finish, so its channel is aborted rather than closed: a close
            // would wait on the service's end of the session.
            if (this.serviceClient?.State == CommunicationState.Opened)
            {
                try
                {
                    this.serviceClient.DeleteCallback();
                    this.serviceClient.Abort();
                    this.channelFactory.Close();
                }
                catch
                {
                }
            }
            this.isDisposed = true;
        }

        /// <summary>
        /// Forwards the directory list to CleanupVariable unchanged.
        /// </summary>
        void IAction.OnUserDirectoriesUpdated(IList<ulong> directories)
        {
            this.CleanupVariable(directories);
        }

        /// <summary>
        /// Another runtime's destroy notice is ignored; only a matching instance number unlinks
        /// this object.
        /// </summary>
        void IAction.OnDestroy(int Instance)
        {
            if (Instance == this.instance)
                this.Unlink();
        }

        /// <summary>
        /// This answers whether the runtime is up without needing a link. The steps are: a linked
        /// check, then the RTX64 subsystem state, then the NAL status, and last a probe of the
        /// runtime's singleton mutex. Each failing step returns false with KsError.errNoError.
        /// </summary>
        public KsReturn<bool> SubsystemIsRunning()
        {
            // A linked and live connection answers true at once, without building a Subsystem
            // object or probing the mutex.
            if (this.SubsystemIsRunningInt(false).Value)
                return new KsReturn<bool>(KsError.errNoError, true);

            var Status = new RennoLix.RTX64.Control.Subsystem();
            if (Status.State != SubsystemState.STARTED)
            {
                Status.Dispose();
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            try
            {
                uint Mode = 0;
                if (Status.GetNALStatus(out Mode) != ComponentStatus.Started)
                {
                    Status.Dispose();
                    return new KsReturn<bool>(KsError.errNoError, false);
                }
            }
            catch (Exception)
            {
                Status.Dispose();
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            Status.Dispose();

            var n = "";
            if (this.instance > 0)
                n = "_" + this.instance.ToString();
            // The probe opens its own mutex handle by name. It does not use the KsSingleton field,
            // which exists only while linked.
            var KsSingleton = new RTMutex(false, "KsRuntimeSingleton" + n);

            // If the mutex can be taken within 10 ms, no one holds it, so ret is false and the
            // mutex is released at once. If the wait fails, another holder has it and ret is true.
            var ret = !KsSingleton.WaitOne(10);
            if (ret == false)
                KsSingleton.ReleaseMutex();

            KsSingleton.Close();
            KsSingleton.Dispose();

            return new KsReturn<bool>(KsError.errNoError, ret);
        }

        public KsReturn<bool> Linked()
        {
            return this.SubsystemIsRunningInt(false);
        }

        /// <summary>
        /// Every handle the command path needs must exist. KsRunning must also be signalled, and
        /// KsDestroy must be unsignalled unless skipdestroy is true. Each missing or failed check
        /// returns false with errNoError rather than an error code.
        /// </summary>
        internal KsReturn<bool> SubsystemIsRunningInt(bool skipdestroy = false)
        {
            if (this.CmdMemory == null)
                return new KsReturn<bool>(KsError.errNoError, false);
            if (this.KsRunning == null)
                return new KsReturn<bool>(KsError.errNoError, false);
            if (this.KsRunning.WaitOne(0) == false)
                return new KsReturn<bool>(KsError.errNoError, false);
            if (this.KsDestroy == null)
                return new KsReturn<bool>(KsError.errNoError, false);
            if ((skipdestroy == false) && (this.KsDestroy.WaitOne(0) == true))
                return new KsReturn<bool>(KsError.errNoError, false);
            if (this.CmdMutex == null)
                return new KsReturn<bool>(KsError.errNoError, false);
            if (this.KsSingleton == null)
                return new KsReturn<bool>(KsError.errNoError, false);
            // Taking the singleton here means the runtime does not hold it, so the link counts as
            // down. The mutex is released again so that this probe leaves it as it found it.
            if (this.KsSingleton.WaitOne(0) == true)
            {
                this.KsSingleton.ReleaseMutex();
                return new KsReturn<bool>(KsError.errNoError, false);
            }
            return new KsReturn<bool>(KsError.errNoError, true);
        }

        /// <summary>
        /// Runs one command round trip and turns the outcome into T. Errors flow through
        /// resultCreator: errSubsystemNotRunning, errLinkBusy, errTimeout, errFailed, or the
        /// runtime's own nonzero status. Every path that took CmdMutex releases it before
        /// returning.
        /// </summary>
        private T LockExecute<T>(KsFunctions function, Action writeData, Func<T> readData,
            Func<KsError, T> resultCreator)
        {
            // This check also ensures CmdMemory is not null before it is used as the lock object
            // below.
            if (this.SubsystemIsRunningInt().Value == false)
            {
                return resultCreator(KsError.errSubsystemNotRunning);
            }

            // The lock keeps threads of this process from sharing the area, and CmdMutex guards it
            // against any other holder. If the mutex is not free within 1000 ms, the call fails
            // with errLinkBusy.
            lock (this.CmdMemory)
            {
                if (!this.CmdMutex.WaitOne(1000))
                {
                    return resultCreator(KsError.errLinkBusy);
                }

                try
                {
                    var id = BitConverter.GetBytes((Int32)function);
                    // Clear any acknowledgement still pending from an earlier timed-out command.
                    this.CmdAckEvt.WaitOne(0);
                    // Clean Commands
                    byte[] Empty = new byte[APISMemSize];
                    // Zeroing the whole area first keeps parameters from an earlier, longer
                    // command from being read as part of this one.
                    this.CmdMemory.Seek(0, SeekOrigin.Begin);
                    this.CmdMemory.Write(Empty, 0, APISMemSize);
                    this.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Write Header
                    this.CmdMemory.Write(id, 0, id.Length);

                    writeData();

                    // The position is rewound before the request is signalled, and the response is
                    // read by explicit seeks.
                    this.CmdMemory.Seek(0, SeekOrigin.Begin);
                    if (!this.CmdReqEvt.Set())
                    {
                        this.CmdMutex.ReleaseMutex();
                        return resultCreator(KsError.errLinkBusy);
                    }

                    // The acknowledgement is awaited in 100 ms slices with a cap of 100 slices. A
                    // runtime that never answers therefore costs about ten seconds before
                    // errTimeout.
                    var i = 0;
                    for (; !this.CmdAckEvt.WaitOne(100) && i < 100; i++)
                    {
                    }

                    if (i >= 100)
                    {
                        this.CmdMutex.ReleaseMutex();
                        return resultCreator(KsError.errTimeout);
                    }

                    // The runtime reports its result code in bytes 4 to 7. Zero means success; any
                    // other value is cast straight to KsError and returned through resultCreator
                    // without calling readData.
                    var header = new byte[4];
                    this.CmdMemory.Seek(4, SeekOrigin.Begin);
                    this.CmdMemory.Read(header, 0, header.Length);
                    this.CmdMemory.Seek(0, SeekOrigin.Begin);
                    if (BitConverter.ToInt32(header, 0) != 0)
                    {
                        this.CmdMutex.ReleaseMutex();
                        return resultCreator((KsError)BitConverter.ToInt32(header, 0));
                    }

                    // readData continues from the same MemoryOffset the write step advanced, so
                    // results are read right after the parameters.
                    var result = readData();
                    this.CmdMutex.ReleaseMutex();

                    return result;
                }
                catch (Exception)
                {
                    // Any exception is turned into errFailed, including one from readData. For
                    // example, a null buffer from GetParam makes BitConverter throw and ends up
                    // here.
                    this.CmdMutex.ReleaseMutex();
                    return resultCreator(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads size bytes at the current offset and advances the offset by the same amount. A
        /// read that would start below zero or end past APISMemSize returns null and leaves the
        /// offset unchanged.
        /// </summary>
        private byte[] GetParam(MemoryOffset offset, int size)
        {
            if ((offset.Offset < 0) || (offset.Offset + size > APISMemSize))
                return (null);

            this.CmdMemory.Seek(offset.Offset, SeekOrigin.Begin);
            var buffer = new byte[size];
            this.CmdMemory.Read(buffer, 0, buffer.Length);
            offset.Offset += size;
            return buffer;
        }

        /// <summary>
        /// Writes the bytes at the current offset and advances the offset by their length.
        /// Out-of-range writes are dropped without advancing; with the offset at 69998, a 4-byte
        /// value ends at 70002 and nothing is written.
        /// </summary>
        private void SetParam(MemoryOffset offset, byte[] value)
        {
            if ((offset.Offset < 0) || (offset.Offset + value.Length > APISMemSize))
                return;

            this.CmdMemory.Seek(offset.Offset, SeekOrigin.Begin);
            this.CmdMemory.Write(value, 0, value.Length);
            offset.Offset += value.Length;
        }

        public KsError SetCycleTime(double Cycle)
        {
            var offset = new MemoryOffset();
            // The cycle time is sent as an 8-byte double. A zero status is the only success
            // signal, so the read step just returns errNoError.
            return this.LockExecute<KsError>(KsFunctions.fctSetCycleTime, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Cycle));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableServerLog(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableServerLog, () =>
            {
                // Booleans travel as a 4-byte Int32, 1 for true and 0 for false. The flag setters
                // below all use the same format.
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableAutoRestart(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableAutoRestart, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableAutoRepair(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableAutoRepair, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableAutoConfig(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableAutoConfig, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError ConfigureDc(bool Active, bool CheckStatus, bool MasterShift, int ReferenceIndex)
        {
            var offset = new MemoryOffset();
            // The four values are written in order as four 4-byte integers, 16 bytes in all. The
            // runtime must read them in the same order: Active, CheckStatus, MasterShift,
            // ReferenceIndex.
            return this.LockExecute<KsError>(KsFunctions.fctConfigureDc, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
                this.SetParam(offset, BitConverter.GetBytes(CheckStatus ? 1 : 0));
                this.SetParam(offset, BitConverter.GetBytes(MasterShift ? 1 : 0));
                this.SetParam(offset, BitConverter.GetBytes(ReferenceIndex));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableRedundancy(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableRedundancy, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableHotConnect(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableHotConnect, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableShutdownHandler(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableShutdownHandler, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsReturn<double> GetFeatureStatus(KsFeature Feature)
        {
            var offset = new MemoryOffset();
            // The feature goes out as a 4-byte integer, and its status comes back as an 8-byte
            // double placed directly after it. If the offset starts at X, the feature occupies X
            // to X+3 and the result X+4 to X+11.
            return this.LockExecute<KsReturn<double>>(KsFunctions.fctGetFeatureStatus, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes((Int32)Feature));
            }, () =>
            {
                var buffer = this.GetParam(offset, 8);
                return new KsReturn<double>(KsError.errNoError, BitConverter.ToDouble(buffer, 0));
            }, (ksErr) =>
            {
                return new KsReturn<double>(ksErr);
            });
        }

        /// <summary>
        /// Sends no parameters and decodes a fixed 136-byte reply in order. It holds an 8-byte
        /// timestamp, a 4-byte count, an 8-byte cycle and then 29 four-byte values, so each field's
        /// position depends on all the reads before it.
        /// </summary>
        KsReturn<SubsystemConfiguration> IApiInternal.GetSubsystemConfiguration()
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsReturn<SubsystemConfiguration>>(KsFunctions.fctGetSubsystemConfiguration, () =>
            {
            }, () =>
            {
                var conf = new SubsystemConfiguration();
                var buffer = this.GetParam(offset, 8);
                conf.TimeStamp = BitConverter.ToUInt64(buffer, 0);
                // This count is read into a local only, but reading it moves the offset so that
                // the fields after it line up.
                buffer = this.GetParam(offset, 4);
                var Count = BitConverter.ToInt32(buffer, 0);
                buffer = this.GetParam(offset, 8);
                conf.Cycle = BitConverter.ToDouble(buffer, 0);
                buffer = this.GetParam(offset, 4);
                // A flag is true only when its value is exactly 1; 0, 2 or any other value reads
                // as false.
                conf.ServerLog = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.AutoRestart = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.AutoRepair = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.AutoConfig = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.Dc = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.DcCheck = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.DcMasterShift = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.Redundancy = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.HotConnect = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                // Unlike the flags, the access mode is cast straight to KsAccessMode without a
                // range check.
                conf.AccessMode = (KsAccessMode)BitConverter.ToInt32(buffer, 0);
                buffer = this.GetParam(offset, 4);
                conf.AxisInput = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.AxisOutput = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.SecondEncoder = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.TorqueOffset = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.SyncControlMode = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.ActualVelocity = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.ActualTorque = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.ActualCurrent = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.FollowingError = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.TouchProbe = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.MaxTorque = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.MaxCurrent = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.ProfilePosition = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.ShutdownHandler = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.BulkSynchronization = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                conf.Alias = (BitConverter.ToInt32(buffer, 0) == 1);
                buffer = this.GetParam(offset, 4);
                // The three closing counts are taken as plain integers rather than flags.
                conf.ConfiguredAxisCount = BitConverter.ToInt32(buffer, 0);
                buffer = this.GetParam(offset, 4);
                conf.ConfiguredIoCount = BitConverter.ToInt32(buffer, 0);
                buffer = this.GetParam(offset, 4);
                conf.ConfiguredModuleCount = BitConverter.ToInt32(buffer, 0);
                return new KsReturn<SubsystemConfiguration>(KsError.errNoError, conf);
            }, (ksErr) =>
            {
                return new KsReturn<SubsystemConfiguration>(ksErr);
            });
        }

        /// <summary>
        /// Define State of a Features
        /// </summary>
        /// <param name="Feature"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public KsError SetFeatureStatus(KsFeature Feature, double Value)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctSetFeatureStatus, () =>
            {
                // The feature is sent as a 4-byte integer followed by an 8-byte double value, 12
                // bytes in total.
                this.SetParam(offset, BitConverter.GetBytes((Int32)Feature));
                this.SetParam(offset, BitConverter.GetBytes(Value));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError SetAxisAccessMode(KsAccessMode Mode)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctSetAxisAccessMode, () =>
            {
                // The access mode is sent as its 4-byte integer value.
                this.SetParam(offset, BitConverter.GetBytes((Int32)Mode));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableAxisInput(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableAxisInput, () =>
            {
                // Uses the same 1/0 Int32 flag format as the other Enable setters, and success
                // again depends only on the zero status word.
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableAxisOutput(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableAxisOutput, () =>
            {
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }

        public KsError EnableActualVelocity(bool Active)
        {
            var offset = new MemoryOffset();
            return this.LockExecute<KsError>(KsFunctions.fctEnableActualVelocity, () =>
            {
                // Sends one 1/0 Int32 flag. The read step returns errNoError because no result
                // data follows the status word.
                this.SetParam(offset, BitConverter.GetBytes(Active ? 1 : 0));
            }, () =>
            {
                return KsError.errNoError;
            }, (ksErr) =>
            {
                return ksErr;
            });
        }
    }
}
