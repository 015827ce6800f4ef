using System;
using System.Text;
using System.Collections.Generic;

using Opc.Ua;
using Opc.Ua.Server;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    /// <summary>
    /// Class with method handling for Motion (axis/group)
    /// </summary>
    class MotionWrapper
    {
        /// <summary>
        /// List of Motion clients that will be used by sessions
        /// </summary>
        List<KeyValuePair<NodeId, Motion>> Clients;

        /// <summary>
        /// Guards creation of and access to the client list across server threads
        /// </summary>
        private readonly object ClientsLock = new object();

        /// <summary>
        /// Instance of FieldbusWrapper
        /// </summary>
        FieldbusWrapper Fieldbus;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="fieldbus">FieldbusWrapper instance</param>
        public MotionWrapper(FieldbusWrapper fieldbus)
        {
            // The fieldbus wrapper is kept so each session's Motion can share the controller
            // client that the fieldbus wrapper already holds for that session.
            Fieldbus = fieldbus;
        }

        /// <summary>
        /// Returns/Creates a motion instance for the specified session
        /// </summary>
        /// <param name="sessionId">OPC-UA SessionID</param>
        /// <returns>Motion instance</returns>
        private Motion GetClientBySession(NodeId sessionId)
        {
            lock (ClientsLock)
            {
                // create client list if needed
                if (Clients == null)
                {
                    // The list is created on first use, so RemoveSession has to cope with it still
                    // being null.
                    Clients = new List<KeyValuePair<NodeId, Motion>>();
                }

                // find client for session
                KeyValuePair<NodeId, Motion> pClient;
                // Find returns a default pair with a null Key when nothing matches, so the key
                // comparison below is the "not found" test.
                pClient = Clients.Find(x => x.Key == sessionId);

                // create client for this session
                if (pClient.Key != sessionId)
                {
                    // The Motion reuses the fieldbus client for the same session, so both wrappers act
                    // on one controller connection per session.
                    pClient = new KeyValuePair<NodeId, Motion>(sessionId, new Motion(Fieldbus.GetClientBySession(sessionId, false))); // Motion will have same client reference as Fieldbus (pClientHandle)
                    Clients.Add(pClient);
                }

                // At most one entry exists per session, because a new entry is only added when the
                // lookup fails.
                return pClient.Value;
            }
        }

        /// <summary>
        /// Checks that a packed argument holds at least the given number of entries of the given size
        /// </summary>
        /// <param name="entries">packed argument (byte array per entry)</param>
        /// <param name="count">number of entries announced by the caller</param>
        /// <param name="entrySize">minimum size of each entry in bytes</param>
        /// <returns>true if the entries can be read</returns>
        private static bool HasEntries(object entries, int count, int entrySize)
        {
            if (count < 0)
            {
                return false;
            }
            if (count == 0)
            {
                return true;
            }
            // Any argument that is not an array of byte arrays fails here, which keeps the later
            // casts and BitConverter reads in bounds.
            byte[][] values = entries as byte[][];
            if (values == null || values.Length < count)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                // Each entry must cover the highest offset read plus the width of that field, or
                // BitConverter would throw while decoding it.
                if (values[i] == null || values[i].Length < entrySize)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes a Motion for the specified session
        /// </summary>
        /// <param name="sessionId">OPC-UA SessionID</param>
        public void RemoveSession(NodeId sessionId)
        {
            // check input session
            if (sessionId == null)
            {
                return;
            }

            // remove session
            lock (ClientsLock)
            {
                try
                {
                    // check if client list was created
                    if (Clients == null)
                    {
                        return;
                    }
                    // check if client list is not empty
                    if (Clients.Count == 0)
                    {
                        return;
                    }
                    // removes the client
                    KeyValuePair<NodeId, Motion> pClient;
                    // Only the list entry is dropped. The Motion is not disposed here, and the
                    // fieldbus client it shares stays with the fieldbus wrapper.
                    pClient = Clients.Find(x => x.Key == sessionId);
                    if (pClient.Key == sessionId)
                    {
                        Clients.Remove(pClient);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the available control modes for an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=available control modes</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisAvailableControlModes(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            // Every handler starts with this access check before it touches the controller, so
            // refused users never get a client created for their session.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            // The first call from a session creates that session's Motion.
            pClient = GetClientBySession(context.SessionId);
            // get control modes
            KsReturn<McControlMode[]> returnValue = pClient.GetAxisAvailableControlModes((int)inputArguments[0]);
            // A controller error is reported in output [0] while the service result stays Good, so
            // clients must check the error id and not the OPC UA status. The same holds for every
            // handler below.
            outputArguments[0] = (int)returnValue.ErrorId;
            // The enum values are sent as plain ints, because OPC UA method arguments cannot carry
            // the controller's enum type.
            int[] availableControlModes = new int[returnValue.Value.Length];
            for (int i = 0; i < returnValue.Value.Length; i++)
            {
                availableControlModes[i] = (int)returnValue.Value[i];
            }
            outputArguments[1] = availableControlModes;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the control mode for an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=control mode</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisControlMode(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set control mode
            KsCommandStatus returnValue = pClient.SetAxisControlMode((int)inputArguments[0], (McControlMode)((int)inputArguments[1]));
            // Command-style results are written by the fieldbus wrapper starting at output index
            // 0, and the output layout follows that writer.
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0); 
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets a virtual axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=powerStatusModule [2]=powerStatusOffset [3]=powerStatusInv [4]=alarmModule [5]=alarmOffset [6]=alarmInv [7]=powerControlModule [8]=powerControlOffset [9]=powerControlInv [10]=resetModule [11]=resetOffset [12]=resetInv [13]=encoderModule [14]=encoderOffset [15]=encoderLength [16]=targetPositionModule [17]=targetPositionOffset [18]=targetPositionLength [19]=targetVelocityModule [20]=targetVelocityOffset [21]=targetVelocityLength [22]=targetTorqueModule [23]=targetTorqueOffset [24]=targetTorqueLength</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetVirtualAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set virtual axis
            McVirtualAxis virtualAxis = new McVirtualAxis();

            // Inputs [1]..[24] fill the virtual axis description. Each group of module, offset and
            // invert (or length) describes where one signal lives. Input [0] is only used to pick
            // the axis.
            virtualAxis.PowerStatusModule = (int)inputArguments[1];
            virtualAxis.PowerStatusOffset = (int)inputArguments[2];
            virtualAxis.PowerStatusInvert = (bool)inputArguments[3];
            virtualAxis.AlarmModule = (int)inputArguments[4];
            virtualAxis.AlarmOffset = (int)inputArguments[5];
            virtualAxis.AlarmInvert = (bool)inputArguments[6];
            virtualAxis.PowerControlModule = (int)inputArguments[7];
            virtualAxis.PowerControlOffset = (int)inputArguments[8];
            virtualAxis.PowerControlInvert = (bool)inputArguments[9];
            virtualAxis.ResetModule = (int)inputArguments[10];
            virtualAxis.ResetOffset = (int)inputArguments[11];
            virtualAxis.ResetInvert = (bool)inputArguments[12];
            virtualAxis.EncoderModule = (int)inputArguments[13];
            virtualAxis.EncoderOffset = (int)inputArguments[14];
            virtualAxis.EncoderLength = (int)inputArguments[15];
            virtualAxis.TargetPositionModule = (int)inputArguments[16];
            virtualAxis.TargetPositionOffset = (int)inputArguments[17];
            virtualAxis.TargetPositionLength = (int)inputArguments[18];
            virtualAxis.TargetVelocityModule = (int)inputArguments[19];
            virtualAxis.TargetVelocityOffset = (int)inputArguments[20];
            virtualAxis.TargetVelocityLength = (int)inputArguments[21];
            virtualAxis.TargetTorqueModule = (int)inputArguments[22];
            virtualAxis.TargetTorqueOffset = (int)inputArguments[23];
            virtualAxis.TargetTorqueLength = (int)inputArguments[24];

            KsError returnValue = pClient.SetVirtualAxis((int)inputArguments[0], virtualAxis);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis interpolation
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=interpolation</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisInterpolation(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set interpolation
            KsCommandStatus returnValue = pClient.SetAxisInterpolation((int)inputArguments[0], (double)inputArguments[1]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0); 
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis counts per unit
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=cnt [2]=unt [3]=round</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisCountsPerUnit(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set counts per unit
            KsError returnValue = pClient.SetAxisCountsPerUnit((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (bool)inputArguments[3]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis second encoder counts per unit
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=cnt [2]=unt [3]=round</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisSecondEncoderCountsPerUnit(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set counts per unit
            KsError returnValue = pClient.SetAxisSecondEncoderCountsPerUnit((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (bool)inputArguments[3]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis torque polarity
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=polarity</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisTorquePolarity(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set polarity
            KsError returnValue = pClient.SetAxisTorquePolarity((int)inputArguments[0], (McPolarity)((int)inputArguments[1]));
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis direction
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=polarity</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisDirection(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set polarity
            KsError returnValue = pClient.SetAxisDirection((int)inputArguments[0], (McPolarity)((int)inputArguments[1]));
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis encoder
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=encoder</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisEncoder(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set encoder
            KsError returnValue = pClient.SetAxisEncoder((int)inputArguments[0], (McEncoder)((int)inputArguments[1]));
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Enables the axis unit conversion
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=conversion</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult EnableAxisUnitConversion(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // enable axis unit conversion
            KsError returnValue = pClient.EnableAxisUnitConversion((int)inputArguments[0], (bool)inputArguments[1]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis home switch
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=use [2]=module [3]=offset [4]=invert</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisHomeSwitch(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set home
            KsError returnValue = pClient.SetAxisHomeSwitch((int)inputArguments[0], (bool)inputArguments[1], (int)inputArguments[2], (int)inputArguments[3], (bool)inputArguments[4]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis positive limit switch
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=use [2]=module [3]=offset [4]=invert [5]=use</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisPositiveLimitSwitch(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set positive limit switch
            KsError returnValue = pClient.SetAxisPositiveLimitSwitch((int)inputArguments[0], (bool)inputArguments[1], (int)inputArguments[2], (int)inputArguments[3], (bool)inputArguments[4], (bool)inputArguments[5]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis negative limit switch
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=use [2]=module [3]=offset [4]=invert [5]=use</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisNegativeLimitSwitch(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set negative limit switch
            KsError returnValue = pClient.SetAxisNegativeLimitSwitch((int)inputArguments[0], (bool)inputArguments[1], (int)inputArguments[2], (int)inputArguments[3], (bool)inputArguments[4], (bool)inputArguments[5]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis motion profile
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=profileType [2]=minimumFollowingError [3]=maximumFollowingError [4]=maximumVelocity [5]=acceleration [6]=deceleration [7]=jerk [8]=jolt</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisMotionProfile(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set profile
            McProfileSettings mcProfile;
            mcProfile = new McProfileSettings();
            // The profile type arrives as an int and is cast to the enum without a range check, so
            // the controller decides whether the value is valid. The same applies to every enum
            // cast in this class.
            mcProfile.ProfileType = (McProfileType)((int)inputArguments[1]);
            mcProfile.MinimumFollowingError = (double)inputArguments[2];
            mcProfile.MaximumFollowingError = (double)inputArguments[3];
            mcProfile.MaximumVelocity = (double)inputArguments[4];
            mcProfile.Acceleration= (double)inputArguments[5];
            mcProfile.Deceleration = (double)inputArguments[6];
            mcProfile.Jerk = (double)inputArguments[7];
            mcProfile.Jolt = (double)inputArguments[8];
            KsError returnValue = pClient.SetAxisMotionProfile((int)inputArguments[0], mcProfile);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis motion profile override
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=velocity[2]=acceleration[3]=deceleration</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisMotionProfileOverride(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set override
            KsError returnValue = pClient.SetAxisMotionProfileOverride((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis velocity PID
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=kp [2]=ki [3]=kilimit [4]=kd [5]=kv [6]=kaa [7]=kad [8]=kj [9]=rgdelay [10]=rgfactor [11]=kistop [12]=kdsec [13]=mino [14]=maxo</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisVelocityPid(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);

            // set pid
            McPidSettings mcPid = new McPidSettings();
            // Velocity and torque PID share this exact input layout: [1]..[10] and [13]..[14] are
            // doubles, and [11]..[12] are bools.
            mcPid.KP = (double)inputArguments[1];
            mcPid.KI = (double)inputArguments[2];
            mcPid.KILimitPercent = (double)inputArguments[3];
            mcPid.KD = (double)inputArguments[4];
            mcPid.KV = (double)inputArguments[5];
            mcPid.KAA = (double)inputArguments[6];
            mcPid.KAD = (double)inputArguments[7];
            mcPid.KJ = (double)inputArguments[8];
            mcPid.ReducedGainsDelay = (double)inputArguments[9];
            mcPid.RgFactor = (double)inputArguments[10];
            mcPid.KIStoppedOnly = (bool)inputArguments[11];
            mcPid.KDUseSecondEncoder = (bool)inputArguments[12];
            mcPid.MinimumOutput = (double)inputArguments[13];
            mcPid.MaximumOutput = (double)inputArguments[14];

            KsError returnValue = pClient.SetAxisVelocityPid((int)inputArguments[0], mcPid);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis torque PID
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=kp [2]=ki [3]=kilimit [4]=kd [5]=kv [6]=kaa [7]=kad [8]=kj [9]=rgdelay [10]=rgfactor [11]=kistop [12]=kdsec [13]=mino [14]=maxo</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisTorquePid(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);

            // set pid
            McPidSettings mcPid = new McPidSettings();
            mcPid.KP = (double)inputArguments[1];
            mcPid.KI = (double)inputArguments[2];
            mcPid.KILimitPercent = (double)inputArguments[3];
            mcPid.KD = (double)inputArguments[4];
            mcPid.KV = (double)inputArguments[5];
            mcPid.KAA = (double)inputArguments[6];
            mcPid.KAD = (double)inputArguments[7];
            mcPid.KJ = (double)inputArguments[8];
            mcPid.ReducedGainsDelay = (double)inputArguments[9];
            mcPid.RgFactor = (double)inputArguments[10];
            mcPid.KIStoppedOnly = (bool)inputArguments[11];
            mcPid.KDUseSecondEncoder = (bool)inputArguments[12];
            mcPid.MinimumOutput = (double)inputArguments[13];
            mcPid.MaximumOutput = (double)inputArguments[14];

            KsError returnValue = pClient.SetAxisTorquePid((int)inputArguments[0], mcPid);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets an axis offset
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=offset [2]=syncBufferedOut [3]=executionMode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisPositionOffset(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // offset axis
            KsCommandStatus returnValue = pClient.SetAxisPositionOffset((int)inputArguments[0], (double)inputArguments[1], (bool)inputArguments[2], (McExecutionMode)((int)inputArguments[3]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets an axis parameter
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=parameter</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=value </param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisParameter(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get parameter
            KsReturn<double> value = pClient.GetAxisParameter((int)inputArguments[0], (McAxisParameter)((int)inputArguments[1]));
            outputArguments[0] = (int)value.ErrorId;
            outputArguments[1] = value.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets an axis parameter
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=parameter [2]=value [3]=execution mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisParameter(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set parameter
            KsCommandStatus returnValue = pClient.SetAxisParameter((int)inputArguments[0], (McAxisParameter)((int)inputArguments[1]), (double)inputArguments[2], (McExecutionMode)((int)inputArguments[3]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the axis position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=mode</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=position</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisPosition(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get position
            KsReturn<double> returnValue = pClient.GetAxisPosition((int)inputArguments[0], (McSource)((int)inputArguments[1]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets an axis command position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=position</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisPosition(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set position
            KsError returnValue = pClient.SetAxisPosition((int)inputArguments[0], (double)inputArguments[1]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }
       
        /// <summary>
        /// Gets the axis velocity
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=mode</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=velocity</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisVelocity(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get velocity
            KsReturn<double> returnValue = pClient.GetAxisVelocity((int)inputArguments[0], (McSource)((int)inputArguments[1]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets an axis command velocity
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=velocity</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisVelocity(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set velocity
            KsError returnValue = pClient.SetAxisVelocity((int)inputArguments[0], (double)inputArguments[1]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Gets the axis torque
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=mode</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=torque</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisTorque(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get torque
            KsReturn<double> returnValue = pClient.GetAxisTorque((int)inputArguments[0], (McSource)((int)inputArguments[1]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis command torque
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=torque</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisTorque(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set torque
            KsError returnValue = pClient.SetAxisTorque((int)inputArguments[0], (double)inputArguments[1]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the axis torque offset
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=torque offset</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisTorqueOffset(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get torque offset
            KsReturn<double> returnValue = pClient.GetAxisTorqueOffset((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis torque offset
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=torque offset</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisTorqueOffset(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set torque offset
            KsError returnValue = pClient.SetAxisTorqueOffset((int)inputArguments[0], (double)inputArguments[1]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Gets an axis following error
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=mode</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=following Error</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisFollowingError(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get following error
            KsReturn<double> returnValue = pClient.GetAxisFollowingError((int)inputArguments[0], (McSource)((int)inputArguments[1]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets an axis digital input
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=index</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=Active</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisDigitalInput(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get digital input
            KsReturn<bool> returnValue = pClient.GetAxisDigitalInput((int)inputArguments[0], (int)inputArguments[1]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets an axis digital output
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=index</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=Active</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisDigitalOutput(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get digital output
            KsReturn<bool> returnValue = pClient.GetAxisDigitalOutput((int)inputArguments[0], (int)inputArguments[1]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets an axis digital output
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=index [2]=value [3]=execution mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisDigitalOutput(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set digital output
            KsCommandStatus returnValue = pClient.SetAxisDigitalOutput((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2], (McExecutionMode)((int)inputArguments[3]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the axis state
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]='state enum'</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisState(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get state
            KsReturn<AxisState> returnValue = pClient.GetAxisState((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = (int)returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the axis status
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axes</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]='byte array of status'</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxesStatus(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get statuses
            KsReturn<AxisStatus[]> returnValue = pClient.GetAxesStatus((int[])inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            // On a failed read only output [0] is set, and output [1] is left unassigned.
            if (returnValue.ErrorId != KsError.errNoError)
            {
                return ServiceResult.Good;
            }
            // Each axis status is packed into a fixed 114-byte block in BitConverter's native byte
            // order, little-endian on .NET Framework hosts. Clients decode it by these offsets.
            outputArguments[1] = new byte[returnValue.Value.Length][];                     
            for (int i = 0; i < returnValue.Value.Length; i++)
            {
                ((byte[][])outputArguments[1])[i] = new byte[114];

                // Bytes 0-11 hold three ints: state, motion and direction.
                BitConverter.GetBytes((int)returnValue.Value[i].State).CopyTo(((byte[][])outputArguments[1])[i], 0);
                BitConverter.GetBytes((int)returnValue.Value[i].Motion).CopyTo(((byte[][])outputArguments[1])[i], 4);
                BitConverter.GetBytes((int)returnValue.Value[i].Direction).CopyTo(((byte[][])outputArguments[1])[i], 8);
                ((byte[][])outputArguments[1])[i][12] = (byte)(returnValue.Value[i].HomeAbsSwitch ? 1 : 0);
                ((byte[][])outputArguments[1])[i][13] = (byte)(returnValue.Value[i].LimitSwitchPositive ? 1 : 0);
                ((byte[][])outputArguments[1])[i][14] = (byte)(returnValue.Value[i].LimitSwitchNegative ? 1 : 0);
                ((byte[][])outputArguments[1])[i][15] = (byte)(returnValue.Value[i].Simulation ? 1 : 0);
                ((byte[][])outputArguments[1])[i][16] = (byte)(returnValue.Value[i].CommunicationReady ? 1 : 0);
                ((byte[][])outputArguments[1])[i][17] = (byte)(returnValue.Value[i].ReadyForPowerOn ? 1 : 0);
                ((byte[][])outputArguments[1])[i][18] = (byte)(returnValue.Value[i].PowerOn ? 1 : 0);
                ((byte[][])outputArguments[1])[i][19] = (byte)(returnValue.Value[i].IsHomed ? 1 : 0);
                ((byte[][])outputArguments[1])[i][20] = (byte)(returnValue.Value[i].Warning ? 1 : 0);
                ((byte[][])outputArguments[1])[i][21] = (byte)(returnValue.Value[i].PowerOnPositive ? 1 : 0);
                ((byte[][])outputArguments[1])[i][22] = (byte)(returnValue.Value[i].PowerOnNegative ? 1 : 0);

                // Motion error fills bytes 24-25, because the next field starts at 26.
                BitConverter.GetBytes(returnValue.Value[i].MotionError).CopyTo(((byte[][])outputArguments[1])[i], 24);
                // Bytes 26-105 hold ten 8-byte values in the order listed, for example following
                // error at 90-97 and actual current at 98-105.
                BitConverter.GetBytes(returnValue.Value[i].PositionActualValue).CopyTo(((byte[][])outputArguments[1])[i], 26);
                BitConverter.GetBytes(returnValue.Value[i].PositionSecondValue).CopyTo(((byte[][])outputArguments[1])[i], 34);
                BitConverter.GetBytes(returnValue.Value[i].PositionSetValue).CopyTo(((byte[][])outputArguments[1])[i], 42);
                BitConverter.GetBytes(returnValue.Value[i].PositionCommandValue).CopyTo(((byte[][])outputArguments[1])[i], 50);
                BitConverter.GetBytes(returnValue.Value[i].VelocityActualValue).CopyTo(((byte[][])outputArguments[1])[i], 58);
                BitConverter.GetBytes(returnValue.Value[i].VelocitySetValue).CopyTo(((byte[][])outputArguments[1])[i], 66);
                BitConverter.GetBytes(returnValue.Value[i].TorqueActualValue).CopyTo(((byte[][])outputArguments[1])[i], 74);
                BitConverter.GetBytes(returnValue.Value[i].TorqueSetValue).CopyTo(((byte[][])outputArguments[1])[i], 82);
                BitConverter.GetBytes(returnValue.Value[i].FollowingError).CopyTo(((byte[][])outputArguments[1])[i], 90);
                BitConverter.GetBytes(returnValue.Value[i].ActualCurrent).CopyTo(((byte[][])outputArguments[1])[i], 98);
                // Digital inputs take bytes 106-109 and digital outputs take 110-113, which ends
                // the block at 114.
                BitConverter.GetBytes(returnValue.Value[i].DigitalInputs).CopyTo(((byte[][])outputArguments[1])[i], 106);
                BitConverter.GetBytes(returnValue.Value[i].DigitalOutputs).CopyTo(((byte[][])outputArguments[1])[i], 110);
            }  
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the axis motion state
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axes</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]='state enum [2]='direction enum''</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisMotionState(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get motion state
            KsReturn<McStateDirection> returnValue = pClient.GetAxisMotionState((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            // State and direction come from one read and go out as separate int outputs.
            outputArguments[1] = (int)returnValue.Value.State;
            outputArguments[2] = (int)returnValue.Value.Direction;
            return ServiceResult.Good;
        }      

        /// <summary>
        /// Gets the axis info
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=home [2]=positiveLimit [3]=negativeLimit [4]=simulation [5]=communicationReady [6]=readyForPowerOn [7]=powerOn [8]=isHomed [9]=warning</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisInfo(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get info
            KsReturn<McAxisInfo> returnValue = pClient.GetAxisInfo((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            // Outputs [1]..[9] are read from Value whether or not the call succeeded, so they only
            // mean something when output [0] reports success. The same holds for the other getters
            // that return a struct.
            outputArguments[1] = returnValue.Value.HomeAbsSwitch;
            outputArguments[2] = returnValue.Value.LimitSwitchPos;
            outputArguments[3] = returnValue.Value.LimitSwitchNeg;
            outputArguments[4] = returnValue.Value.Simulation;
            outputArguments[5] = returnValue.Value.CommunicationReady;
            outputArguments[6] = returnValue.Value.ReadyForPowerOn;
            outputArguments[7] = returnValue.Value.PowerOn;
            outputArguments[8] = returnValue.Value.IsHomed;
            outputArguments[9] = returnValue.Value.AxisWarning;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets an axis error
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=error code</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisError(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get axis error
            KsReturn<ushort> returnValue = pClient.GetAxisError((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }
        /// <summary>
        /// Resets an axis (sync method)
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult ResetAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // reset
            KsCommandStatus returnValue = pClient.ResetAxis((int)inputArguments[0]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Powers an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=enable [2]=shutDown [3]=powerCoupled</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult PowerAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // power
            KsCommandStatus returnValue = pClient.PowerAxis((int)inputArguments[0], (bool)inputArguments[1], (bool)inputArguments[2], (bool)inputArguments[3]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis touch probe function and wait for the touch
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=waitMode [2]=offset [3]=timeout [4]=touchProbeId [5]=Software [6]=Edge [7]=IndexPulse [8]=AxisSwitch [9]=Index [10]=Offset</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus [11]=value </param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisTouchProbe(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // probe input
            McProbeTrigger probeTrigger = new McProbeTrigger();
            probeTrigger.TouchProbeId = (int)inputArguments[4];
            probeTrigger.Software = (bool)inputArguments[5];
            probeTrigger.Edge = (bool)inputArguments[6];
            probeTrigger.IndexPulse = (bool)inputArguments[7];
            probeTrigger.AxisSwitch = (bool)inputArguments[8];
            probeTrigger.Index = (int)inputArguments[9];
            probeTrigger.Offset = (int)inputArguments[10];

            // set probe
            KsCommandStatus<double> returnValue = pClient.SetAxisTouchProbe((int)inputArguments[0], probeTrigger, (bool)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            // The touch probe value goes to output [11], past the slots used by the command
            // status.
            outputArguments[11] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis cam switch
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=size [2]=value array [3]=output size [4]=offset array [5]=track array [6]=cyclic [7]=source</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus </param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisCamSwitch(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }

            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);

            // arguments
            if (!HasEntries(inputArguments[2], (int)inputArguments[1], 36) ||
                !HasEntries(inputArguments[4], (int)inputArguments[3], 10) ||
                !HasEntries(inputArguments[5], (int)inputArguments[3], 24))
            {
                // Malformed packed arrays are refused before any allocation or decode, and the
                // controller is never called.
                return new ServiceResult(StatusCodes.BadInvalidArgument);
            }
            // The arrays are sized from the announced counts [1] and [3], which HasEntries has
            // just checked against the packed data.
            McCamSwitch[] mcValues = new McCamSwitch[(int)inputArguments[1]];
            for (int i = 0; i < (int)inputArguments[1]; i++)
            {
                mcValues[i] = new McCamSwitch();
                mcValues[i].TrackNumber = BitConverter.ToInt32(((byte[][])inputArguments[2])[i], 0);
                mcValues[i].FirstOnPosition = BitConverter.ToDouble(((byte[][])inputArguments[2])[i], 4);
                mcValues[i].LastOnPosition = BitConverter.ToDouble(((byte[][])inputArguments[2])[i], 12);
                mcValues[i].AxisDirection = BitConverter.ToInt32(((byte[][])inputArguments[2])[i], 20);
                mcValues[i].CamSwitchMode = BitConverter.ToInt32(((byte[][])inputArguments[2])[i], 24);
                mcValues[i].Duration = BitConverter.ToDouble(((byte[][])inputArguments[2])[i], 28);
            }
            McOutput[] mcOutput = new McOutput[(int)inputArguments[3]];
            McTrack[] mcTrack = new McTrack[(int)inputArguments[3]];
            for (int i = 0; i < (int)inputArguments[3]; i++)
            {
                mcOutput[i] = new McOutput();
                // Output entry layout here: byte 0 is 1 for an axis output, byte 1 is skipped,
                // index int sits at 2 and offset int at 6.
                mcOutput[i].Axis = ((byte[][])inputArguments[4])[i][0] == 1;
                mcOutput[i].Index = BitConverter.ToInt32(((byte[][])inputArguments[4])[i], 2);
                mcOutput[i].Offset = BitConverter.ToInt32(((byte[][])inputArguments[4])[i], 6);

                mcTrack[i] = new McTrack();
                // Track entry layout: on-compensation, off-compensation and hysteresis as doubles
                // at 0, 8 and 16.
                mcTrack[i].OnCompensation = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 0);
                mcTrack[i].OffCompensation = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 8);
                mcTrack[i].Hysteresis = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 16);
            }

            // call
            KsCommandStatus returnValue = pClient.SetAxisCamSwitch((int)inputArguments[0], mcValues, mcOutput, mcTrack, (uint)inputArguments[6], (McSource)((int)inputArguments[7]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the axis repeated cam switch function
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=cam output [2]=offset [3]=distance [4]=cam switch [5]=track [6]=cycleLengthType [7]=cycleSourceAxis [8]=cycleLength [9]=setPointLengthType [10]=setPointLength [11]=source</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisCyclicSwitch(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // arguments
            McOutput mcOutput = new McOutput();
            // Inputs [1]..[3] describe the output. The cam switch value is read from [5]..[10],
            // and [4] goes to the call as its own double.
            mcOutput.Axis = (bool)inputArguments[1];
            mcOutput.Index = (int)inputArguments[2];
            mcOutput.Offset = (int)inputArguments[3];
            McCamSwitch mcValue = new McCamSwitch();
            mcValue.TrackNumber = (int)inputArguments[5];
            mcValue.FirstOnPosition = (double)inputArguments[6];
            mcValue.LastOnPosition = (double)inputArguments[7];
            mcValue.AxisDirection = (int)inputArguments[8];
            mcValue.CamSwitchMode = (int)inputArguments[9];
            mcValue.Duration = (double)inputArguments[10];

            // call
            KsCommandStatus returnValue = pClient.SetAxisCyclicSwitch((int)inputArguments[0], mcOutput, (double)inputArguments[4], mcValue, (McLengthType)((int)inputArguments[11]), (double)inputArguments[12], (McLengthType)((int)inputArguments[13]), (double)inputArguments[14], (McSource)((int)inputArguments[15]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Releases the axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult ReleaseAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // call
            KsError errorId = pClient.ReleaseAxis((int)inputArguments[0]);
            outputArguments[0] = (int)errorId;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Updates axis commands
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=pos[1]=vel[2]=acc[3]=dec[4]=tor[5]=used[6]=used[7]=used[8]=Axis[9]=evMove[10]=evVel[11]=evTor[12]=evDirSet[13]=evDirRevert[14]=evError[15]=index[16]=ksError</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult UpdateCommand(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // input
            KsCommandStatus pCommand = new KsCommandStatus((ulong)inputArguments[6], (int)inputArguments[7], (int)inputArguments[8], (bool)inputArguments[9], (bool)inputArguments[10], (bool)inputArguments[11], (bool)inputArguments[12], (bool)inputArguments[13], (bool)inputArguments[14], (bool)inputArguments[15], (KsError)((int)inputArguments[16]));
            // call
            KsCommandStatus returnValue = pClient.UpdateCommand((double)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], pCommand);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Homes an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=travel distance [2]=velocity [3]=acceleration [4]=deceleration [5]=torque/current value [6]=signal length [7]=direction [8]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult HomeAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // home
            KsCommandStatus returnValue = pClient.HomeAxis((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (double)inputArguments[6], (McDirection)((int)inputArguments[7]), (McHomingMode)((int)inputArguments[8]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Stops an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=deceleration [2]=jerk</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult StopAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // stop
            KsCommandStatus returnValue = pClient.StopAxis((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary> 
        /// Halts an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=deceleration [2]=jerk [3]=bufferMode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult HaltAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // halt
            KsCommandStatus returnValue = pClient.HaltAxis((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (McBufferMode)((int)inputArguments[3]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves an axis to an absolute position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=position [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk [6]=direction [7]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveAxisAbsolute(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move absolute
            KsCommandStatus returnValue = pClient.MoveAxisAbsolute((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McDirection)((int)inputArguments[6]), (McBufferMode)((int)inputArguments[7]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves an axis to a relative position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=distance [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk [6]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveAxisRelative(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move relative
            KsCommandStatus returnValue = pClient.MoveAxisRelative((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McBufferMode)((int)inputArguments[6]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves an axis to an additive position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=distance [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk [6]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveAxisAdditive(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move additive
            KsCommandStatus returnValue = pClient.MoveAxisAdditive((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McBufferMode)((int)inputArguments[6]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves an axis at a velocity
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=velocity [2]=acceleration [3]=deceleration [4]=jerk [5]=direction[6]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveAxisVelocity(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move velocity
            KsCommandStatus returnValue = pClient.MoveAxisVelocity((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (McDirection)((int)inputArguments[5]), (McBufferMode)((int)inputArguments[6]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves an axis at constant velocity
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=velocity [2]=acceleration [3]=deceleration [4]=jerk [5]=direction</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult JogAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // jog velocity
            KsCommandStatus returnValue = pClient.JogAxis((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (McDirection)((int)inputArguments[5]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves an axis at a constant velocity for a specific distance
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=velocity [2]=acceleration [3]=deceleration [4]=jerk [5]=distance [6]=direction</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult InchAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // inch distance
            KsCommandStatus returnValue = pClient.InchAxis((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McDirection)((int)inputArguments[6]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Tests an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=position</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult TestAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // test
            KsCommandStatus returnValue = pClient.TestAxis((int)inputArguments[0], (double)inputArguments[1]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Set the axis wait for Trigger 
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=index [2]=bufferMode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult AxisWaitForTrigger(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // wait for trigger

            KsCommandStatus returnValue = pClient.AxisWaitForTrigger((int)inputArguments[0], (int) inputArguments[1], (McBufferMode)((int)inputArguments[2]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);

            return ServiceResult.Good;
        }

        /// <summary>
        /// Simulates an axis movement to an absolute position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=position [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk [6]=direction</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=accelTime [2]=decelTime [3]=duration</param>
        /// <returns>service result</returns>
        public ServiceResult SimulateAxisAbsolute(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // simulate
            KsReturn<McMoveDuration> returnValue = pClient.SimulateAxisAbsolute((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McDirection)((int)inputArguments[6]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value.AccelerationTime;
            outputArguments[2] = returnValue.Value.DecelerationTime;
            outputArguments[3] = returnValue.Value.Duration;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Simulates an axis movement to a relative position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=distance [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=accelTime [2]=decelTime [3]=duration</param>
        /// <returns>service result</returns>
        public ServiceResult SimulateAxisRelative(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // simulate
            KsReturn<McMoveDuration> returnValue = pClient.SimulateAxisRelative((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value.AccelerationTime;
            outputArguments[2] = returnValue.Value.DecelerationTime;
            outputArguments[3] = returnValue.Value.Duration;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves an axis at constant velocity to an absolute position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=position [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk [6]=setPointDistance [7]=direction [8]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveAxisContinuousAbsolute(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move
            KsCommandStatus returnValue = pClient.MoveAxisContinuousAbsolute((int)inputArguments[0],(double)inputArguments[1],(double)inputArguments[2],(double)inputArguments[3],(double)inputArguments[4],(double)inputArguments[5],(double)inputArguments[6],(McDirection)((int)inputArguments[7]),(McBufferMode)((int)inputArguments[8]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves an axis to a relative position with a set point distance
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=distance [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk [6]=setPointDistance [7]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveAxisContinuousRelative(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move
            KsCommandStatus returnValue = pClient.MoveAxisContinuousRelative((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (double)inputArguments[6], (McBufferMode)((int)inputArguments[7]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Tunes an axis PID
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=property [2]=invertAxis [3]=viewRange [4]=initialGain [5]=finalGain [6]=gainFactor [7]=sampleTime [8]=distance [9]=settlingTime</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult TuneAxisPid(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
             // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // tune
            KsCommandStatus returnValue = ((IMotionInternal)pClient).TuneAxisPid((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2], (bool)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (double)inputArguments[6], (double)inputArguments[7], (double)inputArguments[8], (double)inputArguments[9]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the cam table of an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=masterAbsolute [2]=slaveAbsolute [3]=periodic [4]=interpolationType [5]=masterPositions [6]=slavePositions [7]=pointParameters</param>
        /// <returns>service result</returns>
        public ServiceResult GetCamTable(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get cam table
            KsReturn<McCamTable> returnValue = pClient.GetCamTable((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value.MasterAbsolute;
            outputArguments[2] = returnValue.Value.SlaveAbsolute;
            outputArguments[3] = returnValue.Value.Periodic;
            outputArguments[4] = (int)returnValue.Value.InterpolationType;
            // The position and parameter arrays are passed through as the controller returned
            // them.
            outputArguments[5] = returnValue.Value.MasterPositions;
            outputArguments[6] = returnValue.Value.SlavePositions;
            outputArguments[7] = returnValue.Value.PointParameters;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the cam table of an axis
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=masterAbsolute [2]=slaveAbsolute [3]=periodic [4]=interpolationType [5]=masterPositions [6]=slavePositions [7]=pointParameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetCamTable(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set cam table
            McCamTable mcCamTable = new McCamTable();
            mcCamTable.MasterAbsolute = (bool)inputArguments[1];
            mcCamTable.SlaveAbsolute = (bool)inputArguments[2];
            mcCamTable.Periodic = (bool)inputArguments[3];
            mcCamTable.InterpolationType = (McCamInterpolationType)((int)inputArguments[4]);
            // The arrays are used as received, with no length check against each other, so the
            // controller enforces that master and slave positions match.
            mcCamTable.MasterPositions = (double[])inputArguments[5];
            mcCamTable.SlavePositions = (double[])inputArguments[6];
            mcCamTable.PointParameters = (double[])inputArguments[7];
            KsCommandStatus returnValue = pClient.SetCamTable((int)inputArguments[0], mcCamTable);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets an axis cam
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=camAxisId [2]=cyclic [3]=masterOffset [4]=slaveOffset1 [5]=scaling [6]=slaveOffset2 [7]=startMode [8]=masterScaling [9]=source [10]=externalID [11]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus </param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisCam(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // call
            KsCommandStatus returnValue = pClient.SetAxisCam((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (double)inputArguments[6], (McCamStartMode)((int)inputArguments[7]), (double)inputArguments[8], (McSource)((int)inputArguments[9]), (int)inputArguments[10], (McBufferMode)((int)inputArguments[11]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets an axis cam information
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=inSync, [2]=endOfProfile [3]=repetitionCount [4]=rowIndex [5]=slaveTargetPosition [6]=minimumSlavePosition [7]=maximumSlavePosition</param>
        /// <returns>service result</returns>
        public ServiceResult GetAxisCamInfo(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get cam info
            KsReturn<McCamInfo> returnValue = pClient.GetAxisCamInfo((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value.InSync;
            outputArguments[2] = returnValue.Value.EndOfProfile;
            outputArguments[3] = returnValue.Value.RepetitionCount;
            outputArguments[4] = returnValue.Value.RowIndex;
            outputArguments[5] = returnValue.Value.SlaveTargetPosition;
            outputArguments[6] = returnValue.Value.MinimumSlavePosition;
            outputArguments[7] = returnValue.Value.MaximumSlavePosition;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Simulates an axis cam
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=masterSetPointDistance [2]=slaveOffset1 [3]=scaling [4]=slaveOffset2 [5]=masterScaling</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=inSync, [2]=endOfProfile [3]=repetitionCount [4]=rowIndex [5]=slaveTargetPosition [6]=minimumSlavePosition [7]=maximumSlavePosition</param>
        /// <returns>service result</returns>
        public ServiceResult SimulateAxisCam(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get cam info
            KsReturn<McCamInfo> returnValue = pClient.SimulateAxisCam((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value.InSync;
            outputArguments[2] = returnValue.Value.EndOfProfile;
            outputArguments[3] = returnValue.Value.RepetitionCount;
            outputArguments[4] = returnValue.Value.RowIndex;
            outputArguments[5] = returnValue.Value.SlaveTargetPosition;
            outputArguments[6] = returnValue.Value.MinimumSlavePosition;
            outputArguments[7] = returnValue.Value.MaximumSlavePosition;
            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Sets an axis electronic gear
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=gearAxisId [2]=unit [3]=ratio [4]=source [5]=inSyncRange [6]=accelerationRange [7]=startVelocity [8]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisGear(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set gear
            KsCommandStatus returnValue = pClient.SetAxisGear((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2], (double)inputArguments[3], (McSource)((int)inputArguments[4]), (double)inputArguments[5], (double)inputArguments[6], (double)inputArguments[7], (McBufferMode)((int)inputArguments[8]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets an axis electronic gear inside position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=axis [1]=gearAxisId [2]=unit [3]=ratio [4]=source [5]=inSyncRange [6]=accelerationRange [7]=synchronizationMode [8]=startPosition [9]=startWindow [10]=startVelocity [11]=endPosition [12]=endWindow [13]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetAxisGearInPos(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set gear
            KsCommandStatus returnValue = pClient.SetAxisGearInPos((int)inputArguments[0], (int)inputArguments[1], (bool)inputArguments[2], (double)inputArguments[3], (McSource)((int)inputArguments[4]), (double)inputArguments[5], (double)inputArguments[6], (McSyncMode)((int)inputArguments[7]), (double)inputArguments[8], (double)inputArguments[9], (double)inputArguments[10], (double)inputArguments[11], (double)inputArguments[12], (McBufferMode)((int)inputArguments[13]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Adds an axis into a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=axis [2]=index of axis in group</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult AddAxisToGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // add axis
            KsError returnValue = pClient.AddAxisToGroup((int)inputArguments[0], (int)inputArguments[1], (int)inputArguments[2]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Removes an axis from a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=index of axis in group</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult RemoveAxisFromGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // remove axis
            KsError returnValue = pClient.RemoveAxisFromGroup((int)inputArguments[0], (int)inputArguments[1]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Ungroups axes from a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult UngroupAllAxes(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // ungroup axes
            KsError returnValue = pClient.UngroupAllAxes((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the configuration of a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=axis [2]=coordSystem</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=index</param>
        /// <returns>service result</returns>
        public ServiceResult GetGroupConfiguration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get configuration
            KsReturn<int> returnValue = pClient.GetGroupConfiguration((int)inputArguments[0], (int)inputArguments[1], (McCoordSystem)((int)inputArguments[2]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the group position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=coordSystem [2]=mode</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=positions</param>
        /// <returns>service result</returns>
        public ServiceResult GetGroupPosition(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get position
            KsReturn<double[]> returnValue = pClient.GetGroupPosition((int)inputArguments[0], (McCoordSystem)((int)inputArguments[1]), (McSource)((int)inputArguments[2]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the group velocity
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=coordSystem [2]=mode</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=axesValues [2]=pathValue</param>
        /// <returns>service result</returns>
        public ServiceResult GetGroupVelocity(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get velocity
            KsReturn<McGroupValue> returnValue = pClient.GetGroupVelocity((int)inputArguments[0], (McCoordSystem)((int)inputArguments[1]), (McSource)((int)inputArguments[2]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value.AxesValues;
            outputArguments[2] = returnValue.Value.PathValue;
            return ServiceResult.Good;
        }        
        
        /// <summary>
        /// Gets the group acceleration
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=coordSystem [2]=mode</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=axesValues [2]=pathValue</param>
        /// <returns>service result</returns>
        public ServiceResult GetGroupAcceleration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get acceleration
            KsReturn<McGroupValue> returnValue = pClient.GetGroupAcceleration((int)inputArguments[0], (McCoordSystem)((int)inputArguments[1]), (McSource)((int)inputArguments[2]));
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value.AxesValues;
            outputArguments[2] = returnValue.Value.PathValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the kinematic transformation for a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=type [2]=parameters [3]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetKinTransform(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set kin transform
            McKinRef mcKin = new McKinRef();
            mcKin.KinType = (McKinType)((int)inputArguments[1]);
            // Kinematic parameters are passed through as a double array of any length.
            mcKin.KinParameters = (double[])inputArguments[2];
            KsCommandStatus returnValue = pClient.SetKinTransform((int)inputArguments[0], mcKin, (McExecutionMode)((int)inputArguments[3]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the kinematic transformation for a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=kinType [2]=kinParameters</param>
        /// <returns>service result</returns>
        public ServiceResult GetKinTransform(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get kin transform
            KsReturn<McKinRef> returnValue = pClient.GetKinTransform((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = (int)returnValue.Value.KinType;
            outputArguments[2] = returnValue.Value.KinParameters;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the cartesian transformation for a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=transX [2]=transY [3]=transZ [4]=rotAngle1 [5]=rotAngle2 [6]=rotAngle3 [7]=mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetCartesianTransform(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set cart transform
            KsCommandStatus returnValue = pClient.SetCartesianTransform((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3],(double)inputArguments[4],(double)inputArguments[5],(double)inputArguments[6], (McExecutionMode)((int)inputArguments[7]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the cartesian transformation for a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=transX [2]=transY [3]=transZ [4]=rotAngle1 [5]=rotAngle2 [6]=rotAngle3</param>
        /// <returns>service result</returns>
        public ServiceResult GetCartesianTransform(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get cart transform
            KsReturn<McCartTransParams> returnValue = pClient.GetCartesianTransform((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = returnValue.Value.TransX;
            outputArguments[2] = returnValue.Value.TransY;
            outputArguments[3] = returnValue.Value.TransZ;
            outputArguments[4] = returnValue.Value.RotAngle1;
            outputArguments[5] = returnValue.Value.RotAngle2;
            outputArguments[6] = returnValue.Value.RotAngle3;
            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Gets a group parameter
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=parameter</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=value </param>
        /// <returns>service result</returns>
        public ServiceResult GetGroupParameter(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get parameter
            KsReturn<double> value = pClient.GetGroupParameter((int)inputArguments[0], (McGroupParameter)((int)inputArguments[1]));
            outputArguments[0] = (int)value.ErrorId;
            outputArguments[1] = value.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets a group parameter
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=parameter [2]=value [3]=execution mode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetGroupParameter(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set parameter
            KsCommandStatus returnValue = pClient.SetGroupParameter((int)inputArguments[0], (McGroupParameter)((int)inputArguments[1]), (double)inputArguments[2], (McExecutionMode)((int)inputArguments[3]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Enables a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult EnableGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // enable group
            KsError returnValue = pClient.EnableGroup((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Disables a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult DisableGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // disable group
            KsError returnValue = pClient.DisableGroup((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets a group position offset
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=offset [2]=syncBufferedOut [3]=coordSystem [4]=executionMode </param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetGroupPositionOffset(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // offset group
            KsCommandStatus returnValue = pClient.SetGroupPositionOffset((int)inputArguments[0], (double[])inputArguments[1], (bool)inputArguments[2], (McCoordSystem)((int)inputArguments[3]), (McExecutionMode)((int)inputArguments[4]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the motion profile override for a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=velocity[2]=acceleration[3]=deceleration</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult SetGroupMotionProfileOverride(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // set override
            KsError returnValue = pClient.SetGroupMotionProfileOverride((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (double)inputArguments[3]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }
        
        /// <summary>
        /// Resets a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult ResetGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // reset
            KsCommandStatus returnValue = pClient.ResetGroup((int)inputArguments[0]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the group status
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=groups</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]='size [2]='byte array of status'</param>
        /// <returns>service result</returns>
        public ServiceResult GetGroupsStatus(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get statuses
            KsReturn<GroupStatus[]> returnValue = pClient.GetGroupsStatus((int[])inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            if (returnValue.ErrorId != KsError.errNoError)
            {
                return ServiceResult.Good;
            }
            // Unlike GetAxesStatus, the group count is returned in output [1] and the packed
            // blocks in output [2].
            outputArguments[1] = returnValue.Value.Length;
            // Each group status is a fixed 3942-byte block in native byte order. State int is at 0
            // and motion error at 4-5. The arrays are doubles at 8 bytes each.
            outputArguments[2] = new byte[returnValue.Value.Length][];
            for (int i = 0; i < returnValue.Value.Length; i++)
            {
                ((byte[][])outputArguments[2])[i] = new byte[3942];
                
                BitConverter.GetBytes((int)returnValue.Value[i].State).CopyTo(((byte[][])outputArguments[2])[i], 0);
                BitConverter.GetBytes(returnValue.Value[i].MotionError).CopyTo(((byte[][])outputArguments[2])[i], 4);
        
                // Slot sizes follow from the start offsets. ACS arrays get 512 bytes, so 64
                // values. MCS and PCS position arrays get 112 bytes, so 14 values. MCS and PCS
                // velocity and acceleration arrays get 48 bytes, so 6 values. A longer array runs
                // into the next slot or past the block, where CopyTo throws.
                for (int pos = 0; pos < returnValue.Value[i].AcsPositionActualValue.Length; pos++)
                {
                    // Example: ACS actual position entry 3 is written at 6 + 3*8 = 30.
                    BitConverter.GetBytes(returnValue.Value[i].AcsPositionActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 6 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].McsPositionActualValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].McsPositionActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 518 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].PcsPositionActualValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].PcsPositionActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 630 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].AcsPositionSetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].AcsPositionSetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 742 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].McsPositionSetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].McsPositionSetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 1254 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].PcsPositionSetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].PcsPositionSetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 1366 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].AcsVelocityActualValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].AcsVelocityActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 1478 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].McsVelocityActualValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].McsVelocityActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 1990 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].PcsVelocityActualValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].PcsVelocityActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 2038 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].AcsVelocitySetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].AcsVelocitySetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 2086 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].McsVelocitySetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].McsVelocitySetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 2598 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].PcsVelocitySetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].PcsVelocitySetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 2646 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].AcsAccelerationActualValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].AcsAccelerationActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 2694 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].McsAccelerationActualValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].McsAccelerationActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 3206 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].PcsAccelerationActualValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].PcsAccelerationActualValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 3254 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].AcsAccelerationSetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].AcsAccelerationSetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 3302 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].McsAccelerationSetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].McsAccelerationSetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 3814 + pos * 8);
                }
                for (int pos = 0; pos < returnValue.Value[i].PcsAccelerationSetValue.Length; pos++)
                {
                    BitConverter.GetBytes(returnValue.Value[i].PcsAccelerationSetValue[pos]).CopyTo(((byte[][])outputArguments[2])[i], 3862 + pos * 8);
                }

                // The four path values are single doubles at 3910, 3918, 3926 and 3934. The last
                // one ends the block at 3942.
                BitConverter.GetBytes(returnValue.Value[i].PathVelocityActualValue).CopyTo(((byte[][])outputArguments[2])[i], 3910);
                BitConverter.GetBytes(returnValue.Value[i].PathVelocitySetValue).CopyTo(((byte[][])outputArguments[2])[i], 3918);
                BitConverter.GetBytes(returnValue.Value[i].PathAccelerationActualValue).CopyTo(((byte[][])outputArguments[2])[i], 3926);
                BitConverter.GetBytes(returnValue.Value[i].PathAccelerationSetValue).CopyTo(((byte[][])outputArguments[2])[i], 3934);
            }
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the group state
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]='group state enum'</param>
        /// <returns>service result</returns>
        public ServiceResult GetGroupState(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get state
            KsReturn<GroupState> returnValue = pClient.GetGroupState((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            outputArguments[1] = (int)returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Gets the group errors
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=error id [1]=error</param>
        /// <returns>service result</returns>
        public ServiceResult GetGroupError(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // get error
            KsReturn<KsError> returnValue = pClient.GetGroupError((int)inputArguments[0]);
            outputArguments[0] = (int)returnValue.ErrorId;
            // The group error is itself a KsError, sent as an int next to the call's own error id.
            outputArguments[1] = (int)returnValue.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Stops a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=deceleration [2]=jerk</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult StopGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // stop
            KsCommandStatus returnValue = pClient.StopGroup((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary> 
        /// Halts a group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=deceleration [2]=jerk [3]=bufferMode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult HaltGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // halt
            KsCommandStatus returnValue = pClient.HaltGroup((int)inputArguments[0], (double)inputArguments[1], (double)inputArguments[2], (McBufferMode)((int)inputArguments[3]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group at constant velocity
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=direction [2]=velocity [3]=acceleration [4]=deceleration [5]=coordSystem </param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult JogGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // jog velocity
            KsCommandStatus returnValue = pClient.JogGroup((int)inputArguments[0], (double[])inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (McCoordSystem)((int)inputArguments[5]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group at constant velocity for a specific distance
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=direction [2]=distance [3]=velocity [4]=acceleration [5]=deceleration [6]=coordSystem</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult InchGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // inch distance
            KsCommandStatus returnValue = pClient.InchGroup((int)inputArguments[0], (double[])inputArguments[1], (double[])inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McCoordSystem)((int)inputArguments[6]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }        

        /// <summary>
        /// Moves a group to an absolute position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=position [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk [6]= coordSystem [7]=bufferMode [8]=transitionMode [9]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveDirectAbsolute(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move absolute
            KsCommandStatus returnValue = pClient.MoveDirectAbsolute((int)inputArguments[0], (double[])inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McCoordSystem)((int)inputArguments[6]), (McBufferMode)((int)inputArguments[7]), (McTransitionMode)((int)inputArguments[8]), (double[])inputArguments[9]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group to a relative position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=distance [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk[6]=coordSystem [7]=bufferMode [8]=transitionMode [9]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveDirectRelative(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move relative
            KsCommandStatus returnValue = pClient.MoveDirectRelative((int)inputArguments[0], (double[])inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McCoordSystem)((int)inputArguments[6]), (McBufferMode)((int)inputArguments[7]), (McTransitionMode)((int)inputArguments[8]), (double[])inputArguments[9]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }        

        /// <summary>
        /// Moves a group to a linear position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=position [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk [6]= coordSystem [7]=bufferMode [8]=transitionMode [9]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveLinearAbsolute(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move absolute
            KsCommandStatus returnValue = pClient.MoveLinearAbsolute((int)inputArguments[0], (double[])inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McCoordSystem)((int)inputArguments[6]), (McBufferMode)((int)inputArguments[7]), (McTransitionMode)((int)inputArguments[8]), (double[])inputArguments[9]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group to a linear relative
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=distance [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk[6]=coordSystem [7]=bufferMode [8]=transitionMode [9]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveLinearRelative(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move relative
            KsCommandStatus returnValue = pClient.MoveLinearRelative((int)inputArguments[0], (double[])inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McCoordSystem)((int)inputArguments[6]), (McBufferMode)((int)inputArguments[7]), (McTransitionMode)((int)inputArguments[8]), (double[])inputArguments[9]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }        

        /// <summary>
        /// Moves the group to an additive linear
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=distance [2]=velocity [3]=acceleration [4]=deceleration [5]=jerk[6]=coordSystem [7]=bufferMode [8]=transitionMode [9]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveLinearAdditive(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move additive
            KsCommandStatus returnValue = pClient.MoveLinearAdditive((int)inputArguments[0], (double[])inputArguments[1], (double)inputArguments[2], (double)inputArguments[3], (double)inputArguments[4], (double)inputArguments[5], (McCoordSystem)((int)inputArguments[6]), (McBufferMode)((int)inputArguments[7]), (McTransitionMode)((int)inputArguments[8]), (double[])inputArguments[9]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group to a circular position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=mode [2]=auxPoint [3]=destPoint [4]=pathChoice [5]=velocity [6]=acceleration [7]=deceleration [8]=jerk [9]= coordSystem [10]=bufferMode [11]=transitionMode [12]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveCircularAbsolute(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move absolute
            KsCommandStatus returnValue = pClient.MoveCircularAbsolute((int)inputArguments[0], (McCircMode)((int)inputArguments[1]), (double[])inputArguments[2], (double[])inputArguments[3], (McCircPathChoice)((int)inputArguments[4]), (double)inputArguments[5], (double)inputArguments[6], (double)inputArguments[7], (double)inputArguments[8], (McCoordSystem)((int)inputArguments[9]), (McBufferMode)((int)inputArguments[10]), (McTransitionMode)((int)inputArguments[11]), (double[])inputArguments[12]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group to a circular relative
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=mode [2]=auxPoint [3]=destPoint [4]=pathChoice [5]=velocity [6]=acceleration [7]=deceleration [8]=jerk [9]= coordSystem [10]=bufferMode [11]=transitionMode [12]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveCircularRelative(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move relative
            KsCommandStatus returnValue = pClient.MoveCircularRelative((int)inputArguments[0], (McCircMode)((int)inputArguments[1]), (double[])inputArguments[2], (double[])inputArguments[3], (McCircPathChoice)((int)inputArguments[4]), (double)inputArguments[5], (double)inputArguments[6], (double)inputArguments[7], (double)inputArguments[8], (McCoordSystem)((int)inputArguments[9]), (McBufferMode)((int)inputArguments[10]), (McTransitionMode)((int)inputArguments[11]), (double[])inputArguments[12]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group to an additive circular
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=mode [2]=auxPoint [3]=destPoint [4]=pathChoice [5]=velocity [6]=acceleration [7]=deceleration [8]=jerk [9]= coordSystem [10]=bufferMode [11]=transitionMode [12]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveCircularAdditive(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move additive
            KsCommandStatus returnValue = pClient.MoveCircularAdditive((int)inputArguments[0], (McCircMode)((int)inputArguments[1]), (double[])inputArguments[2], (double[])inputArguments[3], (McCircPathChoice)((int)inputArguments[4]), (double)inputArguments[5], (double)inputArguments[6], (double)inputArguments[7], (double)inputArguments[8], (McCoordSystem)((int)inputArguments[9]), (McBufferMode)((int)inputArguments[10]), (McTransitionMode)((int)inputArguments[11]), (double[])inputArguments[12]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group to a helical position
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=mode [2]=auxPoint [3]=destPoint [4]=pathChoice [5]=velocity [6]=acceleration [7]=deceleration [8]=jerk [9]=pitch [10]=revolutions [11]= coordSystem [12]=bufferMode [13]=transitionMode [14]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveHelicalAbsolute(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move absolute
            KsCommandStatus returnValue = pClient.MoveHelicalAbsolute((int)inputArguments[0], (McCircMode)((int)inputArguments[1]), (double[])inputArguments[2], (double[])inputArguments[3], (McCircPathChoice)((int)inputArguments[4]), (double)inputArguments[5], (double)inputArguments[6], (double)inputArguments[7], (double)inputArguments[8], (double)inputArguments[9], (double)inputArguments[10], (McCoordSystem)((int)inputArguments[11]), (McBufferMode)((int)inputArguments[12]), (McTransitionMode)((int)inputArguments[13]), (double[])inputArguments[14]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group to a helical relative
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=mode [2]=auxPoint [3]=destPoint [4]=pathChoice [5]=velocity [6]=acceleration [7]=deceleration [8]=jerk [9]=pitch [10]=revolutions [11]= coordSystem [12]=bufferMode [13]=transitionMode [14]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveHelicalRelative(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move relative
            KsCommandStatus returnValue = pClient.MoveHelicalRelative((int)inputArguments[0], (McCircMode)((int)inputArguments[1]), (double[])inputArguments[2], (double[])inputArguments[3], (McCircPathChoice)((int)inputArguments[4]), (double)inputArguments[5], (double)inputArguments[6], (double)inputArguments[7], (double)inputArguments[8], (double)inputArguments[9], (double)inputArguments[10], (McCoordSystem)((int)inputArguments[11]), (McBufferMode)((int)inputArguments[12]), (McTransitionMode)((int)inputArguments[13]), (double[])inputArguments[14]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves a group to an additive helical
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=mode [2]=auxPoint [3]=destPoint [4]=pathChoice [5]=velocity [6]=acceleration [7]=deceleration [8]=jerk [9]=pitch [10]=revolutions [11]= coordSystem [12]=bufferMode [13]=transitionMode [14]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveHelicalAdditive(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move additive
            KsCommandStatus returnValue = pClient.MoveHelicalAdditive((int)inputArguments[0], (McCircMode)((int)inputArguments[1]), (double[])inputArguments[2], (double[])inputArguments[3], (McCircPathChoice)((int)inputArguments[4]), (double)inputArguments[5], (double)inputArguments[6], (double)inputArguments[7], (double)inputArguments[8], (double)inputArguments[9], (double)inputArguments[10], (McCoordSystem)((int)inputArguments[11]), (McBufferMode)((int)inputArguments[12]), (McTransitionMode)((int)inputArguments[13]), (double[])inputArguments[14]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets a group path cam switch function
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=source [2]=size [3]=value array [4]=output size [5]=offset array [6]=track array [7]=cyclic</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult SetGroupPathCamSwitch(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
                        
            // arguments
            KsCommandStatus pCommand = new KsCommandStatus((ulong)inputArguments[1], 0, 0, false, false, false, true, true, false, false, KsError.errWrongAxisState);

            // Cam switch entries use the same 36-byte layout as the axis version, but output
            // entries here need 12 bytes.
            if (!HasEntries(inputArguments[3], (int)inputArguments[2], 36) ||
                !HasEntries(inputArguments[5], (int)inputArguments[4], 12) ||
                !HasEntries(inputArguments[6], (int)inputArguments[4], 24))
            {
                return new ServiceResult(StatusCodes.BadInvalidArgument);
            }
            McCamSwitch[] mcValues = new McCamSwitch[(int)inputArguments[2]];
            for (int i = 0; i < (int)inputArguments[2]; i++)
            {
                mcValues[i] = new McCamSwitch();
                mcValues[i].TrackNumber = BitConverter.ToInt32(((byte[][])inputArguments[3])[i], 0);
                mcValues[i].FirstOnPosition = BitConverter.ToDouble(((byte[][])inputArguments[3])[i], 4);
                mcValues[i].LastOnPosition = BitConverter.ToDouble(((byte[][])inputArguments[3])[i], 12);
                mcValues[i].AxisDirection = BitConverter.ToInt32(((byte[][])inputArguments[3])[i], 20);
                mcValues[i].CamSwitchMode = BitConverter.ToInt32(((byte[][])inputArguments[3])[i], 24);
                mcValues[i].Duration = BitConverter.ToDouble(((byte[][])inputArguments[3])[i], 28);
            }
            McOutput[] mcOutput = new McOutput[(int)inputArguments[4]];
            McTrack[] mcTrack = new McTrack[(int)inputArguments[4]];
            for (int i = 0; i < (int)inputArguments[4]; i++)
            {
                mcOutput[i] = new McOutput();
                // Output entry layout here: byte 0 is 1 for an axis output, index int sits at 4
                // and offset int at 8. This differs from the axis cam switch layout.
                mcOutput[i].Axis = ((byte[][])inputArguments[5])[i][0] == 1;
                mcOutput[i].Index = BitConverter.ToInt32(((byte[][])inputArguments[5])[i], 4);
                mcOutput[i].Offset = BitConverter.ToInt32(((byte[][])inputArguments[5])[i], 8);

                mcTrack[i] = new McTrack();
                mcTrack[i].OnCompensation = BitConverter.ToDouble(((byte[][])inputArguments[6])[i], 0);
                mcTrack[i].OffCompensation = BitConverter.ToDouble(((byte[][])inputArguments[6])[i], 8);
                mcTrack[i].Hysteresis = BitConverter.ToDouble(((byte[][])inputArguments[6])[i], 16);
            }

            // call
            KsCommandStatus returnValue = pClient.SetGroupPathCamSwitch((int)inputArguments[0], pCommand, (int)inputArguments[2], mcValues, (int)inputArguments[4], mcOutput, mcTrack, (uint)inputArguments[7]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Sets the group wait for Trigger 
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=index [2]=bufferMode</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult GroupWaitForTrigger(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // wait for trigger
            KsCommandStatus returnValue = pClient.GroupWaitForTrigger((int)inputArguments[0], (int)inputArguments[1], (McBufferMode)((int)inputArguments[2]));
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Releases the group
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult ReleaseGroup(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // call
            KsError errorId = pClient.ReleaseGroup((int)inputArguments[0]);
            outputArguments[0] = (int)errorId;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Creates a spline
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=mode [2]=dimension [3]=size [4]=arraySize [5]=points [6]=parameters</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult CreateSpline(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // convert the array into McSplineData array
            McSplineData[] data = null;
            // A count of zero or less skips decoding and passes null data to the controller, so
            // HasEntries never sees a negative count here.
            if ((int)inputArguments[4] > 0)
            {
                if (!HasEntries(inputArguments[5], (int)inputArguments[4], 80))
                {
                    return new ServiceResult(StatusCodes.BadInvalidArgument);
                }
                // Each spline point is 80 bytes of doubles: point x, y, z at 0-23, three aux
                // parameters at 24-47, then velocity, acceleration, deceleration and jerk at 48,
                // 56, 64 and 72.
                data = new McSplineData[(int)inputArguments[4]];

                for (int i = 0; i < (int)inputArguments[4]; i++)
                {
                    data[i] = new McSplineData();
                    data[i].Point = new double[3];
                    data[i].Point[0] = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 0);
                    data[i].Point[1] = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 8);
                    data[i].Point[2] = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 16);
                    data[i].AuxParam = new double[3];
                    data[i].AuxParam[0] = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 24);
                    data[i].AuxParam[1] = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 32);
                    data[i].AuxParam[2] = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 40);
                    data[i].Velocity = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 48);
                    data[i].Acceleration = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 56);
                    data[i].Deceleration = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 64);
                    data[i].Jerk = BitConverter.ToDouble(((byte[][])inputArguments[5])[i], 72);
                }
            }

            // create
            KsCommandStatus returnValue = pClient.CreateSpline((int)inputArguments[0], (McSplineMode)((int)inputArguments[1]), (int)inputArguments[2], (int)inputArguments[3], data, (double[])inputArguments[6]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Moves Spline
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=index [2]=coordSystem [3]=bufferMode [4]=transitionMode [5]=parameters [6]=splineScaling</param>
        /// <param name="outputArguments">output arguments [0]=addMessage [1]=errorCode [2]=testCommandStatus</param>
        /// <returns>service result</returns>
        public ServiceResult MoveSpline(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // move
            KsCommandStatus returnValue = pClient.MoveSpline((int)inputArguments[0], (int)inputArguments[1], (McCoordSystem)((int)inputArguments[2]), (McBufferMode)((int)inputArguments[3]), (McTransitionMode)((int)inputArguments[4]), (double[])inputArguments[5], (double)inputArguments[6]);
            Fieldbus.WriteCommandStatus(returnValue, outputArguments, 0);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Deletes a spline
        /// </summary>
        /// <param name="context">system context</param>
        /// <param name="method">node reference</param>
        /// <param name="inputArguments">input arguments [0]=group [1]=index</param>
        /// <param name="outputArguments">output arguments [0]=error id</param>
        /// <returns>service result</returns>
        public ServiceResult DeleteSpline(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            // get client
            Motion pClient;
            pClient = GetClientBySession(context.SessionId);
            // delete
            KsError returnValue = pClient.DeleteSpline((int)inputArguments[0], (int)inputArguments[1]);
            outputArguments[0] = (int)returnValue;
            return ServiceResult.Good;
        }
    }
}
