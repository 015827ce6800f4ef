/*
 * Publishes the operations of two wrapper objects as OPC UA method nodes of KingstarNodeManager,
 * one node per handler, grouped under a Fieldbus folder and a Motion folder below the folder the
 * caller supplies. Arg<T> turns a CLR type into an Argument descriptor through the
 * ArgumentDataTypes table. CommandStatusArgs puts a shared eleven-value status block in front of a
 * handler's own outputs. CreateFieldbusMethods builds the FieldbusWrapper, stores it in the
 * fieldbus field and returns it; CreateMotionMethods is given that wrapper to build the
 * MotionWrapper on, so the Fieldbus call comes first. RemoveNode drops a node from the manager's
 * PredefinedNodes while holding the manager's lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Server;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    public partial class KingstarNodeManager : CustomNodeManager2
    {
        /// <summary>
        /// The data type of each value type the handlers read and write; an array is the one-dimensional
        /// form of its element, and a byte[] element is a ByteString.
        /// </summary>
        private static readonly Dictionary<Type, NodeId> ArgumentDataTypes = new Dictionary<Type, NodeId>
        {
            { typeof(bool), DataTypeIds.Boolean }, { typeof(sbyte), DataTypeIds.SByte }, { typeof(byte), DataTypeIds.Byte },
            { typeof(short), DataTypeIds.Int16 }, { typeof(ushort), DataTypeIds.UInt16 }, { typeof(int), DataTypeIds.Int32 },
            { typeof(uint), DataTypeIds.UInt32 }, { typeof(long), DataTypeIds.Int64 }, { typeof(ulong), DataTypeIds.UInt64 },
            { typeof(float), DataTypeIds.Float }, { typeof(double), DataTypeIds.Double }, { typeof(string), DataTypeIds.String },
            { typeof(DateTime), DataTypeIds.DateTime }, { typeof(byte[]), DataTypeIds.ByteString },
        };

        /// <summary>
        /// Deletes only the node's NodeId entry from PredefinedNodes; the node itself, its parent's
        /// references and its children are not touched here. An id that is not in the dictionary
        /// leaves the dictionary unchanged. A null node throws NullReferenceException when NodeId
        /// is read inside the lock.
        /// </summary>
        internal void RemoveNode(NodeState node)
        {
            // Lock is the base manager's lock object. Taking it orders this removal against any
            // other code that reads or changes PredefinedNodes while holding the same lock.
            lock (Lock)
            {
                PredefinedNodes.Remove(node.NodeId);
            }
        }

        /// <summary>
        /// Builds the descriptor for one method input or output from the type argument alone: Name
        /// is copied, Description stays null, and DataType and ValueRank come from T. A type with
        /// no entry in ArgumentDataTypes, used directly or as an array element, makes the
        /// dictionary indexer throw KeyNotFoundException while the nodes are being declared.
        /// Examples are Arg&lt;decimal&gt; and Arg&lt;long[][]&gt;, whose element type long[] has
        /// no entry.
        /// </summary>
        private static Argument Arg<T>(string name)
        {
            // byte[] is excluded here so that it stays a scalar ByteString. Every other array
            // type, byte[][] included, is described by its element type with one dimension.
            // Worked: Arg<int[]> gives Int32 with OneDimension, Arg<byte[]> gives ByteString with
            // Scalar, and Arg<byte[][]> has the element byte[] and so gives ByteString with
            // OneDimension.
            bool isArray = typeof(T).IsArray && typeof(T) != typeof(byte[]);
            // ValueRank is the only place an array is recorded. DataType is the same for ushort
            // and ushort[], so no array type needs its own row in the table.
            return new Argument { Name = name, Description = null, DataType = ArgumentDataTypes[isArray ? typeof(T).GetElementType() : typeof(T)], ValueRank = isArray ? ValueRanks.OneDimension : ValueRanks.Scalar };
        }

        /// <summary>
        /// The eleven outputs FieldbusWrapper.WriteCommandStatus fills from index 0, followed by the
        /// handler's own outputs.
        /// </summary>
        private static Argument[] CommandStatusArgs(params Argument[] more)
        {
            // The block is ulong Handle, int ValueLength, int InSyncLatch, seven bools from Done
            // to Error, and int ErrorId. ErrorId is therefore at output 10 here, not at output 0
            // as in the plain ErrorId layouts below. Extras are appended from output 11:
            // CommandStatusArgs() yields 11 outputs, and CommandStatusArgs(Arg<uint>("Value11"))
            // yields 12, with the UInt32 at index 11. This matches the Value11 name given to such
            // extras below.
            return new[] { Arg<ulong>("Handle"), Arg<int>("ValueLength"), Arg<int>("InSyncLatch"), Arg<bool>("Done"), Arg<bool>("InSync"), Arg<bool>("InVelocity"),
                Arg<bool>("Busy"), Arg<bool>("Active"), Arg<bool>("CommandAborted"), Arg<bool>("Error"), Arg<int>("ErrorId") }.Concat(more).ToArray();
        }

        // Create Fieldbus methods: one method node per FieldbusWrapper handler, its arguments in the
        // order the handler reads and writes them. The node ids carry the folder's name, since
        // Management/Control holds a GetStatus of its own.
        private FieldbusWrapper CreateFieldbusMethods(FolderState ApiFolder)
        {
            // The new wrapper is stored in the fieldbus field, and every handler below is taken
            // from it as a method-group delegate, which captures this instance when the delegate
            // is created. Assigning another wrapper to the field afterwards would not redirect the
            // nodes already bound.
            fieldbus = new FieldbusWrapper(_server);
            // The folder has to exist before the first CreateMethod call, because every node below
            // is created under it.
            FolderState folder = CreateFolder(ApiFolder, "Fieldbus");

            // Nine inputs: the Index slot, then eight trigger fields from SourceType to Variable,
            // with Value as Double and SourceHandle as UInt64. GetTrigger returns the same eight
            // fields at outputs 1 to 8 after ErrorId, so a trigger read back has the layout this
            // method writes.
            CreateMethod(folder, "SetTrigger",
                new[] { Arg<int>("Index"), Arg<int>("SourceType"), Arg<int>("Type"), Arg<double>("Value"), Arg<ulong>("SourceHandle"), Arg<int>("SourceIndex"), Arg<int>("SourceBitOffset"), Arg<int>("DataType"), Arg<int>("Variable") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.SetTrigger, "Fieldbus.");
            // One String input. The reply follows the common getter layout: Int32 ErrorId at
            // output 0 and the result at output 1, here an Int32 Value.
            CreateMethod(folder, "LoadCustomMotorLibrary",
                new[] { Arg<string>("FilePath") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.LoadCustomMotorLibrary, "Fieldbus.");
            // Twenty inputs: Axis_number, Initialize and StartCycleFlags, then the seventeen
            // fields from Name to Resolution, in the order and types ConfigureAxis declares after
            // its Index (3 + 17 = 20). VendorId, ProductCode, RevisionNumber, SerialNumber,
            // InputLength, OutputLength and CycleTime are UInt32. PhysAddress, AliasAddress,
            // ExplicitId and VariableIndexOffset are UInt16.
            CreateMethod(folder, "ConfigureAxisEx",
                new[] { Arg<int>("Axis_number"), Arg<bool>("Initialize"), Arg<int>("StartCycleFlags"), Arg<string>("Name"), Arg<uint>("VendorId"), Arg<uint>("ProductCode"), Arg<uint>("RevisionNumber"), Arg<uint>("SerialNumber"), Arg<int>("SlaveId"), Arg<int>("SlotId"), Arg<ushort>("PhysAddress"), Arg<ushort>("AliasAddress"), Arg<ushort>("ExplicitId"), Arg<int>("State"), Arg<int>("RequestedState"), Arg<uint>("InputLength"), Arg<uint>("OutputLength"), Arg<uint>("CycleTime"), Arg<ushort>("VariableIndexOffset"), Arg<int>("Resolution") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ConfigureAxisEx, "Fieldbus.");
            // Keyed by Axis_number, the name ConfigureAxisEx also uses, rather than Index; the
            // motor type returns as an Int32 at output 1.
            CreateMethod(folder, "GetAxisMotorType",
                new[] { Arg<int>("Axis_number") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.GetAxisMotorType, "Fieldbus.");
            // In both directions the buffer has its own Int32 beside the ByteString. On input,
            // DataLength comes before Data; on output, ValueLength at index 1 comes before the
            // ByteString Value2 at index 2. The ValueN name matches the output index.
            CreateMethod(folder, "DeviceTestCommand",
                new[] { Arg<int>("Command"), Arg<int>("DataLength"), Arg<byte[]>("Data") },
                new[] { Arg<int>("ErrorId"), Arg<int>("ValueLength"), Arg<byte[]>("Value2") },
                fieldbus.DeviceTestCommand, "Fieldbus.");
            // Cycle is a Double here, while GetDCSystemTime declares an Int32 input of the same
            // name, so the two nodes differ in type for that name.
            CreateMethod(folder, "SetCycleTime",
                new[] { Arg<double>("Cycle") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.SetCycleTime, "Fieldbus.");
            // Starts a run of switch methods with one shape: a single Boolean Active input and
            // Int32 ErrorId as the only output.
            CreateMethod(folder, "EnableServerLog",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableServerLog, "Fieldbus.");
            CreateMethod(folder, "EnableAutoRestart",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableAutoRestart, "Fieldbus.");
            CreateMethod(folder, "EnableAutoRepair",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableAutoRepair, "Fieldbus.");
            CreateMethod(folder, "EnableAutoConfig",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableAutoConfig, "Fieldbus.");
            // Widens the switch shape to three Booleans followed by an Int32 ReferenceIndex, still
            // with ErrorId as the only output.
            CreateMethod(folder, "ConfigureDc",
                new[] { Arg<bool>("Active"), Arg<bool>("CheckStatus"), Arg<bool>("MasterShift"), Arg<int>("ReferenceIndex") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ConfigureDc, "Fieldbus.");
            CreateMethod(folder, "EnableRedundancy",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableRedundancy, "Fieldbus.");
            CreateMethod(folder, "EnableHotConnect",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableHotConnect, "Fieldbus.");
            // Feature values are Doubles both ways. GetFeatureStatus returns Value at output 1,
            // and SetFeatureStatus takes Feature and then Value, so a value read here fits the
            // setter unchanged.
            CreateMethod(folder, "GetFeatureStatus",
                new[] { Arg<int>("Feature") },
                new[] { Arg<int>("ErrorId"), Arg<double>("Value") },
                fieldbus.GetFeatureStatus, "Fieldbus.");
            CreateMethod(folder, "SetFeatureStatus",
                new[] { Arg<int>("Feature"), Arg<double>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.SetFeatureStatus, "Fieldbus.");
            CreateMethod(folder, "EnableShutdownHandler",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableShutdownHandler, "Fieldbus.");
            // Mode is an Int32, unlike the Boolean switches around it.
            CreateMethod(folder, "SetAxisAccessMode",
                new[] { Arg<int>("Mode") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.SetAxisAccessMode, "Fieldbus.");
            // From here to EnableMaxCurrent every node returns to the single Boolean Active input.
            CreateMethod(folder, "EnableAxisInput",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableAxisInput, "Fieldbus.");
            CreateMethod(folder, "EnableAxisOutput",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableAxisOutput, "Fieldbus.");
            CreateMethod(folder, "EnableSecondEncoder",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableSecondEncoder, "Fieldbus.");
            CreateMethod(folder, "EnableActualVelocity",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableActualVelocity, "Fieldbus.");
            CreateMethod(folder, "EnableActualTorque",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableActualTorque, "Fieldbus.");
            CreateMethod(folder, "EnableActualCurrent",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableActualCurrent, "Fieldbus.");
            CreateMethod(folder, "EnableTorqueOffset",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableTorqueOffset, "Fieldbus.");
            CreateMethod(folder, "EnableSynchronizedControlMode",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableSynchronizedControlMode, "Fieldbus.");
            CreateMethod(folder, "EnableTouchProbe",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableTouchProbe, "Fieldbus.");
            CreateMethod(folder, "EnableProfilePosition",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableProfilePosition, "Fieldbus.");
            CreateMethod(folder, "EnableFollowingError",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableFollowingError, "Fieldbus.");
            CreateMethod(folder, "EnableMaxTorque",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableMaxTorque, "Fieldbus.");
            CreateMethod(folder, "EnableMaxCurrent",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableMaxCurrent, "Fieldbus.");
            // Count getters declare no inputs, so null is passed for the input list; the count
            // returns as an Int32 Value at output 1.
            CreateMethod(folder, "GetConfiguredModuleCount",
                null,
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.GetConfiguredModuleCount, "Fieldbus.");
            // Three Int32 keys, SlaveId, Slot and Arg2, followed by the configuration bytes as one
            // scalar ByteString.
            CreateMethod(folder, "AddModuleConfiguration",
                new[] { Arg<int>("SlaveId"), Arg<int>("Slot"), Arg<int>("Arg2"), Arg<byte[]>("Data") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.AddModuleConfiguration, "Fieldbus.");
            // Five outputs whose ValueN names follow their position: ErrorId at 0, SlaveId at 1,
            // Value2 at 2, ConfigCANopen at 3 and the ByteString Value4 at 4.
            // RemoveModuleConfiguration takes the same ConfigurationIndex key.
            CreateMethod(folder, "GetModuleConfiguration",
                new[] { Arg<int>("ConfigurationIndex") },
                new[] { Arg<int>("ErrorId"), Arg<int>("SlaveId"), Arg<int>("Value2"), Arg<int>("ConfigCANopen"), Arg<byte[]>("Value4") },
                fieldbus.GetModuleConfiguration, "Fieldbus.");
            CreateMethod(folder, "RemoveModuleConfiguration",
                new[] { Arg<int>("ConfigurationIndex") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.RemoveModuleConfiguration, "Fieldbus.");
            // GetConfiguredIoCount returns an Int32 Value and SetConfiguredIoCount takes an Int32
            // Count; the axes pair below has the same shape.
            CreateMethod(folder, "GetConfiguredIoCount",
                null,
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.GetConfiguredIoCount, "Fieldbus.");
            CreateMethod(folder, "SetConfiguredIoCount",
                new[] { Arg<int>("Count") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.SetConfiguredIoCount, "Fieldbus.");
            // Seventeen inputs: Index, then sixteen slave fields from Name to VariableIndexOffset.
            // GetIOByIndex and GetSlaveById return the same sixteen at outputs 1 to 16.
            // ConfigureAxis adds an Int32 Resolution after them.
            CreateMethod(folder, "ConfigureIo",
                new[] { Arg<int>("Index"), Arg<string>("Name"), Arg<uint>("VendorId"), Arg<uint>("ProductCode"), Arg<uint>("RevisionNumber"), Arg<uint>("SerialNumber"), Arg<int>("SlaveId"), Arg<int>("SlotId"), Arg<ushort>("PhysAddress"), Arg<ushort>("AliasAddress"), Arg<ushort>("ExplicitId"), Arg<int>("State"), Arg<int>("RequestedState"), Arg<uint>("InputLength"), Arg<uint>("OutputLength"), Arg<uint>("CycleTime"), Arg<ushort>("VariableIndexOffset") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ConfigureIo, "Fieldbus.");
            CreateMethod(folder, "GetConfiguredAxesCount",
                null,
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.GetConfiguredAxesCount, "Fieldbus.");
            CreateMethod(folder, "SetConfiguredAxesCount",
                new[] { Arg<int>("Count") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.SetConfiguredAxesCount, "Fieldbus.");
            // Eighteen inputs: the ConfigureIo list plus an Int32 Resolution at position 17.
            CreateMethod(folder, "ConfigureAxis",
                new[] { Arg<int>("Index"), Arg<string>("Name"), Arg<uint>("VendorId"), Arg<uint>("ProductCode"), Arg<uint>("RevisionNumber"), Arg<uint>("SerialNumber"), Arg<int>("SlaveId"), Arg<int>("SlotId"), Arg<ushort>("PhysAddress"), Arg<ushort>("AliasAddress"), Arg<ushort>("ExplicitId"), Arg<int>("State"), Arg<int>("RequestedState"), Arg<uint>("InputLength"), Arg<uint>("OutputLength"), Arg<uint>("CycleTime"), Arg<ushort>("VariableIndexOffset"), Arg<int>("Resolution") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ConfigureAxis, "Fieldbus.");
            // Create takes two Int32 inputs, Instance and IdealProcessor. Destroy and Unlink below
            // take none, and all three report only ErrorId.
            CreateMethod(folder, "Create",
                new[] { Arg<int>("Instance"), Arg<int>("IdealProcessor") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.Create, "Fieldbus.");
            CreateMethod(folder, "Destroy",
                null,
                new[] { Arg<int>("ErrorId") },
                fieldbus.Destroy, "Fieldbus.");
            CreateMethod(folder, "Unlink",
                null,
                new[] { Arg<int>("ErrorId") },
                fieldbus.Unlink, "Fieldbus.");
            // The first command-shaped node: no inputs and only the eleven status outputs, so
            // ErrorId is read from output 10, not output 0.
            CreateMethod(folder, "Start",
                null,
                CommandStatusArgs(),
                fieldbus.Start, "Fieldbus.");
            // Same outputs as Start, with the configuration passed as one String input.
            CreateMethod(folder, "StartFromConfiguration",
                new[] { Arg<string>("Configuration") },
                CommandStatusArgs(),
                fieldbus.StartFromConfiguration, "Fieldbus.");
            CreateMethod(folder, "Stop",
                null,
                CommandStatusArgs(),
                fieldbus.Stop, "Fieldbus.");
            CreateMethod(folder, "Restart",
                null,
                CommandStatusArgs(),
                fieldbus.Restart, "Fieldbus.");
            // Adds one Int32 State to the Start shape; RequestSlaveState below puts a SlaveId in
            // front of it.
            CreateMethod(folder, "RequestState",
                new[] { Arg<int>("State") },
                CommandStatusArgs(),
                fieldbus.RequestState, "Fieldbus.");
            // Two ByteString outputs after ErrorId. GetStatusEx declares the same three outputs,
            // so either reply unpacks the same way.
            CreateMethod(folder, "GetStatus",
                null,
                new[] { Arg<int>("ErrorId"), Arg<byte[]>("Value"), Arg<byte[]>("Value2") },
                fieldbus.GetStatus, "Fieldbus.");
            CreateMethod(folder, "GetStatusEx",
                null,
                new[] { Arg<int>("ErrorId"), Arg<byte[]>("Value"), Arg<byte[]>("Value2") },
                fieldbus.GetStatusEx, "Fieldbus.");
            // Both argument lists are null, so RegisterCallback and RegisterCallbackEx declare
            // neither inputs nor outputs, not even ErrorId.
            CreateMethod(folder, "RegisterCallback",
                null,
                null,
                fieldbus.RegisterCallback, "Fieldbus.");
            CreateMethod(folder, "RegisterCallbackEx",
                null,
                null,
                fieldbus.RegisterCallbackEx, "Fieldbus.");
            CreateMethod(folder, "EnableAliases",
                new[] { Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.EnableAliases, "Fieldbus.");
            // The alias setting reads back as a Boolean at output 1, the same type EnableAliases
            // takes.
            CreateMethod(folder, "GetAliasesStatus",
                null,
                new[] { Arg<int>("ErrorId"), Arg<bool>("Value") },
                fieldbus.GetAliasesStatus, "Fieldbus.");
            // Cycle is an Int32 input here, and the time returns as a UInt64 at output 1.
            CreateMethod(folder, "GetDCSystemTime",
                new[] { Arg<int>("Cycle") },
                new[] { Arg<int>("ErrorId"), Arg<ulong>("Value") },
                fieldbus.GetDCSystemTime, "Fieldbus.");
            // Six inputs: Int32 ChannelArray, ByteString ChannelData, Int32 TriggerChannel, Double
            // TriggerValue, Int32 TriggerType and Double Duration. Outputs are the status block
            // plus an Int32 Value11, 12 in all. StopLog declares the same 12, so both replies
            // unpack alike.
            CreateMethod(folder, "Log",
                new[] { Arg<int>("ChannelArray"), Arg<byte[]>("ChannelData"), Arg<int>("TriggerChannel"), Arg<double>("TriggerValue"), Arg<int>("TriggerType"), Arg<double>("Duration") },
                CommandStatusArgs(Arg<int>("Value11")),
                fieldbus.Log, "Fieldbus.");
            CreateMethod(folder, "StopLog",
                null,
                CommandStatusArgs(Arg<int>("Value11")),
                fieldbus.StopLog, "Fieldbus.");
            // Enable is a Boolean and Timeout a Double. PulseHeartbeat takes no inputs and returns
            // only ErrorId.
            CreateMethod(folder, "SetHeartbeat",
                new[] { Arg<bool>("Enable"), Arg<double>("Timeout") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.SetHeartbeat, "Fieldbus.");
            CreateMethod(folder, "PulseHeartbeat",
                null,
                new[] { Arg<int>("ErrorId") },
                fieldbus.PulseHeartbeat, "Fieldbus.");
            // Slave-level commands put SlaveId first, then any further inputs, and answer with the
            // eleven status outputs.
            CreateMethod(folder, "RestartSlave",
                new[] { Arg<int>("SlaveId") },
                CommandStatusArgs(),
                fieldbus.RestartSlave, "Fieldbus.");
            CreateMethod(folder, "RequestSlaveState",
                new[] { Arg<int>("SlaveId"), Arg<int>("State") },
                CommandStatusArgs(),
                fieldbus.RequestSlaveState, "Fieldbus.");
            // Index goes in. The outputs are ErrorId plus the sixteen slave fields from Name to
            // VariableIndexOffset, 17 in all, the same layout GetIOByIndex returns.
            CreateMethod(folder, "GetSlaveById",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<string>("Name"), Arg<uint>("VendorId"), Arg<uint>("ProductCode"), Arg<uint>("RevisionNumber"), Arg<uint>("SerialNumber"), Arg<int>("SlaveId"), Arg<int>("SlotId"), Arg<ushort>("PhysAddress"), Arg<ushort>("AliasAddress"), Arg<ushort>("ExplicitId"), Arg<int>("State"), Arg<int>("RequestedState"), Arg<uint>("InputLength"), Arg<uint>("OutputLength"), Arg<uint>("CycleTime"), Arg<ushort>("VariableIndexOffset") },
                fieldbus.GetSlaveById, "Fieldbus.");
            // The Int32 Length is an input on this read, and the data returns as the ByteString
            // Value11 at output 11. WriteSlaveRegister takes a ByteString Data and no length, so
            // its size travels with the ByteString.
            CreateMethod(folder, "ReadSlaveRegister",
                new[] { Arg<int>("SlaveId"), Arg<int>("Offset"), Arg<int>("Length") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.ReadSlaveRegister, "Fieldbus.");
            CreateMethod(folder, "WriteSlaveRegister",
                new[] { Arg<int>("SlaveId"), Arg<int>("Offset"), Arg<byte[]>("Data") },
                CommandStatusArgs(),
                fieldbus.WriteSlaveRegister, "Fieldbus.");
            // EEprom values are UInt32 both ways: ReadSlaveEEprom returns Value11 as UInt32 at
            // output 11, and WriteSlaveEEprom takes Data as UInt32.
            CreateMethod(folder, "ReadSlaveEEprom",
                new[] { Arg<int>("SlaveId"), Arg<int>("Offset") },
                CommandStatusArgs(Arg<uint>("Value11")),
                fieldbus.ReadSlaveEEprom, "Fieldbus.");
            CreateMethod(folder, "WriteSlaveEEprom",
                new[] { Arg<int>("SlaveId"), Arg<int>("Offset"), Arg<uint>("Data") },
                CommandStatusArgs(),
                fieldbus.WriteSlaveEEprom, "Fieldbus.");
            // The slave alias is UInt16 both ways, whereas the IO alias pair and the axis alias
            // pair further down use Int32.
            CreateMethod(folder, "ReadSlaveAlias",
                new[] { Arg<int>("SlaveId") },
                CommandStatusArgs(Arg<ushort>("Value11")),
                fieldbus.ReadSlaveAlias, "Fieldbus.");
            CreateMethod(folder, "WriteSlaveAlias",
                new[] { Arg<int>("SlaveId"), Arg<ushort>("Alias") },
                CommandStatusArgs(),
                fieldbus.WriteSlaveAlias, "Fieldbus.");
            CreateMethod(folder, "ResetSlaveEsc",
                new[] { Arg<int>("SlaveId") },
                CommandStatusArgs(),
                fieldbus.ResetSlaveEsc, "Fieldbus.");
            CreateMethod(folder, "ReloadSlaveEEprom",
                new[] { Arg<int>("SlaveId") },
                CommandStatusArgs(),
                fieldbus.ReloadSlaveEEprom, "Fieldbus.");
            // ReadAllSlaveEEprom and WriteAllSlaveEEprom take the SlaveId and a String File and
            // answer with the status block only.
            CreateMethod(folder, "ReadAllSlaveEEprom",
                new[] { Arg<int>("SlaveId"), Arg<string>("File") },
                CommandStatusArgs(),
                fieldbus.ReadAllSlaveEEprom, "Fieldbus.");
            CreateMethod(folder, "WriteAllSlaveEEprom",
                new[] { Arg<int>("SlaveId"), Arg<string>("File") },
                CommandStatusArgs(),
                fieldbus.WriteAllSlaveEEprom, "Fieldbus.");
            // Scoped to a slave, yet not command-shaped: two Int32 lengths in, only ErrorId out.
            CreateMethod(folder, "OverrideSlavePdoConfiguration",
                new[] { Arg<int>("SlaveId"), Arg<int>("InputLength"), Arg<int>("OutputLength") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.OverrideSlavePdoConfiguration, "Fieldbus.");
            CreateMethod(folder, "GetIOByIndex",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<string>("Name"), Arg<uint>("VendorId"), Arg<uint>("ProductCode"), Arg<uint>("RevisionNumber"), Arg<uint>("SerialNumber"), Arg<int>("SlaveId"), Arg<int>("SlotId"), Arg<ushort>("PhysAddress"), Arg<ushort>("AliasAddress"), Arg<ushort>("ExplicitId"), Arg<int>("State"), Arg<int>("RequestedState"), Arg<uint>("InputLength"), Arg<uint>("OutputLength"), Arg<uint>("CycleTime"), Arg<ushort>("VariableIndexOffset") },
                fieldbus.GetIOByIndex, "Fieldbus.");
            // IO alias values are Int32 in both directions, unlike the UInt16 slave alias.
            CreateMethod(folder, "ReadIOAlias",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.ReadIOAlias, "Fieldbus.");
            CreateMethod(folder, "WriteIOAlias",
                new[] { Arg<int>("Index"), Arg<int>("Alias") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteIOAlias, "Fieldbus.");
            // Process-image access by width. Bit calls take a BitOffset and a Boolean; Byte, Word
            // and DWord calls take a ByteOffset with a Byte, UInt16 or UInt32 value. Writes return
            // only ErrorId, and the matching Read calls return the value at output 1 in the same
            // type.
            CreateMethod(folder, "WriteOutputBit",
                new[] { Arg<int>("Index"), Arg<int>("BitOffset"), Arg<bool>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteOutputBit, "Fieldbus.");
            CreateMethod(folder, "WriteOutputByte",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<byte>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteOutputByte, "Fieldbus.");
            CreateMethod(folder, "WriteOutputWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<ushort>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteOutputWord, "Fieldbus.");
            CreateMethod(folder, "WriteOutputDWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteOutputDWord, "Fieldbus.");
            CreateMethod(folder, "ReadOutputBit",
                new[] { Arg<int>("Index"), Arg<int>("BitOffset") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("Value") },
                fieldbus.ReadOutputBit, "Fieldbus.");
            CreateMethod(folder, "ReadOutputByte",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<byte>("Value") },
                fieldbus.ReadOutputByte, "Fieldbus.");
            CreateMethod(folder, "ReadOutputWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<ushort>("Value") },
                fieldbus.ReadOutputWord, "Fieldbus.");
            CreateMethod(folder, "ReadOutputDWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadOutputDWord, "Fieldbus.");
            // The Force calls mirror the Write calls, with the same offsets and value types, but
            // on the input side; ReadInputBit to ReadInputDWord read that side back.
            CreateMethod(folder, "ForceInputBit",
                new[] { Arg<int>("Index"), Arg<int>("BitOffset"), Arg<bool>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceInputBit, "Fieldbus.");
            CreateMethod(folder, "ForceInputByte",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<byte>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceInputByte, "Fieldbus.");
            CreateMethod(folder, "ForceInputWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<ushort>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceInputWord, "Fieldbus.");
            CreateMethod(folder, "ForceInputDWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceInputDWord, "Fieldbus.");
            CreateMethod(folder, "ReadInputBit",
                new[] { Arg<int>("Index"), Arg<int>("BitOffset") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("Value") },
                fieldbus.ReadInputBit, "Fieldbus.");
            CreateMethod(folder, "ReadInputByte",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<byte>("Value") },
                fieldbus.ReadInputByte, "Fieldbus.");
            CreateMethod(folder, "ReadInputWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<ushort>("Value") },
                fieldbus.ReadInputWord, "Fieldbus.");
            CreateMethod(folder, "ReadInputDWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadInputDWord, "Fieldbus.");
            // Thirty-four outputs: ErrorId, the sixteen fields from Name to VariableIndexOffset,
            // Int32 Resolution at 17, then sixteen Booleans from StatusWord at 18 to AxisOutputs
            // at 33.
            CreateMethod(folder, "GetAxisByIndex",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<string>("Name"), Arg<uint>("VendorId"), Arg<uint>("ProductCode"), Arg<uint>("RevisionNumber"), Arg<uint>("SerialNumber"), Arg<int>("SlaveId"), Arg<int>("SlotId"), Arg<ushort>("PhysAddress"), Arg<ushort>("AliasAddress"), Arg<ushort>("ExplicitId"), Arg<int>("State"), Arg<int>("RequestedState"), Arg<uint>("InputLength"), Arg<uint>("OutputLength"), Arg<uint>("CycleTime"), Arg<ushort>("VariableIndexOffset"), Arg<int>("Resolution"), Arg<bool>("StatusWord"), Arg<bool>("ActualPosition"), Arg<bool>("SecondEncoder"), Arg<bool>("ActualVelocity"), Arg<bool>("ActualTorque"), Arg<bool>("TouchProbeStatus"), Arg<bool>("MopDisplay"), Arg<bool>("AxisInputs"), Arg<bool>("ControlWord"), Arg<bool>("TargetPosition"), Arg<bool>("TargetVelocity"), Arg<bool>("TargetTorque"), Arg<bool>("TorqueOffset"), Arg<bool>("TouchProbeControl"), Arg<bool>("Mop"), Arg<bool>("AxisOutputs") },
                fieldbus.GetAxisByIndex, "Fieldbus.");
            CreateMethod(folder, "ReadAxisAlias",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.ReadAxisAlias, "Fieldbus.");
            CreateMethod(folder, "WriteAxisAlias",
                new[] { Arg<int>("Index"), Arg<int>("Alias") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisAlias, "Fieldbus.");
            // Each ReadAxis getter takes the axis Index and returns one value at output 1 in a
            // fixed type: StatusWord UInt16, ActualPosition and ActualVelocity Int32, ActualTorque
            // and ActualCurrent Int16.
            CreateMethod(folder, "ReadAxisStatusWord",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<ushort>("Value") },
                fieldbus.ReadAxisStatusWord, "Fieldbus.");
            CreateMethod(folder, "ReadAxisActualPosition",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.ReadAxisActualPosition, "Fieldbus.");
            CreateMethod(folder, "ReadAxisActualVelocity",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.ReadAxisActualVelocity, "Fieldbus.");
            CreateMethod(folder, "ReadAxisActualTorque",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<short>("Value") },
                fieldbus.ReadAxisActualTorque, "Fieldbus.");
            CreateMethod(folder, "ReadAxisActualCurrent",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<short>("Value") },
                fieldbus.ReadAxisActualCurrent, "Fieldbus.");
            // SecondEncoder and FollowingError are Int32, TouchProbeStatus is UInt16, and
            // MopDisplay is a single Byte.
            CreateMethod(folder, "ReadAxisSecondEncoder",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.ReadAxisSecondEncoder, "Fieldbus.");
            CreateMethod(folder, "ReadAxisFollowingError",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                fieldbus.ReadAxisFollowingError, "Fieldbus.");
            CreateMethod(folder, "ReadAxisTouchProbeStatus",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<ushort>("Value") },
                fieldbus.ReadAxisTouchProbeStatus, "Fieldbus.");
            CreateMethod(folder, "ReadAxisMopDisplay",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<byte>("Value") },
                fieldbus.ReadAxisMopDisplay, "Fieldbus.");
            // Axis inputs are one UInt32 word both ways: ReadAxisInputs returns it and
            // ForceAxisInputs takes it.
            CreateMethod(folder, "ReadAxisInputs",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadAxisInputs, "Fieldbus.");
            CreateMethod(folder, "ForceAxisInputs",
                new[] { Arg<int>("Index"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceAxisInputs, "Fieldbus.");
            // Custom inputs 1 and 2 return UInt32, the type WriteAxisCustomOutput1 and
            // WriteAxisCustomOutput2 take further down.
            CreateMethod(folder, "ReadAxisCustomInput1",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadAxisCustomInput1, "Fieldbus.");
            CreateMethod(folder, "ReadAxisCustomInput2",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadAxisCustomInput2, "Fieldbus.");
            // Axis writes take Index and then one typed value: ControlWord UInt16, TargetPosition
            // and TargetVelocity Int32. The torque writes after them take Int16.
            CreateMethod(folder, "WriteAxisControlWord",
                new[] { Arg<int>("Index"), Arg<ushort>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisControlWord, "Fieldbus.");
            CreateMethod(folder, "WriteAxisTargetPosition",
                new[] { Arg<int>("Index"), Arg<int>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisTargetPosition, "Fieldbus.");
            CreateMethod(folder, "WriteAxisTargetVelocity",
                new[] { Arg<int>("Index"), Arg<int>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisTargetVelocity, "Fieldbus.");
            CreateMethod(folder, "WriteAxisTargetTorque",
                new[] { Arg<int>("Index"), Arg<short>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisTargetTorque, "Fieldbus.");
            CreateMethod(folder, "WriteAxisTorqueOffset",
                new[] { Arg<int>("Index"), Arg<short>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisTorqueOffset, "Fieldbus.");
            // The MaxTorque and MaxCurrent limits are Int16, like the target torque and the torque
            // offset.
            CreateMethod(folder, "WriteAxisMaxTorque",
                new[] { Arg<int>("Index"), Arg<short>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisMaxTorque, "Fieldbus.");
            CreateMethod(folder, "WriteAxisMaxCurrent",
                new[] { Arg<int>("Index"), Arg<short>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisMaxCurrent, "Fieldbus.");
            // TouchProbeControl is UInt16 and Mop is a Byte, the same types
            // ReadAxisTouchProbeStatus and ReadAxisMopDisplay return.
            CreateMethod(folder, "WriteAxisTouchProbeControl",
                new[] { Arg<int>("Index"), Arg<ushort>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisTouchProbeControl, "Fieldbus.");
            CreateMethod(folder, "WriteAxisMop",
                new[] { Arg<int>("Index"), Arg<byte>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisMop, "Fieldbus.");
            // Axis outputs are one UInt32 word both ways.
            CreateMethod(folder, "ReadAxisOutputs",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadAxisOutputs, "Fieldbus.");
            CreateMethod(folder, "WriteAxisOutputs",
                new[] { Arg<int>("Index"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisOutputs, "Fieldbus.");
            // Profile velocity, acceleration and deceleration each take a single Int32 after the
            // axis Index.
            CreateMethod(folder, "WriteAxisProfileVelocity",
                new[] { Arg<int>("Index"), Arg<int>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisProfileVelocity, "Fieldbus.");
            CreateMethod(folder, "WriteAxisProfileAcceleration",
                new[] { Arg<int>("Index"), Arg<int>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisProfileAcceleration, "Fieldbus.");
            CreateMethod(folder, "WriteAxisProfileDeceleration",
                new[] { Arg<int>("Index"), Arg<int>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisProfileDeceleration, "Fieldbus.");
            CreateMethod(folder, "WriteAxisCustomOutput1",
                new[] { Arg<int>("Index"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisCustomOutput1, "Fieldbus.");
            CreateMethod(folder, "WriteAxisCustomOutput2",
                new[] { Arg<int>("Index"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisCustomOutput2, "Fieldbus.");
            // These calls repeat the module access scheme, keyed by the axis Index. Bit calls
            // carry a BitOffset and a Boolean; wider calls carry a ByteOffset and a Byte, UInt16
            // or UInt32.
            CreateMethod(folder, "WriteAxisOutputBit",
                new[] { Arg<int>("Index"), Arg<int>("BitOffset"), Arg<bool>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisOutputBit, "Fieldbus.");
            CreateMethod(folder, "WriteAxisOutputByte",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<byte>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisOutputByte, "Fieldbus.");
            CreateMethod(folder, "WriteAxisOutputWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<ushort>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisOutputWord, "Fieldbus.");
            CreateMethod(folder, "WriteAxisOutputDWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteAxisOutputDWord, "Fieldbus.");
            CreateMethod(folder, "ReadAxisOutputBit",
                new[] { Arg<int>("Index"), Arg<int>("BitOffset") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("Value") },
                fieldbus.ReadAxisOutputBit, "Fieldbus.");
            CreateMethod(folder, "ReadAxisOutputByte",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<byte>("Value") },
                fieldbus.ReadAxisOutputByte, "Fieldbus.");
            CreateMethod(folder, "ReadAxisOutputWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<ushort>("Value") },
                fieldbus.ReadAxisOutputWord, "Fieldbus.");
            CreateMethod(folder, "ReadAxisOutputDWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadAxisOutputDWord, "Fieldbus.");
            // Forces on the axis input side take the same offsets and value types as the axis
            // output writes.
            CreateMethod(folder, "ForceAxisInputBit",
                new[] { Arg<int>("Index"), Arg<int>("BitOffset"), Arg<bool>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceAxisInputBit, "Fieldbus.");
            CreateMethod(folder, "ForceAxisInputByte",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<byte>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceAxisInputByte, "Fieldbus.");
            CreateMethod(folder, "ForceAxisInputWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<ushort>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceAxisInputWord, "Fieldbus.");
            CreateMethod(folder, "ForceAxisInputDWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.ForceAxisInputDWord, "Fieldbus.");
            CreateMethod(folder, "ReadAxisInputBit",
                new[] { Arg<int>("Index"), Arg<int>("BitOffset") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("Value") },
                fieldbus.ReadAxisInputBit, "Fieldbus.");
            CreateMethod(folder, "ReadAxisInputByte",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<byte>("Value") },
                fieldbus.ReadAxisInputByte, "Fieldbus.");
            CreateMethod(folder, "ReadAxisInputWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<ushort>("Value") },
                fieldbus.ReadAxisInputWord, "Fieldbus.");
            CreateMethod(folder, "ReadAxisInputDWord",
                new[] { Arg<int>("Index"), Arg<int>("ByteOffset") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadAxisInputDWord, "Fieldbus.");
            // Eleven inputs, all named Status, with the same types and positions as the status
            // outputs: UInt64, two Int32, seven Booleans, Int32. Outputs are the status block plus
            // a ByteString Value11, 12 in all. AbortCommand declares the same lists, so a status
            // block returned by any command fits either node positionally.
            CreateMethod(folder, "GetCommandStatus",
                new[] { Arg<ulong>("Status"), Arg<int>("Status"), Arg<int>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<int>("Status") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.GetCommandStatus, "Fieldbus.");
            CreateMethod(folder, "AbortCommand",
                new[] { Arg<ulong>("Status"), Arg<int>("Status"), Arg<int>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<bool>("Status"), Arg<int>("Status") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.AbortCommand, "Fieldbus.");
            // Arg1 and Value2 are byte[][], which Arg maps to a one-dimensional ByteString array
            // with one element per byte[]. The Int32 ValueLength at output 1 comes before Value2.
            CreateMethod(folder, "GetCommandsStatus",
                new[] { Arg<int>("Arg0"), Arg<byte[][]>("Arg1") },
                new[] { Arg<int>("ErrorId"), Arg<int>("ValueLength"), Arg<byte[][]>("Value2") },
                fieldbus.GetCommandsStatus, "Fieldbus.");
            // Aoe SDO reads take SlaveId, Port, ObIndex, ObSubIndex, a Boolean CompleteAccess and
            // an Int32 Length; the data returns as the ByteString Value11 at output 11.
            CreateMethod(folder, "AoeReadSdoObject",
                new[] { Arg<int>("SlaveId"), Arg<int>("Port"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex"), Arg<bool>("CompleteAccess"), Arg<int>("Length") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.AoeReadSdoObject, "Fieldbus.");
            // The write form replaces Length with the ByteString Value and returns only the status
            // block.
            CreateMethod(folder, "AoeWriteSdoObject",
                new[] { Arg<int>("SlaveId"), Arg<int>("Port"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex"), Arg<bool>("CompleteAccess"), Arg<byte[]>("Value") },
                CommandStatusArgs(),
                fieldbus.AoeWriteSdoObject, "Fieldbus.");
            // Commands addressed by IndexGroup and IndexOffset split the same way: a Length on the
            // read, a ByteString on the write.
            CreateMethod(folder, "AoeReadCommand",
                new[] { Arg<int>("SlaveId"), Arg<int>("Port"), Arg<int>("IndexGroup"), Arg<int>("IndexOffset"), Arg<int>("Length") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.AoeReadCommand, "Fieldbus.");
            CreateMethod(folder, "AoeWriteCommand",
                new[] { Arg<int>("SlaveId"), Arg<int>("Port"), Arg<int>("IndexGroup"), Arg<int>("IndexOffset"), Arg<byte[]>("Value") },
                CommandStatusArgs(),
                fieldbus.AoeWriteCommand, "Fieldbus.");
            // AoeState and DeviceState are UInt16, unlike the Int32 index fields of the nearby
            // calls.
            CreateMethod(folder, "AoeWriteControlCommand",
                new[] { Arg<int>("SlaveId"), Arg<int>("Port"), Arg<ushort>("AoeState"), Arg<ushort>("DeviceState"), Arg<byte[]>("Value") },
                CommandStatusArgs(),
                fieldbus.AoeWriteControlCommand, "Fieldbus.");
            // Takes the Int32 ReadLength and the ByteString WriteValue together, and returns a
            // ByteString at output 11.
            CreateMethod(folder, "AoeReadWriteCommand",
                new[] { Arg<int>("SlaveId"), Arg<int>("Port"), Arg<int>("IndexGroup"), Arg<int>("IndexOffset"), Arg<int>("ReadLength"), Arg<byte[]>("WriteValue") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.AoeReadWriteCommand, "Fieldbus.");
            // Coe SDO calls are the Aoe ones without Port: five inputs instead of six, with the
            // same Value11 output.
            CreateMethod(folder, "CoeReadSdoObject",
                new[] { Arg<int>("SlaveId"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex"), Arg<bool>("CompleteAccess"), Arg<int>("Length") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.CoeReadSdoObject, "Fieldbus.");
            CreateMethod(folder, "CoeWriteSdoObject",
                new[] { Arg<int>("SlaveId"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex"), Arg<bool>("CompleteAccess"), Arg<byte[]>("Value") },
                CommandStatusArgs(),
                fieldbus.CoeWriteSdoObject, "Fieldbus.");
            // ushort[] maps to a one-dimensional UInt16 array, so Value11 at output 11 is one
            // array value rather than a ByteString.
            CreateMethod(folder, "CoeReadSdoODList",
                new[] { Arg<int>("SlaveId"), Arg<int>("ListType") },
                CommandStatusArgs(Arg<ushort[]>("Value11")),
                fieldbus.CoeReadSdoODList, "Fieldbus.");
            // Five extras after the status block make 16 outputs: Index UInt16 at 11, DataType
            // UInt16 at 12, MaxSubIndex Byte at 13, ObjectCode Byte at 14 and Name String at 15.
            // This DataType is a handler output, separate from the Argument.DataType that Arg
            // sets.
            CreateMethod(folder, "CoeReadSdoObjectDescription",
                new[] { Arg<int>("SlaveId"), Arg<int>("ObIndex") },
                CommandStatusArgs(Arg<ushort>("Index"), Arg<ushort>("DataType"), Arg<byte>("MaxSubIndex"), Arg<byte>("ObjectCode"), Arg<string>("Name")),
                fieldbus.CoeReadSdoObjectDescription, "Fieldbus.");
            // Seven extras make 18 outputs: Index UInt16 at 11, SubIndex and ValueInfo Bytes at 12
            // and 13, DataType, BitLength and ObjectAccess UInt16 at 14 to 16, and Data as a
            // ByteString at 17.
            CreateMethod(folder, "CoeReadSdoEntryDescription",
                new[] { Arg<int>("SlaveId"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex") },
                CommandStatusArgs(Arg<ushort>("Index"), Arg<byte>("SubIndex"), Arg<byte>("ValueInfo"), Arg<ushort>("DataType"), Arg<ushort>("BitLength"), Arg<ushort>("ObjectAccess"), Arg<byte[]>("Data")),
                fieldbus.CoeReadSdoEntryDescription, "Fieldbus.");
            // Mac, Ip, Subnet, Gateway and Dns are each a scalar ByteString, not a Byte array,
            // because Arg maps byte[] that way. DnsName is a String.
            CreateMethod(folder, "EoeSetSlaveEoeIp",
                new[] { Arg<int>("SlaveId"), Arg<byte[]>("Mac"), Arg<byte[]>("Ip"), Arg<byte[]>("Subnet"), Arg<byte[]>("Gateway"), Arg<byte[]>("Dns"), Arg<string>("DnsName") },
                CommandStatusArgs(),
                fieldbus.EoeSetSlaveEoeIp, "Fieldbus.");
            // Foe transfers take SlaveId, a Boolean BootState, the String Name, a UInt32 Password
            // and a String File; the write declares the same five inputs.
            CreateMethod(folder, "FoeReadFileToFile",
                new[] { Arg<int>("SlaveId"), Arg<bool>("BootState"), Arg<string>("Name"), Arg<uint>("Password"), Arg<string>("File") },
                CommandStatusArgs(),
                fieldbus.FoeReadFileToFile, "Fieldbus.");
            CreateMethod(folder, "FoeWriteFileFromFile",
                new[] { Arg<int>("SlaveId"), Arg<bool>("BootState"), Arg<string>("Name"), Arg<uint>("Password"), Arg<string>("File") },
                CommandStatusArgs(),
                fieldbus.FoeWriteFileFromFile, "Fieldbus.");
            // DriveNo and ElementFlags are Bytes and Idn is UInt16. The read carries an Int32
            // Length and returns a ByteString at output 11; the write carries a ByteString Value.
            CreateMethod(folder, "SoeReadSsc",
                new[] { Arg<int>("SlaveId"), Arg<byte>("DriveNo"), Arg<byte>("ElementFlags"), Arg<ushort>("Idn"), Arg<int>("Length") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.SoeReadSsc, "Fieldbus.");
            CreateMethod(folder, "SoeWriteSsc",
                new[] { Arg<int>("SlaveId"), Arg<byte>("DriveNo"), Arg<byte>("ElementFlags"), Arg<ushort>("Idn"), Arg<byte[]>("Value") },
                CommandStatusArgs(),
                fieldbus.SoeWriteSsc, "Fieldbus.");
            // VendorId is UInt32 and VendorType UInt16, followed by the ByteString Data.
            CreateMethod(folder, "VoeWrite",
                new[] { Arg<int>("SlaveId"), Arg<uint>("VendorId"), Arg<ushort>("VendorType"), Arg<byte[]>("Data") },
                CommandStatusArgs(),
                fieldbus.VoeWrite, "Fieldbus.");
            // IO and axis SDO access repeat the Coe shape, keyed by Index instead of SlaveId.
            CreateMethod(folder, "ReadIOSdoObject",
                new[] { Arg<int>("Index"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex"), Arg<bool>("CompleteAccess"), Arg<int>("Length") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.ReadIOSdoObject, "Fieldbus.");
            CreateMethod(folder, "WriteIOSdoObject",
                new[] { Arg<int>("Index"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex"), Arg<bool>("CompleteAccess"), Arg<byte[]>("Value") },
                CommandStatusArgs(),
                fieldbus.WriteIOSdoObject, "Fieldbus.");
            CreateMethod(folder, "ReadAxisSdoObject",
                new[] { Arg<int>("Index"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex"), Arg<bool>("CompleteAccess"), Arg<int>("Length") },
                CommandStatusArgs(Arg<byte[]>("Value11")),
                fieldbus.ReadAxisSdoObject, "Fieldbus.");
            CreateMethod(folder, "WriteAxisSdoObject",
                new[] { Arg<int>("Index"), Arg<int>("ObIndex"), Arg<int>("ObSubIndex"), Arg<bool>("CompleteAccess"), Arg<byte[]>("Value") },
                CommandStatusArgs(),
                fieldbus.WriteAxisSdoObject, "Fieldbus.");
            // Memory calls address by Offset alone, and only the Bit forms add a BitOffset. Values
            // run Boolean, Byte, UInt16, UInt32 and UInt64 from Bit to LWord, and the reads return
            // them at output 1.
            CreateMethod(folder, "WriteMemoryBit",
                new[] { Arg<int>("Offset"), Arg<int>("BitOffset"), Arg<bool>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteMemoryBit, "Fieldbus.");
            CreateMethod(folder, "WriteMemoryByte",
                new[] { Arg<int>("Offset"), Arg<byte>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteMemoryByte, "Fieldbus.");
            CreateMethod(folder, "WriteMemoryWord",
                new[] { Arg<int>("Offset"), Arg<ushort>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteMemoryWord, "Fieldbus.");
            CreateMethod(folder, "WriteMemoryDWord",
                new[] { Arg<int>("Offset"), Arg<uint>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteMemoryDWord, "Fieldbus.");
            CreateMethod(folder, "WriteMemoryLWord",
                new[] { Arg<int>("Offset"), Arg<ulong>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteMemoryLWord, "Fieldbus.");
            CreateMethod(folder, "ReadMemoryBit",
                new[] { Arg<int>("Offset"), Arg<int>("BitOffset") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("Value") },
                fieldbus.ReadMemoryBit, "Fieldbus.");
            CreateMethod(folder, "ReadMemoryByte",
                new[] { Arg<int>("Offset") },
                new[] { Arg<int>("ErrorId"), Arg<byte>("Value") },
                fieldbus.ReadMemoryByte, "Fieldbus.");
            CreateMethod(folder, "ReadMemoryWord",
                new[] { Arg<int>("Offset") },
                new[] { Arg<int>("ErrorId"), Arg<ushort>("Value") },
                fieldbus.ReadMemoryWord, "Fieldbus.");
            CreateMethod(folder, "ReadMemoryDWord",
                new[] { Arg<int>("Offset") },
                new[] { Arg<int>("ErrorId"), Arg<uint>("Value") },
                fieldbus.ReadMemoryDWord, "Fieldbus.");
            CreateMethod(folder, "ReadMemoryLWord",
                new[] { Arg<int>("Offset") },
                new[] { Arg<int>("ErrorId"), Arg<ulong>("Value") },
                fieldbus.ReadMemoryLWord, "Fieldbus.");
            // Eight inputs: Int32 Category and Severity, String Message, Boolean AppendValues,
            // then two Int64 and two Double inputs all named 0. Those four can be told apart only
            // by their positions, 4 to 7.
            CreateMethod(folder, "DebugMessage",
                new[] { Arg<int>("Category"), Arg<int>("Severity"), Arg<string>("Message"), Arg<bool>("AppendValues"), Arg<long>("0"), Arg<long>("0"), Arg<double>("0"), Arg<double>("0") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.DebugMessage, "Fieldbus.");
            // Category names are Strings both ways; GetCategoryName returns the name at output 1.
            CreateMethod(folder, "SetCategoryName",
                new[] { Arg<int>("Category"), Arg<string>("Name") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.SetCategoryName, "Fieldbus.");
            CreateMethod(folder, "GetCategoryName",
                new[] { Arg<int>("Category") },
                new[] { Arg<int>("ErrorId"), Arg<string>("Value") },
                fieldbus.GetCategoryName, "Fieldbus.");
            // Seven outputs describe one variable: ErrorId, UInt64 Id, UInt32 Index, String Name,
            // Int32 Type, Int32 Offset and UInt64 ParentId. GetVariable returns the same seven.
            // Id, Offset and ParentId at outputs 1, 5 and 6 have the types ReadVariable and
            // WriteVariable take as their first three inputs.
            CreateMethod(folder, "AddVariable",
                new[] { Arg<string>("Name"), Arg<int>("Type"), Arg<ulong>("Id"), Arg<long>("0") },
                new[] { Arg<int>("ErrorId"), Arg<ulong>("Id"), Arg<uint>("Index"), Arg<string>("Name"), Arg<int>("Type"), Arg<int>("Offset"), Arg<ulong>("ParentId") },
                fieldbus.AddVariable, "Fieldbus.");
            CreateMethod(folder, "GetVariable",
                new[] { Arg<string>("Name"), Arg<ulong>("Id") },
                new[] { Arg<int>("ErrorId"), Arg<ulong>("Id"), Arg<uint>("Index"), Arg<string>("Name"), Arg<int>("Type"), Arg<int>("Offset"), Arg<ulong>("ParentId") },
                fieldbus.GetVariable, "Fieldbus.");
            // Removal takes the Id together with an Int32 Type.
            CreateMethod(folder, "RemoveVariable",
                new[] { Arg<ulong>("Id"), Arg<int>("Type") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.RemoveVariable, "Fieldbus.");
            // The variable list returns as a one-dimensional ByteString array at output 2, after
            // an Int32 ValueLength.
            CreateMethod(folder, "GetVariables",
                new[] { Arg<ulong>("Id") },
                new[] { Arg<int>("ErrorId"), Arg<int>("ValueLength"), Arg<byte[][]>("Value2") },
                fieldbus.GetVariables, "Fieldbus.");
            // Variable contents travel as one ByteString: ReadVariable returns it at output 1, and
            // WriteVariable takes it after the same three keys.
            CreateMethod(folder, "ReadVariable",
                new[] { Arg<ulong>("Id"), Arg<int>("Offset"), Arg<ulong>("ParentId") },
                new[] { Arg<int>("ErrorId"), Arg<byte[]>("Value") },
                fieldbus.ReadVariable, "Fieldbus.");
            CreateMethod(folder, "WriteVariable",
                new[] { Arg<ulong>("Id"), Arg<int>("Offset"), Arg<ulong>("ParentId"), Arg<byte[]>("Value") },
                new[] { Arg<int>("ErrorId") },
                fieldbus.WriteVariable, "Fieldbus.");
            // Outputs 1 to 8 match SetTrigger's inputs 1 to 8, with the Double at output 3 named
            // Value3 after its index.
            CreateMethod(folder, "GetTrigger",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("SourceType"), Arg<int>("Type"), Arg<double>("Value3"), Arg<ulong>("SourceHandle"), Arg<int>("SourceIndex"), Arg<int>("SourceBitOffset"), Arg<int>("DataType"), Arg<int>("Variable") },
                fieldbus.GetTrigger, "Fieldbus.");
            // The Boolean result at output 1 is named False on both this node and Linked.
            CreateMethod(folder, "SubsystemIsRunning",
                null,
                new[] { Arg<int>("ErrorId"), Arg<bool>("False") },
                fieldbus.SubsystemIsRunning, "Fieldbus.");
            CreateMethod(folder, "Linked",
                null,
                new[] { Arg<int>("ErrorId"), Arg<bool>("False") },
                fieldbus.Linked, "Fieldbus.");
            // Ten outputs: ErrorId, an Int64 Datetime, then Module0 to Module7 as ByteStrings at
            // outputs 2 to 9. Module, From and To are Int32 inputs.
            CreateMethod(folder, "ReadLogData",
                new[] { Arg<int>("Module"), Arg<int>("From"), Arg<int>("To") },
                new[] { Arg<int>("ErrorId"), Arg<long>("Datetime"), Arg<byte[]>("Module0"), Arg<byte[]>("Module1"), Arg<byte[]>("Module2"), Arg<byte[]>("Module3"), Arg<byte[]>("Module4"), Arg<byte[]>("Module5"), Arg<byte[]>("Module6"), Arg<byte[]>("Module7") },
                fieldbus.ReadLogData, "Fieldbus.");
            // The configuration returns as UInt64 TimeStamp, Int32 Value2 and ByteString Value3.
            // GetAxisConfiguration declares the same four outputs for one axis Index.
            CreateMethod(folder, "GetSubsystemConfiguration",
                null,
                new[] { Arg<int>("ErrorId"), Arg<ulong>("TimeStamp"), Arg<int>("Value2"), Arg<byte[]>("Value3") },
                fieldbus.GetSubsystemConfiguration, "Fieldbus.");
            // GetTriggers and GetGroupsConfiguration share one reply shape: an Int32 ValueCount at
            // output 1 and a one-dimensional ByteString array at output 2.
            CreateMethod(folder, "GetTriggers",
                null,
                new[] { Arg<int>("ErrorId"), Arg<int>("ValueCount"), Arg<byte[][]>("Value2") },
                fieldbus.GetTriggers, "Fieldbus.");
            CreateMethod(folder, "GetGroupsConfiguration",
                null,
                new[] { Arg<int>("ErrorId"), Arg<int>("ValueCount"), Arg<byte[][]>("Value2") },
                fieldbus.GetGroupsConfiguration, "Fieldbus.");
            CreateMethod(folder, "GetAxisConfiguration",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<ulong>("TimeStamp"), Arg<int>("Value2"), Arg<byte[]>("Value3") },
                fieldbus.GetAxisConfiguration, "Fieldbus.");
            // Returns the instance just bound to the Fieldbus nodes so that CreateMotionMethods
            // can be given the same one. Passing a different FieldbusWrapper there would split
            // Fieldbus and Motion calls across two instances.
            return fieldbus;
        }

        // Create Motion methods: one method node per MotionWrapper handler. A session's Motion works on
        // the Api the fieldbus wrapper holds for that session.
        private void CreateMotionMethods(FolderState ApiFolder, FieldbusWrapper fieldbusWrapper)
        {
            // motion is stored in a field and built over the given wrapper. The handlers below are
            // delegates to this instance, so it has to exist before any of them is bound.
            motion = new MotionWrapper(fieldbusWrapper);
            FolderState folder = CreateFolder(ApiFolder, "Motion");

            // int[] maps to a one-dimensional Int32 array, so all control modes return in the
            // single output at index 1.
            CreateMethod(folder, "GetAxisAvailableControlModes",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int[]>("AvailableControlModes") },
                motion.GetAxisAvailableControlModes, "Motion.");
            // Command-shaped, so ErrorId is at output 10.
            CreateMethod(folder, "SetAxisControlMode",
                new[] { Arg<int>("Index"), Arg<int>("ControlMode") },
                CommandStatusArgs(),
                motion.SetAxisControlMode, "Motion.");
            // Twenty-five inputs. After Index come four bit signals as Module, Offset and Invert
            // triples, from PowerStatus to Reset, then four values as Module, Offset and Length
            // triples, from Encoder to TargetTorque. Worked: 1 + 4 × 3 + 4 × 3 = 25.
            CreateMethod(folder, "SetVirtualAxis",
                new[] { Arg<int>("Index"), Arg<int>("PowerStatusModule"), Arg<int>("PowerStatusOffset"), Arg<bool>("PowerStatusInvert"), Arg<int>("AlarmModule"), Arg<int>("AlarmOffset"), Arg<bool>("AlarmInvert"), Arg<int>("PowerControlModule"), Arg<int>("PowerControlOffset"), Arg<bool>("PowerControlInvert"), Arg<int>("ResetModule"), Arg<int>("ResetOffset"), Arg<bool>("ResetInvert"), Arg<int>("EncoderModule"), Arg<int>("EncoderOffset"), Arg<int>("EncoderLength"), Arg<int>("TargetPositionModule"), Arg<int>("TargetPositionOffset"), Arg<int>("TargetPositionLength"), Arg<int>("TargetVelocityModule"), Arg<int>("TargetVelocityOffset"), Arg<int>("TargetVelocityLength"), Arg<int>("TargetTorqueModule"), Arg<int>("TargetTorqueOffset"), Arg<int>("TargetTorqueLength") },
                new[] { Arg<int>("ErrorId") },
                motion.SetVirtualAxis, "Motion.");
            // Cycle is a Double, and the reply is the status block.
            CreateMethod(folder, "SetAxisInterpolation",
                new[] { Arg<int>("Index"), Arg<double>("Cycle") },
                CommandStatusArgs(),
                motion.SetAxisInterpolation, "Motion.");
            // Scaling is given as two Doubles and a Boolean Reverse; the second-encoder node
            // declares the same four inputs.
            CreateMethod(folder, "SetAxisCountsPerUnit",
                new[] { Arg<int>("Index"), Arg<double>("Numerator"), Arg<double>("Denominator"), Arg<bool>("Reverse") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisCountsPerUnit, "Motion.");
            CreateMethod(folder, "SetAxisSecondEncoderCountsPerUnit",
                new[] { Arg<int>("Index"), Arg<double>("Numerator"), Arg<double>("Denominator"), Arg<bool>("Reverse") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisSecondEncoderCountsPerUnit, "Motion.");
            // Polarity, Direction and Encoder are each a single Int32 setting after the axis
            // Index.
            CreateMethod(folder, "SetAxisTorquePolarity",
                new[] { Arg<int>("Index"), Arg<int>("Polarity") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisTorquePolarity, "Motion.");
            CreateMethod(folder, "SetAxisDirection",
                new[] { Arg<int>("Index"), Arg<int>("Direction") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisDirection, "Motion.");
            CreateMethod(folder, "SetAxisEncoder",
                new[] { Arg<int>("Index"), Arg<int>("Encoder") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisEncoder, "Motion.");
            CreateMethod(folder, "EnableAxisUnitConversion",
                new[] { Arg<int>("Index"), Arg<bool>("Active") },
                new[] { Arg<int>("ErrorId") },
                motion.EnableAxisUnitConversion, "Motion.");
            // The switch source is chosen by the Boolean AxisSwitch with ModuleIndex and
            // BitOffset; the limit switch nodes add a sixth input, Enable.
            CreateMethod(folder, "SetAxisHomeSwitch",
                new[] { Arg<int>("Index"), Arg<bool>("AxisSwitch"), Arg<int>("ModuleIndex"), Arg<int>("BitOffset"), Arg<bool>("Invert") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisHomeSwitch, "Motion.");
            CreateMethod(folder, "SetAxisPositiveLimitSwitch",
                new[] { Arg<int>("Index"), Arg<bool>("AxisSwitch"), Arg<int>("ModuleIndex"), Arg<int>("BitOffset"), Arg<bool>("Invert"), Arg<bool>("Enable") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisPositiveLimitSwitch, "Motion.");
            CreateMethod(folder, "SetAxisNegativeLimitSwitch",
                new[] { Arg<int>("Index"), Arg<bool>("AxisSwitch"), Arg<int>("ModuleIndex"), Arg<int>("BitOffset"), Arg<bool>("Invert"), Arg<bool>("Enable") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisNegativeLimitSwitch, "Motion.");
            // Nine inputs: Index, an Int32 ProfileType, then seven Doubles from
            // MinimumFollowingError to Jolt.
            CreateMethod(folder, "SetAxisMotionProfile",
                new[] { Arg<int>("Index"), Arg<int>("ProfileType"), Arg<double>("MinimumFollowingError"), Arg<double>("MaximumFollowingError"), Arg<double>("MaximumVelocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<double>("Jolt") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisMotionProfile, "Motion.");
            // Override factors are three Doubles; SetGroupMotionProfileOverride takes the same
            // three after a group Index.
            CreateMethod(folder, "SetAxisMotionProfileOverride",
                new[] { Arg<int>("Index"), Arg<double>("VelocityFactor"), Arg<double>("AccelerationFactor"), Arg<double>("JerkFactor") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisMotionProfileOverride, "Motion.");
            // Fifteen inputs: Index, ten Doubles from KP to RgFactor, two Booleans, then
            // MinimumOutput and MaximumOutput as Doubles. SetAxisTorquePid declares the same list.
            CreateMethod(folder, "SetAxisVelocityPid",
                new[] { Arg<int>("Index"), Arg<double>("KP"), Arg<double>("KI"), Arg<double>("KILimitPercent"), Arg<double>("KD"), Arg<double>("KV"), Arg<double>("KAA"), Arg<double>("KAD"), Arg<double>("KJ"), Arg<double>("ReducedGainsDelay"), Arg<double>("RgFactor"), Arg<bool>("KIStoppedOnly"), Arg<bool>("KDUseSecondEncoder"), Arg<double>("MinimumOutput"), Arg<double>("MaximumOutput") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisVelocityPid, "Motion.");
            CreateMethod(folder, "SetAxisTorquePid",
                new[] { Arg<int>("Index"), Arg<double>("KP"), Arg<double>("KI"), Arg<double>("KILimitPercent"), Arg<double>("KD"), Arg<double>("KV"), Arg<double>("KAA"), Arg<double>("KAD"), Arg<double>("KJ"), Arg<double>("ReducedGainsDelay"), Arg<double>("RgFactor"), Arg<bool>("KIStoppedOnly"), Arg<bool>("KDUseSecondEncoder"), Arg<double>("MinimumOutput"), Arg<double>("MaximumOutput") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisTorquePid, "Motion.");
            // Every setter in this folder that takes an Int32 ExecutionMode answers with the
            // status block.
            CreateMethod(folder, "SetAxisPositionOffset",
                new[] { Arg<int>("Index"), Arg<double>("Position"), Arg<bool>("Relative"), Arg<int>("ExecutionMode") },
                CommandStatusArgs(),
                motion.SetAxisPositionOffset, "Motion.");
            // The getter returns a Double at output 1 in the plain layout, while SetAxisParameter
            // answers with the status block, so the two put ErrorId at different positions.
            CreateMethod(folder, "GetAxisParameter",
                new[] { Arg<int>("Index"), Arg<int>("ParameterNumber") },
                new[] { Arg<int>("ErrorId"), Arg<double>("Value") },
                motion.GetAxisParameter, "Motion.");
            CreateMethod(folder, "SetAxisParameter",
                new[] { Arg<int>("Index"), Arg<int>("ParameterNumber"), Arg<double>("Value"), Arg<int>("ExecutionMode") },
                CommandStatusArgs(),
                motion.SetAxisParameter, "Motion.");
            // These getters take an Int32 Source after the axis Index and return a Double. The
            // matching setters take the Double directly and return only ErrorId.
            CreateMethod(folder, "GetAxisPosition",
                new[] { Arg<int>("Index"), Arg<int>("Source") },
                new[] { Arg<int>("ErrorId"), Arg<double>("Value") },
                motion.GetAxisPosition, "Motion.");
            CreateMethod(folder, "SetAxisPosition",
                new[] { Arg<int>("Index"), Arg<double>("Position") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisPosition, "Motion.");
            CreateMethod(folder, "GetAxisVelocity",
                new[] { Arg<int>("Index"), Arg<int>("Source") },
                new[] { Arg<int>("ErrorId"), Arg<double>("Value") },
                motion.GetAxisVelocity, "Motion.");
            CreateMethod(folder, "SetAxisVelocity",
                new[] { Arg<int>("Index"), Arg<double>("Velocity") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisVelocity, "Motion.");
            CreateMethod(folder, "GetAxisTorque",
                new[] { Arg<int>("Index"), Arg<int>("Source") },
                new[] { Arg<int>("ErrorId"), Arg<double>("Value") },
                motion.GetAxisTorque, "Motion.");
            CreateMethod(folder, "SetAxisTorque",
                new[] { Arg<int>("Index"), Arg<double>("Torque") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisTorque, "Motion.");
            // The torque offset getter has no Source input.
            CreateMethod(folder, "GetAxisTorqueOffset",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<double>("Value") },
                motion.GetAxisTorqueOffset, "Motion.");
            CreateMethod(folder, "SetAxisTorqueOffset",
                new[] { Arg<int>("Index"), Arg<double>("Torque") },
                new[] { Arg<int>("ErrorId") },
                motion.SetAxisTorqueOffset, "Motion.");
            CreateMethod(folder, "GetAxisFollowingError",
                new[] { Arg<int>("Index"), Arg<int>("Source") },
                new[] { Arg<int>("ErrorId"), Arg<double>("Value") },
                motion.GetAxisFollowingError, "Motion.");
            // Digital inputs and outputs are Booleans addressed by an Int32 number; only the
            // output setter takes ExecutionMode.
            CreateMethod(folder, "GetAxisDigitalInput",
                new[] { Arg<int>("Index"), Arg<int>("InputNumber") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("Value") },
                motion.GetAxisDigitalInput, "Motion.");
            CreateMethod(folder, "GetAxisDigitalOutput",
                new[] { Arg<int>("Index"), Arg<int>("OutputNumber") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("Value") },
                motion.GetAxisDigitalOutput, "Motion.");
            CreateMethod(folder, "SetAxisDigitalOutput",
                new[] { Arg<int>("Index"), Arg<int>("OutputNumber"), Arg<bool>("Value"), Arg<int>("ExecutionMode") },
                CommandStatusArgs(),
                motion.SetAxisDigitalOutput, "Motion.");
            CreateMethod(folder, "GetAxisState",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                motion.GetAxisState, "Motion.");
            // Indexes is an Int32 array. The reply is a ByteString array with no count output,
            // whereas GetGroupsStatus puts a ValueLength before its array.
            CreateMethod(folder, "GetAxesStatus",
                new[] { Arg<int[]>("Indexes") },
                new[] { Arg<int>("ErrorId"), Arg<byte[][]>("Value") },
                motion.GetAxesStatus, "Motion.");
            // State and Direction return as Int32s at outputs 1 and 2.
            CreateMethod(folder, "GetAxisMotionState",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("State"), Arg<int>("Direction") },
                motion.GetAxisMotionState, "Motion.");
            // Ten outputs: ErrorId, then nine Booleans from HomeAbsSwitch at 1 to AxisWarning at
            // 9.
            CreateMethod(folder, "GetAxisInfo",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("HomeAbsSwitch"), Arg<bool>("LimitSwitchPos"), Arg<bool>("LimitSwitchNeg"), Arg<bool>("Simulation"), Arg<bool>("CommunicationReady"), Arg<bool>("ReadyForPowerOn"), Arg<bool>("PowerOn"), Arg<bool>("IsHomed"), Arg<bool>("AxisWarning") },
                motion.GetAxisInfo, "Motion.");
            // The axis error is UInt16, while GetGroupError returns an Int32.
            CreateMethod(folder, "GetAxisError",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<ushort>("Value") },
                motion.GetAxisError, "Motion.");
            CreateMethod(folder, "ResetAxis",
                new[] { Arg<int>("Index") },
                CommandStatusArgs(),
                motion.ResetAxis, "Motion.");
            // Three Booleans follow Index: Enable, EnablePositiveDirection and
            // EnableNegativeDirection.
            CreateMethod(folder, "PowerAxis",
                new[] { Arg<int>("Index"), Arg<bool>("Enable"), Arg<bool>("EnablePositiveDirection"), Arg<bool>("EnableNegativeDirection") },
                CommandStatusArgs(),
                motion.PowerAxis, "Motion.");
            // Eleven inputs in which Index occurs twice, at positions 0 and 9, so only position
            // tells them apart. The reply adds a Double Value11 at output 11.
            CreateMethod(folder, "SetAxisTouchProbe",
                new[] { Arg<int>("Index"), Arg<bool>("WindowOnly"), Arg<double>("FirstPosition"), Arg<double>("LastPosition"), Arg<int>("TouchProbeId"), Arg<bool>("Software"), Arg<bool>("Edge"), Arg<bool>("IndexPulse"), Arg<bool>("AxisSwitch"), Arg<int>("Index"), Arg<int>("Offset") },
                CommandStatusArgs(Arg<double>("Value11")),
                motion.SetAxisTouchProbe, "Motion.");
            // Arg2, Arg4 and Arg5 are byte[][] and so one-dimensional ByteString arrays. Arg1 and
            // Arg3 are Int32 inputs placed before them, and EnableMask is UInt32.
            CreateMethod(folder, "SetAxisCamSwitch",
                new[] { Arg<int>("Index"), Arg<int>("Arg1"), Arg<byte[][]>("Arg2"), Arg<int>("Arg3"), Arg<byte[][]>("Arg4"), Arg<byte[][]>("Arg5"), Arg<uint>("EnableMask"), Arg<int>("ValueSource") },
                CommandStatusArgs(),
                motion.SetAxisCamSwitch, "Motion.");
            // Sixteen inputs with repeated names: Index at positions 0 and 2, and Duration at 10
            // and 14, so only position separates them.
            CreateMethod(folder, "SetAxisCyclicSwitch",
                new[] { Arg<int>("Index"), Arg<bool>("Axis"), Arg<int>("Index"), Arg<int>("Offset"), Arg<double>("StartPosition"), Arg<int>("TrackNumber"), Arg<double>("FirstOnPosition"), Arg<double>("LastOnPosition"), Arg<int>("AxisDirection"), Arg<int>("CamSwitchMode"), Arg<double>("Duration"), Arg<int>("IntervalType"), Arg<double>("Interval"), Arg<int>("DurationType"), Arg<double>("Duration"), Arg<int>("ValueSource") },
                CommandStatusArgs(),
                motion.SetAxisCyclicSwitch, "Motion.");
            CreateMethod(folder, "ReleaseAxis",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId") },
                motion.ReleaseAxis, "Motion.");
            // There is no axis Index. Six Doubles come first, and inputs 6 to 16 have the types of
            // the status block in order: UInt64, two Int32, seven Booleans, Int32.
            CreateMethod(folder, "UpdateCommand",
                new[] { Arg<double>("Position"), Arg<double>("Velocity"), Arg<double>("EndVelocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<ulong>("Arg6"), Arg<int>("Arg7"), Arg<int>("Arg8"), Arg<bool>("Arg9"), Arg<bool>("Arg10"), Arg<bool>("Arg11"), Arg<bool>("Arg12"), Arg<bool>("Arg13"), Arg<bool>("Arg14"), Arg<bool>("Arg15"), Arg<int>("Arg16") },
                CommandStatusArgs(),
                motion.UpdateCommand, "Motion.");
            // Nine inputs: Index, six Doubles from Position to Jerk, then the Int32s Direction and
            // HomingMode.
            CreateMethod(folder, "HomeAxis",
                new[] { Arg<int>("Index"), Arg<double>("Position"), Arg<double>("Velocity"), Arg<double>("EndVelocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("Direction"), Arg<int>("HomingMode") },
                CommandStatusArgs(),
                motion.HomeAxis, "Motion.");
            // StopAxis and HaltAxis share Deceleration and Jerk; only HaltAxis adds an Int32
            // BufferMode.
            CreateMethod(folder, "StopAxis",
                new[] { Arg<int>("Index"), Arg<double>("Deceleration"), Arg<double>("Jerk") },
                CommandStatusArgs(),
                motion.StopAxis, "Motion.");
            CreateMethod(folder, "HaltAxis",
                new[] { Arg<int>("Index"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.HaltAxis, "Motion.");
            // The absolute move carries a Direction. The relative and additive moves take Distance
            // in place of Position and have no Direction.
            CreateMethod(folder, "MoveAxisAbsolute",
                new[] { Arg<int>("Index"), Arg<double>("Position"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("Direction"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.MoveAxisAbsolute, "Motion.");
            CreateMethod(folder, "MoveAxisRelative",
                new[] { Arg<int>("Index"), Arg<double>("Distance"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.MoveAxisRelative, "Motion.");
            CreateMethod(folder, "MoveAxisAdditive",
                new[] { Arg<int>("Index"), Arg<double>("Distance"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.MoveAxisAdditive, "Motion.");
            CreateMethod(folder, "MoveAxisVelocity",
                new[] { Arg<int>("Index"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("Direction"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.MoveAxisVelocity, "Motion.");
            // JogAxis and InchAxis take a Direction but no BufferMode, unlike the moves above.
            CreateMethod(folder, "JogAxis",
                new[] { Arg<int>("Index"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("Direction") },
                CommandStatusArgs(),
                motion.JogAxis, "Motion.");
            CreateMethod(folder, "InchAxis",
                new[] { Arg<int>("Index"), Arg<double>("Distance"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("Direction") },
                CommandStatusArgs(),
                motion.InchAxis, "Motion.");
            // Amplitude is a Double after the axis Index.
            CreateMethod(folder, "TestAxis",
                new[] { Arg<int>("Index"), Arg<double>("Amplitude") },
                CommandStatusArgs(),
                motion.TestAxis, "Motion.");
            // TriggerIndex is an Int32 between Index and BufferMode; GroupWaitForTrigger declares
            // the same three inputs.
            CreateMethod(folder, "AxisWaitForTrigger",
                new[] { Arg<int>("Index"), Arg<int>("TriggerIndex"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.AxisWaitForTrigger, "Motion.");
            // Simulations answer in the plain layout, not the status block: ErrorId, then
            // AccelerationTime, DecelerationTime and Duration as Doubles at outputs 1 to 3. The
            // relative form drops Direction.
            CreateMethod(folder, "SimulateAxisAbsolute",
                new[] { Arg<int>("Index"), Arg<double>("Position"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("Direction") },
                new[] { Arg<int>("ErrorId"), Arg<double>("AccelerationTime"), Arg<double>("DecelerationTime"), Arg<double>("Duration") },
                motion.SimulateAxisAbsolute, "Motion.");
            CreateMethod(folder, "SimulateAxisRelative",
                new[] { Arg<int>("Index"), Arg<double>("Distance"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk") },
                new[] { Arg<int>("ErrorId"), Arg<double>("AccelerationTime"), Arg<double>("DecelerationTime"), Arg<double>("Duration") },
                motion.SimulateAxisRelative, "Motion.");
            // Continuous moves add an EndVelocity Double after Velocity.
            CreateMethod(folder, "MoveAxisContinuousAbsolute",
                new[] { Arg<int>("Index"), Arg<double>("Position"), Arg<double>("Velocity"), Arg<double>("EndVelocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("Direction"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.MoveAxisContinuousAbsolute, "Motion.");
            CreateMethod(folder, "MoveAxisContinuousRelative",
                new[] { Arg<int>("Index"), Arg<double>("Distance"), Arg<double>("Velocity"), Arg<double>("EndVelocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.MoveAxisContinuousRelative, "Motion.");
            // Ten inputs named Arg0 to Arg9: two Int32s, two Booleans and six Doubles.
            CreateMethod(folder, "TuneAxisPid",
                new[] { Arg<int>("Arg0"), Arg<int>("Arg1"), Arg<bool>("Arg2"), Arg<bool>("Arg3"), Arg<double>("Arg4"), Arg<double>("Arg5"), Arg<double>("Arg6"), Arg<double>("Arg7"), Arg<double>("Arg8"), Arg<double>("Arg9") },
                CommandStatusArgs(),
                motion.TuneAxisPid, "Motion.");
            // Outputs 1 to 7 have the same positions and types as SetCamTable's inputs 1 to 7.
            // InterpolationType sits where SetCamTable names its Int32 input Arg4.
            // MasterPositions, SlavePositions and PointParameters are Double arrays.
            CreateMethod(folder, "GetCamTable",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("MasterAbsolute"), Arg<bool>("SlaveAbsolute"), Arg<bool>("Periodic"), Arg<int>("InterpolationType"), Arg<double[]>("MasterPositions"), Arg<double[]>("SlavePositions"), Arg<double[]>("PointParameters") },
                motion.GetCamTable, "Motion.");
            CreateMethod(folder, "SetCamTable",
                new[] { Arg<int>("Index"), Arg<bool>("MasterAbsolute"), Arg<bool>("SlaveAbsolute"), Arg<bool>("Periodic"), Arg<int>("Arg4"), Arg<double[]>("MasterPositions"), Arg<double[]>("SlavePositions"), Arg<double[]>("PointParameters") },
                CommandStatusArgs(),
                motion.SetCamTable, "Motion.");
            // Cam coupling uses Master and Slave in place of Index, with twelve inputs ending in
            // the Int32s Cam and BufferMode.
            CreateMethod(folder, "SetAxisCam",
                new[] { Arg<int>("Master"), Arg<int>("Slave"), Arg<bool>("Permanent"), Arg<double>("MasterOffset"), Arg<double>("SlaveOffset"), Arg<double>("MasterScaling"), Arg<double>("SlaveScaling"), Arg<int>("StartMode"), Arg<double>("StartParameter"), Arg<int>("MasterValueSource"), Arg<int>("Cam"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.SetAxisCam, "Motion.");
            // SimulateAxisCam returns the same eight outputs, so one way of unpacking serves both.
            CreateMethod(folder, "GetAxisCamInfo",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("InSync"), Arg<bool>("EndOfProfile"), Arg<int>("RepetitionCount"), Arg<int>("RowIndex"), Arg<double>("SlaveTargetPosition"), Arg<double>("MinimumSlavePosition"), Arg<double>("MaximumSlavePosition") },
                motion.GetAxisCamInfo, "Motion.");
            CreateMethod(folder, "SimulateAxisCam",
                new[] { Arg<int>("Index"), Arg<double>("MasterPosition"), Arg<double>("MasterOffset"), Arg<double>("SlaveOffset"), Arg<double>("MasterScaling"), Arg<double>("SlaveScaling") },
                new[] { Arg<int>("ErrorId"), Arg<bool>("InSync"), Arg<bool>("EndOfProfile"), Arg<int>("RepetitionCount"), Arg<int>("RowIndex"), Arg<double>("SlaveTargetPosition"), Arg<double>("MinimumSlavePosition"), Arg<double>("MaximumSlavePosition") },
                motion.SimulateAxisCam, "Motion.");
            // SetAxisGear has nine inputs. SetAxisGearInPos keeps all nine and inserts the sync
            // positions, SyncMode, MasterStartDistance and Velocity, fourteen in all.
            CreateMethod(folder, "SetAxisGear",
                new[] { Arg<int>("Master"), Arg<int>("Slave"), Arg<bool>("Permanent"), Arg<double>("Ratio"), Arg<int>("MasterValueSource"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.SetAxisGear, "Motion.");
            CreateMethod(folder, "SetAxisGearInPos",
                new[] { Arg<int>("Master"), Arg<int>("Slave"), Arg<bool>("Permanent"), Arg<double>("Ratio"), Arg<int>("MasterValueSource"), Arg<double>("MasterSyncPosition"), Arg<double>("SlaveSyncPosition"), Arg<int>("SyncMode"), Arg<double>("MasterStartDistance"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.SetAxisGearInPos, "Motion.");
            // Membership is addressed by an Int32 IndexInGroup; AddAxisToGroup also takes the
            // AxisIndex to place there.
            CreateMethod(folder, "AddAxisToGroup",
                new[] { Arg<int>("Index"), Arg<int>("AxisIndex"), Arg<int>("IndexInGroup") },
                new[] { Arg<int>("ErrorId") },
                motion.AddAxisToGroup, "Motion.");
            CreateMethod(folder, "RemoveAxisFromGroup",
                new[] { Arg<int>("Index"), Arg<int>("IndexInGroup") },
                new[] { Arg<int>("ErrorId") },
                motion.RemoveAxisFromGroup, "Motion.");
            CreateMethod(folder, "UngroupAllAxes",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId") },
                motion.UngroupAllAxes, "Motion.");
            // Group queries take CoordSystem as an Int32; this one returns an Int32 at output 1.
            CreateMethod(folder, "GetGroupConfiguration",
                new[] { Arg<int>("Index"), Arg<int>("IndexInGroup"), Arg<int>("CoordSystem") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                motion.GetGroupConfiguration, "Motion.");
            // Group position returns one Double array. Velocity and acceleration also return a
            // Double PathValue at output 2.
            CreateMethod(folder, "GetGroupPosition",
                new[] { Arg<int>("Index"), Arg<int>("CoordSystem"), Arg<int>("Source") },
                new[] { Arg<int>("ErrorId"), Arg<double[]>("Value") },
                motion.GetGroupPosition, "Motion.");
            CreateMethod(folder, "GetGroupVelocity",
                new[] { Arg<int>("Index"), Arg<int>("CoordSystem"), Arg<int>("Source") },
                new[] { Arg<int>("ErrorId"), Arg<double[]>("AxesValues"), Arg<double>("PathValue") },
                motion.GetGroupVelocity, "Motion.");
            CreateMethod(folder, "GetGroupAcceleration",
                new[] { Arg<int>("Index"), Arg<int>("CoordSystem"), Arg<int>("Source") },
                new[] { Arg<int>("ErrorId"), Arg<double[]>("AxesValues"), Arg<double>("PathValue") },
                motion.GetGroupAcceleration, "Motion.");
            // SetKinTransform and GetKinTransform exchange the same Int32 KinType and Double-array
            // KinParameters.
            CreateMethod(folder, "SetKinTransform",
                new[] { Arg<int>("Index"), Arg<int>("KinType"), Arg<double[]>("KinParameters"), Arg<int>("ExecutionMode") },
                CommandStatusArgs(),
                motion.SetKinTransform, "Motion.");
            CreateMethod(folder, "GetKinTransform",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("KinType"), Arg<double[]>("KinParameters") },
                motion.GetKinTransform, "Motion.");
            // The cartesian transform is six Doubles both ways, TransX to RotAngle3; only the
            // setter takes ExecutionMode.
            CreateMethod(folder, "SetCartesianTransform",
                new[] { Arg<int>("Index"), Arg<double>("TransX"), Arg<double>("TransY"), Arg<double>("TransZ"), Arg<double>("RotAngle1"), Arg<double>("RotAngle2"), Arg<double>("RotAngle3"), Arg<int>("ExecutionMode") },
                CommandStatusArgs(),
                motion.SetCartesianTransform, "Motion.");
            CreateMethod(folder, "GetCartesianTransform",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<double>("TransX"), Arg<double>("TransY"), Arg<double>("TransZ"), Arg<double>("RotAngle1"), Arg<double>("RotAngle2"), Arg<double>("RotAngle3") },
                motion.GetCartesianTransform, "Motion.");
            CreateMethod(folder, "GetGroupParameter",
                new[] { Arg<int>("Index"), Arg<int>("ParameterNumber") },
                new[] { Arg<int>("ErrorId"), Arg<double>("Value") },
                motion.GetGroupParameter, "Motion.");
            CreateMethod(folder, "SetGroupParameter",
                new[] { Arg<int>("Index"), Arg<int>("ParameterNumber"), Arg<double>("Value"), Arg<int>("ExecutionMode") },
                CommandStatusArgs(),
                motion.SetGroupParameter, "Motion.");
            // EnableGroup and DisableGroup take the group Index and return only ErrorId.
            CreateMethod(folder, "EnableGroup",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId") },
                motion.EnableGroup, "Motion.");
            CreateMethod(folder, "DisableGroup",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId") },
                motion.DisableGroup, "Motion.");
            // Position is a Double array with one value per group coordinate passed.
            CreateMethod(folder, "SetGroupPositionOffset",
                new[] { Arg<int>("Index"), Arg<double[]>("Position"), Arg<bool>("Relative"), Arg<int>("CoordSystem"), Arg<int>("ExecutionMode") },
                CommandStatusArgs(),
                motion.SetGroupPositionOffset, "Motion.");
            CreateMethod(folder, "SetGroupMotionProfileOverride",
                new[] { Arg<int>("Index"), Arg<double>("VelocityFactor"), Arg<double>("AccelerationFactor"), Arg<double>("JerkFactor") },
                new[] { Arg<int>("ErrorId") },
                motion.SetGroupMotionProfileOverride, "Motion.");
            CreateMethod(folder, "ResetGroup",
                new[] { Arg<int>("Index") },
                CommandStatusArgs(),
                motion.ResetGroup, "Motion.");
            // Same Int32-array input as GetAxesStatus, but the reply adds an Int32 ValueLength at
            // output 1 before the ByteString array at output 2.
            CreateMethod(folder, "GetGroupsStatus",
                new[] { Arg<int[]>("Indexes") },
                new[] { Arg<int>("ErrorId"), Arg<int>("ValueLength"), Arg<byte[][]>("Value2") },
                motion.GetGroupsStatus, "Motion.");
            CreateMethod(folder, "GetGroupState",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                motion.GetGroupState, "Motion.");
            CreateMethod(folder, "GetGroupError",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId"), Arg<int>("Value") },
                motion.GetGroupError, "Motion.");
            // Group stop and halt mirror the axis pair: HaltGroup adds BufferMode.
            CreateMethod(folder, "StopGroup",
                new[] { Arg<int>("Index"), Arg<double>("Deceleration"), Arg<double>("Jerk") },
                CommandStatusArgs(),
                motion.StopGroup, "Motion.");
            CreateMethod(folder, "HaltGroup",
                new[] { Arg<int>("Index"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.HaltGroup, "Motion.");
            // Group jog takes Velocity as a Double array and ends with CoordSystem; InchGroup
            // takes both Distance and Velocity as arrays.
            CreateMethod(folder, "JogGroup",
                new[] { Arg<int>("Index"), Arg<double[]>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem") },
                CommandStatusArgs(),
                motion.JogGroup, "Motion.");
            CreateMethod(folder, "InchGroup",
                new[] { Arg<int>("Index"), Arg<double[]>("Distance"), Arg<double[]>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem") },
                CommandStatusArgs(),
                motion.InchGroup, "Motion.");
            // Ten inputs. Direct moves take VelRatio, AccRatio, DecRatio and JerkRatio where
            // linear moves take Velocity to Jerk, followed by CoordSystem, BufferMode,
            // TransitionMode and the Double-array TransitionParameter.
            CreateMethod(folder, "MoveDirectAbsolute",
                new[] { Arg<int>("Index"), Arg<double[]>("Position"), Arg<double>("VelRatio"), Arg<double>("AccRatio"), Arg<double>("DecRatio"), Arg<double>("JerkRatio"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveDirectAbsolute, "Motion.");
            CreateMethod(folder, "MoveDirectRelative",
                new[] { Arg<int>("Index"), Arg<double[]>("Distance"), Arg<double>("VelRatio"), Arg<double>("AccRatio"), Arg<double>("DecRatio"), Arg<double>("JerkRatio"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveDirectRelative, "Motion.");
            // Linear moves end with the same four inputs as the direct moves: CoordSystem,
            // BufferMode, TransitionMode and TransitionParameter.
            CreateMethod(folder, "MoveLinearAbsolute",
                new[] { Arg<int>("Index"), Arg<double[]>("Position"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveLinearAbsolute, "Motion.");
            CreateMethod(folder, "MoveLinearRelative",
                new[] { Arg<int>("Index"), Arg<double[]>("Distance"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveLinearRelative, "Motion.");
            CreateMethod(folder, "MoveLinearAdditive",
                new[] { Arg<int>("Index"), Arg<double[]>("Distance"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveLinearAdditive, "Motion.");
            // Thirteen inputs: Index, an Int32 CircMode, the Double arrays AuxPoint and EndPoint,
            // an Int32 PathChoice, four Doubles, then the common four-input tail.
            CreateMethod(folder, "MoveCircularAbsolute",
                new[] { Arg<int>("Index"), Arg<int>("CircMode"), Arg<double[]>("AuxPoint"), Arg<double[]>("EndPoint"), Arg<int>("PathChoice"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveCircularAbsolute, "Motion.");
            CreateMethod(folder, "MoveCircularRelative",
                new[] { Arg<int>("Index"), Arg<int>("CircMode"), Arg<double[]>("AuxPoint"), Arg<double[]>("EndPoint"), Arg<int>("PathChoice"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveCircularRelative, "Motion.");
            CreateMethod(folder, "MoveCircularAdditive",
                new[] { Arg<int>("Index"), Arg<int>("CircMode"), Arg<double[]>("AuxPoint"), Arg<double[]>("EndPoint"), Arg<int>("PathChoice"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveCircularAdditive, "Motion.");
            // Helical moves insert Depth and Pitch Doubles after PathChoice, making fifteen
            // inputs.
            CreateMethod(folder, "MoveHelicalAbsolute",
                new[] { Arg<int>("Index"), Arg<int>("CircMode"), Arg<double[]>("AuxPoint"), Arg<double[]>("EndPoint"), Arg<int>("PathChoice"), Arg<double>("Depth"), Arg<double>("Pitch"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveHelicalAbsolute, "Motion.");
            CreateMethod(folder, "MoveHelicalRelative",
                new[] { Arg<int>("Index"), Arg<int>("CircMode"), Arg<double[]>("AuxPoint"), Arg<double[]>("EndPoint"), Arg<int>("PathChoice"), Arg<double>("Depth"), Arg<double>("Pitch"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveHelicalRelative, "Motion.");
            CreateMethod(folder, "MoveHelicalAdditive",
                new[] { Arg<int>("Index"), Arg<int>("CircMode"), Arg<double[]>("AuxPoint"), Arg<double[]>("EndPoint"), Arg<int>("PathChoice"), Arg<double>("Depth"), Arg<double>("Pitch"), Arg<double>("Velocity"), Arg<double>("Acceleration"), Arg<double>("Deceleration"), Arg<double>("Jerk"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter") },
                CommandStatusArgs(),
                motion.MoveHelicalAdditive, "Motion.");
            // Handle is UInt64. SwitchData, OutputData and TrackData are ByteString arrays,
            // SwitchLength and TrackLength are Int32s, and EnableMask is UInt32.
            CreateMethod(folder, "SetGroupPathCamSwitch",
                new[] { Arg<int>("Index"), Arg<ulong>("Handle"), Arg<int>("SwitchLength"), Arg<byte[][]>("SwitchData"), Arg<int>("TrackLength"), Arg<byte[][]>("OutputData"), Arg<byte[][]>("TrackData"), Arg<uint>("EnableMask") },
                CommandStatusArgs(),
                motion.SetGroupPathCamSwitch, "Motion.");
            CreateMethod(folder, "GroupWaitForTrigger",
                new[] { Arg<int>("Index"), Arg<int>("TriggerIndex"), Arg<int>("BufferMode") },
                CommandStatusArgs(),
                motion.GroupWaitForTrigger, "Motion.");
            // Returns ErrorId only, like ReleaseAxis.
            CreateMethod(folder, "ReleaseGroup",
                new[] { Arg<int>("Index") },
                new[] { Arg<int>("ErrorId") },
                motion.ReleaseGroup, "Motion.");
            // Spline data arrive as SplineDataLength plus the ByteString array SplineBytes, and
            // CurveParam is a Double array. The Int32 SplineId is the key that MoveSpline and
            // DeleteSpline also take.
            CreateMethod(folder, "CreateSpline",
                new[] { Arg<int>("Index"), Arg<int>("Mode"), Arg<int>("SplineId"), Arg<int>("Dimension"), Arg<int>("SplineDataLength"), Arg<byte[][]>("SplineBytes"), Arg<double[]>("CurveParam") },
                CommandStatusArgs(),
                motion.CreateSpline, "Motion.");
            // MoveSpline ends with a Double Time after the transition inputs.
            CreateMethod(folder, "MoveSpline",
                new[] { Arg<int>("Index"), Arg<int>("SplineId"), Arg<int>("CoordSystem"), Arg<int>("BufferMode"), Arg<int>("TransitionMode"), Arg<double[]>("TransitionParameter"), Arg<double>("Time") },
                CommandStatusArgs(),
                motion.MoveSpline, "Motion.");
            CreateMethod(folder, "DeleteSpline",
                new[] { Arg<int>("Index"), Arg<int>("SplineId") },
                new[] { Arg<int>("ErrorId") },
                motion.DeleteSpline, "Motion.");
        }
    }
}
