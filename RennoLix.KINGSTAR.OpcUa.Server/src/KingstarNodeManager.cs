/*
 * Builds an OPC UA address space and routes its method calls. An "API" folder and the HMI folder
 * owned by OpcDa are linked under the standard Objects folder, and the method nodes for fieldbus,
 * motion and management are added through helper calls. Every node is registered as a predefined
 * node, and handle lookup resolves only those. Each method callback is wrapped in debug logging.
 * When a session closes, its state is cleared from the wrappers and the client manager, its open
 * file handles are closed and its temporary files are deleted.
 */
using Opc.Ua;
using Opc.Ua.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RennoLix.KINGSTAR.OpcUa.Server
{

    public partial class KingstarNodeManager : CustomNodeManager2
    {
        /// <summary>
        /// Passed to OpcDaManager, and its ClientManager is cleared per session in SessionClosing.
        /// </summary>
        private KingstarServer _server;
        /// <summary>
        /// Built in the constructor. CreateAddressSpace publishes its HmiFolder under Objects, and
        /// UnloadRtApi forwards to it.
        /// </summary>
        public OpcDaManager OpcDa;

        /// <summary>
        /// fieldbus and motion start as null and are null-checked before each use in SessionClosing
        /// and UnloadRtApi.
        /// </summary>
        private FieldbusWrapper fieldbus = null;
        private MotionWrapper motion = null;
        private ManagementWrapper management = null;
        public Opc.Ua.NodeId ManagementNodeId;

        #region 私有成员

        /// <summary>
        /// The configuration for the server.
        /// </summary>
        private KingstarServerConfiguration m_configuration;

        /// <summary>
        /// 模拟器定时器
        /// </summary>
        private Timer m_simulationTimer;

        /// <summary>
        /// 节点ID计数器
        /// 用于生成唯一的节点ID
        /// </summary>
        private uint m_nodeIdCounter = 0;

        #endregion

        /// <summary>
        /// Gives nodes created without an id their NodeId through New(), sets up the namespaces and
        /// loads the extension configuration. OpcDa is created last, after _server has been
        /// assigned.
        /// </summary>
        public KingstarNodeManager(KingstarServer server, IServerInternal serverInternal, ApplicationConfiguration configuration)
        :
            base(serverInternal, configuration)
        {
            _server = server;
            // Registering this manager as the factory makes the SDK call New() for any node that
            // needs an id assigned.
            SystemContext.NodeIdFactory = this;
            // The same URI is passed twice, so NamespaceIndexes holds two entries, and New() reads
            // entry [1]. CreateFolder and CreateMethod use NamespaceIndex instead.
            SetNamespaces("http://www.kingstar.com/", "http://www.kingstar.com/");
            m_configuration = configuration.ParseExtension<KingstarServerConfiguration>();
            // If the configuration has no matching extension, a default instance is used, so
            // m_configuration is never null after construction.
            if (m_configuration == null)
            {
                m_configuration = new KingstarServerConfiguration();
            }
            OpcDa = new OpcDaManager(_server, this);
        }

        /// <summary>
        /// Only the simulation timer is released. Setting the field to null makes a second Dispose
        /// call skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_simulationTimer != null)
                {
                    Utils.SilentDispose(m_simulationTimer);
                    m_simulationTimer = null;
                }
            }
        }

        /// <summary>
        /// The counter is incremented before use, so ids start at 1. For example, the third call
        /// returns numeric id 3. The counter is never reset, so ids are not reused during the
        /// manager's lifetime.
        /// </summary>
        public override Opc.Ua.NodeId New(ISystemContext context, NodeState node)
        {
            uint id = ++m_nodeIdCounter;
            return new Opc.Ua.NodeId(id, NamespaceIndexes[1]);
        }


        /// <summary>
        /// Returns an empty collection, so every predefined node comes from the AddPredefinedNode
        /// calls made while CreateAddressSpace runs.
        /// </summary>
        protected override NodeStateCollection LoadPredefinedNodes(ISystemContext context)
        {
            NodeStateCollection predefinedNodes = new NodeStateCollection();
            
            return predefinedNodes;
        }


        /// <summary>
        /// Per-session cleanup runs in a fixed order: first the motion and fieldbus wrappers and
        /// the client manager, then the file handles, then the temporary files, and finally both
        /// session maps.
        /// </summary>
        public override void SessionClosing(OperationContext context, NodeId sessionId, bool deleteSubscriptions)
        {
            Console.WriteLine("Session closing");

            // 清理该会话的运动状态
            if (motion != null)
            {
                motion.RemoveSession(sessionId);
            }

            if (fieldbus != null)
            {
                fieldbus.RemoveSession(sessionId);
            }

            if (_server.ClientManager != null)
            {
                _server.ClientManager.RemoveSession(sessionId);
            }

            // 清理该会话打开的文件
            List<ulong> hFiles;
            // Each handle listed for the session is looked up in the shared OpenedFiles map. A
            // handle that is no longer there is skipped, and a handle that is found is closed and
            // removed so other sessions cannot look it up.
            if (management.SessionOpenedFiles.TryGetValue(sessionId, out hFiles))
            {
                foreach (var h in hFiles)
                {
                    System.IO.FileStream fs;
                    if (management.OpenedFiles.TryGetValue(h, out fs))
                    {
                        fs.Close();
                        management.OpenedFiles.Remove(h);
                    }
                }
            }

            // 清理该会话创建的临时文件
            List<string> tmpFiles;
            if (management.SessionTmpFiles.TryGetValue(sessionId, out tmpFiles))
            {
                // Only paths that still exist are tried. Each deletion swallows its own exception,
                // so one locked file does not stop the remaining deletions or the session close.
                foreach (var tmpFile in tmpFiles.Where(f => System.IO.File.Exists(f)))
                {
                    try
                    {
                        System.IO.File.Delete(tmpFile);
                    }
                    catch
                    {
                        // 忽略删除失败
                    }
                }
            }

            // Both session entries are removed whether or not they were present. Dictionary.Remove
            // simply returns false for a missing key.
            management.SessionOpenedFiles.Remove(sessionId);
            management.SessionTmpFiles.Remove(sessionId);
        }

        /// <summary>
        /// Forwards the unload to the fieldbus wrapper and to OpcDa, each only when it is non-null.
        /// </summary>
        public void UnloadRtApi()
        {
            if (fieldbus != null)
            {
                fieldbus.UnloadRtApi();
            }

            if (OpcDa != null)
            {
                OpcDa.UnloadRtApi();
            }
        }

        /// <summary>
        /// Lets other types in the assembly register nodes through the protected AddPredefinedNode.
        /// </summary>
        internal void AddNode(ISystemContext context, BaseInstanceState state)
        {
            AddPredefinedNode(context, state);
        }

        /// <summary>
        /// The folder's NodeId is the plain string name, so "API" becomes a string id "API" in
        /// NamespaceIndex, and two folders with the same name get the same id. A WriteMask of 0
        /// makes its attributes read-only to clients. When parent is null, the caller must link the
        /// folder into the address space itself, as CreateAddressSpace does for the root.
        /// </summary>
        internal FolderState CreateFolder(NodeState parent, string name)
        {
            FolderState folder = new FolderState(parent);

            folder.SymbolicName = name;
            folder.ReferenceTypeId = Opc.Ua.ReferenceTypeIds.Organizes;
            folder.TypeDefinitionId = Opc.Ua.ObjectTypeIds.FolderType;
            folder.NodeId = new Opc.Ua.NodeId(name, NamespaceIndex);
            folder.BrowseName = new Opc.Ua.QualifiedName(name, NamespaceIndex);
            folder.DisplayName = new Opc.Ua.LocalizedText("en", name);
            folder.WriteMask = 0;
            folder.UserWriteMask = 0;
            folder.EventNotifier = Opc.Ua.EventNotifiers.None;

            if (parent != null)
            {
                parent.AddChild(folder);
            }

            return folder;
        }


        // Inherited Core Functions

        public override void CreateAddressSpace(IDictionary<Opc.Ua.NodeId, IList<IReference>> externalReferences)
        {
            // Holding Lock keeps GetManagerHandle from resolving nodes while the tree is still
            // being built.
            lock (Lock)
            {
                LoadPredefinedNodes(SystemContext, externalReferences);

                IList<IReference> references = null;
                // Makes sure the Objects folder has a reference list, so the forward references
                // added below have somewhere to go.
                if (!externalReferences.TryGetValue(Opc.Ua.ObjectIds.ObjectsFolder, out references))
                {
                    externalReferences[Opc.Ua.ObjectIds.ObjectsFolder] = references = new List<IReference>();
                }


                FolderState root = CreateFolder(null, "API");
                // The inverse reference from root to Objects, together with the forward reference
                // stored in externalReferences, lets clients browse in both directions.
                root.AddReference(Opc.Ua.ReferenceTypeIds.Organizes, true, Opc.Ua.ObjectIds.ObjectsFolder);
                references.Add(new NodeStateReference(ReferenceTypeIds.Organizes, false, root.NodeId));
                root.EventNotifier = EventNotifiers.SubscribeToEvents;
                // Registers the root as an event notifier so that events it reports reach the
                // server's Objects and Server notifiers.
                AddRootNotifier(root);
                // The fieldbus methods are created first because the value they return is handed
                // to the motion methods.
                var fieldbusWrapper = CreateFieldbusMethods(root);
                CreateMotionMethods(root, fieldbusWrapper);
                CreateManagementMethods(root);
                // The root is registered after its child methods exist, so the whole subtree is
                // added as predefined nodes in one step.
                AddPredefinedNode(SystemContext, root);

                // The HMI folder is linked under Objects in the same way as the root, but it is
                // not added as a root notifier.
                if (OpcDa != null)
                {
                    FolderState hmi = OpcDa.HmiFolder;
                    hmi.AddReference(Opc.Ua.ReferenceTypeIds.Organizes, true, Opc.Ua.ObjectIds.ObjectsFolder);
                    references.Add(new NodeStateReference(ReferenceTypeIds.Organizes, false, hmi.NodeId));
                    hmi.EventNotifier = EventNotifiers.SubscribeToEvents;
                    AddPredefinedNode(SystemContext, hmi);
                }
            }
        }
        public override void DeleteAddressSpace()
        {
            lock (Lock)
            {
                base.DeleteAddressSpace();
            }
        }

        /// <summary>
        /// Only ids in this manager's namespace that appear in PredefinedNodes get a handle; any
        /// other id returns null. Each handle is marked as validated, so ValidateNode returns its
        /// node without further work.
        /// </summary>
        protected override NodeHandle GetManagerHandle(ServerSystemContext context, Opc.Ua.NodeId nodeId, IDictionary<Opc.Ua.NodeId, NodeState> cache)
        {
            lock (Lock)
            {
                // quickly exclude nodes that are not in the namespace.
                if (!IsNodeIdInNamespace(nodeId))
                {
                    return null;
                }

                if (PredefinedNodes != null)
                {
                    NodeState node = null;

                    if (PredefinedNodes.TryGetValue(nodeId, out node))
                    {
                        NodeHandle handle = new NodeHandle();

                        handle.NodeId = nodeId;
                        handle.Validated = true;
                        handle.Node = node;

                        return handle;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Performs no lazy validation. A handle that is not already validated yields null, and the
        /// node is treated as unknown.
        /// </summary>
        protected override NodeState ValidateNode(ServerSystemContext context, NodeHandle handle, IDictionary<Opc.Ua.NodeId, NodeState> cache)
        {
            if (handle == null)
            {
                return null;
            }

            if (handle.Validated)
            {
                return handle.Node;
            }

            return null;
        }

        /// <summary>
        /// The NodeId is idPrefix + name, so methods with the same name under different parents
        /// need different prefixes to stay unique. For example, prefix "Fb." and name "Start" give
        /// "Fb.Start", with argument nodes "Fb.StartInArgs" and "Fb.StartOutArgs". A null inputs or
        /// outputs array leaves out that argument property.
        /// </summary>
        private void CreateMethod(NodeState parent, string name, Argument[] inputs, Argument[] outputs, GenericMethodCalledEventHandler callback, string idPrefix = "")
        {
            MethodState method = new MethodState(parent);

            method.SymbolicName = name;
            method.ReferenceTypeId = Opc.Ua.ReferenceTypeIds.HasComponent;
            method.NodeId = new Opc.Ua.NodeId(idPrefix + name, NamespaceIndex);
            method.BrowseName = new Opc.Ua.QualifiedName(name, NamespaceIndex);
            method.DisplayName = new Opc.Ua.LocalizedText("en", name);
            method.WriteMask = 0;
            method.UserWriteMask = 0;
            method.Executable = true;
            method.UserExecutable = true;

            if (parent != null)
            {
                parent.AddChild(method);
            }

            if (inputs != null)
            {
                method.InputArguments = new PropertyState<Argument[]>(method);
                method.InputArguments.NodeId = new Opc.Ua.NodeId(idPrefix + method.BrowseName.Name + "InArgs", NamespaceIndex);
                method.InputArguments.BrowseName = Opc.Ua.BrowseNames.InputArguments;
                method.InputArguments.DisplayName = method.InputArguments.BrowseName.Name;
                method.InputArguments.TypeDefinitionId = Opc.Ua.VariableTypeIds.PropertyType;
                method.InputArguments.ReferenceTypeId = Opc.Ua.ReferenceTypeIds.HasProperty;
                method.InputArguments.DataType = Opc.Ua.DataTypeIds.Argument;
                method.InputArguments.ValueRank = Opc.Ua.ValueRanks.OneDimension;
                method.InputArguments.Value = inputs;
            }

            if (outputs != null)
            {
                method.OutputArguments = new PropertyState<Argument[]>(method);
                method.OutputArguments.NodeId = new Opc.Ua.NodeId(idPrefix + method.BrowseName.Name + "OutArgs", NamespaceIndex);
                method.OutputArguments.BrowseName = Opc.Ua.BrowseNames.OutputArguments;
                method.OutputArguments.DisplayName = method.OutputArguments.BrowseName.Name;
                method.OutputArguments.TypeDefinitionId = Opc.Ua.VariableTypeIds.PropertyType;
                method.OutputArguments.ReferenceTypeId = Opc.Ua.ReferenceTypeIds.HasProperty;
                method.OutputArguments.DataType = Opc.Ua.DataTypeIds.Argument;
                method.OutputArguments.ValueRank = Opc.Ua.ValueRanks.OneDimension;
                method.OutputArguments.Value = outputs;
            }

            // Clients always reach the callback through the logging wrapper, never directly.
            method.OnCallMethod = CreateLoggingWrapper(callback) ;
            
        }

        /// <summary>
        /// The result of the original delegate is returned unchanged. The wrapper has no try block,
        /// so any exception from the original delegate propagates to the caller. Logging only
        /// formats strings when debug output is enabled.
        /// </summary>
        public GenericMethodCalledEventHandler CreateLoggingWrapper(GenericMethodCalledEventHandler originalDelegate)
        {
            return (ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments) =>
            {

                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug(
                        $"Session/Method Input:  {context.SessionId}/{method}/In args:  {string.Join(",", inputArguments)}");
                    _logger.Debug(
                        $"Session/Method Output: {context.SessionId}/{method}/Out args: {string.Join(",", outputArguments)}");
                }

                    // call the original delegate.
                    ServiceResult result = originalDelegate(context, method, inputArguments, outputArguments);

                // Logs the ServiceResult after the call has completed, so failed results also
                // appear in the debug log.
                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug(
                        $"Session/Method return: {context.SessionId}/{method}/Return: {result}");
                }

                return result;

            };
        }

    }
}
