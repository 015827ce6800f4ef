/*
 * Publishes the PLC runtime's global symbols as OPC UA variables under HMI/PLC, with a User folder
 * beside them. The constructor builds the three folders. TryLoadRtApi opens the symbol library's
 * workspace, lists the global tags and hands each one to AddSymbol, which turns a tag of a known
 * IEC type into a DataItemState. Values are not cached: each client read runs ReadSymbol, which
 * fetches the tag's current value from the library. UnloadRtApi undoes a load by closing the tag
 * handles and workspace and removing the nodes. Both calls lock the instance, and the workspace
 * handle marks whether a load is in place.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Text;
using Opc.Ua;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    /// <summary>
    /// The HMI folder: PLC holds a variable for each global symbol of the PLC's symbol table
    /// (LLSymbols64.dll, which speaks to the PLC runtime of this machine), read on demand; User is
    /// the folder of the runtime's user variables.
    /// </summary>
    public class OpcDaManager
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(OpcDaManager));

        /// <summary>The IEC type names of the symbol table and the types their values are read as.</summary>
        private static readonly Dictionary<string, BuiltInType> SymbolTypes = new Dictionary<string, BuiltInType>(StringComparer.OrdinalIgnoreCase)
        {
            { "BOOL", BuiltInType.Boolean }, { "SINT", BuiltInType.SByte }, { "USINT", BuiltInType.Byte }, { "BYTE", BuiltInType.Byte },
            { "INT", BuiltInType.Int16 }, { "UINT", BuiltInType.UInt16 }, { "WORD", BuiltInType.UInt16 }, { "DINT", BuiltInType.Int32 },
            { "UDINT", BuiltInType.UInt32 }, { "DWORD", BuiltInType.UInt32 }, { "LINT", BuiltInType.Int64 }, { "ULINT", BuiltInType.UInt64 },
            { "LWORD", BuiltInType.UInt64 }, { "REAL", BuiltInType.Float }, { "LREAL", BuiltInType.Double }, { "STRING", BuiltInType.String },
        };

        private KingstarServer _server;
        private KingstarNodeManager _nodeManager;
        /// <summary>
        /// Zero means nothing is loaded; TryLoadRtApi returns early when it is set and UnloadRtApi
        /// returns early when it is not.
        /// </summary>
        private IntPtr _workspace = IntPtr.Zero;
        /// <summary>
        /// Only tags that became variables stay here, each still open; AddSymbol fills this list
        /// and _variables together, and UnloadRtApi empties both.
        /// </summary>
        private List<LLSymbolVariable> _symbols = new List<LLSymbolVariable>();
        private List<DataItemState> _variables = new List<DataItemState>();

        public FolderState HmiFolder;
        public FolderState plcFolder;
        public FolderState userFolder;

        public OpcDaManager(KingstarServer server, KingstarNodeManager nodeManager)
        {
            _server = server;
            _nodeManager = nodeManager;
            // A null parent puts HMI at the top of the node manager's tree; PLC and User are its
            // children.
            HmiFolder = nodeManager.CreateFolder(null, "HMI");
            plcFolder = nodeManager.CreateFolder(HmiFolder, "PLC");
            userFolder = nodeManager.CreateFolder(HmiFolder, "User");
        }

        /// <summary>
        /// Opens the PLC's symbol table and publishes its global symbols, once; without a PLC (or
        /// its library) the PLC folder stays empty and the next browse tries again.
        /// </summary>
        public void TryLoadRtApi()
        {
            // The lock keeps a load and an unload on this instance from interleaving.
            lock (this)
            {
                if (_workspace != IntPtr.Zero)
                {
                    return;
                }
                try
                {
                    LLSymServerAddress address = new LLSymServerAddress
                    {
                        protocol = LLSymProtocol.symProtGDB,
                        ip = ConfigurationManager.AppSettings["PlcSymbolServerAddress"],
                        port = ushort.Parse(ConfigurationManager.AppSettings["PlcSymbolServerPort"] ?? "0"),
                        timeout = 1000,
                    };
                    IntPtr workspace = IntPtr.Zero, tags = IntPtr.Zero;
                    uint count = 0;
                    if (LLSymbols.LLSym_Init() != LLSymResult.symResOk
                        || LLSymbols.LLSym_OpenWorkspace(0, ref address, ref workspace) != LLSymResult.symResOk)
                    {
                        return;
                    }
                    // The handle is kept as soon as the workspace opens, so UnloadRtApi can still
                    // close it if listing the tags fails.
                    _workspace = workspace;
                    if (LLSymbols.LLSym_GetGlobalTags(workspace, ref tags, ref count) != LLSymResult.symResOk)
                    {
                        return;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        // The tags block is read as an array of pointers: on a 64-bit process, tag
                        // 2 is at byte offset 16.
                        AddSymbol(Marshal.ReadIntPtr(tags, i * IntPtr.Size));
                    }
                    // This is set only after every tag has been offered to AddSymbol.
                    _server.LinkedToRtx = true;
                }
                catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException || e is FormatException)
                {
                    // Only a missing library, a missing entry point or a badly formatted port are
                    // caught here; any other exception reaches the caller.
                    _logger.Info("No PLC symbol table: " + e.Message);
                }
            }
        }

        private void AddSymbol(IntPtr tag)
        {
            StringBuilder name = new StringBuilder(256), type = new StringBuilder(64);
            // The buffers' capacities are passed by reference as the sizes available to the
            // library.
            ushort nameSize = (ushort)name.Capacity, typeSize = (ushort)type.Capacity;
            if (LLSymbols.LLSym_GetTagName(tag, name, ref nameSize) != LLSymResult.symResOk
                || LLSymbols.LLSym_GetTagDataType(tag, type, ref typeSize) != LLSymResult.symResOk
                || !SymbolTypes.TryGetValue(type.ToString(), out BuiltInType builtInType))
            {
                // A tag that is skipped is closed here, so the only tags left open are those in
                // _symbols, which UnloadRtApi closes.
                LLSymbols.LLSym_CloseTag(tag);
                return;
            }
            LLSymbolVariable symbol = new LLSymbolVariable { Tag = tag, Name = name.ToString(), Type = builtInType };
            _symbols.Add(symbol);

            DataItemState variable = new DataItemState(plcFolder);
            // For example, a symbol named Counter gets the id "PLC.Counter" in this node manager's
            // namespace.
            variable.NodeId = new NodeId("PLC." + symbol.Name, _nodeManager.NamespaceIndex);
            variable.BrowseName = new QualifiedName(symbol.Name, _nodeManager.NamespaceIndex);
            variable.DisplayName = new LocalizedText("en", symbol.Name);
            variable.ReferenceTypeId = ReferenceTypeIds.Organizes;
            // The numbers of the BuiltInType values are the ids of the standard OPC UA data type
            // nodes, so Int32 becomes the Int32 data type.
            variable.DataType = new NodeId((uint)builtInType);
            // The lambda captures this symbol, so every read of the node fetches that tag's live
            // value.
            variable.OnSimpleReadValue = (ISystemContext context, NodeState node, ref object value) => ReadSymbol(symbol, ref value);
            plcFolder.AddChild(variable);
            _variables.Add(variable);
            _nodeManager.AddNode(_nodeManager.SystemContext, variable);
        }

        private ServiceResult ReadSymbol(LLSymbolVariable symbol, ref object value)
        {
            object read = null;
            if (LLSymbols.LLSym_GetTagValue_VARIANT(symbol.Tag, ref read) != LLSymResult.symResOk)
            {
                return StatusCodes.BadNoDataAvailable;
            }
            // The value is converted to the CLR type of the symbol's BuiltInType. REAL maps to
            // Float, which has no System type of that name, so it becomes System.Single; LREAL
            // maps to Double, giving System.Double.
            value = Convert.ChangeType(read, Type.GetType("System." + (symbol.Type == BuiltInType.Float ? "Single" : symbol.Type.ToString())));
            return ServiceResult.Good;
        }

        /// <summary>Closes the symbol table and removes the PLC's variables.</summary>
        public void UnloadRtApi()
        {
            lock (this)
            {
                if (_workspace == IntPtr.Zero)
                {
                    return;
                }
                // The tags are closed before their workspace, and the library is shut down last.
                foreach (LLSymbolVariable symbol in _symbols)
                {
                    LLSymbols.LLSym_CloseTag(symbol.Tag);
                }
                _symbols.Clear();
                LLSymbols.LLSym_CloseWorkspace(_workspace);
                LLSymbols.LLSym_Shutdown();
                // Clearing the handle lets a later TryLoadRtApi load the symbols again.
                _workspace = IntPtr.Zero;
                foreach (DataItemState variable in _variables)
                {
                    plcFolder.RemoveChild(variable);
                    _nodeManager.RemoveNode(variable);
                }
                _variables.Clear();
            }
        }
    }
}
