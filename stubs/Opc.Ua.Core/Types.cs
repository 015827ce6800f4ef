// Stand-in for the OPC UA stack (not served here): the built-in data types (node ids, names, texts,
// status codes, service results) and the well-known ids that the callers name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Opc.Ua
{
    /// <summary>
    /// Only numeric (uint) and string identifiers exist in this stub; the real NodeId also takes
    /// Guid and opaque (byte string) identifiers.
    /// </summary>
    public class NodeId : IEquatable<NodeId>
    {
        public NodeId(uint value, ushort namespaceIndex = 0) { Identifier = value; NamespaceIndex = namespaceIndex; }
        public NodeId(string value, ushort namespaceIndex) { Identifier = value ?? ""; NamespaceIndex = namespaceIndex; }

        public ushort NamespaceIndex { get; }
        /// <summary>A uint (numeric id) or a string.</summary>
        public object Identifier { get; }

        public bool Equals(NodeId other) => !ReferenceEquals(other, null) && other.NamespaceIndex == NamespaceIndex && other.Identifier.Equals(Identifier);
        public override bool Equals(object obj) => Equals(obj as NodeId);
        public override int GetHashCode() => Identifier.GetHashCode() ^ (NamespaceIndex << 16);
        public static bool operator ==(NodeId a, NodeId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(NodeId a, NodeId b) => !(a == b);
        public override string ToString() => (NamespaceIndex == 0 ? "" : "ns=" + NamespaceIndex + ";") + (Identifier is string ? "s=" : "i=") + Identifier;
    }

    /// <summary>A node id as a server hands it out; here always relative to the server's own namespace table.</summary>
    public class ExpandedNodeId
    {
        public ExpandedNodeId(NodeId nodeId) { InnerNodeId = nodeId; }
        internal NodeId InnerNodeId { get; }
        public static implicit operator ExpandedNodeId(NodeId nodeId) => nodeId == null ? null : new ExpandedNodeId(nodeId);
        /// <summary>
        /// The namespace table argument is ignored and the wrapped id comes back unchanged; the
        /// real stack resolves an ExpandedNodeId's namespace URI against the table and can return
        /// null when that URI is not in it.
        /// </summary>
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable) => nodeId?.InnerNodeId;
        public override string ToString() => InnerNodeId?.ToString();
    }

    public class QualifiedName : IEquatable<QualifiedName>
    {
        public QualifiedName(string name, ushort namespaceIndex = 0) { Name = name; NamespaceIndex = namespaceIndex; }
        public string Name { get; }
        public ushort NamespaceIndex { get; }
        public static implicit operator QualifiedName(string name) => name == null ? null : new QualifiedName(name);
        public bool Equals(QualifiedName other) => other != null && other.Name == Name && other.NamespaceIndex == NamespaceIndex;
        public override bool Equals(object obj) => Equals(obj as QualifiedName);
        public override int GetHashCode() => (Name ?? "").GetHashCode() ^ NamespaceIndex;
        /// <summary>
        /// The index prefix is always written, so a name in namespace 0 prints as "0:Name"; the
        /// real QualifiedName leaves out the prefix for namespace 0 and prints just the name.
        /// </summary>
        public override string ToString() => NamespaceIndex + ":" + Name;
    }

    public class LocalizedText
    {
        public LocalizedText(string text) : this(null, text) { }
        public LocalizedText(string locale, string text) { Locale = locale; Text = text; }
        public string Locale { get; }
        public string Text { get; }
        public static implicit operator LocalizedText(string text) => text == null ? null : new LocalizedText(text);
        public override string ToString() => Text;
    }

    /// <summary>Index 0 is always the OPC UA base namespace; the others are appended in order.</summary>
    public class NamespaceTable
    {
        private readonly List<string> m_uris = new List<string> { "http://opcfoundation.org/UA/" };

        public NamespaceTable() { }
        internal NamespaceTable(IEnumerable<string> uris) { m_uris = uris.ToList(); }

        public int Count { get { lock (m_uris) return m_uris.Count; } }

        public ushort Append(string uri) { lock (m_uris) { m_uris.Add(uri); return (ushort)(m_uris.Count - 1); } }

        public int GetIndex(string uri) { lock (m_uris) return m_uris.IndexOf(uri); }

        public string GetString(uint index) { lock (m_uris) return index < m_uris.Count ? m_uris[(int)index] : null; }

        public string[] ToArray() { lock (m_uris) return m_uris.ToArray(); }

        internal ushort GetIndexOrAppend(string uri)
        {
            lock (m_uris)
            {
                int index = m_uris.IndexOf(uri);
                return index >= 0 ? (ushort)index : Append(uri);
            }
        }
    }

    public struct StatusCode
    {
        public StatusCode(uint code) { Code = code; }
        public uint Code { get; }

        public static bool IsBad(StatusCode code) => (code.Code & 0x80000000) != 0;
        public static bool IsGood(StatusCode code) => (code.Code & 0xC0000000) == 0;

        public static implicit operator StatusCode(uint code) => new StatusCode(code);
        public static explicit operator uint(StatusCode code) => code.Code;
        public static bool operator ==(StatusCode a, StatusCode b) => a.Code == b.Code;
        public static bool operator !=(StatusCode a, StatusCode b) => a.Code != b.Code;
        public static bool operator ==(StatusCode a, uint b) => a.Code == b;
        public static bool operator !=(StatusCode a, uint b) => a.Code != b;
        public static bool operator ==(uint a, StatusCode b) => a == b.Code;
        public static bool operator !=(uint a, StatusCode b) => a != b.Code;
        public override bool Equals(object obj) => obj is StatusCode s && s.Code == Code;
        public override int GetHashCode() => Code.GetHashCode();
        public override string ToString() => StatusCodes.GetName(Code) ?? string.Format("0x{0:X8}", Code);
    }

    /// <summary>The codes the callers name or compare, with the values of the OPC UA specification.</summary>
    public static class StatusCodes
    {
        public const uint Good = 0;
        public const uint BadUnexpectedError = 0x80010000;
        public const uint BadResourceUnavailable = 0x80040000;
        public const uint BadEncodingError = 0x80060000;
        public const uint BadTimeout = 0x800A0000;
        public const uint BadServiceUnsupported = 0x800B0000;
        public const uint BadNothingToDo = 0x800F0000;
        public const uint BadUserAccessDenied = 0x801F0000;
        public const uint BadIdentityTokenRejected = 0x80210000;
        public const uint BadSessionIdInvalid = 0x80250000;
        public const uint BadSubscriptionIdInvalid = 0x80280000;
        public const uint BadNodeIdInvalid = 0x80330000;
        public const uint BadNodeIdUnknown = 0x80340000;
        public const uint BadAttributeIdInvalid = 0x80350000;
        public const uint BadNotSupported = 0x803D0000;
        public const uint BadNotFound = 0x803E0000;
        public const uint BadNoMatch = 0x806F0000;
        public const uint BadMethodInvalid = 0x80750000;
        public const uint BadArgumentsMissing = 0x80760000;
        public const uint BadRequestTimeout = 0x80850000;
        public const uint BadSecureChannelClosed = 0x80860000;
        public const uint BadConfigurationError = 0x80890000;
        public const uint BadNotConnected = 0x808A0000;
        public const uint BadOutOfService = 0x808D0000;
        public const uint BadNoDataAvailable = 0x809B0000;
        public const uint BadInvalidArgument = 0x80AB0000;
        public const uint BadInvalidState = 0x80AF0000;
        public const uint BadAccessDenied = 0x80E40000;
        public const uint BadTooManyArguments = 0x80E50000;
        public const uint BadNotExecutable = 0x81110000;

        private static readonly Dictionary<uint, string> s_names = typeof(StatusCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => (uint)f.GetValue(null), f => f.Name);

        public static string GetName(uint code) => s_names.TryGetValue(code, out var name) ? name : null;
    }

    public class ServiceResult
    {
        public static readonly ServiceResult Good = new ServiceResult(StatusCodes.Good);

        public ServiceResult(StatusCode code) : this(code, null) { }
        public ServiceResult(StatusCode code, LocalizedText localizedText) { StatusCode = code; LocalizedText = localizedText; }

        public StatusCode StatusCode { get; }
        public LocalizedText LocalizedText { get; }

        /// <summary>A null result counts as good.</summary>
        public static bool IsBad(ServiceResult result) => result != null && StatusCode.IsBad(result.StatusCode);
        public static bool IsGood(ServiceResult result) => result == null || StatusCode.IsGood(result.StatusCode);

        public static implicit operator ServiceResult(StatusCode code) => new ServiceResult(code);
        public static implicit operator ServiceResult(uint code) => new ServiceResult(code);

        public override string ToString() => LocalizedText?.Text == null ? StatusCode.ToString() : StatusCode + " '" + LocalizedText.Text + "'";
    }

    public class ServiceResultException : Exception
    {
        public ServiceResultException(uint statusCode) : this(new ServiceResult(statusCode)) { }
        public ServiceResultException(uint statusCode, string message) : this(new ServiceResult(statusCode, message)) { }
        public ServiceResultException(ServiceResult result) : base(result?.ToString()) { Result = result ?? ServiceResult.Good; }

        public ServiceResult Result { get; }
        public uint StatusCode => Result.StatusCode.Code;
    }

    public struct Variant
    {
        public Variant(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value?.ToString();
    }

    public class VariantCollection : List<Variant> { }

    /// <summary>
    /// Only a value and a status code are carried; the real DataValue also has source and server
    /// timestamps.
    /// </summary>
    public class DataValue
    {
        public object Value { get; set; }
        public StatusCode StatusCode { get; set; }
    }

    public class DataValueCollection : List<DataValue> { }

    public class Argument
    {
        public string Name { get; set; }
        public LocalizedText Description { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; }
    }

    /// <summary>
    /// Guid (14) and every built-in type after ByteString (NodeId, StatusCode, QualifiedName,
    /// LocalizedText, Variant and the rest) are absent here. ByteString is pinned to 15 so that it
    /// keeps its number from the specification.
    /// </summary>
    public enum BuiltInType { Null, Boolean, SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, Float, Double, String, DateTime, ByteString = 15 }

    /// <summary>
    /// Only four node classes are defined; the real enum also has ObjectType, VariableType,
    /// ReferenceType, DataType and View.
    /// </summary>
    public enum NodeClass { Unspecified = 0, Object = 1, Variable = 2, Method = 4 }

    public enum EventSeverity { High = 900 }

    public static class ObjectIds
    {
        public static readonly NodeId ObjectsFolder = new NodeId(85);
        public static readonly NodeId Server = new NodeId(2253);
    }

    public static class VariableIds
    {
        /// <summary>The server's state (0 = running); the client's keep-alive reads it.</summary>
        public static readonly NodeId Server_ServerStatus_State = new NodeId(2259);
    }

    public static class ObjectTypeIds
    {
        public static readonly NodeId FolderType = new NodeId(61);
        public static readonly NodeId BaseEventType = new NodeId(2041);
        public static readonly NodeId ProgressEventType = new NodeId(11436);
    }

    public static class ReferenceTypeIds
    {
        public static readonly NodeId HierarchicalReferences = new NodeId(33);
        public static readonly NodeId Organizes = new NodeId(35);
        public static readonly NodeId HasProperty = new NodeId(46);
        public static readonly NodeId HasComponent = new NodeId(47);
    }

    public static class VariableTypeIds
    {
        public static readonly NodeId PropertyType = new NodeId(68);
    }

    /// <summary>The data type ids of the built-in types, numbered as BuiltInType.</summary>
    public static class DataTypeIds
    {
        public static readonly NodeId Boolean = new NodeId(1);
        public static readonly NodeId SByte = new NodeId(2);
        public static readonly NodeId Byte = new NodeId(3);
        public static readonly NodeId Int16 = new NodeId(4);
        public static readonly NodeId UInt16 = new NodeId(5);
        public static readonly NodeId Int32 = new NodeId(6);
        public static readonly NodeId UInt32 = new NodeId(7);
        public static readonly NodeId Int64 = new NodeId(8);
        public static readonly NodeId UInt64 = new NodeId(9);
        public static readonly NodeId Float = new NodeId(10);
        public static readonly NodeId Double = new NodeId(11);
        public static readonly NodeId String = new NodeId(12);
        public static readonly NodeId DateTime = new NodeId(13);
        public static readonly NodeId ByteString = new NodeId(15);
        public static readonly NodeId Argument = new NodeId(296);
    }

    public static class ValueRanks
    {
        public const int Scalar = -1;
        public const int OneDimension = 1;
    }

    public static class BrowseNames
    {
        public const string InputArguments = "InputArguments";
        public const string OutputArguments = "OutputArguments";
        public const string EventId = "EventId";
        public const string EventType = "EventType";
        public const string SourceNode = "SourceNode";
        public const string SourceName = "SourceName";
        public const string Time = "Time";
        public const string Message = "Message";
        public const string Severity = "Severity";
        public const string Progress = "Progress";
    }

    public static class EventNotifiers
    {
        public const byte None = 0;
        public const byte SubscribeToEvents = 1;
    }

    public static class Attributes
    {
        public const uint BrowseName = 3;
        public const uint DisplayName = 4;
        public const uint EventNotifier = 12;
        public const uint Value = 13;
    }
}
