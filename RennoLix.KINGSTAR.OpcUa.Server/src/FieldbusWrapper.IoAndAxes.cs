/*
 * Exposes fieldbus process-image I/O and servo-axis access as OPC UA method handlers. Every
 * handler follows one pattern. It rejects the caller unless KingstarSessionManager grants the
 * session's user identity API access, then looks up the Api client tied to the calling session id.
 * It unpacks positional input arguments with direct casts, forwards the call, and copies the error
 * code and any value into positional output arguments. A client must already be registered for the
 * session, or the handler returns a Bad status with the text "Create not called". Fieldbus errors
 * are not turned into OPC UA status codes, so the caller must inspect output argument 0.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Api;
using Opc.Ua;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
   internal partial class FieldbusWrapper
   {
      /// <summary>
      /// Writes a 32-bit value into the output image. Inputs 0 and 1 are unboxed as int and input 2
      /// as uint, and the KsError result comes back as an int in output 0. Unboxing needs the exact
      /// boxed type, so an Int32 sent where UInt32 is expected throws InvalidCastException rather
      /// than converting.
      /// </summary>
      public ServiceResult WriteOutputDWord(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         // Access is checked before the session lookup, so a caller without API rights gets
         // BadUserAccessDenied even when a client exists for its session, and no outputs are
         // written.
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         // The client is resolved from the calling session's id. When the lookup yields null, the
         // handler stops before touching any argument.
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsError errorId;
         // Inputs are read only after both checks pass, so a malformed argument list is never
         // touched for a rejected or unregistered session.
         errorId = client.WriteOutputDWord((int)inputArguments[0], (int)inputArguments[1], (uint)inputArguments[2]);
         // KsError is cast to int so the output holds a plain integer that an OPC UA Int32 output
         // argument can carry.
         outputArguments[0] = (int)errorId;

         // Good only means the method ran. A fieldbus failure is reported solely through the error
         // code in output 0.
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads back one bit of the output image addressed by the two int inputs. The
      /// KsReturn&lt;bool&gt; is split into its error code (output 0) and the bit (output 1).
      /// </summary>
      public ServiceResult ReadOutputBit(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<bool> ret;
         ret = client.ReadOutputBit((int)inputArguments[0], (int)inputArguments[1]);
         // ErrorId is stored as KsReturn declares it, without the int cast used for KsError
         // results. Its boxed type must match what the method node declares for output 0.
         outputArguments[0] = ret.ErrorId;
         // Value is copied even when ErrorId reports a failure, so clients should trust output 1
         // only after checking output 0.
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Same addressing as ReadOutputBit, but returns an 8-bit output value as a byte in output 1.
      /// </summary>
      public ServiceResult ReadOutputByte(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<byte> ret;
         // Both address inputs must be boxed Int32 values, or the unboxing cast throws before the
         // client is called.
         ret = client.ReadOutputByte((int)inputArguments[0], (int)inputArguments[1]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads a 16-bit output value, returned as a ushort in output 1, with the same two int
      /// address inputs as the other output reads.
      /// </summary>
      public ServiceResult ReadOutputWord(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<ushort> ret;
         ret = client.ReadOutputWord((int)inputArguments[0], (int)inputArguments[1]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads a 32-bit output value, returned as a uint in output 1. It is the read counterpart of
      /// WriteOutputDWord and takes the same first two inputs.
      /// </summary>
      public ServiceResult ReadOutputDWord(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<uint> ret;
         ret = client.ReadOutputDWord((int)inputArguments[0], (int)inputArguments[1]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Forces an input bit of the process image to the bool in input 2, with inputs 0 and 1
      /// locating it. Only the KsError code is returned, so a caller confirms the forced value with
      /// ReadInputBit.
      /// </summary>
      public ServiceResult ForceInputBit(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsError errorId;
         // Input 2 must arrive as a boxed Boolean, since the unboxing cast does not convert from
         // an integer.
         errorId = client.ForceInputBit((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2]);
         outputArguments[0] = (int)errorId;

         return ServiceResult.Good;
      }
      /// <summary>
      /// Forces an 8-bit input value to the byte in input 2. The result is a KsError code only, in
      /// output 0.
      /// </summary>
      public ServiceResult ForceInputByte(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsError errorId;
         // Input 2 must be a boxed Byte. A boxed Int32 such as 5 throws InvalidCastException
         // instead of becoming (byte)5.
         errorId = client.ForceInputByte((int)inputArguments[0], (int)inputArguments[1], (byte)inputArguments[2]);
         outputArguments[0] = (int)errorId;

         return ServiceResult.Good;
      }
      /// <summary>
      /// Forces a 16-bit input value to the ushort in input 2, returning only the KsError code.
      /// </summary>
      public ServiceResult ForceInputWord(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsError errorId;
         // Input 2 must be a boxed UInt16. Sending it as Int16 or Int32 fails the cast even when
         // the number fits, for example 1000.
         errorId = client.ForceInputWord((int)inputArguments[0], (int)inputArguments[1], (ushort)inputArguments[2]);
         outputArguments[0] = (int)errorId;

         return ServiceResult.Good;
      }
      /// <summary>
      /// Forces a 32-bit input value to the uint in input 2, returning only the KsError code in
      /// output 0.
      /// </summary>
      public ServiceResult ForceInputDWord(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsError errorId;
         errorId = client.ForceInputDWord((int)inputArguments[0], (int)inputArguments[1], (uint)inputArguments[2]);
         outputArguments[0] = (int)errorId;

         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads one bit of the input image, so it also reflects values set through ForceInputBit.
      /// Output 0 holds the error code and output 1 the bit.
      /// </summary>
      public ServiceResult ReadInputBit(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<bool> ret;
         // The same pair of int inputs used by ForceInputBit addresses the bit here.
         ret = client.ReadInputBit((int)inputArguments[0], (int)inputArguments[1]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads an 8-bit input value as a byte into output 1, with the error code in output 0.
      /// </summary>
      public ServiceResult ReadInputByte(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<byte> ret;
         ret = client.ReadInputByte((int)inputArguments[0], (int)inputArguments[1]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads a 16-bit input value as a ushort into output 1, with the error code in output 0.
      /// </summary>
      public ServiceResult ReadInputWord(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<ushort> ret;
         ret = client.ReadInputWord((int)inputArguments[0], (int)inputArguments[1]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads a 32-bit input value as a uint into output 1, with the error code in output 0.
      /// </summary>
      public ServiceResult ReadInputDWord(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<uint> ret;
         ret = client.ReadInputDWord((int)inputArguments[0], (int)inputArguments[1]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Returns a flattened snapshot of one axis selected by the int index in input 0. Output 0
      /// holds the error code, outputs 1 to 16 the Status block, and outputs 17 to 33 the axis
      /// process data. The method node's output list must follow this same order, since positions
      /// are the only link.
      /// </summary>
      public ServiceResult GetAxisByIndex(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<AxisDetails> ret;
         // The index is the only input. Its valid range is decided by the client call, whose error
         // code reports an out-of-range index.
         ret = client.GetAxisByIndex((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         // On any nonzero error the handler returns at once. Outputs 1 to 33 stay unset and Value
         // is never read, so a failed lookup yields only the error code.
         if (ret.ErrorId != 0)
            return ServiceResult.Good;

         // Outputs 1 to 16 copy the Status identity, addressing, state and sizing fields one to
         // one, in the order shown.
         outputArguments[1] = ret.Value.Status.Name;
         outputArguments[2] = ret.Value.Status.VendorId;
         outputArguments[3] = ret.Value.Status.ProductCode;
         outputArguments[4] = ret.Value.Status.RevisionNumber;
         outputArguments[5] = ret.Value.Status.SerialNumber;
         outputArguments[6] = ret.Value.Status.SlaveId;
         outputArguments[7] = ret.Value.Status.SlotId;
         outputArguments[8] = ret.Value.Status.PhysAddress;
         outputArguments[9] = ret.Value.Status.AliasAddress;
         outputArguments[10] = ret.Value.Status.ExplicitId;
         // State and RequestedState are cast to int so their values travel as integers. The other
         // fields keep their own types and must match the declared output types.
         outputArguments[11] = (int)ret.Value.Status.State;
         outputArguments[12] = (int)ret.Value.Status.RequestedState;
         outputArguments[13] = ret.Value.Status.InputLength;
         outputArguments[14] = ret.Value.Status.OutputLength;
         outputArguments[15] = ret.Value.Status.CycleTime;
         outputArguments[16] = ret.Value.Status.VariableIndexOffset;
         // From 17 on come Resolution, then the input-side values (StatusWord through AxisInputs
         // at 25), then the output-side values from ControlWord at 26 to AxisOutputs at 33.
         outputArguments[17] = ret.Value.Resolution;
         outputArguments[18] = ret.Value.StatusWord;
         outputArguments[19] = ret.Value.ActualPosition;
         outputArguments[20] = ret.Value.SecondEncoder;
         outputArguments[21] = ret.Value.ActualVelocity;
         outputArguments[22] = ret.Value.ActualTorque;
         outputArguments[23] = ret.Value.TouchProbeStatus;
         outputArguments[24] = ret.Value.MopDisplay;
         outputArguments[25] = ret.Value.AxisInputs;
         // ControlWord, targets, TorqueOffset, TouchProbeControl, Mop and AxisOutputs mirror the
         // fields that individual axis reads in this class return one at a time.
         outputArguments[26] = ret.Value.ControlWord;
         outputArguments[27] = ret.Value.TargetPosition;
         outputArguments[28] = ret.Value.TargetVelocity;
         outputArguments[29] = ret.Value.TargetTorque;
         outputArguments[30] = ret.Value.TorqueOffset;
         outputArguments[31] = ret.Value.TouchProbeControl;
         outputArguments[32] = ret.Value.Mop;
         outputArguments[33] = ret.Value.AxisOutputs;

         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the alias of the axis given by the int in input 0. The error code goes to output 0
      /// and the int alias to output 1.
      /// </summary>
      public ServiceResult ReadAxisAlias(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<int> ret;
         ret = client.ReadAxisAlias((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Writes the int alias in input 1 to the axis indexed by input 0. Only a KsError code is
      /// returned, so ReadAxisAlias is how a caller checks the stored value.
      /// </summary>
      public ServiceResult WriteAxisAlias(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsError errorId;
         errorId = client.WriteAxisAlias((int)inputArguments[0], (int)inputArguments[1]);
         outputArguments[0] = (int)errorId;

         return ServiceResult.Good;
      }

      /// <summary>
      /// Reads the axis status word as a ushort. It is the same field that GetAxisByIndex places at
      /// output 18, fetched here without the full snapshot.
      /// </summary>
      public ServiceResult ReadAxisStatusWord(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<ushort> ret;
         ret = client.ReadAxisStatusWord((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the axis actual position as an int into output 1, with the error code in output 0.
      /// Units are whatever the client call delivers, and no conversion is applied here.
      /// </summary>
      public ServiceResult ReadAxisActualPosition(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<int> ret;
         ret = client.ReadAxisActualPosition((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the axis actual velocity as an int, passed through unscaled in output 1.
      /// </summary>
      public ServiceResult ReadAxisActualVelocity(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<int> ret;
         ret = client.ReadAxisActualVelocity((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the axis actual torque as a short (signed 16-bit) into output 1, so the method node
      /// must declare Int16 for that output.
      /// </summary>
      public ServiceResult ReadAxisActualTorque(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<short> ret;
         ret = client.ReadAxisActualTorque((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the axis actual current as a short. It has no counterpart in the GetAxisByIndex
      /// snapshot, so this method is the only way to reach it here.
      /// </summary>
      public ServiceResult ReadAxisActualCurrent(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<short> ret;
         ret = client.ReadAxisActualCurrent((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the second encoder value as an int. It matches output 20 of GetAxisByIndex.
      /// </summary>
      public ServiceResult ReadAxisSecondEncoder(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<int> ret;
         ret = client.ReadAxisSecondEncoder((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the axis following error as an int. Like the current, it is not part of the
      /// GetAxisByIndex snapshot.
      /// </summary>
      public ServiceResult ReadAxisFollowingError(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<int> ret;
         ret = client.ReadAxisFollowingError((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the touch probe status as a ushort into output 1, with the error code in output 0.
      /// </summary>
      public ServiceResult ReadAxisTouchProbeStatus(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<ushort> ret;
         ret = client.ReadAxisTouchProbeStatus((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads MopDisplay as a byte into output 1, with the error code in output 0.
      /// </summary>
      public ServiceResult ReadAxisMopDisplay(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<byte> ret;
         ret = client.ReadAxisMopDisplay((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }
      /// <summary>
      /// Reads the axis inputs as a uint, the same field as output 25 of GetAxisByIndex. Values
      /// forced through ForceAxisInputs are observed here.
      /// </summary>
      public ServiceResult ReadAxisInputs(ISystemContext context, MethodState method,
         IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsReturn<uint> ret;
         ret = client.ReadAxisInputs((int)inputArguments[0]);
         outputArguments[0] = ret.ErrorId;
         outputArguments[1] = ret.Value;
         return ServiceResult.Good;
      }

      /// <summary>
      /// Forces the axis inputs of the axis indexed by input 0 to the uint in input 1. Only the
      /// KsError code is returned, so the forced value can be checked with ReadAxisInputs.
      /// </summary>
      public ServiceResult ForceAxisInputs(ISystemContext context, MethodState method,
          IList<object> inputArguments, IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied,
               new LocalizedText("Bad User : Access Denied"));
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(new StatusCode(0x80B10000), new LocalizedText("Create not called"));
         KsError errorId;
         // Input 1 must be a boxed UInt32. A negative Int32 sent by a client fails the cast rather
         // than wrapping around.
         errorId = client.ForceAxisInputs((int)inputArguments[0], (uint)inputArguments[1]);
         outputArguments[0] = (int)errorId;

         // Good is returned whatever the error code, so callers must check output 0 to know
         // whether the inputs were forced.
         return ServiceResult.Good;
      }
   }
}
