/*
 * Exposes the fieldbus client's axis input reads, command status queries and AoE, CoE, EoE, FoE
 * and SoE mailbox calls as OPC UA method handlers. Every public handler follows the same path. It
 * checks that the caller's user identity has API access and looks up the client bound to the
 * session. It then unboxes the positional input arguments into the types the client call expects,
 * calls the client, and copies the result into positional output arguments. Once both checks pass
 * the handler returns Good, so the client's error id reaches the caller only through the outputs.
 * Two private helpers convert command status records to and from a fixed 36-byte layout for the
 * multi-status query.
 */
using System;
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    internal partial class FieldbusWrapper
    {
        /// <summary>
        /// Inputs 0 and 1 must arrive boxed as Int32, because an unboxing cast to another boxed
        /// type throws InvalidCastException and a null input throws NullReferenceException. Output
        /// 0 receives the client's error id and output 1 the read value. Both are written even when
        /// the error id reports a failure, and the handler still returns Good, so callers must
        /// check output 0.
        /// </summary>
        public ServiceResult ReadAxisInputBit(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            // Access is checked before the session lookup, so a caller without API access gets
            // BadUserAccessDenied even when its session has no client.
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            // A null client means no client is bound to this session, and the handler stops here
            // with every output argument left unset.
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            // Both inputs go to the client unchanged, with no range check at this level.
            var returnValue = client.ReadAxisInputBit((Int32)inputArguments[0], (Int32)inputArguments[1]);
			
			outputArguments[0] = returnValue.ErrorId;
			outputArguments[1] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Same shape as the bit read, differing only in the client call; outputs 0 and 1 carry the
        /// error id and the value.
        /// </summary>
        public ServiceResult ReadAxisInputByte(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.ReadAxisInputByte((Int32)inputArguments[0], (Int32)inputArguments[1]);
			
			outputArguments[0] = returnValue.ErrorId;
			outputArguments[1] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Same checks, input types and output slots as the bit and byte reads.
        /// </summary>
        public ServiceResult ReadAxisInputWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.ReadAxisInputWord((Int32)inputArguments[0], (Int32)inputArguments[1]);
			
			outputArguments[0] = returnValue.ErrorId;
			outputArguments[1] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Same checks, input types and output slots as the other axis input reads.
        /// </summary>
        public ServiceResult ReadAxisInputDWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.ReadAxisInputDWord((Int32)inputArguments[0], (Int32)inputArguments[1]);
			
			outputArguments[0] = returnValue.ErrorId;
			outputArguments[1] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Rebuilds a command status record from eleven positional inputs in constructor order: a
        /// UInt64 at 0, Int32 values at 1 and 2, seven Boolean flags at 3 to 9 and the error at 10.
        /// The record carries a null value, so only status fields reach the client. The updated
        /// status is written from output 0 and its value goes to output 11.
        /// </summary>
        public ServiceResult GetCommandStatus(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            
            // Input 10 is unboxed as Int32 before it is converted to KsError, so callers pass the
            // error as a plain integer.
            var returnValue = client.GetCommandStatus(new KsCommandStatus<byte[]>((UInt64)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Boolean)inputArguments[3], (Boolean)inputArguments[4], (Boolean)inputArguments[5], (Boolean)inputArguments[6], (Boolean)inputArguments[7], (Boolean)inputArguments[8], (Boolean)inputArguments[9], (KsError)((Int32)inputArguments[10]), null));
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Takes the same eleven-field status record as GetCommandStatus, in the same input
        /// positions and with the same null value, and passes it to the client's abort call. The
        /// returned status and value come back in the same output slots, from 0 and at 11.
        /// </summary>
        public ServiceResult AbortCommand(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            
            var returnValue = client.AbortCommand(new KsCommandStatus<byte[]>((UInt64)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Boolean)inputArguments[3], (Boolean)inputArguments[4], (Boolean)inputArguments[5], (Boolean)inputArguments[6], (Boolean)inputArguments[7], (Boolean)inputArguments[8], (Boolean)inputArguments[9], (KsError)((Int32)inputArguments[10]), null));
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Packs one status record into 36 bytes. The handle takes bytes 0 to 7, ValueLength starts
        /// at 8 and InSyncLatch at 12. The seven flags Done, InSync, InVelocity, Busy, Active,
        /// CommandAborted and Error take bytes 16 to 22 as 0 or 1. The error id is an Int32 at 24
        /// and up to 8 value bytes start at 28. Byte 23 and any value bytes not supplied stay zero.
        /// Multi-byte fields use BitConverter's host byte order, so both ends must share it.
        /// </summary>
        private byte[] SerializeKsCommandStatus(KsCommandStatus<byte[]> status)
        {
            // 36 is 28 bytes of fixed fields plus 8 bytes of value; a Value longer than 8 bytes
            // does not fit, and CopyTo then throws ArgumentException.
            var buffer = new byte[36];
            // DeserializeKsCommandStatus reads bytes 0 to 7 as a UInt64, so the two agree only
            // while Handle converts to 8 bytes. For example, a handle of 5 becomes 05 followed by
            // seven zero bytes on a little-endian host.
            BitConverter.GetBytes(status.Handle).CopyTo(buffer, 0);
            BitConverter.GetBytes(status.ValueLength).CopyTo(buffer, 8);
            BitConverter.GetBytes(status.InSyncLatch).CopyTo(buffer, 12);
            // Each flag is stored as exactly 1 because DeserializeKsCommandStatus treats only the
            // value 1 as true.
            buffer[16] = (byte)(status.Done ? 1 : 0);
            buffer[17] = (byte)(status.InSync ? 1 : 0);
            buffer[18] = (byte)(status.InVelocity ? 1 : 0);
            buffer[19] = (byte)(status.Busy ? 1 : 0);
            buffer[20] = (byte)(status.Active ? 1 : 0);
            buffer[21] = (byte)(status.CommandAborted ? 1 : 0);
            buffer[22] = (byte)(status.Error ? 1 : 0);
            // ErrorId is cast to Int32 so that it takes 4 bytes, ending at byte 27 just before the
            // value area.
            BitConverter.GetBytes((Int32)status.ErrorId).CopyTo(buffer, 24);
			
			// A null or empty value leaves bytes 28 to 35 zero, and DeserializeKsCommandStatus
			// turns these into an 8-byte zero-filled value rather than null.
			if(status.Value != null && status.Value.Length > 0)
				status.Value.CopyTo(buffer, 28);
			
			return buffer;
        }

        
        /// <summary>
        /// Reverses SerializeKsCommandStatus. The array must hold at least 36 bytes, or the read at
        /// 24 or the copy from 28 throws. A flag is true only when its byte is exactly 1, so a byte
        /// of 2 reads as false. The value is always 8 bytes copied from positions 28 to 35,
        /// whatever ValueLength says.
        /// </summary>
        private KsCommandStatus<byte[]> DeserializeKsCommandStatus(byte[] data)
        {
            var status = new KsCommandStatus<byte[]>(BitConverter.ToUInt64(data, 0), BitConverter.ToInt32(data, 8), BitConverter.ToInt32(data, 12),
                                                     data[16] == 1, data[17] == 1, data[18] == 1, data[19] == 1, data[20] == 1, data[21] == 1, data[22] == 1,
                                                     (KsError)BitConverter.ToInt32(data, 24), new byte[8]);
            Array.Copy(data, 28, status.Value, 0, 8);
			return status;
        }

        /// <summary>
        /// Input 0 is the record count and input 1 an array of serialized records. Each record is
        /// decoded, the whole batch goes to the client in one call, and the results are encoded
        /// again. The outputs are the error id at 0, the result count at 1 and the serialized
        /// results at 2.
        /// </summary>
        public ServiceResult GetCommandsStatus(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            
            // The count comes from input 0, not from the array length. Fewer entries than the
            // count make the loop throw IndexOutOfRangeException, and extra entries are ignored. A
            // count of 0 sends an empty array, and a negative count throws OverflowException when
            // the array is created.
            var status = new KsCommandStatus<byte[]>[(int)inputArguments[0]];
            for(int i = 0; i < (int)inputArguments[0]; i++)
            {
                // Each element must be a record of at least 36 bytes in the layout
                // SerializeKsCommandStatus produces.
                status[i] = DeserializeKsCommandStatus(((byte[][])inputArguments[1])[i]);    
            }
            var returnValue = client.GetCommandsStatus(status);
            // The error id is converted to Int32 before it is stored, so the caller receives it as
            // a plain integer.
            outputArguments[0] = (int)returnValue.ErrorId;
            if(returnValue.Value != null)
            {
	            // For example, three returned records put 3 in output 1 and three 36-byte arrays
	            // in output 2.
	            outputArguments[1] = returnValue.Value.Length;
	            outputArguments[2] = new byte[returnValue.Value.Length][];
	            for(int i = 0; i < returnValue.Value.Length; i++)
	            {
	                ((byte[][])outputArguments[2])[i] = SerializeKsCommandStatus(returnValue.Value[i]);    
	            }
            }
            else
            {
            	// With no result array, output 1 is 0 and output 2 is left unset, so callers must
            	// read the count before the array.
            	outputArguments[1] = 0;
            }
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Passes four Int32 values, a Boolean and an Int32 from inputs 0 to 5 to the client's AoE
        /// SDO read. The status is written from output 0 and the data read goes to output 11, the
        /// slot after the eleven status fields that GetCommandStatus takes as inputs 0 to 10.
        /// </summary>
        public ServiceResult AoeReadSdoObject(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.AoeReadSdoObject((Int32)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Int32)inputArguments[3], (Boolean)inputArguments[4], (Int32)inputArguments[5]);
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
        /// <summary>
        /// Takes the same inputs as the AoE SDO read, except that input 5 is the Byte[] to write.
        /// Only the status is written to the outputs, and slot 11 is not set.
        /// </summary>
        public ServiceResult AoeWriteSdoObject(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.AoeWriteSdoObject((Int32)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Int32)inputArguments[3], (Boolean)inputArguments[4], (Byte[])inputArguments[5]);
            WriteCommandStatus(returnValue, outputArguments, 0);
#pragma warning restore
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Takes five Int32 inputs; the status is written from slot 0 and the returned value goes
        /// to slot 11.
        /// </summary>
        public ServiceResult AoeReadCommand(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.AoeReadCommand((Int32)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Int32)inputArguments[3], (Int32)inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
        /// <summary>
        /// Takes four Int32 inputs followed by the Byte[] payload at input 4, and returns only the
        /// status.
        /// </summary>
        public ServiceResult AoeWriteCommand(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.AoeWriteCommand((Int32)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Int32)inputArguments[3], (Byte[])inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
#pragma warning restore
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Inputs 2 and 3 must arrive boxed as UInt16, not Int32, or the unboxing casts throw. The
        /// Byte[] payload is input 4, and only the status is returned.
        /// </summary>
        public ServiceResult AoeWriteControlCommand(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.AoeWriteControlCommand((Int32)inputArguments[0], (Int32)inputArguments[1], (UInt16)inputArguments[2], (UInt16)inputArguments[3], (Byte[])inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
#pragma warning restore
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Sends and receives in one client call: five Int32 inputs plus the Byte[] to send at
        /// input 5. The status is written from slot 0 and the returned value goes to slot 11.
        /// </summary>
        public ServiceResult AoeReadWriteCommand(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.AoeReadWriteCommand((Int32)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Int32)inputArguments[3], (Int32)inputArguments[4], (Byte[])inputArguments[5]);
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Takes three Int32 values, a Boolean and an Int32 as inputs; the status is written from
        /// slot 0 and the read data goes to slot 11.
        /// </summary>
        public ServiceResult CoeReadSdoObject(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.CoeReadSdoObject((Int32)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Boolean)inputArguments[3], (Int32)inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Mirrors CoeReadSdoObject, with the data to write as a Byte[] at input 4 in place of the
        /// last Int32; only the status is returned.
        /// </summary>
        public ServiceResult CoeWriteSdoObject(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.CoeWriteSdoObject((Int32)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2], (Boolean)inputArguments[3], (Byte[])inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
#pragma warning restore
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Takes two Int32 inputs and returns the status plus the client's result value in slot 11.
        /// </summary>
        public ServiceResult CoeReadSdoODList(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.CoeReadSdoODList((Int32)inputArguments[0], (Int32)inputArguments[1]);
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Takes two Int32 inputs. It spreads the returned description over slots 11 to 15 after
        /// the status fields: Index, DataType, MaxSubIndex, ObjectCode and Name.
        /// </summary>
        public ServiceResult CoeReadSdoObjectDescription(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.CoeReadSdoObjectDescription((Int32)inputArguments[0], (Int32)inputArguments[1]);
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value.Index;
			outputArguments[12] = returnValue.Value.DataType;
			outputArguments[13] = returnValue.Value.MaxSubIndex;
			outputArguments[14] = returnValue.Value.ObjectCode;
			outputArguments[15] = returnValue.Value.Name;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Takes three Int32 inputs and spreads the returned entry description over slots 11 to 17
        /// after the status fields, from Index through Data.
        /// </summary>
        public ServiceResult CoeReadSdoEntryDescription(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.CoeReadSdoEntryDescription((Int32)inputArguments[0], (Int32)inputArguments[1], (Int32)inputArguments[2]);
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value.Index;
			outputArguments[12] = returnValue.Value.SubIndex;
			outputArguments[13] = returnValue.Value.ValueInfo;
			outputArguments[14] = returnValue.Value.DataType;
			outputArguments[15] = returnValue.Value.BitLength;
			outputArguments[16] = returnValue.Value.ObjectAccess;
			outputArguments[17] = returnValue.Value.Data;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Input 0 is an Int32, inputs 1 to 5 are five Byte[] values and input 6 is a String, all
        /// passed to the client unchanged; only the status is returned.
        /// </summary>
        public ServiceResult EoeSetSlaveEoeIp(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.EoeSetSlaveEoeIp((Int32)inputArguments[0], (Byte[])inputArguments[1], (Byte[])inputArguments[2], (Byte[])inputArguments[3], (Byte[])inputArguments[4], (Byte[])inputArguments[5], (String)inputArguments[6]);
            WriteCommandStatus(returnValue, outputArguments, 0);
#pragma warning restore
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Passes an Int32, a Boolean, a String, a UInt32 and a String to the client in that order.
        /// Only the status is returned, so no file data comes back through the outputs.
        /// </summary>
        public ServiceResult FoeReadFileToFile(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.FoeReadFileToFile((Int32)inputArguments[0], (Boolean)inputArguments[1], (String)inputArguments[2], (UInt32)inputArguments[3], (String)inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
#pragma warning restore
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Takes the same five inputs, in the same types and order as FoeReadFileToFile, and
        /// returns only the status.
        /// </summary>
        public ServiceResult FoeWriteFileFromFile(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.FoeWriteFileFromFile((Int32)inputArguments[0], (Boolean)inputArguments[1], (String)inputArguments[2], (UInt32)inputArguments[3], (String)inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
#pragma warning restore
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Inputs 1 and 2 must arrive boxed as Byte and input 3 as UInt16, since each unboxing cast
        /// needs the exact type. The status is written from slot 0 and the read value goes to slot
        /// 11.
        /// </summary>
        public ServiceResult SoeReadSsc(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.SoeReadSsc((Int32)inputArguments[0], (Byte)inputArguments[1], (Byte)inputArguments[2], (UInt16)inputArguments[3], (Int32)inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
			outputArguments[11] = returnValue.Value;
#pragma warning restore 
            return ServiceResult.Good;
        }
		
        /// <summary>
        /// Takes the same input types as SoeReadSsc, with the Byte[] to write at input 4, and
        /// returns only the status.
        /// </summary>
        public ServiceResult SoeWriteSsc(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if(!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            var client = GetClientBySession(context.SessionId, false);
            if(client == null)
                return new ServiceResult(StatusCodes.BadNodeIdUnknown, new LocalizedText("Create not called"));
            var returnValue = client.SoeWriteSsc((Int32)inputArguments[0], (Byte)inputArguments[1], (Byte)inputArguments[2], (UInt16)inputArguments[3], (Byte[])inputArguments[4]);
            WriteCommandStatus(returnValue, outputArguments, 0);
#pragma warning restore
            return ServiceResult.Good;
        }
    }
}
