/*
 * Exposes KINGSTAR fieldbus settings as OPC UA method handlers on the FieldbusWrapper partial
 * class, and every handler here takes the same three steps. First it checks the caller's identity
 * with KingstarSessionManager.HasApiAccess. Next it fetches the Api client for the session with
 * GetClientBySession. Only then does it unbox the input arguments and pass them to the Api method
 * of the same name. A failure in either of the first two steps returns a Bad status code with a
 * text. Once the Api has been called, the handler returns Good and writes the Api's status as an
 * integer to output 0. The two getters also write the returned value to output 1.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.Server;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.KINGSTAR.OpcUa;
using System.ServiceModel;
using RennoLix.KINGSTAR.Local;
using System.Security.Principal;
using RennoLix.RTX64;

namespace  RennoLix.KINGSTAR.OpcUa.Server
{
    internal partial class FieldbusWrapper
    {
        /// <param name="context">The context.</param>
        /// <param name="method">The method.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result that indicates if the cal was successful.</returns>
        /// <summary>
        /// Set the cycle time of the current system
        /// </summary>
        public ServiceResult SetCycleTime(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            // The access check runs first, so a user without API rights is refused before any
            // session lookup or Api call. If it ran later, such a user would reach the client.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                // The refusal goes back as a ServiceResult carrying BadUserAccessDenied and a text
                // rather than an exception, and the output arguments stay unset on this path.
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Fetches the Api client bound to the calling session's id; every handler in this
            // class passes false as the second argument.
            Api opcApi = GetClientBySession(context.SessionId, false);
            // Null means this session has no Api client yet, and calling through it would throw
            // NullReferenceException. The returned text tells the caller that Create must run
            // before this method.
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }

            // The cast is an unboxing, so argument 0 must arrive as a Double. A boxed Float or
            // Int32 throws InvalidCastException instead of being converted, and an empty argument
            // list throws on the index.
            var state = opcApi.SetCycleTime((System.Double)inputArguments[0]);
            // The Api status is stored as its integer value, so the client reads output 0 as a
            // plain Int32 code and not as a named enum.
            outputArguments[0] = (int)state;
            // Good only means the Api was reached. Whether the cycle time was accepted is carried
            // in output 0, so a client must check that code as well.
            return ServiceResult.Good;
        }
        /// <summary>
        /// Set Logger state
        /// </summary>
        public ServiceResult EnableServerLog(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            // Same order as the cycle time handler: identity check, then client lookup, then the
            // forwarded call.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The flag is unboxed as Boolean, so a client that sends 1 or 0 as an integer gets
            // InvalidCastException rather than true or false.
            var state = opcApi.EnableServerLog((System.Boolean)inputArguments[0]);
            // Output 0 holds the Api's status as an integer; the Good returned below does not
            // depend on that status.
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the autorestart in order to reload the previous configuration
        /// </summary>
        public ServiceResult EnableAutoRestart(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Without a session client nothing is forwarded, so the auto restart setting cannot be
            // changed before Create.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }

            // True and false both go through this one call, so the same handler switches auto
            // restart on and off.
            var state = opcApi.EnableAutoRestart((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the autorepair in order to repair the network.
        /// </summary>
        public ServiceResult EnableAutoRepair(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // The lookup is per session, so two OPC UA sessions reach two separate Api clients, or
            // none if one never called Create.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }

            // The Boolean is forwarded as it arrives; nothing here reads the current setting
            // first, so sending the same value twice makes two Api calls.
            var state = opcApi.EnableAutoRepair((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the autoconfig in order to configure the KFS with a given configuration.
        /// </summary>
        public ServiceResult EnableAutoConfig(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // A missing client returns BadNoDataAvailable before argument 0 is even read, so a
            // wrongly typed flag only throws once a client exists.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }

            // Example: a client sending true leads to EnableAutoConfig(true), and whatever status
            // the Api returns is written as an int to output 0.
            var state = opcApi.EnableAutoConfig((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Configure the synchronisation 
        /// </summary>
        public ServiceResult ConfigureDc(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            // Checked before the four arguments are read, so an unauthorised call with malformed
            // arguments still gets BadUserAccessDenied rather than a cast error.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Four positional arguments are unboxed in order: Booleans at indexes 0, 1 and 2, then
            // an Int32 at index 3. A client must send exactly these types in this order. A swap
            // either throws InvalidCastException or gives a flag to the wrong parameter when two
            // Booleans change places.
            var state = opcApi.ConfigureDc((System.Boolean)inputArguments[0], (System.Boolean)inputArguments[1], (System.Boolean)inputArguments[2], (System.Int32)inputArguments[3]);
            // A single status code comes back for the whole call, covering all four arguments
            // together.
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the use of two Kfs in double redundancy
        /// </summary>
        public ServiceResult EnableRedundancy(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Same session lookup as the other handlers: without a client, redundancy is neither
            // enabled nor disabled.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The flag goes straight to EnableRedundancy, and the Api's answer is the only result;
            // this handler keeps no record of its own.
            var state = opcApi.EnableRedundancy((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the hotconnect which avoid an unvisible device in the device tree
        /// </summary>
        public ServiceResult EnableHotConnect(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Both checks must pass before EnableHotConnect runs; either failure leaves output 0
            // unset.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // True enables and false disables through the same Api call, and the status lands in
            // output 0 as an integer.
            var state = opcApi.EnableHotConnect((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Get the status of a global kingstar feature and its value.
        /// </summary>
        public ServiceResult GetFeatureStatus(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Although this handler only reads, it still needs API access and a session client,
            // like the setters.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The feature arrives as a boxed Int32, is unboxed, and is then cast to KsFeature with
            // no range check. Example: 99 is passed on as (KsFeature)99 even if no member has that
            // value, and the Api decides what happens.
            var state = opcApi.GetFeatureStatus((Base.KsFeature)(int)inputArguments[0]);
            // The reply carries two parts; ErrorId becomes the integer status in output 0.
            outputArguments[0] = (int)state.ErrorId;
            // Value is stored as returned, without conversion, so the OPC UA type of output 1 is
            // whatever type Value has.
            outputArguments[1] = state.Value;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Set the status of a global kingstar feature with its value.
        /// </summary>
        public ServiceResult SetFeatureStatus(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // The setter mirrors GetFeatureStatus: same gate, same session client.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Argument 0 is the feature as an Int32 and argument 1 the value as a Double. Example:
            // (5, 2.0) becomes SetFeatureStatus((KsFeature)5, 2.0). Sending 2 as an Int32 for the
            // value throws InvalidCastException, because unboxing does not widen.
            var state = opcApi.SetFeatureStatus((Base.KsFeature)(int)inputArguments[0], (System.Double)inputArguments[1]);
            // Only a status comes back; to confirm the stored value, a client calls
            // GetFeatureStatus afterwards.
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Set if the shutdown should be handled automaticaly by kingstar or not...
        /// </summary>
        public ServiceResult EnableShutdownHandler(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // No client for the session means the shutdown setting is left unchanged.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The Boolean is forwarded unchanged to EnableShutdownHandler, with its integer status
            // placed in output 0.
            var state = opcApi.EnableShutdownHandler((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Set the control/ access level per axis
        /// </summary>
        public ServiceResult SetAxisAccessMode(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // A session client is needed before any axis access mode can be set.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The mode arrives as an Int32 and is cast to KsAccessMode without checking that the
            // value names a member, so out-of-range numbers reach the Api unchanged.
            var state = opcApi.SetAxisAccessMode((Base.KsAccessMode)(int)inputArguments[0]);
            // The cast gives the integer form of the Api status, not of the mode that was
            // requested.
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the axis input simulation
        /// </summary>
        public ServiceResult EnableAxisInput(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Axis input simulation settings also pass through the session's Api client, so Create
            // is required first.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // True turns axis input simulation on and false turns it off, both through one Api
            // call.
            var state = opcApi.EnableAxisInput((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the axis output simulation
        /// </summary>
        public ServiceResult EnableAxisOutput(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Fails with BadNoDataAvailable before the flag is read when no client exists.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Same shape as the axis input handler, but forwarded to EnableAxisOutput.
            var state = opcApi.EnableAxisOutput((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Set the encoder mode to Auxiliary , default Main
        /// </summary>
        public ServiceResult EnableSecondEncoder(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // The encoder choice is made through the session's Api client like every other setting
            // in this class.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The flag is passed as given to EnableSecondEncoder; only its integer status is
            // returned.
            var state = opcApi.EnableSecondEncoder((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable Avtual velocity  which give the actual velocity of the drive. 
        /// This need the encoder to be in resolution per second.
        /// </summary>
        public ServiceResult EnableActualVelocity(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            // Same lookup as the other handlers; the blank line above does not separate any extra
            // step.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The Boolean is unboxed and forwarded to EnableActualVelocity; this handler does not
            // check any encoder setting itself.
            var state = opcApi.EnableActualVelocity((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the Actual torque return The actual torque given by the drive.
        /// </summary>
        public ServiceResult EnableActualTorque(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Without a client there is nothing to forward the torque flag to.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Forwards the flag to EnableActualTorque and keeps its status.
            var state = opcApi.EnableActualTorque((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            
            // Returned regardless of the status written above; the client reads output 0 for the
            // Api outcome.
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the Actua t current return The actual current given by the drive
        /// </summary>
        public ServiceResult EnableActualCurrent(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // Checked before argument 0 is touched, as in every handler here.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // True or false goes unchanged to EnableActualCurrent; output 0 receives the integer
            // status.
            var state = opcApi.EnableActualCurrent((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the torque offset
        /// </summary>
        public ServiceResult EnableTorqueOffset(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Example: false leads to EnableTorqueOffset(false), and the Api status is stored as
            // an int in output 0.
            var state = opcApi.EnableTorqueOffset((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable Cyclic Synchronous mode where only velocity, curent or torque are send cyclically
        /// </summary>
        public ServiceResult EnableSynchronizedControlMode(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // The session's client must exist before the control mode can be switched.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The flag is forwarded unchanged; the handler does not record which mode is active.
            var state = opcApi.EnableSynchronizedControlMode((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the touch probe for getting a very fast event.
        /// </summary>
        public ServiceResult EnableTouchProbe(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // No client means BadNoDataAvailable and no Api call, so the touch probe setting stays
            // as it was.
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // The Boolean goes to EnableTouchProbe, and its status is returned in output 0.
            var state = opcApi.EnableTouchProbe((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the profile postion given to a drive. This mean that the profile velocity is given to the driver.
        /// </summary>
        public ServiceResult EnableProfilePosition(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Forwards the flag to EnableProfilePosition; a non-Boolean argument throws
            // InvalidCastException before the Api is reached.
            var state = opcApi.EnableProfilePosition((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the following error which is created between the command position and the feedback position.
        /// </summary>
        public ServiceResult EnableFollowingError(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // True or false goes to EnableFollowingError unchanged, with the integer status in
            // output 0.
            var state = opcApi.EnableFollowingError((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable max torque command given to the drive.
        /// </summary>
        public ServiceResult EnableMaxTorque(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Forwards the flag to EnableMaxTorque; the status code is the only result.
            var state = opcApi.EnableMaxTorque((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Enable the max current given to the drive
        /// </summary>
        public ServiceResult EnableMaxCurrent(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Forwards the flag to EnableMaxCurrent; the status code is the only result.
            var state = opcApi.EnableMaxCurrent((System.Boolean)inputArguments[0]);
            outputArguments[0] = (int)state;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Return the number of configured modules.
        /// </summary>
        public ServiceResult GetConfiguredModuleCount(
                    ISystemContext context,
                    MethodState method,
                    IList<object> inputArguments,
                    IList<object> outputArguments)
        {
            // Even this read-only count is refused without API access.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            Api opcApi = GetClientBySession(context.SessionId, false);
            if (opcApi == null)
            {
                return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));
            }
            // Takes no inputs; inputArguments is not read, so any arguments a client sends are
            // ignored here.
            var state = opcApi.GetConfiguredModuleCount();
            // ErrorId comes first in output 0 as an integer, so a client can check it before
            // trusting the count.
            outputArguments[0] = (int)state.ErrorId;
            // Value is stored as returned, so output 1 has the type the Api uses for the count.
            outputArguments[1] =  state.Value;
            return ServiceResult.Good;
        }

    }
}
