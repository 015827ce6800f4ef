/*
 * Exposes fieldbus, logging, heartbeat, slave, PDO and IO operations as OPC UA method handlers,
 * each a thin adapter around the per-session client API. Every handler follows the same path: it
 * checks the caller's identity with KingstarSessionManager.HasApiAccess, looks up the session's
 * client with GetClientBySession, unboxes positional input arguments to the exact types the client
 * call needs, makes one client call, and copies the result into positional output slots. Simple
 * calls write their return code as an int into slot 0. Command-style calls pass the result to
 * WriteCommandStatus at offset 0, and some also put a payload in slot 11. Once past the two
 * guards, a handler returns Good even when the client reports an error, so callers must read the
 * error from the outputs.
 */
using System;
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Api = RennoLix.KINGSTAR.Local.Api;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    /// <summary>
    /// FieldbusWrapper class implements all of the FieldBus services provided by OPC UA.
    /// </summary>
    partial class FieldbusWrapper
    {
        #region vFieldBus Host

        /// <summary>
        /// Unboxes a Boolean from input slot 0 and passes it to the session client's EnableAliases;
        /// the client's return code is cast to int and stored in output slot 0.
        /// </summary>
        public Opc.Ua.ServiceResult EnableAliases(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments) 
        {
            // The access check runs before the client lookup, so a caller without API rights gets
            // BadUserAccessDenied even when the session has no client, and no client call is made.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            // The client is found by the OPC UA session id, so each session only reaches the
            // client created for it; null means no client exists for this session yet.
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                // Returning here leaves every output slot untouched and reads no inputs, so a bad
                // argument list is never noticed until a client has been created.
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            // An unbox cast needs the boxed value to be exactly a Boolean; any other boxed type
            // throws InvalidCastException out of the handler instead of producing a status code.
            var rc = clientApi.EnableAliases((bool)inputArguments[0]);
                outputArguments[0] = (int)rc;

            // Good only means the method ran; the outcome of the client call travels in output
            // slot 0.
            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Takes no inputs and fills two output slots: the result's ErrorId as an int in slot 0 and
        /// its Value in slot 1.
        /// </summary>
        public Opc.Ua.ServiceResult GetAliasesStatus(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.GetAliasesStatus();
				outputArguments[0] = (int)rc.ErrorId;

               // Value is copied whether or not ErrorId reports a failure, so a caller should
               // check slot 0 before using slot 1.
               outputArguments[1] = rc.Value;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Reads an Int32 from input slot 0, converts it to DcCycle, and returns the ErrorId in
        /// slot 0 and the time Value in slot 1.
        /// </summary>
        public Opc.Ua.ServiceResult GetDCSystemTime(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            // The object is first unboxed as int and then converted to the enum. An enum
            // conversion does not check that the number is a defined member, so any Int32 reaches
            // the client as it is.
            var rc = clientApi.GetDCSystemTime((DcCycle)((int)inputArguments[0]));
				outputArguments[0] = (int)rc.ErrorId;

			   outputArguments[1] = rc.Value;

            return Opc.Ua.ServiceResult.Good;
        }

        #endregion

        #region Logging and Heartbeats

        /// <summary>
        /// Builds a KsLogChannel array from a packed byte array plus a count, starts logging on the
        /// session client, and returns the command status from slot 0 with the call's Value in slot
        /// 11.
        /// </summary>
        public Opc.Ua.ServiceResult Log(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            // Input slot 0 is the number of channels and input slot 1 is a flat byte array with 20
            // bytes per channel: five Int32 fields in a row.
            int channelArray = (int)inputArguments[0];
            byte[] channelData = (byte[])inputArguments[1];
            // Integer division lets the data be longer than needed but never shorter. For example,
            // 45 bytes gives 45 / 20 = 2, so a count of 2 is accepted and the trailing 5 bytes are
            // ignored, while a count of 3 is rejected. A negative count or a null array is also
            // rejected before any parsing.
            if (channelArray < 0 || channelData == null || channelData.Length / 20 < channelArray)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadInvalidArgument, new Opc.Ua.LocalizedText("Channel count does not match channel data"));
            }
            // The array is sized from the count, not from the data length, so a count of 0 with a
            // non-empty array sends an empty channel list to the client.
            var channel = new KsLogChannel[channelArray];
            for (int counter = 0; counter<channelArray; counter++)
               {
                   channel[counter] = new KsLogChannel();
                   // Channel n starts at byte 20 * n. Source is at +0, Index at +4, the _variable
                   // field at +8, Offset at +12 and DataType at +16. BitConverter reads in the
                   // machine's byte order, so the sender must pack the integers in that order. The
                   // array read here is the same one held in channelData.
                   channel[counter].Source = (KsLogSource)BitConverter.ToInt32((byte[])inputArguments[1],20 * counter);
                   channel[counter].Index = BitConverter.ToInt32((byte[])inputArguments[1], 20 * counter + 4);
                   // The _variable field is assigned directly from the third Int32 of the
                   // channel's 20-byte record.
                   channel[counter]._variable = BitConverter.ToInt32((byte[])inputArguments[1], 20 * counter + 8);
                   channel[counter].Offset = BitConverter.ToInt32((byte[])inputArguments[1], 20 * counter + 12);
                   channel[counter].DataType = (KsLogDataType)BitConverter.ToInt32((byte[])inputArguments[1], 20 * counter + 16);
               }

			// The remaining inputs are unboxed positionally: slot 2 as Int32, slot 3 as Double,
			// slot 4 as an Int32 converted to KsLogTriggerType, and slot 5 as Double. Each one
			// must be boxed with exactly that type or the unbox throws.
			var rc = clientApi.Log(channel,
                (int)inputArguments[2],
                (double)inputArguments[3],
                (KsLogTriggerType)((int)inputArguments[4]),
                (double)inputArguments[5]);

            // WriteCommandStatus fills the status outputs starting at offset 0, and the payload
            // goes in slot 11, so the method's output list must already have at least twelve
            // slots. An indexed assignment on an IList does not grow the list.
            WriteCommandStatus(rc, outputArguments, 0);
            outputArguments[11] = rc.Value;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Stops logging on the session client and reports through the same layout as Log: status
        /// from offset 0 and Value in slot 11, so a caller can parse both replies with the same
        /// code.
        /// </summary>
        public Opc.Ua.ServiceResult StopLog(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

			var rc = clientApi.StopLog();
           
            WriteCommandStatus(rc, outputArguments, 0);
            outputArguments[11] = rc.Value;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Forwards a Boolean from input slot 0 and a Double from input slot 1 to SetHeartbeat, and
        /// stores the return code as an int in output slot 0.
        /// </summary>
        public Opc.Ua.ServiceResult SetHeartbeat(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.SetHeartbeat((bool)inputArguments[0],(double)inputArguments[1]);
			outputArguments[0] = (int)rc;
            
			return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Takes no inputs; calls PulseHeartbeat on the session client and stores the return code
        /// as an int in output slot 0.
        /// </summary>
        public Opc.Ua.ServiceResult PulseHeartbeat(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.PulseHeartbeat();
			outputArguments[0] = (int)rc;

            return Opc.Ua.ServiceResult.Good;
        }

        #endregion

        #region SlaveDevice Services

        /// <summary>
        /// Restarts the slave whose Int32 index is in input slot 0. Only the command status is
        /// written, starting at offset 0; slot 11 is not set.
        /// </summary>
        public Opc.Ua.ServiceResult RestartSlave(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.RestartSlave((int)inputArguments[0]);
           
            WriteCommandStatus(rc, outputArguments, 0);
            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Input slot 0 is the slave index and input slot 1 is an Int32 converted to EthercatState
        /// without range checking. The reply is the command status only.
        /// </summary>
        public Opc.Ua.ServiceResult RequestSlaveState(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            // The requested state is forwarded as given; any validation of the transition happens
            // in the client.
            var rc = clientApi.RequestSlaveState((int)inputArguments[0],(EthercatState)((int)inputArguments[1]));
          
            WriteCommandStatus(rc, outputArguments, 0);
            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Looks up one slave by the Int32 in input slot 0 and flattens its SlaveStatus into output
        /// slots 0 through 16: the ErrorId first, then the status fields in a fixed order that
        /// callers depend on.
        /// </summary>
        public Opc.Ua.ServiceResult GetSlaveById(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.GetSlaveById((int)inputArguments[0]);
               // ErrorId is stored without an int cast here, so the boxed type in slot 0 is
               // whatever type ErrorId has.
               outputArguments[0] = rc.ErrorId;

            // The status fields are copied whatever ErrorId says, so slots 1 through 16 are only
            // meaningful when slot 0 reports success.
            SlaveStatus status = rc.Value;

            // The order of slots 1 to 16 is the method's output contract; GetIOByIndex uses the
            // same order, so change both together.
            outputArguments[1] = status.Name;
            outputArguments[2] = status.VendorId;
            outputArguments[3] = status.ProductCode;
            outputArguments[4] = status.RevisionNumber;
            outputArguments[5] = status.SerialNumber;
            outputArguments[6] = status.SlaveId;
            outputArguments[7] = status.SlotId;
            outputArguments[8] = status.PhysAddress;

            outputArguments[9] = status.AliasAddress;

            outputArguments[10] = status.ExplicitId;
            // State and RequestedState are enums and are written as int so they fit an Int32
            // output argument.
            outputArguments[11] = (int)status.State;
            outputArguments[12] = (int)status.RequestedState;
            outputArguments[13] = status.InputLength;
            outputArguments[14] = status.OutputLength;
            outputArguments[15] = status.CycleTime;
            outputArguments[16] = status.VariableIndexOffset;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Passes three Int32 inputs to ReadSlaveRegister, writes the command status from offset 0,
        /// and puts the read Value in slot 11.
        /// </summary>
        public Opc.Ua.ServiceResult ReadSlaveRegister(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.ReadSlaveRegister((int)inputArguments[0], (int)inputArguments[1], (int)inputArguments[2]);
            WriteCommandStatus(rc, outputArguments, 0);
            outputArguments[11] = rc.Value;
          
            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Writes the byte array from input slot 2 to a slave register given by the two Int32
        /// inputs. A null third argument still passes the reference cast and reaches the client as
        /// null. The reply is the command status only.
        /// </summary>
        public Opc.Ua.ServiceResult WriteSlaveRegister(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.WriteSlaveRegister((int)inputArguments[0], (int)inputArguments[1], (byte[])inputArguments[2]);

            WriteCommandStatus(rc, outputArguments, 0);
		   
            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Reads slave EEPROM with two Int32 inputs and returns the command status from offset 0
        /// plus the read Value in slot 11.
        /// </summary>
        public Opc.Ua.ServiceResult ReadSlaveEEprom(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.ReadSlaveEEprom((int)inputArguments[0],(int)inputArguments[1]);
            WriteCommandStatus(rc, outputArguments, 0);
            outputArguments[11] = rc.Value;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// The third input is unboxed as UInt32, so the caller must send an unsigned 32-bit value;
        /// a boxed Int32 makes this line throw. The reply is the command status only.
        /// </summary>
        public Opc.Ua.ServiceResult WriteSlaveEEprom(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.WriteSlaveEEprom((int)inputArguments[0], (int)inputArguments[1], (uint)inputArguments[2]);
            WriteCommandStatus(rc, outputArguments, 0);

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Reads the alias of the slave whose Int32 index is in input slot 0; the command status
        /// starts at offset 0 and the alias Value goes in slot 11.
        /// </summary>
        public Opc.Ua.ServiceResult ReadSlaveAlias(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.ReadSlaveAlias((int)inputArguments[0]);
               WriteCommandStatus(rc, outputArguments, 0);
            outputArguments[11] = rc.Value;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// The new alias in input slot 1 must arrive boxed as UInt16, unlike WriteIOAlias, which
        /// takes an Int32. The reply is the command status only.
        /// </summary>
        public Opc.Ua.ServiceResult WriteSlaveAlias(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.WriteSlaveAlias((int)inputArguments[0], (UInt16)inputArguments[1]);
              WriteCommandStatus(rc, outputArguments, 0);

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Passes the Int32 slave index from input slot 0 to ResetSlaveEsc and writes only the
        /// command status.
        /// </summary>
        public Opc.Ua.ServiceResult ResetSlaveEsc(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.ResetSlaveEsc((int)inputArguments[0]);
            WriteCommandStatus(rc, outputArguments, 0);

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Passes the Int32 slave index from input slot 0 to ReloadSlaveEEprom and writes only the
        /// command status.
        /// </summary>
        public Opc.Ua.ServiceResult ReloadSlaveEEprom(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.ReloadSlaveEEprom((int)inputArguments[0]);
              WriteCommandStatus(rc, outputArguments, 0);

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Takes an Int32 and a string; a null string passes the reference cast and is forwarded as
        /// null. The string's meaning is left to the client call, and the reply is the command
        /// status only.
        /// </summary>
        public Opc.Ua.ServiceResult ReadAllSlaveEEprom(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }
			var rc = clientApi.ReadAllSlaveEEprom((int)inputArguments[0], (string)inputArguments[1]);
            WriteCommandStatus(rc, outputArguments, 0);

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Takes the same Int32-plus-string arguments as ReadAllSlaveEEprom and gives the same
        /// status-only reply.
        /// </summary>
        public Opc.Ua.ServiceResult WriteAllSlaveEEprom(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }
			 var rc = clientApi.WriteAllSlaveEEprom((int)inputArguments[0], (string)inputArguments[1]);
                WriteCommandStatus(rc, outputArguments, 0);

            return Opc.Ua.ServiceResult.Good;
        }
        #endregion

        #region PDO Services

        /// <summary>
        /// Forwards three Int32 inputs to OverrideSlavePdoConfiguration. Unlike the slave commands,
        /// the result is a plain return code cast to int in output slot 0, not a WriteCommandStatus
        /// block.
        /// </summary>
        public Opc.Ua.ServiceResult OverrideSlavePdoConfiguration(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

		   var rc = clientApi.OverrideSlavePdoConfiguration((int)inputArguments[0], (int)inputArguments[1], (int)inputArguments[2]);
		   outputArguments[0]  = (int)rc;

            return Opc.Ua.ServiceResult.Good;
        }

        #endregion

        #region IO Services

        /// <summary>
        /// Looks up an IO entry by the Int32 in input slot 0 and returns a SlaveStatus in the same
        /// 17-slot layout as GetSlaveById. ErrorId is stored uncast, and the fields are copied even
        /// on error.
        /// </summary>
        public Opc.Ua.ServiceResult GetIOByIndex(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }
			var	rc = clientApi.GetIOByIndex((int)inputArguments[0]);
            outputArguments[0] = rc.ErrorId;

            // Slots 1 to 16 mirror GetSlaveById one for one, so a caller can decode either reply
            // with a single routine.
            SlaveStatus status = rc.Value;
            outputArguments[1] = status.Name;
            outputArguments[2] = status.VendorId;
            outputArguments[3] = status.ProductCode;
            outputArguments[4] = status.RevisionNumber;
            outputArguments[5] = status.SerialNumber;
            outputArguments[6] = status.SlaveId;
            outputArguments[7] = status.SlotId;
            outputArguments[8] = status.PhysAddress;
            outputArguments[9] = status.AliasAddress;
            outputArguments[10] = status.ExplicitId;
            outputArguments[11] = (int)status.State;
            outputArguments[12] = (int)status.RequestedState;
            outputArguments[13] = status.InputLength;
            outputArguments[14] = status.OutputLength;
            outputArguments[15] = status.CycleTime;
            outputArguments[16] = status.VariableIndexOffset;
           
            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Reads an IO alias for the Int32 in input slot 0 and returns ErrorId in slot 0 and Value
        /// in slot 1, both stored as they are without casts.
        /// </summary>
        public Opc.Ua.ServiceResult ReadIOAlias(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

			var  rc = clientApi.ReadIOAlias((int)inputArguments[0]);

            outputArguments[0] = rc.ErrorId;
            outputArguments[1] = rc.Value;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Takes the IO index and the new alias as two Int32 inputs and stores the client's return
        /// code as an int in output slot 0.
        /// </summary>
        public Opc.Ua.ServiceResult WriteIOAlias(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.WriteIOAlias((int)inputArguments[0],(int)inputArguments[1]);

            outputArguments[0] = (int)rc;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Input slots 0 and 1 are Int32 values and slot 2 is the Boolean bit value; the return
        /// code is cast to int into output slot 0.
        /// </summary>
        public Opc.Ua.ServiceResult WriteOutputBit(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.WriteOutputBit((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2]);
		     outputArguments[0] = (int)rc;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Same as WriteOutputBit except that the value in input slot 2 must be boxed as a Byte, or
        /// the unbox throws.
        /// </summary>
        public Opc.Ua.ServiceResult WriteOutputByte(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.WriteOutputByte((int)inputArguments[0], (int)inputArguments[1], (byte)inputArguments[2]);
		    outputArguments[0] = (int)rc;

            return Opc.Ua.ServiceResult.Good;
        }

        /// <summary>
        /// Same as WriteOutputByte except that the value in input slot 2 must be boxed as a UInt16
        /// (ushort).
        /// </summary>
        public Opc.Ua.ServiceResult WriteOutputWord(Opc.Ua.ISystemContext context, Opc.Ua.MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadUserAccessDenied, new Opc.Ua.LocalizedText("Bad User : Access Denied"));
            }
            Api.Api clientApi = GetClientBySession(context.SessionId, false);

            if (clientApi == null)
            {
                return new Opc.Ua.ServiceResult(Opc.Ua.StatusCodes.BadNoDataAvailable, new Opc.Ua.LocalizedText("Create not called"));
            }

            var rc = clientApi.WriteOutputWord((int)inputArguments[0], (int)inputArguments[1], (ushort)inputArguments[2]);
              outputArguments[0] = (int)rc;

            return Opc.Ua.ServiceResult.Good;
        }
        #endregion
    }
}
