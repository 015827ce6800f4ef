/*
 * Exposes motor and trigger calls on the controller as OPC UA method handlers. Each handler checks
 * the caller's identity with KingstarSessionManager and looks up the Api client for the OPC UA
 * session. It then unboxes positional input arguments into the library's parameter types, calls
 * the client and writes the returned KsError as an int into output 0, plus any value after it.
 * Library errors travel only through the output arguments, while the OPC UA result stays Good.
 */
using log4net;
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local;
using RennoLix.KINGSTAR.Local.Api;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    partial class FieldbusWrapper
    {
        #region OPC UA SUPPORT FUNCTIONS

        #region Functions
        /// <summary>
        /// Sets a trigger condition on the master controller.
        /// </summary>
        public ServiceResult SetTrigger(
            ISystemContext context,
            MethodState method,
            IList<object> inputArguments,
            IList<object> outputArguments)
        {
            // Authorization runs before the session lookup, so a caller without API access gets
            // BadUserAccessDenied even if a client exists for its session.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            // A null client means no client is registered for this session, and the handler stops
            // before reading any input argument.
            Api fieldbus = GetClientBySession(context.SessionId, false);

            if (fieldbus == null)
            {
                // Every handler here returns this same custom status code and text when no client
                // exists for the session.
                return new ServiceResult((StatusCode)0x80B10000u, new LocalizedText("Create not called"));
            }

            // Construct things
            McTriggerSource triggerSource = new McTriggerSource();
            // Inputs are unboxed by position, so arguments 1 to 8 must arrive in this order and
            // with these exact boxed types; a mismatch throws InvalidCastException instead of
            // returning a status. Argument 0 is the trigger index, passed separately below.
            triggerSource.SourceType = (McTriggerSourceType)(int)inputArguments[1];
            triggerSource.Type = (McTriggerType)(int)inputArguments[2];
            triggerSource.Value = (Double)inputArguments[3];
            triggerSource.SourceHandle = (UInt64)inputArguments[4];
            triggerSource.SourceIndex = (Int32)inputArguments[5];
            triggerSource.SourceBitOffset = (Int32)inputArguments[6];
            triggerSource.DataType = (KsLogDataType)(int)inputArguments[7];
            triggerSource.Variable = (McTriggerVariableType)(int)inputArguments[8];

            // Attempt to set the trigger
            KsError error = fieldbus.SetTrigger((Int32)inputArguments[0], triggerSource);

            // The OPC UA call itself succeeds even when the controller reports an error; only this
            // slot carries the failure.
            outputArguments[0] = (int)error;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Loads a custom motor library from the file path in argument 0 and returns the library
        /// call's error code and Int32 result.
        /// </summary>
        public ServiceResult LoadCustomMotorLibrary(
           ISystemContext context,
           MethodState method,
           IList<object> inputArguments,
           IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            Api fieldbus = GetClientBySession(context.SessionId, false);

            if (fieldbus == null)
            {
                return new ServiceResult((StatusCode)0x80B10000u, new LocalizedText("Create not called"));
            }

            McMotorLibraryParam param = new McMotorLibraryParam();
            // The path is passed on as received, with no check for null or empty.
            param.FilePath = (String)inputArguments[0];

            KsReturn<Int32> ret = fieldbus.LoadCustomMotorLibrary(param);

            outputArguments[0] = (int)ret.ErrorId;
            // Slot 1 receives the Int32 value from KsReturn even when ErrorId reports an error, so
            // callers should read slot 0 first.
            outputArguments[1] = ret.Value;

            return ServiceResult.Good;
        }

        public ServiceResult ConfigureAxisEx(
            ISystemContext context,
            MethodState method,
            IList<object> inputArguments,
            IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            Api fieldbus = GetClientBySession(context.SessionId, false);

            if (fieldbus == null)
            {
                return new ServiceResult((StatusCode)0x80B10000u, new LocalizedText("Create not called"));
            }

            AxisDetails details = new AxisDetails();

            // Arguments 0 to 2 control the call itself, arguments 3 to 18 fill the slave status in
            // order and argument 19 sets the resolution, so the input list needs 20 entries.
            int axis_number = (Int32)inputArguments[0];
            bool initialize = (bool)inputArguments[1];
            int startCycleFlags = (int)inputArguments[2];

            details.Status.Name = (String)inputArguments[3];
            details.Status.VendorId = (uint)inputArguments[4];
            details.Status.ProductCode = (uint)inputArguments[5];
            details.Status.RevisionNumber = (uint)inputArguments[6];
            details.Status.SerialNumber = (uint)inputArguments[7];
            details.Status.SlaveId = (Int32)inputArguments[8];
            details.Status.SlotId = (Int32)inputArguments[9];
            // Addresses and offsets must be boxed as ushort and the identity fields as uint; a
            // boxed int here would fail to unbox.
            details.Status.PhysAddress = (ushort)inputArguments[10];
            details.Status.AliasAddress = (ushort)inputArguments[11];
            details.Status.ExplicitId = (ushort)inputArguments[12];
            details.Status.State = (EthercatState)(int)inputArguments[13];
            details.Status.RequestedState = (EthercatState)(int)inputArguments[14];
            details.Status.InputLength = (uint)inputArguments[15];
            details.Status.OutputLength = (uint)inputArguments[16];
            details.Status.CycleTime = (uint)inputArguments[17];
            details.Status.VariableIndexOffset = (ushort)inputArguments[18];
            details.Resolution = (Int32)inputArguments[19];

            // The assembled details go to ConfigureAxis with the initialize flag and start-cycle
            // flags taken from arguments 1 and 2.
            KsError error = fieldbus.ConfigureAxis(axis_number, details, initialize, startCycleFlags);

            outputArguments[0] = (int)error;

            return ServiceResult.Good;
        }

        public ServiceResult GetAxisMotorType(
             ISystemContext context,
             MethodState method,
             IList<object> inputArguments,
             IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            Api fieldbus = GetClientBySession(context.SessionId, false);

            if (fieldbus == null)
            {
                return new ServiceResult((StatusCode)0x80B10000u, new LocalizedText("Create not called"));
            }

            // Only the axis number is read from the inputs.
            int axis_number = (Int32)inputArguments[0];

            KsReturn<McMotorType> type = fieldbus.GetAxisMotorType(axis_number);
                
            outputArguments[0] = (int)type.ErrorId;
            // The McMotorType value is converted to its int code so it fits the method's integer
            // output.
            outputArguments[1] = (int)type.Value;

            return ServiceResult.Good;
        }

        /// <summary>
        /// Send a command to the hardware device.
        /// </summary>
        public ServiceResult DeviceTestCommand(
            ISystemContext context,
            MethodState method,
            IList<object> inputArguments,
            IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            Api fieldbus = GetClientBySession(context.SessionId, false);

            if (fieldbus == null)
            {
                return new ServiceResult((StatusCode)0x80B10000u, new LocalizedText("Create not called"));
            }
                      
            // The client is cast to IApiInternal to reach DeviceTestCommand, which receives
            // argument 0 as an Int32 and argument 2 as the command bytes.
            KsReturn<Byte[]> ret = ((IApiInternal)fieldbus).DeviceTestCommand((Int32)inputArguments[0], (Byte[])inputArguments[2]);
            
            outputArguments[0] = (int)ret.ErrorId;

            // Outputs 1 and 2 are written only when the call succeeds and returns a non-null
            // reply; otherwise this handler leaves them unset. Output 1 carries the reply length
            // in bytes.
            if (ret.ErrorId == KsError.errNoError && ret.Value != null)
            {
                outputArguments[1] = ret.Value.Length;
                outputArguments[2] = ret.Value;
            }

            return ServiceResult.Good;
        }
        #endregion
        #endregion
        /// <summary>
        /// One log4net logger is created per class, named after the declaring type that reflection
        /// finds when the type is initialized.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
