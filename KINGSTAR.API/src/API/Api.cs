using System;
using System.Runtime.InteropServices;
using System.Threading;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api : IApi
    {
        #region Fields

        // The runtime's objects are those of the link (Api.Lifecycle.cs), which opens and closes them.
        internal RTEventWaitHandle CmdReqEvt { get => link.CmdReqEvt; set => link.CmdReqEvt = value; }
        internal RTEventWaitHandle CmdAckEvt { get => link.CmdAckEvt; set => link.CmdAckEvt = value; }
        internal RTMutex CmdMutex { get => link.CmdMutex; set => link.CmdMutex = value; }
        internal RTMutex KsSingleton { get => link.KsSingleton; set => link.KsSingleton = value; }
        internal RTSharedMemory CmdMemory { get => link.CmdMemory; set => link.CmdMemory = value; }
        internal RTSharedMemory KsMemory { get => link.KsMemory; set => link.KsMemory = value; }
        internal RTEventWaitHandle KsRunning { get => link.KsRunning; set => link.KsRunning = value; }
        internal RTEventWaitHandle KsDestroy { get => link.KsDestroy; set => link.KsDestroy = value; }
        internal RTSharedMemory VarMemory;
        private int instance => link.instance;
        /// <summary>
        /// Size in bytes of the command area that is cleared before each command. Every command and
        /// its reply must fit in it.
        /// </summary>
        internal int APISMemSize = 70000;

        #endregion

	#region Constructors

        public Api()
        {
            // Every handle starts null. SubsystemIsRunningInt reports "not running" until all of
            // them are opened.
            CmdReqEvt = null;
            CmdAckEvt = null;
            CmdMutex = null;
            CmdMemory = null;
            KsMemory = null;
            KsRunning = null;
            KsDestroy = null;
            KsSingleton = null;
            VarMemory = null;
        }

        #endregion

        #region SubsystemIsRunning

        /*! \brief Indicate if the K1 Subsystem is running or not.
          * 
          *  Parameter passed are:
          *	\return errNoError if no error occured.
          *  \return True if the subsystem is running.
          *  \return False if the subsystem is not running.
          *
          * \sa #errNoError
          *
          * \sample
          * \code{.cs}
          Api api = new Api();
          KsReturn<bool> result;

          result = api.SubsystemIsRunning();

          if(result.Value == true)
          {
                Console.WriteLine("K1 subsystem is running");
          }
          else
          {
                Console.WriteLine("K1 subsystem is not running");
          }
          * \endcode
		 */
        public KsReturn<bool> SubsystemIsRunning()
        {
            // Fast path: if this instance already holds open handles and the subsystem is
            // signalled as running, the platform subsystem is not queried at all.
            if (SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<bool>(KsError.errNoError, true);
            }

            // Subsystem is disposed on every return path below, including when GetNALStatus
            // throws, so the platform handle does not leak.
            RennoLix.RTX64.Control.Subsystem subsystem = new RennoLix.RTX64.Control.Subsystem();

            if (subsystem.State != SubsystemState.STARTED)
            {
                subsystem.Dispose();
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            // A throw from GetNALStatus is reported as "not running" instead of an error, so
            // callers only ever see errNoError here.
            try
            {
                uint status = 0;

                if (subsystem.GetNALStatus(out status) != ComponentStatus.Started)
                {
                    subsystem.Dispose();
                    return new KsReturn<bool>(KsError.errNoError, false);
                }
            }
            catch
            {
                subsystem.Dispose();
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            subsystem.Dispose();


            //K1 Service object name
            String kName = "";

            // Instance 0 uses the bare mutex name. Instance n uses the suffix "_n", for example
            // "KsRuntimeSingleton_2".
            if (instance > 0)
            {
                kName = "_" + instance.ToString() ;
            }

            RTMutex KsSingleton = new RTMutex(false, "KsRuntimeSingleton" + kName);

            // The runtime holds this named mutex while it runs. If it can be taken within 10 ms,
            // no runtime owns it, so the subsystem is not running.
            bool clockRunning = !KsSingleton.WaitOne(10);

            if (!clockRunning)
            {
                // The mutex is released only when it was actually acquired. ReleaseMutex without
                // ownership would throw.
                KsSingleton.ReleaseMutex();
            }

            KsSingleton.Close();
            KsSingleton.Dispose();

            return new KsReturn<bool>(KsError.errNoError, clockRunning);
        }

        /// <summary>
        /// Returns true only if every handle is open, KsRunning is signalled, KsDestroy is not
        /// signalled (unless skipdestroy), and the KsSingleton mutex is held by someone else. All
        /// checks use a zero timeout, so this call never blocks.
        /// </summary>
        internal KsReturn<bool> SubsystemIsRunningInt(bool skipdestroy = false)
        {
            if (CmdMemory == null)
            {
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            if (KsRunning == null)
            {
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            // Zero-timeout poll of the event state. It does not wait.
            if (!KsRunning.WaitOne(0))
            {
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            if (KsDestroy == null)
            {
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            // skipdestroy lets a caller treat the subsystem as running while a destroy request is
            // already signalled.
            if (!skipdestroy)
            {
                if (KsDestroy.WaitOne(0))
                {
                    return new KsReturn<bool>(KsError.errNoError, false);
                }
            }

            if (CmdMutex == null)
            {
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            if (KsSingleton == null)
            {
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            // Acquiring the singleton means no runtime owns it. The mutex is given back at once so
            // that this check does not itself hold the runtime's lock.
            if (KsSingleton.WaitOne(0))
            {
                KsSingleton.ReleaseMutex();
                return new KsReturn<bool>(KsError.errNoError, false);
            }

            return new KsReturn<bool>(KsError.errNoError, true);
        }

        #endregion

        #region Private Functions

        #region Lock Execute
        /// <summary>
        /// Runs one command round trip over shared memory: bytes 0-3 carry the function id,
        /// parameters follow, and after the acknowledge the subsystem's status comes back in bytes
        /// 4-7. Every failure path goes through resultCreator, so the caller always gets a KsError
        /// and never an exception.
        /// </summary>
        private T LockExecute<T>(KsFunctions function, Action writeData, Func<T> readData, Func<KsError, T> resultCreator)
        {
            // Check if K1 subsystem is running
            if (!SubsystemIsRunningInt().Value)
            {
                return resultCreator(KsError.errSubsystemNotRunning);
            }

            // The local lock serializes threads inside this process, and CmdMutex serializes
            // against other processes that share the same command memory. Both are needed because
            // the memory area is single-slot.
            lock (CmdMemory)
            {
                // Request interface token
                if (!CmdMutex.WaitOne(1000))
                {
                    // The interface mutex was not obtained within one second, so nothing has been
                    // written and there is nothing to release.
                    return resultCreator(KsError.errLinkBusy);
                }

                try
                {
                    // Initialize the command memory header
                    byte[] command = BitConverter.GetBytes((int)function);
                    // Each call clears the whole command area first, so fields a command leaves
                    // unwritten reach the subsystem as zero and not as leftovers from the previous
                    // command.
                    byte[] data = new byte[APISMemSize];

                    // Clear any acknowledgement still pending from an earlier timed-out command.
                    CmdAckEvt.WaitOne(0);

                    // Reset shared memory
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, APISMemSize);

                    // Write function id
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(command, 0, command.Length);

                    //Write Data to shared memory
                    writeData();

                    // Rewind shared memory
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Call the K1 function
                    CmdReqEvt.Set();

                    // Wait the answer for the call
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // Returns after ten seconds without an acknowledge. The finally block
                        // still releases CmdMutex, and the shared memory keeps the request as
                        // written.
                        return resultCreator(KsError.errTimeout);
                    }

                    // Read the answer of the RTX Client
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(command, 0, 4);

                    // Rewind shared memory
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // A non-zero status word is taken as the subsystem's own error code and passed
                    // through unchanged, so readData runs only on success.
                    if (BitConverter.ToInt32(command, 0) != 0)
                    {
                        return resultCreator((KsError)BitConverter.ToInt32(command, 0));
                    }

                    return readData();
                }
                catch
                {
                    // Any exception from the shared-memory calls or from the callbacks becomes
                    // errFailed. This also covers a stream that was closed between the running
                    // check and the write.
                    return resultCreator(KsError.errFailed);
                }
                finally
                {
                    // Runs on every exit that follows a successful WaitOne, including the timeout
                    // and error returns, so the mutex is released exactly once per acquired call.
                    CmdMutex.ReleaseMutex();
                }
            }
        }
        #endregion

        #region Param functions

        /// <summary>
        /// Reads size bytes at the cursor and advances it. Reads and writes through the same
        /// MemoryOffset must follow the field order of the command, because each call depends on
        /// where the previous one stopped.
        /// </summary>
        private byte[] GetParam(MemoryOffset offset, int size)
        {
            CmdMemory.Seek(offset.Offset, System.IO.SeekOrigin.Begin);
            byte[] result = new byte[size];
            CmdMemory.Read(result, 0, result.Length);
            offset.Offset += size;
            return result;
        }

        /// <summary>
        /// Writes value at the cursor and advances it by value.Length. With a new MemoryOffset the
        /// first field lands right after the function id, assuming MemoryOffset starts past the
        /// header.
        /// </summary>
        private void SetParam(MemoryOffset offset, byte[] value)
        {
            CmdMemory.Seek(offset.Offset, System.IO.SeekOrigin.Begin);
            CmdMemory.Write(value, 0, value.Length);
            offset.Offset += value.Length;
        }

        #endregion

        #endregion

        #region Public Functions

        #region KsSetCycleTime

        /*! \brief Configure the clock cycle of the Kings Services.
          *
          *  Parameter passed are:
          *	 Cycle clock cycle in (ms).
          *  Cycle must be > 0.0.
          *
          * \sa #KsGetCycleTime
          */
        public KsError SetCycleTime(Double Cycle)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctSetCycleTime,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes(Cycle));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region EnableServerLog

        /*! \brief Allow/Disallow the Kings Services to write log files like "rtapi.log", "Errors.log", and "devicelog".
          *
          *  Parameter passed are:
          *  Active If true the service writes log files.
          *
          */
        public KsError EnableServerLog(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableServerLog,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1: 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region KsEnableAutoRestart

        /*! \brief Enables the Kings Services to recover (restart) the subsystem after an error. \b NOT \b USED.
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableAutoRestart(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableAutoRestart,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region EnableAutoRepair

        /*! \brief Enables the Kings Services to try automaticly to repair an error.
          *
          *  Parameter passed are:
          *  Active = True to Enable - False to Disable.
          */
        public KsError EnableAutoRepair(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableAutoRepair,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region KsEnableAutoConfig

        /*! \brief Enables the Kings Services to configure the Bus (hot-connect) after an error of communication.
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableAutoConfig(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableAutoConfig,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion


        #region ConfigureDc
        /*! \brief Enables/Disables the supoort of DC synchronisation, checking the status of the SYNC signal, the shift of the Master cycle.
          *
          *  Parameter passed are:
          *  Active = True to Enable - False to Disable.
          *  checkStatus = True to Enable status checking else Disable
          *  masterShift = True to Enable master cycle : SM Synchronization on Shift polling else Disable
          *  referenceIndex : EtherCAT slave index used as reference clock (if specific slave is needed). 
          */
        public KsError ConfigureDc(Boolean Active, Boolean CheckStatus, Boolean MasterShift, int ReferenceIndex)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctConfigureDc,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                    SetParam(offset, BitConverter.GetBytes((CheckStatus) ? 1 : 0));
                    SetParam(offset, BitConverter.GetBytes((MasterShift) ? 1 : 0));
                    SetParam(offset, BitConverter.GetBytes(ReferenceIndex));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region EnableRedundancy
        /*! \brief Enables Redundancy Functionnality - Must be done only if Hot Connect is enabled after start
          *
          *  Parameter passed are:
          *  Active = True to Enable - False to Disable.
          */
        public KsError EnableRedundancy(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableRedundancy,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region EnableHotConnect

        /*! \brief Enables the Kings Services to recover the hot connect if the comminication is lost and retry to connect after each cycle.
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableHotConnect(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableHotConnect,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion


        #region EnableShutdownHandler
        /*! \brief Enables if the Service cyclic task is stopped in case of Windows shtudown.
          *
          *  Parameter passed are:
          *  Active = True to Stop if shutdown and exit nicely - False to not stop on Windows exit.
          */
        public KsError EnableShutdownHandler(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableShutdownHandler,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region SetEvaluationParameter

        /*! \brief Allow to change internal working policy of the subsystem
         *  This is an internal function which must not be used by customer.
         *  Please contact support for details on internal parameters which can be changed
          *
         */
        public KsError SetEvaluationParameter(KsEvaluationParameter ParameterNumber, Double Value)
        {
            // Check if K1 subsystem is running
            if (!SubsystemIsRunningInt().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (CmdMemory)
            {
                // Request interface token
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // Initialize the command memory header
                    byte[] data = BitConverter.GetBytes(0x00010093); // fctSetEvaluationParameter
                    byte[] initialData = new byte[APISMemSize];

                    // Reset shared memory
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(initialData, 0, APISMemSize);

                    // Write function id
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);

                    // Params writing
                    // ParameterNumber 
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    data = BitConverter.GetBytes((int)ParameterNumber);
                    CmdMemory.Write(data, 0, data.Length);

                    //Value 
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Value);
                    CmdMemory.Write(data, 0, data.Length);


                    // Rewind shared memory
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Call the K1 function
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // Wait the answer for the call
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released on each exit path by hand here, because this
                        // method has no finally block.
                        CmdMutex.ReleaseMutex();

                        return KsError.errTimeout;
                    }

                    // Read the answer of the RTX Client
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // data still holds the 8-byte double at this point. Only its first 4 bytes are
                    // overwritten and decoded as the status.
                    CmdMemory.Read(data, 0, 4);

                    // Rewind shared memory
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Release the mutex
                    CmdMutex.ReleaseMutex();

                    // Status 0 maps to errNoError, so success and failure both come from the value
                    // the subsystem wrote.
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return KsError.errFailed;
                }
            }
        }
        #endregion


        #region KsGetFeatureStatus

        /*! \brief This functions allows to know which features are supported by the K1 subsystem.
          *
          *  \return Returns the result of the request (value oh the fieature considered).
          *  \return Test the result with the enumeration #KsFeature.
          *
          *  \sample
          * 
          * \code{.cs}
          *  KsReturn<double> result;
          *  
          *  // Check if the Read Actual Torque from slave is available
          *  result = api.GetFeatureStatus(KsFeature.ftReadActualTorque);
          *
          *  if(result.Value != 0)
          *  {
          *     Console.WriteLine("Slave can output actual torque");
          *  }
          *  else
          *  {
          *     Console.WriteLine("Slave can not output actual torque");
          *  }
          *  \endcode
          *
          *  \sa #KsFeature
          */
        public KsReturn<Double> GetFeatureStatus(KsFeature Feature)
        {
            MemoryOffset offset = new MemoryOffset();

            // The request carries the feature id as an int, and the reply is an 8-byte double read
            // from the position that follows it.
            return LockExecute<KsReturn<Double>>(KsFunctions.fctGetFeatureStatus,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((int)Feature));
                },
                () =>
                {
                    // Read data
                    return new KsReturn<double>(KsError.errNoError, BitConverter.ToDouble(GetParam(offset, 8), 0));
                },
                (KsError ksErr) =>
                {
                    return new KsReturn<double>(ksErr);
                });
        }
        #endregion

        #region Axis [Motor] Functions

        #region KsEnableSecondEncoder
        #endregion

        #region KsSetAxisAccessMode
        /*! \brief Configure the direction of accessing to the axis (motor)
          *
          *  Parameter passed are:
          *	 This parameter is the direction mask to be used for Axis management (motor)
          *  It must be a combination of elements of KsAxisAccessMode.
          *
          * \sa #KsGetAxisAccessMode
          *
          * \sa #KsAxisConstant
          */
        public KsError SetAxisAccessMode(KsAccessMode Mode)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute(KsFunctions.fctSetAxisAccessMode,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((int)Mode));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region K_EnableAxisInput

        /*! \brief Enables Input for Axis per Axis, per motor. (Previously K_EnableInput)
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableAxisInput(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableAxisInput,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region K_EnableAxisOutput

        /*! \brief Enables Output for Axis per Axis, per motor. (Previously K_EnableOutput.)
          *
          *  Parameter passed are:
          *  Active = True to Enable - False to Disable.
          */
        public KsError EnableAxisOutput(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableAxisOutput,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion


        #region KsEnableActualVelocity

        /*! \brief Set the Actual Velocity Speed axis (motor).
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableActualVelocity(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableActualVelocity,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion


        #region KsEnableActualTorque

        /*! \brief Set the Actual Torque Current speed (motor).
          *
          *  Parameter passed are:
          *  Active = True to be Enable - False to Disable.
          */
        public KsError EnableActualTorque(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableActualTorque,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region KsEnableActualCurrent

        /*! \brief Enables Set the Actual Current Speed axis (motor).
          *
          *  Parameter passed are:
          *  Active = True to Enable - False to Disable.
          */
        public KsError EnableActualCurrent(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableActualCurrent,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region K_EnableSecondEncoder

        /*! \brief Enables Set the Second Encoder ON (Reread encoder by Torque)
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableSecondEncoder(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableSecondEncoder,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region KsEnableFollowingError

        /*! \brief Enables the Following Error Track.
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableFollowingError(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableFollowingError,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion


        #region KsEnableTouchProbe

        /*! \brief Touch Probe
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableTouchProbe(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableTouchProbe,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region K_EnableTorqueOffset
        /*! \brief Enables Torque Offset for K1 Subsystem
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          *
          */
        public KsError EnableTorqueOffset(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableTorqueOffset,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region K_EnableSynchronizedControlMode

        /*! \brief Enables Synchorinzed Mode
          *
          *  Parameter passed are:
          *  Active = True to Enable - False to Disable.
          *
          *  If Asynchronized Mode - NALStartGetRTMotionStatus is blocked waiting for the next cycle completion, release control to RTX.
          *  To force release from blocking call K_SetEvaluationParameter with parameter 32=1, other 32 values not supported yet.
          */
        public KsError EnableSynchronizedControlMode(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableSynchronizedControlMode,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion


        #region KsEnableProfilePosition

        /*! \brief Enables New Command Accepted on target DS402 behavior
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableProfilePosition(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableProfilePosition,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #region KsEnableMaxTorque

        /*! \brief Enables Max Torque On target DS402 behavior
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          */
        public KsError EnableMaxTorque(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableMaxTorque,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion


        #region KsEnableMaxCurrent

        /*! \brief Enables Max Current For ELMO Motor
          *         Prevents I2T Error allowing to exceed motor max current during high NL Stress conditions.
          *
          *  Parameter passed are:
          *	Active = True to Enable - False to Disable.
          *  Max current is read from Motor configuration  
          */
        public KsError EnableMaxCurrent(Boolean Active)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctEnableMaxCurrent,
                () =>
                {
                    // Write data
                    SetParam(offset, BitConverter.GetBytes((Active) ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        #endregion

        #endregion

        #region Module Functions

        #region KsGetConfiguredModuleCount

        /*! \brief This functions allows to know the number of configured module at the initialization of the K1 subsystem.
         *
         */
         public KsReturn <int> GetConfiguredModuleCount()
         {
            // This command sends no parameters. The reply is a 4-byte int at the first parameter
            // position, because offset was never advanced.
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsReturn<int>>(KsFunctions.fctGetConfiguredModuleCount,
                () =>
                {
                    // No data
                },
                () =>
                {
                     // Read data
                    return new KsReturn<int>(KsError.errNoError, BitConverter.ToInt32(GetParam(offset,4), 0));
                },
                (KsError ksErr) =>
                {
                    return new KsReturn<int>(ksErr);
                });
          }
        #endregion

        #region KsAddModuleConfiguration

        /*! \brief This is used to configure a driver Canopen.
         *
         *  Parameter passed are:
         *	 Configuration Structure of the Simple Device.
         *
         * \sa #CanOpenSetting
         */
        public KsError AddModuleConfiguration(CanOpenSetting Configuration)
        {
            // A null configuration, or one with more PDO entries than the fixed sections hold, is
            // rejected before the subsystem check or any locking, so nothing is written to shared
            // memory.
            if (Configuration == null
                || (Configuration.RxPdos != null && Configuration.RxPdos.Length > 4)
                || (Configuration.TxPdos != null && Configuration.TxPdos.Length > 4))
            {
                return KsError.errNullParameter;
            }

            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctAddModuleConfiguration,
                () =>
                {
                    // Write data
                    // Module ID
                    SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                    // Prot ID
                    SetParam(offset, BitConverter.GetBytes(Configuration.CanId));
                    // Type
                    SetParam(offset, BitConverter.GetBytes((int)KsConfigurationType.configCANopen));
                    {
                        // Number of Rx Pdo
                        SetParam(offset, BitConverter.GetBytes(Configuration.RxPdos.Length));

                        // Each Rx PDO is a 12-byte record: enable in byte 0, bytes 1-3 zero,
                        // length as 4 little-endian bytes in 4-7, index low and high in 8-9,
                        // trigger in byte 10, and byte 11 zero.
                        for (int i = 0; i < Configuration.RxPdos.Length; i++)
                        {
                            byte[] buffer = new byte[12];

                            // Only the low byte of Enable is sent. Bytes 4-7 and 8-9 take the
                            // first bytes of GetBytes, which are little-endian on the platforms
                            // this runs on.
                            buffer[0] = BitConverter.GetBytes(Configuration.RxPdos[i].Enable)[0];
                            buffer[1] = 0;
                            buffer[2] = 0;
                            buffer[3] = 0;
                            buffer[4] = BitConverter.GetBytes(Configuration.RxPdos[i].Length)[0];
                            buffer[5] = BitConverter.GetBytes(Configuration.RxPdos[i].Length)[1];
                            buffer[6] = BitConverter.GetBytes(Configuration.RxPdos[i].Length)[2];
                            buffer[7] = BitConverter.GetBytes(Configuration.RxPdos[i].Length)[3];
                            buffer[8] = BitConverter.GetBytes(Configuration.RxPdos[i].Index)[0];
                            buffer[9] = BitConverter.GetBytes(Configuration.RxPdos[i].Index)[1];
                            buffer[10] = Configuration.RxPdos[i].Trigger;

                            SetParam(offset, buffer);
                        }

                        // The Tx PDO count sits at a fixed offset of 72 whatever the number of Rx
                        // PDOs. A larger Rx array runs past 72, and its tail is then overwritten
                        // by this block.
                        offset.Offset = 72;

                        // Number of Tx Pdo
                        SetParam(offset, BitConverter.GetBytes(Configuration.TxPdos.Length));

                        for (int i = 0; i < Configuration.TxPdos.Length; i++)
                        {
                            byte[] buffer = new byte[12];

                            buffer[0] = BitConverter.GetBytes(Configuration.TxPdos[i].Enable)[0];
                            buffer[1] = 0;
                            buffer[2] = 0;
                            buffer[3] = 0;
                            buffer[4] = BitConverter.GetBytes(Configuration.TxPdos[i].Length)[0];
                            buffer[5] = BitConverter.GetBytes(Configuration.TxPdos[i].Length)[1];
                            buffer[6] = BitConverter.GetBytes(Configuration.TxPdos[i].Length)[2];
                            buffer[7] = BitConverter.GetBytes(Configuration.TxPdos[i].Length)[3];
                            buffer[8] = BitConverter.GetBytes(Configuration.TxPdos[i].Index)[0];
                            buffer[9] = BitConverter.GetBytes(Configuration.TxPdos[i].Index)[1];
                            buffer[10] = Configuration.TxPdos[i].Trigger;

                            SetParam(offset, buffer);
                        }

                        // The SDO count sits at a fixed offset of 124, with the same overlap rule
                        // as for the Tx block.
                        offset.Offset = 124;

                        // Number of Sdo
                        SetParam(offset, BitConverter.GetBytes(Configuration.SdoCommands.Length));
                        // Each SDO is a 16-byte record: index in 0-1, subindex in 2, byte 3 zero,
                        // the full data length in 4-7, and at most 8 data bytes in 8-15. Longer
                        // data is cut to 8 bytes, while its full length is still sent. For
                        // example, a length of 10 sends 10 but only 8 data bytes.
                        for (int i = 0; i < Configuration.SdoCommands.Length; i++)
                        {
                            byte[] buffer = new byte[16];

                            buffer[0] = BitConverter.GetBytes(Configuration.SdoCommands[i].Index)[0];
                            buffer[1] = BitConverter.GetBytes(Configuration.SdoCommands[i].Index)[1];
                            buffer[2] = Configuration.SdoCommands[i].SubIndex;
                            buffer[4] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[0];
                            buffer[5] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[1];
                            buffer[6] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[2];
                            buffer[7] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[3];

                            // Data shorter than 8 bytes leaves the rest of the record zero.
                            for (int j = 0; (j < 8) && (j < Configuration.SdoCommands[i].Data.Length); j++)
                            {
                                buffer[8 + j] = Configuration.SdoCommands[i].Data[j];
                            }

                            SetParam(offset, buffer);
                        }
                    }
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }


        /*! \brief This is used to configure a driver EtherCat.
         *
         *  Parameter passed are:
         *	 Configuration Structure of the Simple Device.
         *
         * \sa #EtherCatSetting
         */
        public KsError AddModuleConfiguration(EcatMdpSetting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }

            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctAddModuleConfiguration,
                () =>
                {
                    // Write data
                    // Module ID
                    SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                    // Slot
                    SetParam(offset, BitConverter.GetBytes(Configuration.Slot));
                    // Type
                    SetParam(offset, BitConverter.GetBytes((int)KsConfigurationType.configEtherCAT));

                    // EtherCAT layout: slave id, slot, type, input length, output length, then the
                    // SDO count and 16-byte SDO records packed one after another with no fixed
                    // offsets.
                    SetParam(offset, BitConverter.GetBytes(Configuration.InputLength));
                    SetParam(offset, BitConverter.GetBytes(Configuration.OutputLength));
                    {
                        // Number of Sdo
                        SetParam(offset, BitConverter.GetBytes(Configuration.SdoCommands.Length));
                        // SDO records use the same 16-byte format as in the CANopen overload,
                        // including the cut to 8 data bytes.
                        for (int i = 0; i < Configuration.SdoCommands.Length; i++)
                        {
                            byte[] buffer = new byte[16];

                            buffer[0] = BitConverter.GetBytes(Configuration.SdoCommands[i].Index)[0];
                            buffer[1] = BitConverter.GetBytes(Configuration.SdoCommands[i].Index)[1];
                            buffer[2] = Configuration.SdoCommands[i].SubIndex;
                            buffer[4] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[0];
                            buffer[5] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[1];
                            buffer[6] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[2];
                            buffer[7] = BitConverter.GetBytes(Configuration.SdoCommands[i].Data.Length)[3];

                            for (int j = 0; (j < 8) && (j < Configuration.SdoCommands[i].Data.Length); j++)
                            {
                                buffer[8 + j] = Configuration.SdoCommands[i].Data[j];
                            }

                            SetParam(offset, buffer);
                        }
                    }
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }
        /*! \brief This is used to configure a driver IO Link.
         *
         *  Parameter passed are:
         *	 Configuration Structure of the Simple Device.
         *
         * \sa #EtherCatSetting
         */
        public KsError AddModuleConfiguration(IoLinkSetting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }

            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctAddModuleConfiguration,
                () =>
                {
                    // Write data
                    // Module ID
                    SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                    // Slot
                    SetParam(offset, BitConverter.GetBytes(Configuration.Slot));
                    // Type
                    SetParam(offset, BitConverter.GetBytes((int)KsConfigurationType.configIoLink));

                    // IO-Link tail is one 12-byte record: revision, SPDU, control in 2-3, input
                    // length in 4-7, and output length in 8-11.
                    byte[] buffer = new byte[12];

                    buffer[0] = Configuration.Revision;
                    buffer[1] = Configuration.Spdu;
                    buffer[2] = BitConverter.GetBytes(Configuration.Control)[0];
                    buffer[3] = BitConverter.GetBytes(Configuration.Control)[1];
                    buffer[4] = BitConverter.GetBytes(Configuration.InputLength)[0];
                    buffer[5] = BitConverter.GetBytes(Configuration.InputLength)[1];
                    buffer[6] = BitConverter.GetBytes(Configuration.InputLength)[2];
                    buffer[7] = BitConverter.GetBytes(Configuration.InputLength)[3];
                    buffer[8] = BitConverter.GetBytes(Configuration.OutputLength)[0];
                    buffer[9] = BitConverter.GetBytes(Configuration.OutputLength)[1];
                    buffer[10] = BitConverter.GetBytes(Configuration.OutputLength)[2];
                    buffer[11] = BitConverter.GetBytes(Configuration.OutputLength)[3];

                    SetParam(offset, buffer);
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }

        /*! \brief This is used to configure a driver IO Mp 65.
         *
         *  Parameter passed are:
         *	 Configuration Structure of the Simple Device.
         *
         * \sa #El6695Setting
         */
        public KsError AddModuleConfiguration(El6695Setting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }

            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctAddModuleConfiguration,
                () =>
                {
                    // Write data
                    // Module ID
                    SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                    // PDO
                    SetParam(offset, BitConverter.GetBytes(Configuration.Pdo));
                    // Type
                    SetParam(offset, BitConverter.GetBytes((int)KsConfigurationType.configEl6695));

                    // ForceDownload is sent as an int of 1 or 0 after the two lengths.
                    SetParam(offset, BitConverter.GetBytes(Configuration.InputLength));
                    SetParam(offset, BitConverter.GetBytes(Configuration.OutputLength));
                    SetParam(offset, BitConverter.GetBytes(Configuration.ForceDownload ? 1 : 0));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }

        /*! \brief This is used to configure a driver ESI.
         *
         *  Parameter passed are:
         *	 Configuration Structure of the Simple Device.
         *
         * \sa #EsiSetting
         */
        public KsError AddModuleConfiguration(EsiSetting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }

            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctAddModuleConfiguration,
                () =>
                {
                    // Write data
                    // Module ID
                    SetParam(offset, BitConverter.GetBytes(Configuration.SlaveId));
                    // Device name length
                    SetParam(offset, BitConverter.GetBytes(Configuration.DeviceName.Length));
                    // Type
                    SetParam(offset, BitConverter.GetBytes((int)KsConfigurationType.configEsi));
                    // Device name
                    SetParam(offset, System.Text.Encoding.ASCII.GetBytes(Configuration.DeviceName));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                (KsError ksErr) =>
                {
                    return ksErr;
                });
        }

        #endregion

        #endregion
        #endregion
    }
}
