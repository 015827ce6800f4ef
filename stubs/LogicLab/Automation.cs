// Stand-in for the automation object of LogicLab, the PLC IDE that hosts the KINGSTAR plug-in: the
// object the host hands to AlFramework.Initialize and that AlFramework drives late-bound through
// CallFunction("logiclab.*" | "KScript.*" | "GDBFileTransfer.*") and its HMI, data and window
// members. It holds one project: its global variables, application data blocks, POU sources, the
// project tree, the project's XML data and the files on the device, and answers each call from them. Its device link is a GDBDEVLib.DeviceLink over the device folder: files go to and
// from that folder through it, and its registers hold nothing, so the target reports no licences.
// It has no user interface: nothing is selected in its project tree, the variable picker takes the
// previously assigned variable, else the first, and windows are only recorded by name. Names are
// compared as PLC names are, without regard to case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace LogicLab
{
    public class Automation
    {
        private const int OperationSucceeded = 2;
        private const int NoOccurrencesFound = 1;
        private const int InvalidObjectSpecified = 4;

        private readonly List<Variable> _globals = new List<Variable>();
        private readonly Dictionary<string, string> _sources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DataBlock> _dataBlocks = new Dictionary<string, DataBlock>();
        private readonly Dictionary<string, string> _data = new Dictionary<string, string>();
        private readonly Dictionary<string, TreeNode> _trees = new Dictionary<string, TreeNode>();
        private GDBDEVLib.DeviceLink _deviceLink;

        /// <param name="projectPath">The project file; its folder holds the project's KS_Data.</param>
        /// <param name="deviceDirectory">The folder that stands for the target device's file system.</param>
        public Automation(string projectPath, string deviceDirectory)
        {
            ProjectPath = projectPath;
            DeviceDirectory = deviceDirectory;
        }

        public string ProjectPath { get; }
        public string DeviceDirectory { get; }
        public string Language { get; set; } = "en";
        public bool IsModified { get; private set; }
        public string CurrentWindow { get; private set; } = "";
        public IReadOnlyList<Variable> GlobalVariables => _globals;
        public IReadOnlyDictionary<string, string> Sources => _sources;
        public IReadOnlyDictionary<string, DataBlock> DataBlocks => _dataBlocks;

        public object CallFunction(string function, params object[] args)
        {
            switch (function)
            {
                case "logiclab.ProjectPath": return ProjectPath;
                case "logiclab.ObjectSource":
                    if (args.Length == 1)
                        return _sources.TryGetValue((string)args[0], out var source) ? source : "";
                    _sources[(string)args[0]] = (string)args[1];
                    IsModified = true;
                    return null;
                case "logiclab.Save": IsModified = false; return 0;
                case "logiclab.UnlockComm": return null;
                case "logiclab.GetDeviceLink": return DeviceLink();
                case "logiclab.AddApplicationDB": return AddDataBlock(Convert.ToInt32(args[0]), (string)args[1], (string)args[2], Convert.ToInt32(args[3]), Convert.ToInt32(args[4]));
                case "logiclab.RemoveApplicationDB": IsModified = true; return _dataBlocks.Remove((string)args[1] + Convert.ToInt32(args[0]));
                case "logiclab.GetGlobalVariable": return Find((string)args[0]);
                case "logiclab.DeleteGlobalObject":
                    var removed = _globals.RemoveAll(v => SameName(v.Name, (string)args[0])) > 0;
                    IsModified |= removed;
                    return removed;
                case "logiclab.AddGlobalVariable":
                    return Add((string)args[0], (string)args[1], (string)args[2], (string)args[3], new int[0], args[5], Convert.ToInt32(args[6]), (string)args[7]);
                case "KScript.AddGlobalArrayVariable":
                    var dims = new[] { Convert.ToInt32(args[4]), Convert.ToInt32(args[5]), Convert.ToInt32(args[6]) }.Where(d => d > 0).ToArray();
                    return Add((string)args[0], (string)args[1], (string)args[2], (string)args[3], dims, args[7], Convert.ToInt32(args[8]), (string)args[9]);
                case "logiclab.RefreshGlobalVariables": return true;
                case "logiclab.Refactor": return Refactor(args[0] as Variable, (string)args[1]);
                case "KScript.GetIoVariableNames":
                    return string.Join(",", _globals.Where(v => v.VarIO).Select(v => v.Name));
                case "KScript.KAssignPLCVar_raw":
                    return PickVariable((string)args[2]);
                case "GDBFileTransfer.GDBCopyFileToDevice":
                    return IsOpen(args[0]) && CopyFile((string)args[1], Path.Combine(DeviceDirectory, ((string)args[2]).TrimStart('/', '\\')));
                case "GDBFileTransfer.GDBCopyFileFromDevice":
                    return IsOpen(args[0]) && CopyFile(Path.Combine(DeviceDirectory, ((string)args[1]).TrimStart('/', '\\')), (string)args[2]);
                default:
                    throw new MissingMethodException("LogicLab automation", function);
            }
        }

        public string CurrentLanguage() => Language;

        public bool OpenWindow(string name, string title, string data)
        {
            CurrentWindow = name;
            return true;
        }

        public string GetCurrentWindowName() => CurrentWindow;

        public string DataGet(string path, int index) => _data.TryGetValue(path + "#" + index, out var value) ? value : null;

        public bool DataSet(string path, int index, object value)
        {
            _data[path + "#" + index] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            IsModified = true;
            return true;
        }

        public bool HMIAddElement(string id, string element, string path, string caption, string xmlDataPath, long opType)
        {
            var parent = Node(id, path, true);
            parent.Children.Add(new TreeNode(element, caption));
            return true;
        }

        public bool HMIRemoveElement(string id, string path)
        {
            var node = Node(id, path, false);
            var parent = node == null ? null : Node(id, path.Substring(0, path.LastIndexOf('/')), false);
            return parent != null && parent.Children.Remove(node);
        }

        public string HMIGetCaption(string id, string path) => Node(id, path, false)?.Caption;

        public void HMISetCaption(string id, string path, string caption)
        {
            var node = Node(id, path, false);
            if (node != null)
                node.Caption = caption;
        }

        /// <summary>
        /// Nobody selects an element of the project tree.
        /// </summary>
        public string HMIGetCurElementPath(string id) => "";

        /// <summary>
        /// Adds the block, or replaces the block of that type and index with the new size and mode.
        /// </summary>
        private bool AddDataBlock(int index, string type, string elementType, int size, int mode)
        {
            _dataBlocks[type + index] = new DataBlock(index, type, elementType, size, mode);
            IsModified = true;
            return true;
        }

        private static bool SameName(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private Variable Find(string name) => _globals.FirstOrDefault(v => SameName(v.Name, name));

        /// <summary>
        /// The variable picker, with nobody to pick, as the project's callers open it: any type, data block
        /// and group, no flags. It picks the previously assigned variable, else the first global variable;
        /// with none the picker is dismissed (false).
        /// </summary>
        private object PickVariable(string previousLabel)
        {
            return Find(previousLabel) ?? _globals.FirstOrDefault() ?? (object)false;
        }

        private Variable Add(string name, string type, string dataBlock, string group, int[] dims, object initValue, int attribute, string description)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null || !Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$"))
                return null;
            var address = _globals.Aggregate(0u, (sum, v) => sum + (uint)((v.NumBits * Math.Max(1, v.ElementCount) + 7) / 8));
            var variable = new Variable(this, name, type, dataBlock, group, dims, initValue, attribute, description, address);
            _globals.Add(variable);
            IsModified = true;
            return variable;
        }

        internal void MarkModified() => IsModified = true;

        /// <summary>
        /// Renames the variable and every whole-word use of its name in the POU sources; a project
        /// with unsaved changes is refused first.
        /// </summary>
        private int Refactor(Variable variable, string newName)
        {
            if (variable == null || (Find(newName) ?? variable) != variable)
                return InvalidObjectSpecified;
            if (IsModified)
                return 3;
            var pattern = new Regex(@"\b" + Regex.Escape(variable.Name) + @"\b", RegexOptions.IgnoreCase);
            var names = _sources.Keys.Where(k => pattern.IsMatch(_sources[k])).ToList();
            if (names.Count == 0)
                return NoOccurrencesFound;
            foreach (var key in names)
                _sources[key] = pattern.Replace(_sources[key], newName);
            variable.Name = newName;
            return OperationSucceeded;
        }

        /// <summary>
        /// The project's link to its device; one closed by the plug-in is replaced by a new one.
        /// </summary>
        private GDBDEVLib.DeviceLink DeviceLink()
        {
            if (_deviceLink == null || _deviceLink.IsClosed)
                _deviceLink = new GDBDEVLib.DeviceLink();
            return _deviceLink;
        }

        private bool IsOpen(object deviceLink) => deviceLink is GDBDEVLib.DeviceLink link && link == _deviceLink && !link.IsClosed;

        private static bool CopyFile(string source, string destination)
        {
            if (!File.Exists(source))
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination)));
            File.Copy(source, destination, true);
            return true;
        }

        /// <summary>
        /// Paths name each step as element[n], n counting the parent's children of that element
        /// from 1, e.g. /ROOT[1]/node_Axes[1]/node_Axis[2]. The steps of a path to add under are
        /// created when missing.
        /// </summary>
        private TreeNode Node(string id, string path, bool create)
        {
            if (!_trees.TryGetValue(id, out var node))
            {
                if (!create)
                    return null;
                _trees[id] = node = new TreeNode("", "");
            }
            foreach (var step in (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var m = Regex.Match(step, @"^(.*)\[(\d+)\]$");
                var element = m.Success ? m.Groups[1].Value : step;
                var position = m.Success ? int.Parse(m.Groups[2].Value) : 1;
                var matching = node.Children.Where(c => c.Element == element).ToList();
                while (create && matching.Count < position)
                {
                    var added = new TreeNode(element, element);
                    node.Children.Add(added);
                    matching.Add(added);
                }
                if (matching.Count < position)
                    return null;
                node = matching[position - 1];
            }
            return node;
        }

        private class TreeNode
        {
            public TreeNode(string element, string caption)
            {
                Element = element;
                Caption = caption;
            }

            public string Element { get; }
            public string Caption { get; set; }
            public List<TreeNode> Children { get; } = new List<TreeNode>();
        }
    }

    /// <summary>
    /// An application data block (%I, %Q or %M area) with its element type and size.
    /// </summary>
    public class DataBlock
    {
        public DataBlock(int index, string type, string elementType, int size, int mode)
        {
            Index = index;
            Type = type;
            ElementType = elementType;
            Size = size;
            Mode = mode;
        }

        public int Index { get; }
        public string Type { get; }
        public string ElementType { get; }
        public int Size { get; }
        public int Mode { get; }
    }

    /// <summary>
    /// A global variable of the project. Its value while connected starts at the initial value.
    /// </summary>
    public class Variable
    {
        private static readonly Dictionary<string, int> Bits = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "BOOL", 1 }, { "SINT", 8 }, { "USINT", 8 }, { "BYTE", 8 }, { "INT", 16 }, { "UINT", 16 }, { "WORD", 16 },
            { "DINT", 32 }, { "UDINT", 32 }, { "DWORD", 32 }, { "REAL", 32 }, { "LINT", 64 }, { "ULINT", 64 }, { "LWORD", 64 },
            { "LREAL", 64 }, { "STRING", 8 * 256 }
        };

        private readonly Automation _owner;
        private string _name;
        private string _type;
        private string _dataBlock;
        private string _description;
        private object _initValue;
        private object _value;

        internal Variable(Automation owner, string name, string type, string dataBlock, string group, int[] dims, object initValue, int attribute, string description, uint address)
        {
            _owner = owner;
            _name = name;
            _type = type;
            _dataBlock = string.IsNullOrEmpty(dataBlock) ? "Auto" : dataBlock;
            Group = group;
            Dims = dims.Cast<object>().ToArray();
            _initValue = initValue;
            _value = initValue;
            Attribute = attribute;
            _description = description;
            Address = address;
        }

        public string Name { get => _name; set { _name = value; _owner.MarkModified(); } }
        public string Type { get => _type; set { _type = value; _owner.MarkModified(); } }
        public string DataBlock { get => _dataBlock; set { _dataBlock = value; _owner.MarkModified(); } }
        public string Description { get => _description; set { _description = value; _owner.MarkModified(); } }
        public object InitValue { get => _initValue; set { _initValue = value; _owner.MarkModified(); } }
        public string Group { get; }
        public object Dims { get; }
        public int Attribute { get; }
        public uint Address { get; }
        public int NumBits => BitsOf(Type);

        internal static int BitsOf(string type) => Bits.TryGetValue(type ?? "", out var bits) ? bits : 0;
        public bool IsDataBlock => DataBlock != "Auto";

        /// <summary>
        /// Allocated on an input or output area (%I..., %Q...).
        /// </summary>
        public bool VarIO => DataBlock.StartsWith("%I", StringComparison.OrdinalIgnoreCase) || DataBlock.StartsWith("%Q", StringComparison.OrdinalIgnoreCase);

        internal int ElementCount => ((object[])Dims).Aggregate(1, (n, d) => n * (int)d);

        public bool AllocateOnDataBlock(string dataBlock)
        {
            DataBlock = dataBlock;
            return true;
        }

        public object ReadValue() => _value;

        public bool WriteValue(object value)
        {
            _value = value;
            return true;
        }
    }
}
