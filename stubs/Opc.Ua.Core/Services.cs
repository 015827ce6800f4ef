// Stand-in for the OPC UA stack (not served here): the request and result types of the services the
// callers use (browse paths, browse, read, monitored items), user identities and endpoints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    public class RequestHeader
    {
        public NodeId AuthenticationToken { get; set; }
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    }

    public class ResponseHeader
    {
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
        public StatusCode ServiceResult { get; set; }
    }

    /// <summary>Strings a response refers to by index; the stand-in's responses carry none.</summary>
    public class StringTable : List<string> { }

    public class DiagnosticInfo { }
    public class DiagnosticInfoCollection : List<DiagnosticInfo> { }

    public class ViewDescription { }

    public enum TimestampsToReturn { Source, Server, Both, Neither }

    public enum BrowseDirection { Forward, Inverse, Both }

    /// <summary>Parses type names in browse paths; the stand-in's paths name no reference types.</summary>
    public interface ITypeTable { }

    public class RelativePathElement
    {
        public NodeId ReferenceTypeId { get; set; } = ReferenceTypeIds.HierarchicalReferences;
        public bool IsInverse { get; set; }
        public QualifiedName TargetName { get; set; }
    }

    public class RelativePath
    {
        public List<RelativePathElement> Elements { get; } = new List<RelativePathElement>();

        /// <summary>
        /// Parses "1:API/1:Fieldbus/1:Name": forward hierarchical steps, each "index:name" with the index
        /// in currentTable, mapped to the same URI's index in targetTable. A URI the target lacks can
        /// match no node.
        /// </summary>
        public static RelativePath Parse(string browsePath, ITypeTable typeTree, NamespaceTable currentTable, NamespaceTable targetTable)
        {
            var path = new RelativePath();
            // Splits on '/' alone, so every step follows hierarchical references forward, and any
            // '.', '<…>' or '&' in a segment stays part of the name. The library's parser instead
            // reads '.' as a step along Aggregates references, '<…>' as a named reference type
            // (with '!' for no subtypes and '#' for inverse), and '&' as an escape. Empty segments
            // such as a leading or doubled '/' are dropped here.
            foreach (string part in (browsePath ?? "").Split('/').Where(p => p.Length > 0))
            {
                int colon = part.IndexOf(':');
                ushort ns = 0;
                string name = part;
                if (colon > 0 && uint.TryParse(part.Substring(0, colon), out uint index))
                {
                    name = part.Substring(colon + 1);
                    int target = targetTable.GetIndex(currentTable.GetString(index));
                    ns = target < 0 ? ushort.MaxValue : (ushort)target;
                }
                path.Elements.Add(new RelativePathElement { TargetName = new QualifiedName(name, ns) });
            }
            return path;
        }
    }

    public class BrowsePath
    {
        public NodeId StartingNode { get; set; }
        public RelativePath RelativePath { get; set; }
    }

    public class BrowsePathCollection : List<BrowsePath> { }

    public class BrowsePathTarget
    {
        public ExpandedNodeId TargetId { get; set; }
    }

    public class BrowsePathTargetCollection : List<BrowsePathTarget> { }

    public class BrowsePathResult
    {
        public StatusCode StatusCode { get; set; }
        public BrowsePathTargetCollection Targets { get; } = new BrowsePathTargetCollection();
    }

    public class BrowsePathResultCollection : List<BrowsePathResult> { }

    public class BrowseDescription
    {
        public NodeId NodeId { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
    }

    public class BrowseDescriptionCollection : List<BrowseDescription> { }

    public class ReferenceDescription
    {
        public NodeId ReferenceTypeId { get; set; }
        public ExpandedNodeId NodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public NodeClass NodeClass { get; set; }
    }

    public class ReferenceDescriptionCollection : List<ReferenceDescription> { }

    public class BrowseResult
    {
        public StatusCode StatusCode { get; set; }
        public ReferenceDescriptionCollection References { get; set; } = new ReferenceDescriptionCollection();
    }

    public class BrowseResultCollection : List<BrowseResult> { }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; } = Attributes.Value;
    }

    public class ReadValueIdCollection : List<ReadValueId> { }

    public class QualifiedNameCollection : List<QualifiedName> { }

    public class SimpleAttributeOperand
    {
        public NodeId TypeDefinitionId { get; set; }
        public QualifiedNameCollection BrowsePath { get; set; } = new QualifiedNameCollection();
        public uint AttributeId { get; set; } = Attributes.Value;
    }

    public class SimpleAttributeOperandCollection : List<SimpleAttributeOperand> { }

    public class MonitoringFilter { }

    /// <summary>Selects the event fields, by browse name, that each notification carries in order.</summary>
    public class EventFilter : MonitoringFilter
    {
        public SimpleAttributeOperandCollection SelectClauses { get; set; } = new SimpleAttributeOperandCollection();

        public void AddSelectClause(NodeId eventTypeId, QualifiedName propertyName)
        {
            var operand = new SimpleAttributeOperand { TypeDefinitionId = eventTypeId };
            operand.BrowsePath.Add(propertyName);
            SelectClauses.Add(operand);
        }
    }

    public class MonitoringParameters
    {
        public uint ClientHandle { get; set; }
        public MonitoringFilter Filter { get; set; }
    }

    public class MonitoredItemCreateRequest
    {
        public ReadValueId ItemToMonitor { get; set; }
        public MonitoringParameters RequestedParameters { get; set; }
    }

    public class MonitoredItemCreateRequestCollection : List<MonitoredItemCreateRequest> { }

    public class MonitoredItemCreateResult
    {
        public StatusCode StatusCode { get; set; }
        public uint MonitoredItemId { get; set; }
    }

    public class MonitoredItemCreateResultCollection : List<MonitoredItemCreateResult> { }

    // ---- user identities ----

    public enum UserTokenType { Anonymous, UserName }

    public class UserIdentityToken { }

    public class AnonymousIdentityToken : UserIdentityToken { }

    public class UserNameIdentityToken : UserIdentityToken
    {
        public string UserName { get; set; }
        /// <summary>The password as sent; the stand-in's channel does not encrypt it.</summary>
        public string DecryptedPassword { get; set; }
    }

    public interface IUserIdentity
    {
        string DisplayName { get; }
        UserTokenType TokenType { get; }
        UserIdentityToken GetIdentityToken();
    }

    public class UserIdentity : IUserIdentity
    {
        private readonly UserIdentityToken m_token;

        public UserIdentity() : this(new AnonymousIdentityToken()) { }
        public UserIdentity(string username, string password) : this(new UserNameIdentityToken { UserName = username, DecryptedPassword = password }) { }
        public UserIdentity(UserIdentityToken token) { m_token = token ?? new AnonymousIdentityToken(); }

        public string DisplayName => m_token is UserNameIdentityToken user ? user.UserName : "Anonymous";
        public UserTokenType TokenType => m_token is UserNameIdentityToken ? UserTokenType.UserName : UserTokenType.Anonymous;
        public UserIdentityToken GetIdentityToken() => m_token;
        public override string ToString() => DisplayName;
    }

    // ---- endpoints ----

    public enum MessageSecurityMode { None = 1 }

    public class EndpointDescription
    {
        public string EndpointUrl { get; set; }
        public MessageSecurityMode SecurityMode { get; set; } = MessageSecurityMode.None;
    }

    public class EndpointConfiguration
    {
        public int OperationTimeout { get; set; }

        public static EndpointConfiguration Create(ApplicationConfiguration applicationConfiguration)
        {
            // Copies only OperationTimeout from the transport quotas, whereas the library's Create
            // also carries over the message, string, byte-string, array and buffer limits and the
            // channel and security-token lifetimes.
            return new EndpointConfiguration { OperationTimeout = applicationConfiguration.TransportQuotas.OperationTimeout };
        }
    }

    public class ConfiguredEndpoint
    {
        /// <param name="collection">The endpoint list it belongs to; the stand-in keeps none.</param>
        public ConfiguredEndpoint(object collection, EndpointDescription description, EndpointConfiguration configuration)
        {
            Description = description;
            Configuration = configuration;
        }

        public EndpointDescription Description { get; }
        public EndpointConfiguration Configuration { get; }
    }

    public static class ClientBase
    {
        /// <summary>Throws unless the response holds one result per request item.</summary>
        public static void ValidateResponse(IList response, IList request)
        {
            if (response == null || request == null || response.Count != request.Count)
            {
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server returned a list without the expected number of elements.");
            }
        }

        /// <summary>An empty list is valid; a filled one must match the request.</summary>
        public static void ValidateDiagnosticInfos(DiagnosticInfoCollection response, IList request)
        {
            if (response != null && response.Count > 0 && response.Count != request.Count)
            {
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server forgot to fill in the DiagnosticInfos array correctly.");
            }
        }
    }
}
