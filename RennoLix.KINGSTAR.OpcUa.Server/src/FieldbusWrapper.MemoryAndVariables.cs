/*
 * Exposes KINGSTAR API calls as OPC UA method handlers: VoE and SDO transfers, typed memory reads
 * and writes, debug logging, variable categories, user variables and motion trigger lookup. Every
 * handler follows the same path. It checks the caller's identity with
 * KingstarSessionManager.HasApiAccess, then gets the API client tied to the OPC UA session through
 * GetClientBySession. Next it unboxes positional input arguments, calls the matching API method,
 * and copies the result into fixed output slots. An API-level failure is reported only through an
 * error code in the outputs, while the ServiceResult itself stays Good.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Opc.Ua;
using Opc.Ua.Server;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.KINGSTAR.Base.Api;
using Api = RennoLix.KINGSTAR.Local.Api;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    // Wrap KS API calls
    internal partial class FieldbusWrapper
    {

        #region VOE

        /// <summary>
        /// Forwards a VoE write to the session's client. The four inputs are unboxed as int, uint,
        /// ushort and byte[], so the OPC UA argument definitions must carry exactly those types. An
        /// Int32 sent where a UInt32 is expected makes the cast throw InvalidCastException.
        /// </summary>
        public ServiceResult VoeWrite(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                // Access is checked before the client lookup, so a denied user never reaches the
                // API. Returning a Bad result here leaves every output argument unset.
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                // A null client means no API client is registered for this session. As the message
                // says, a create call must succeed on the session before any handler here can run.
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // Unboxing casts require the boxed type to match exactly. No widening happens, so a
            // mismatched client argument fails here rather than in the API.
            KsCommandStatus u = api.VoeWrite((int)inputArguments[0], (uint)inputArguments[1], (ushort)inputArguments[2],
                (byte[])inputArguments[3]);

            // The command status is written from output slot 0 onward. The method still returns
            // Good, so a failed write is visible only in these slots.
            WriteCommandStatus(u, outputArguments, 0);


            // Done
            return (ServiceResult.Good);

        }

        #endregion

        #region SDO

        /// <summary>
        /// Reads an SDO object from an I/O device. The inputs are three ints, a bool and a final
        /// int, passed unchanged to ReadIOSdoObject. The status goes from slot 0 onward and the
        /// returned bytes go to slot 11.
        /// </summary>
        public ServiceResult ReadIOSdoObject(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }

            // The call returns a status plus a byte[] payload. Both are reported even when the
            // status indicates failure.
            KsCommandStatus<byte[]> u = api.ReadIOSdoObject((int)inputArguments[0], (int)inputArguments[1],
                (int)inputArguments[2], (bool)inputArguments[3], (int)inputArguments[4]);

            // WriteCommandStatus fills the status slots from index 0. The payload at index 11 sits
            // after those slots, so the method definition must declare at least twelve outputs.
            WriteCommandStatus(u, outputArguments, 0);
            // u.Value is stored as returned. If the read produced no data, this slot receives
            // whatever the status object holds, possibly null.
            outputArguments[11] = u.Value;

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Writes an SDO object to an I/O device. The first four inputs have the same shape as the
        /// read, and a byte[] payload replaces the read's final int.
        /// </summary>
        public ServiceResult WriteIOSdoObject(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The fifth input must be a boxed byte[]. An OPC UA ByteString arrives in that form,
            // and any other type throws on the cast.
            KsCommandStatus u = api.WriteIOSdoObject((int)inputArguments[0], (int)inputArguments[1],
                (int)inputArguments[2], (bool)inputArguments[3], (byte[])inputArguments[4]);

            // Only the command status is returned, and no data slot is written for a write.
            WriteCommandStatus(u, outputArguments, 0);

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Axis counterpart of ReadIOSdoObject with the same input casts and output layout. The
        /// only difference is that it calls ReadAxisSdoObject on the client.
        /// </summary>
        public ServiceResult ReadAxisSdoObject(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }

            // Inputs map position-for-position onto the API call, in the same order as the I/O
            // variant.
            KsCommandStatus<byte[]> u = api.ReadAxisSdoObject((int)inputArguments[0], (int)inputArguments[1],
                (int)inputArguments[2], (bool)inputArguments[3], (int)inputArguments[4]);

            WriteCommandStatus(u, outputArguments, 0);
            // The payload goes to slot 11, the same slot the I/O read uses, so clients can share
            // one decoding routine.
            outputArguments[11] = u.Value;


            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Axis counterpart of WriteIOSdoObject, taking the same five inputs and reporting only the
        /// command status.
        /// </summary>
        public ServiceResult WriteAxisSdoObject(ISystemContext context, MethodState method,
           IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The byte[] at input 4 is handed to the API as is; no length check is made here.
            KsCommandStatus u = api.WriteAxisSdoObject((int)inputArguments[0], (int)inputArguments[1],
                (int)inputArguments[2], (bool)inputArguments[3], (byte[])inputArguments[4]);

            // The status starts at slot 0 like every other SDO handler, and the ServiceResult
            // stays Good regardless of the outcome.
            WriteCommandStatus(u, outputArguments, 0);

            // Done
            return (ServiceResult.Good);
        }

        #endregion

        #region Generic

        /// <summary>
        /// Sets one bit in memory. Inputs are two ints locating the bit and a bool for its new
        /// state, and the KsError result goes to slot 0.
        /// </summary>
        public ServiceResult WriteMemoryBit(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The position arguments are forwarded without range checks. Validation, if any, is
            // left to the API.
            KsError u = api.WriteMemoryBit((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2]);
            // KsError is converted to a plain Int32 so the OPC UA output carries an integer rather
            // than an enum type.
            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Writes a single byte. The value input must arrive boxed as a byte, so a client sending
        /// Int32 gets an InvalidCastException.
        /// </summary>
        public ServiceResult WriteMemoryByte(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The first input is the address as int and the second is the byte value.
            KsError u = api.WriteMemoryByte((int)inputArguments[0], (byte)inputArguments[1]);
            // The error code is returned as Int32 in slot 0, and zero or nonzero meaning is
            // defined by KsError.
            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);

        }

        /// <summary>
        /// Writes a 16-bit word. The value input must be a boxed ushort (UInt16).
        /// </summary>
        public ServiceResult WriteMemoryWord(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // Address and value are forwarded unchanged to WriteMemoryWord.
            KsError u = api.WriteMemoryWord((int)inputArguments[0], (ushort)inputArguments[1]);
            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);

        }

        /// <summary>
        /// Writes a 32-bit double word. The value input must be a boxed uint (UInt32).
        /// </summary>
        public ServiceResult WriteMemoryDWord(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // Same address-plus-value pattern as the smaller widths, using a uint.
            KsError u = api.WriteMemoryDWord((int)inputArguments[0], (uint)inputArguments[1]);
            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Writes a 64-bit long word. The value input must be a boxed ulong (UInt64).
        /// </summary>
        public ServiceResult WriteMemoryLWord(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The ulong is forwarded without conversion, so all 64 bits reach the API.
            KsError u = api.WriteMemoryLWord((int)inputArguments[0], (ulong)inputArguments[1]);
            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Reads a single bit. Two int inputs locate the bit; slot 0 receives the error id and slot
        /// 1 the bool value.
        /// </summary>
        public ServiceResult ReadMemoryBit(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // KsReturn bundles an error id with the value, so one call yields both outputs.
            KsReturn<bool> u = api.ReadMemoryBit((int)inputArguments[0], (int)inputArguments[1]);
            // ErrorId is stored without a cast here, unlike the handlers that cast to int. Its
            // runtime type must therefore already match the declared output type.
            outputArguments[0] = u.ErrorId;
            // The value is written even when ErrorId signals failure. Callers should check slot 0
            // before trusting slot 1.
            outputArguments[1] = u.Value;

            // Done
            return (ServiceResult.Good);

        }

        /// <summary>
        /// Reads one byte at the int address in input 0. Slot 0 receives the error id and slot 1
        /// the byte.
        /// </summary>
        public ServiceResult ReadMemoryByte(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }

            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // Only the address is needed; the byte width is implied by the API method.
            KsReturn<byte> u = api.ReadMemoryByte((int)inputArguments[0]);
            outputArguments[0] = u.ErrorId;
            outputArguments[1] = u.Value;

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Reads a 16-bit word at the given address and returns the error id and a ushort.
        /// </summary>
        public ServiceResult ReadMemoryWord(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // Same pattern as ReadMemoryByte, with the result typed as ushort.
            KsReturn<ushort> u = api.ReadMemoryWord((int)inputArguments[0]);
            outputArguments[0] = u.ErrorId;
            outputArguments[1] = u.Value;

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Reads a 32-bit double word and returns the error id and a uint.
        /// </summary>
        public ServiceResult ReadMemoryDWord(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The address is the single int input, and the width comes from calling
            // ReadMemoryDWord.
            KsReturn<uint> u = api.ReadMemoryDWord((int)inputArguments[0]);
            outputArguments[0] = u.ErrorId;
            outputArguments[1] = u.Value;

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Reads a 64-bit long word and returns the error id and a ulong.
        /// </summary>
        public ServiceResult ReadMemoryLWord(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The ulong value goes to slot 1 unchanged.
            KsReturn<ulong> u = api.ReadMemoryLWord((int)inputArguments[0]);
            outputArguments[0] = u.ErrorId;
            outputArguments[1] = u.Value;

            // Done
            return (ServiceResult.Good);
        }
        #endregion


        #region LOG
        /// <summary>
        /// Sends a debug log entry through the API. It takes eight inputs: an int, a severity, a
        /// string, a bool, two longs and two doubles. Only the KsError result is returned.
        /// </summary>
        public ServiceResult DebugMessage(ISystemContext context, MethodState method,
           IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The severity arrives as Int32 and is converted to KsLogSeverity. No range check is
            // made, so an undefined number passes through as an unnamed enum value.
            KsError u = api.DebugMessage((int)inputArguments[0], (KsLogSeverity)(int)inputArguments[1],
                (string)inputArguments[2], (bool)inputArguments[3], (long)inputArguments[4], (long)inputArguments[5],
                (double)inputArguments[6], (double)inputArguments[7]);
            // The API error code is returned as Int32 in slot 0.
            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);

        }
        #endregion


        #region Variables
        /// <summary>
        /// Assigns a name to the category identified by the int in input 0. The result is a KsError
        /// in slot 0.
        /// </summary>
        public ServiceResult SetCategoryName(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The string input is passed as is, including null if the client sent a null string.
            KsError u = api.SetCategoryName((int)inputArguments[0], (string)inputArguments[1]);
            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);
        }


        /// <summary>
        /// Looks up the name of the category given by input 0. Slot 0 receives the error id and
        /// slot 1 the string.
        /// </summary>
        public ServiceResult GetCategoryName(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // On failure u.Value is still copied to slot 1, and callers should check the error id
            // first.
            KsReturn<string> u = api.GetCategoryName((int)inputArguments[0]);
            outputArguments[0] = u.ErrorId;
            outputArguments[1] = u.Value;

            // Done
            return (ServiceResult.Good);
        }


        /// <summary>
        /// Creates a user variable. Input 0 is the name, 1 the data type as Int32, 2 a parent id,
        /// and 3 a long. On success the new variable's fields go to slots 1 through 6.
        /// </summary>
        public ServiceResult AddVariable(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The parent stays null unless a nonzero id is supplied, so zero means no parent
            // variable.
            UserVariable user_var = null;

            // Example: input 2 = 0 passes null to the API. Input 2 = 42 passes a UserVariable
            // whose only set field is Id = 42.
            if ((ulong)inputArguments[2] != 0)
            {
                user_var = new UserVariable();
                user_var.Id = (ulong)inputArguments[2];
            }


            // The data type is converted from Int32 to KsLogDataType without validation.
            KsReturn<UserVariable> u = api.AddVariable((string)inputArguments[0], (KsLogDataType)(int)inputArguments[1],
                user_var, (long)inputArguments[3]);

            // The error id goes to slot 0 in every case.
            outputArguments[0] = (int)u.ErrorId;
            // Slots 1 to 6 are written only when the API returned a variable. Otherwise they keep
            // whatever the output list already held.
            if (u.Value != null)
            {
                outputArguments[1] = u.Value.Id;
                // Index is converted to uint to match the UInt32 output slot.
                outputArguments[2] = (uint)u.Value.Index;
                outputArguments[3] = u.Value.Name;
                // The data type is returned as its Int32 value, the same form the caller used on
                // input.
                outputArguments[4] = (int)u.Value.Type;
                outputArguments[5] = u.Value.Offset;
                outputArguments[6] = u.Value.ParentId;
            }


            // Done
            return (ServiceResult.Good);
        }


        /// <summary>
        /// Looks up a variable by the name in input 0 under an optional parent id in input 1. The
        /// outputs have the same layout as AddVariable.
        /// </summary>
        public ServiceResult GetVariable(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            UserVariable user_var = null;

            // As in AddVariable, a zero id means no parent and any other value becomes a
            // UserVariable carrying only that Id.
            if ((ulong)inputArguments[1] != 0)
            {
                user_var = new UserVariable();
                user_var.Id = (ulong)inputArguments[1];
            }
            // The name and the optional parent are passed together, so the same name can resolve
            // differently under different parents.
            KsReturn<UserVariable> u = api.GetVariable((string)inputArguments[0], user_var);

            // Slot 0 always receives the error id.
            outputArguments[0] = (int)u.ErrorId;
            // The variable fields fill slots 1 to 6 only when a variable was found, in the same
            // order as AddVariable.
            if (u.Value != null)
            {
                outputArguments[1] = u.Value.Id;
                outputArguments[2] = (uint)u.Value.Index;
                outputArguments[3] = u.Value.Name;
                outputArguments[4] = (int)u.Value.Type;
                outputArguments[5] = u.Value.Offset;
                outputArguments[6] = u.Value.ParentId;
            }

            // Done
            return (ServiceResult.Good);
        }


        /// <summary>
        /// Removes a user variable identified by input 0, an id, and input 1, a data type given as
        /// Int32.
        /// </summary>
        public ServiceResult RemoveVariable(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // Only Id and Type are set on the descriptor sent to the API. Other fields keep their
            // defaults.
            UserVariable uv = new UserVariable();
            uv.Id = (ulong)inputArguments[0];
            uv.Type = (KsLogDataType)(int)inputArguments[1];

            // The API result is a bare KsError with no data.
            KsError u = api.RemoveVariable(uv);

            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);
        }


        /// <summary>
        /// Lists user variables under an optional parent in input 0, where zero means none. It
        /// returns the count in slot 1 and, in slot 2, an array holding one fixed 156-byte record
        /// per variable.
        /// </summary>
        public ServiceResult GetVariables(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            UserVariable user_var = null;

            // The same zero-means-null parent convention as AddVariable and GetVariable applies.
            if ((ulong)inputArguments[0] != 0)
            {
                user_var = new UserVariable();
                user_var.Id = (ulong)inputArguments[0];
            }

            // The API returns the whole array in one call, and it is packed below.
            KsReturn<UserVariable[]> u = api.GetVariables(user_var);

            outputArguments[0] = (int)u.ErrorId;

            // When the API returns no array, slots 1 and 2 are left unset and only the error id is
            // reported.
            if (u.Value != null)
            {
                outputArguments[1] = u.Value.Length;

                // A jagged byte[][] is used so each variable becomes a separate ByteString element
                // on the OPC UA side.
                outputArguments[2] = new byte[u.Value.Length][];

                // Each record is laid out as: Id at byte 0 (8 bytes), Index at 8, Type as Int32 at
                // 12, Name in UTF-16 at 16, Offset as Int32 at 144, and ParentId at 148 (8 bytes),
                // ending exactly at 156.
                for (int i = 0; i < u.Value.Length; i++)
                {
                    ((byte[][])outputArguments[2])[i] = new byte[156];
                    // BitConverter writes in the host's byte order, so clients decoding these
                    // records must use that same order.
                    BitConverter.GetBytes(u.Value[i].Id).CopyTo(((byte[][])outputArguments[2])[i], 0);
                    BitConverter.GetBytes(u.Value[i].Index).CopyTo(((byte[][])outputArguments[2])[i], 8);
                    BitConverter.GetBytes((int)u.Value[i].Type).CopyTo(((byte[][])outputArguments[2])[i], 12);
                    // The name region spans bytes 16 to 143, which is 128 bytes or 64 UTF-16 code
                    // units. A shorter name leaves the rest of the region zero.
                    System.Text.Encoding.Unicode.GetBytes(u.Value[i].Name).CopyTo(((byte[][])outputArguments[2])[i], 16);
                    // Offset is an int, so it fills bytes 144 to 147 and ends right where ParentId
                    // begins.
                    BitConverter.GetBytes(u.Value[i].Offset).CopyTo(((byte[][])outputArguments[2])[i], 144);
                    // ParentId is a ulong, and its 8 bytes fill the record up to byte 155.
                    BitConverter.GetBytes(u.Value[i].ParentId).CopyTo(((byte[][])outputArguments[2])[i], 148);
                }
            }

            // Done
            return (ServiceResult.Good);
        }

        /// <summary>
        /// Reads a variable's raw bytes. Inputs are Id, Offset and ParentId; slot 0 receives the
        /// error id and slot 1 the byte array.
        /// </summary>
        public ServiceResult ReadVariable(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // Only Id, Offset and ParentId are set on the descriptor. Type is left at its default
            // because the raw read returns bytes rather than a typed value.
            KsReturn<byte[]> u = api.ReadRawVariable(new UserVariable
            {
                Id = (ulong)inputArguments[0],
                Offset = (int)inputArguments[1],
                ParentId = (ulong)inputArguments[2]
            });
            // The error id is cast to int here, matching the other variable handlers.
            outputArguments[0] = (int)u.ErrorId;
            // The raw bytes are copied to slot 1 even on error, so check slot 0 first.
            outputArguments[1] = u.Value;

            // Done
            return (ServiceResult.Good);
        }


        /// <summary>
        /// Writes raw bytes to a variable. Inputs 0 to 2 locate it the same way as ReadVariable,
        /// input 3 is the byte[] payload, and the KsError result goes to slot 0.
        /// </summary>
        public ServiceResult WriteVariable(ISystemContext context, MethodState method,
            IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The descriptor matches the one ReadVariable builds, so a value read can be written
            // back with the same three location inputs.
            KsError u = api.WriteVariable(new UserVariable
            {
                Id = (ulong)inputArguments[0],
                Offset = (int)inputArguments[1],
                ParentId = (ulong)inputArguments[2]
            },
            (byte[])inputArguments[3]);
            // Only the error code is returned, and no data slots are written.
            outputArguments[0] = (int)u;

            // Done
            return (ServiceResult.Good);
        }

        #endregion

        #region MC Trigger 

        /// <summary>
        /// Fetches the motion trigger source for the int in input 0. The error id goes to slot 0
        /// and the source's eight fields go to slots 1 through 8.
        /// </summary>
        public ServiceResult GetTrigger(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
        {
            // Check user

            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return (new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied")));
            }


            // Get API 
            Api.Api api = GetClientBySession(context.SessionId);

            if (api == null)
            {
                return (new ServiceResult(StatusCodes.BadOutOfService, new LocalizedText("Create not called")));
            }


            // The result wraps a McTriggerSource whose fields are flattened into separate output
            // slots below.
            KsReturn<McTriggerSource> u = api.GetTrigger((int)inputArguments[0]);

            outputArguments[0] = (int)u.ErrorId;
            // The trigger fields are written only when a source was returned. Otherwise slots 1 to
            // 8 keep their prior contents.
            if (u.Value != null)
            {
                // Enum fields (SourceType, Type, DataType, Variable) are sent as Int32. Callers
                // must map the numbers back using the same enums.
                outputArguments[1] = (int)u.Value.SourceType;
                outputArguments[2] = (int)u.Value.Type;
                outputArguments[3] = u.Value.Value;
                outputArguments[4] = u.Value.SourceHandle;
                outputArguments[5] = u.Value.SourceIndex;
                outputArguments[6] = u.Value.SourceBitOffset;
                outputArguments[7] = (int)u.Value.DataType;
                outputArguments[8] = (int)u.Value.Variable;
            }


            // Done
            return (ServiceResult.Good);
        }
        #endregion
    }
}
