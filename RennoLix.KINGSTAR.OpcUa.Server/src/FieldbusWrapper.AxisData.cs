/*
 * Exposes OPC UA method handlers on the partial FieldbusWrapper class that pass per-call arguments
 * to a session's Local.Api.Api client, to read, write and force axis data. Each handler has the
 * OPC UA method-callback signature and follows the same steps. It first checks the caller's
 * identity with KingstarSessionManager.HasApiAccess, then fetches the session's client with
 * GetClientBySession. If either step fails, it returns a bad status. Otherwise it unboxes the
 * inputs into the exact types the client call takes, calls the client, and writes the driver's
 * result into outputArguments. The ServiceResult is Good whenever the client call is reached, so
 * driver errors travel only in the output slots, and no handler can succeed until a client exists
 * for the session.
 */
using RennoLix.KINGSTAR.Base;
using Opc.Ua;
using Opc.Ua.Server;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    partial class FieldbusWrapper
    { //for Axis
        /// <summary>
        /// Handles a read with one input: inputArguments[0] must be a boxed int. outputArguments
        /// needs at least two preallocated slots, since the indexer assignments below replace
        /// entries rather than add them.
        /// </summary>
        public ServiceResult ReadAxisCustomInput1(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            // The access check runs before the session lookup. A caller without API access
            // therefore gets BadUserAccessDenied even when no client exists for its session, and
            // the client is never touched.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            // A null result means no client is held for this session. The handler then stops with
            // BadInvalidState and leaves outputArguments unchanged.
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // This cast is an unboxing conversion, so it succeeds only if the boxed value is
            // exactly an int. A boxed long or uint throws InvalidCastException, and no handler
            // here catches it.
            Base.Api.KsReturn<uint> inputValue = client.ReadAxisCustomInput1((int)inputArguments[0]);
                
            // Slot 0 carries the driver's error id and slot 1 the read value, so a caller has to
            // check slot 0 before trusting slot 1.
            outputArguments[0] = inputValue.ErrorId;
            outputArguments[1] = inputValue.Value;

            // Good here means only that the driver was called; a driver failure shows up in
            // outputArguments[0], not in the returned status.
            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Same steps as ReadAxisCustomInput1 but calls ReadAxisCustomInput2. The value in slot 1
        /// is the uint held by the KsReturn&lt;uint&gt;.
        /// </summary>
        public ServiceResult ReadAxisCustomInput2(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            Base.Api.KsReturn<uint> inputValue = client.ReadAxisCustomInput2((int)inputArguments[0]);
            
            // Both slots are written unconditionally, so even when the driver reports an error,
            // slot 1 still receives whatever Value holds.
            outputArguments[0] = inputValue.ErrorId;
            outputArguments[1] = inputValue.Value;

            return ServiceResult.Good;
        }

        /// <summary>
        /// First of the two-input write handlers: an int followed by a ushort. Only one output slot
        /// is used, and it receives the driver's error as an int.
        /// </summary>
        public ServiceResult WriteAxisControlWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // inputArguments[1] must arrive boxed as UInt16. An Int32 holding the same number, for
            // example 6, fails to unbox here even though it would fit.
            KsError pRetErr = client.WriteAxisControlWord((int)inputArguments[0], (ushort)inputArguments[1]);

            // Casting KsError to int turns the result into a plain number, so the OPC UA output
            // carries a numeric code rather than the KsError type.
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Takes two inputs, both of which must be boxed Int32, and forwards them in order to
        /// WriteAxisTargetPosition.
        /// </summary>
        public ServiceResult WriteAxisTargetPosition(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // No range check happens in this layer; any int, negative included, reaches the client
            // unchanged.
            KsError pRetErr = client.WriteAxisTargetPosition((int)inputArguments[0], (int)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Same shape as WriteAxisTargetPosition, with the second int forwarded to
        /// WriteAxisTargetVelocity.
        /// </summary>
        public ServiceResult WriteAxisTargetVelocity(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // A value of 0 is forwarded like any other; nothing here treats zero specially.
            KsError pRetErr = client.WriteAxisTargetVelocity((int)inputArguments[0], (int)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// The second input must be a boxed Int16 (short), as must the matching inputs of
        /// WriteAxisTorqueOffset, WriteAxisMaxTorque and WriteAxisMaxCurrent below.
        /// </summary>
        public ServiceResult WriteAxisTargetTorque(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // A short holds -32768 to 32767, but the range never comes into play for a boxed int.
            // A boxed int such as 40000, or even 100, fails at unboxing with InvalidCastException
            // instead of being truncated.
            KsError pRetErr = client.WriteAxisTargetTorque((int)inputArguments[0], (short)inputArguments[1]);

            // Slot 0 is the only output written, so outputArguments needs at least one entry.
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Forwards a short offset to WriteAxisTorqueOffset; the error code is the only output.
        /// </summary>
        public ServiceResult WriteAxisTorqueOffset(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisTorqueOffset((int)inputArguments[0], (short)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Forwards a short limit to WriteAxisMaxTorque and reports only the KsError result.
        /// </summary>
        public ServiceResult WriteAxisMaxTorque(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisMaxTorque((int)inputArguments[0], (short)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Forwards a short limit to WriteAxisMaxCurrent. Like every handler here, it reads
        /// inputArguments by index without checking the list's length, so a shorter list throws.
        /// </summary>
        public ServiceResult WriteAxisMaxCurrent(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisMaxCurrent((int)inputArguments[0], (short)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// The second input must be a boxed ushort; it is passed unchanged to
        /// WriteAxisTouchProbeControl.
        /// </summary>
        public ServiceResult WriteAxisTouchProbeControl(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisTouchProbeControl((int)inputArguments[0], (ushort)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// The second input must be a boxed Byte, so only values 0 through 255 can be sent, and a
        /// boxed int of any value is rejected at unboxing.
        /// </summary>
        public ServiceResult WriteAxisMop(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisMop((int)inputArguments[0], (byte)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Reads with a single int input and fills two outputs: the error id, then the uint from
        /// the KsReturn&lt;uint&gt;.
        /// </summary>
        public ServiceResult ReadAxisOutputs(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            Base.Api.KsReturn<uint> inputValue = client.ReadAxisOutputs((int)inputArguments[0]);

            outputArguments[0] = inputValue.ErrorId;
            outputArguments[1] = inputValue.Value;
            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Writing counterpart of ReadAxisOutputs: takes an int and then a boxed uint, with the
        /// error code as the only output.
        /// </summary>
        public ServiceResult WriteAxisOutputs(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // A uint covers 0 through 4294967295, but a client sending a signed Int32, even a
            // positive one, fails the unboxing here.
            KsError pRetErr = client.WriteAxisOutputs((int)inputArguments[0], (uint)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Forwards two ints to WriteAxisProfileVelocity. The acceleration and deceleration
        /// handlers that follow use the same int, int shape.
        /// </summary>
        public ServiceResult WriteAxisProfileVelocity(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisProfileVelocity((int)inputArguments[0], (int)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Forwards two ints to WriteAxisProfileAcceleration and returns the KsError as an int in
        /// slot 0.
        /// </summary>
        public ServiceResult WriteAxisProfileAcceleration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisProfileAcceleration((int)inputArguments[0], (int)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Forwards two ints to WriteAxisProfileDeceleration; nothing here compares the value with
        /// the acceleration setting.
        /// </summary>
        public ServiceResult WriteAxisProfileDeceleration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisProfileDeceleration((int)inputArguments[0], (int)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Takes an int and a boxed uint and passes them to WriteAxisCustomOutput1.
        /// </summary>
        public ServiceResult WriteAxisCustomOutput1(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisCustomOutput1((int)inputArguments[0], (uint)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Same as WriteAxisCustomOutput1 but sent to WriteAxisCustomOutput2.
        /// </summary>
        public ServiceResult WriteAxisCustomOutput2(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisCustomOutput2((int)inputArguments[0], (uint)inputArguments[1]);

            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
        /// <summary>
        /// First of the three-input writes: two ints followed by a typed value, so inputArguments
        /// must hold at least three entries.
        /// </summary>
        public ServiceResult WriteAxisOutputBit(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // Example: inputs (2, 5, true) become client.WriteAxisOutputBit(2, 5, true). The third
            // input must be a boxed Boolean; 0 or 1 as an int would fail to unbox.
            KsError pRetErr = client.WriteAxisOutputBit((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2]);
            
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Three inputs again, with the value boxed as a byte.
        /// </summary>
        public ServiceResult WriteAxisOutputByte(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // Only the third cast differs from WriteAxisOutputBit; both leading ints are forwarded
            // as given, negatives included.
            KsError pRetErr = client.WriteAxisOutputByte((int)inputArguments[0], (int)inputArguments[1], (byte)inputArguments[2]);
            
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Three inputs, with a ushort value passed to WriteAxisOutputWord.
        /// </summary>
        public ServiceResult WriteAxisOutputWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.WriteAxisOutputWord((int)inputArguments[0], (int)inputArguments[1], (ushort)inputArguments[2]);
            
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Three inputs, with a uint value passed to WriteAxisOutputDWord.
        /// </summary>
        public ServiceResult WriteAxisOutputDWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // Example: inputs (0, 4, 1000u) call WriteAxisOutputDWord(0, 4, 1000). Sending 1000 as
            // a signed int instead would throw before the client is reached.
            KsError pRetErr = client.WriteAxisOutputDWord((int)inputArguments[0], (int)inputArguments[1], (uint)inputArguments[2]);
            
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
        
        /// <summary>
        /// First of the two-input reads: two int inputs, with slot 1 receiving the bool from a
        /// KsReturn&lt;bool&gt;.
        /// </summary>
        public ServiceResult ReadAxisOutputBit(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            // Example: inputs (1, 7) call ReadAxisOutputBit(1, 7), and the error id and bool are
            // then written to slots 0 and 1.
            Base.Api.KsReturn<bool> inputValue = client.ReadAxisOutputBit((int)inputArguments[0], (int)inputArguments[1]);
                
            outputArguments[0] = inputValue.ErrorId;
            outputArguments[1] = inputValue.Value;

            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Two int inputs, with slot 1 receiving a byte from the KsReturn&lt;byte&gt;.
        /// </summary>
        public ServiceResult ReadAxisOutputByte(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            Base.Api.KsReturn<byte> inputValue = client.ReadAxisOutputByte((int)inputArguments[0], (int)inputArguments[1]);

            outputArguments[0] = inputValue.ErrorId;
            // The value is stored boxed as a byte, so code reading slot 1 as another numeric type
            // must convert it rather than unbox it directly.
            outputArguments[1] = inputValue.Value;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Two int inputs, with slot 1 receiving a ushort from the KsReturn&lt;ushort&gt;.
        /// </summary>
        public ServiceResult ReadAxisOutputWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            Base.Api.KsReturn<ushort> inputValue = client.ReadAxisOutputWord((int)inputArguments[0], (int)inputArguments[1]);

            outputArguments[0] = inputValue.ErrorId;
            outputArguments[1] = inputValue.Value;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Two int inputs, with slot 1 receiving a uint from the KsReturn&lt;uint&gt;.
        /// </summary>
        public ServiceResult ReadAxisOutputDWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            Base.Api.KsReturn<uint> inputValue = client.ReadAxisOutputDWord((int)inputArguments[0], (int)inputArguments[1]);

            outputArguments[0] = inputValue.ErrorId;
            outputArguments[1] = inputValue.Value;

            return ServiceResult.Good;
        }
        /// <summary>
        /// The force handlers mirror the three-input writes: two ints and a typed value, here a
        /// bool passed to ForceAxisInputBit.
        /// </summary>
        public ServiceResult ForceAxisInputBit(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.ForceAxisInputBit((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2]);
            
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Forces with a byte value; the third argument must be a boxed Byte.
        /// </summary>
        public ServiceResult ForceAxisInputByte(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.ForceAxisInputByte((int)inputArguments[0], (int)inputArguments[1], (byte)inputArguments[2]);
            
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Forces with a ushort value passed to ForceAxisInputWord.
        /// </summary>
        public ServiceResult ForceAxisInputWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.ForceAxisInputWord((int)inputArguments[0], (int)inputArguments[1], (ushort)inputArguments[2]);
            
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Forces with a uint value passed to ForceAxisInputDWord. Like the other force handlers,
        /// its only output is the KsError code as an int.
        /// </summary>
        public ServiceResult ForceAxisInputDWord(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Local.Api.Api client = GetClientBySession(context.SessionId, false);
            if (client == null)
                return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            
            KsError pRetErr = client.ForceAxisInputDWord((int)inputArguments[0], (int)inputArguments[1], (uint)inputArguments[2]);
            
            outputArguments[0] = (int)pRetErr;

            return ServiceResult.Good;
        }
    }
}
