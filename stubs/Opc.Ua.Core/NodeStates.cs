// Stand-in for the OPC UA stack (not served here): the server's address-space nodes (folders,
// variables, properties, methods with their call handlers) and the events a server reports.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    public interface INodeIdFactory
    {
        NodeId New(ISystemContext context, NodeState node);
    }

    /// <summary>What a handler knows of the call: the calling session and its user.</summary>
    public interface ISystemContext
    {
        NodeId SessionId { get; }
        IUserIdentity UserIdentity { get; }
        NamespaceTable NamespaceUris { get; }
        INodeIdFactory NodeIdFactory { get; set; }
    }

    public delegate ServiceResult GenericMethodCalledEventHandler(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments);

    public delegate ServiceResult NodeValueSimpleEventHandler(ISystemContext context, NodeState node, ref object value);

    public interface IReference
    {
        NodeId ReferenceTypeId { get; }
        bool IsInverse { get; }
        ExpandedNodeId TargetId { get; }
    }

    public class NodeStateReference : IReference
    {
        public NodeStateReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetId = targetId;
        }

        public NodeId ReferenceTypeId { get; }
        public bool IsInverse { get; }
        public ExpandedNodeId TargetId { get; }
    }

    public abstract class NodeState
    {
        private readonly List<BaseInstanceState> m_children = new List<BaseInstanceState>();
        private readonly List<IReference> m_references = new List<IReference>();

        protected NodeState(NodeClass nodeClass) { NodeClass = nodeClass; }

        public NodeClass NodeClass { get; }
        public NodeId NodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public string SymbolicName { get; set; }
        public uint WriteMask { get; set; }
        public uint UserWriteMask { get; set; }

        internal IList<BaseInstanceState> Children { get { lock (m_children) return m_children.ToList(); } }
        internal IList<IReference> References { get { lock (m_references) return m_references.ToList(); } }

        public void AddChild(BaseInstanceState child)
        {
            child.Parent = this;
            lock (m_children) if (!m_children.Contains(child)) m_children.Add(child);
        }

        public void RemoveChild(BaseInstanceState child)
        {
            lock (m_children) m_children.Remove(child);
        }

        public void AddReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            lock (m_references) m_references.Add(new NodeStateReference(referenceTypeId, isInverse, targetId));
        }

        public override string ToString() => DisplayName?.Text ?? BrowseName?.Name ?? NodeId?.ToString();
    }

    public class NodeStateCollection : List<NodeState> { }

    public class BaseInstanceState : NodeState
    {
        protected BaseInstanceState(NodeClass nodeClass, NodeState parent) : base(nodeClass) { Parent = parent; }

        public NodeState Parent { get; internal set; }
        public NodeId ReferenceTypeId { get; set; }
        public NodeId TypeDefinitionId { get; set; }
    }

    public class BaseObjectState : BaseInstanceState
    {
        public BaseObjectState(NodeState parent) : base(NodeClass.Object, parent) { }

        public byte EventNotifier { get; set; }
    }

    public class FolderState : BaseObjectState
    {
        public FolderState(NodeState parent) : base(parent) { }
    }

    public class BaseVariableState : BaseInstanceState
    {
        public BaseVariableState(NodeState parent) : base(NodeClass.Variable, parent) { }

        public object Value { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; } = ValueRanks.Scalar;
        public StatusCode StatusCode { get; set; }
        /// <summary>Called on each read, before Value is returned; it may replace the value.</summary>
        public NodeValueSimpleEventHandler OnSimpleReadValue;

        internal DataValue ReadValue(ISystemContext context)
        {
            object value = Value;
            ServiceResult result = OnSimpleReadValue?.Invoke(context, this, ref value);
            if (ServiceResult.IsBad(result))
            {
                return new DataValue { StatusCode = result.StatusCode };
            }
            return new DataValue { Value = value, StatusCode = StatusCode };
        }
    }

    public class BaseDataVariableState : BaseVariableState
    {
        public BaseDataVariableState(NodeState parent) : base(parent) { }
    }

    public class DataItemState : BaseDataVariableState
    {
        public DataItemState(NodeState parent) : base(parent) { }
    }

    public class PropertyState<T> : BaseVariableState
    {
        public PropertyState(NodeState parent) : base(parent) { }

        public new T Value
        {
            get { return base.Value is T value ? value : default(T); }
            set { base.Value = value; }
        }
    }

    public class MethodState : BaseInstanceState
    {
        private PropertyState<Argument[]> m_inputArguments;
        private PropertyState<Argument[]> m_outputArguments;

        public MethodState(NodeState parent) : base(NodeClass.Method, parent) { }

        public bool Executable { get; set; }
        public bool UserExecutable { get; set; }
        public GenericMethodCalledEventHandler OnCallMethod;

        /// <summary>The declared inputs; the property node becomes a child of the method.</summary>
        public PropertyState<Argument[]> InputArguments
        {
            get { return m_inputArguments; }
            set { SetArguments(ref m_inputArguments, value); }
        }

        public PropertyState<Argument[]> OutputArguments
        {
            get { return m_outputArguments; }
            set { SetArguments(ref m_outputArguments, value); }
        }

        private void SetArguments(ref PropertyState<Argument[]> field, PropertyState<Argument[]> value)
        {
            if (field != null) RemoveChild(field);
            field = value;
            if (value != null) AddChild(value);
        }

        /// <summary>
        /// Checks the argument count against the declared inputs, hands the handler an output list
        /// sized to the declared outputs, and returns the handler's result.
        /// </summary>
        internal ServiceResult Call(ISystemContext context, IList<object> inputArguments, out IList<object> outputArguments)
        {
            outputArguments = null;
            if (!Executable || !UserExecutable || OnCallMethod == null)
            {
                return StatusCodes.BadNotExecutable;
            }

            int expected = InputArguments?.Value?.Length ?? 0;
            int given = inputArguments?.Count ?? 0;
            // Only the number of inputs is checked here; the real MethodState.Call also checks
            // each input's data type against the declared arguments and reports errors per
            // argument.
            if (given < expected) return StatusCodes.BadArgumentsMissing;
            if (given > expected) return StatusCodes.BadTooManyArguments;

            outputArguments = new List<object>(new object[OutputArguments?.Value?.Length ?? 0]);
            return OnCallMethod(context, this, inputArguments ?? new List<object>(), outputArguments) ?? ServiceResult.Good;
        }
    }

    /// <summary>An event: a set of named fields that the subscribers select from by browse name.</summary>
    public class BaseEventState : BaseObjectState
    {
        private readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

        public BaseEventState(NodeState parent) : base(parent) { }

        protected virtual NodeId EventTypeId => ObjectTypeIds.BaseEventType;

        public void Initialize(ISystemContext context, NodeState source, EventSeverity severity, LocalizedText message)
        {
            lock (m_fields)
            {
                m_fields[BrowseNames.EventId] = Guid.NewGuid().ToByteArray();
                m_fields[BrowseNames.EventType] = EventTypeId;
                m_fields[BrowseNames.SourceNode] = source?.NodeId;
                m_fields[BrowseNames.SourceName] = source?.BrowseName?.Name;
                m_fields[BrowseNames.Time] = DateTime.UtcNow;
                m_fields[BrowseNames.Message] = message;
                m_fields[BrowseNames.Severity] = (ushort)severity;
                OnInitialize(m_fields);
            }
        }

        protected virtual void OnInitialize(IDictionary<string, object> fields) { }

        /// <summary>Sets a field the event has; false for a name it lacks.</summary>
        public bool SetChildValue(ISystemContext context, QualifiedName browseName, object value, bool copy)
        {
            lock (m_fields)
            {
                // The copy flag is ignored and the value is stored as given; the real stack clones
                // the value when copy is true.
                if (browseName == null || !m_fields.ContainsKey(browseName.Name)) return false;
                m_fields[browseName.Name] = value;
                return true;
            }
        }

        internal object GetField(string name)
        {
            lock (m_fields) return name != null && m_fields.TryGetValue(name, out object value) ? value : null;
        }
    }

    public class ProgressEventState : BaseEventState
    {
        public ProgressEventState(NodeState parent) : base(parent) { }

        protected override NodeId EventTypeId => ObjectTypeIds.ProgressEventType;

        protected override void OnInitialize(IDictionary<string, object> fields) { fields[BrowseNames.Progress] = (ushort)0; }
    }
}
