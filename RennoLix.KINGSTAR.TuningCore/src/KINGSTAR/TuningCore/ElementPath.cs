/*
 * Builds the slash-separated element paths that address nodes of the HMI tree, and reads the item
 * number back out of such a path.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ElementPath
    {
        public const int ELEMENT_MODEL_INDEX_OFFSET = 1;

        public static string Root { get { return "/" + ElementDef.ROOT + "[1]"; } }

        public static string Node_ConnectionSettings { get { return Root + "/" + ElementDef.node_ConnectionSettings + "[1]"; } }

        public static string Axes { get { return Node_ConnectionSettings + "/" + ElementDef.node_Axes + "[1]"; } }

        /// <summary>
        /// treeIndex is 1-based; GetAxisPath(3) gives
        /// "/ROOT[1]/node_ConnectionSettings[1]/node_Axes[1]/node_Axis[3]".
        /// </summary>
        public static string GetAxisPath (int treeIndex) { return String.Format("{0}/{1}[{2}]", Axes, ElementDef.node_Axis, treeIndex); }

        public static string IoModules { get { return Node_ConnectionSettings + "/" + ElementDef.node_GalvoDor + "[1]"; } }
        public static string GetIoPath(int treeIndex) { return String.Format("{0}/{1}[{2}]", IoModules, ElementDef.node_IO, treeIndex); }

        public static string CamTables { get { return Node_ConnectionSettings + "/" + ElementDef.node_CamTables + "[1]"; } }

        public static string GetCamTablePath(int treeIndex) { return String.Format("{0}/{1}[{2}]", CamTables, ElementDef.node_CamTable, treeIndex); }

        /// <summary>
        /// Takes the text after the last '[' and trims ']' and '/', so ".../node_Axis[3]" yields 3;
        /// Int32.Parse throws if that text is not a number.
        /// </summary>
        public static int GetItemIndex(string elementPath) { return Int32.Parse(elementPath.Substring(elementPath.LastIndexOf('[') + 1).TrimEnd(']', '/')); }

        /// <summary>
        /// Converts a 1-based tree index to a 0-based list index, so [3] becomes 2.
        /// </summary>
        public static int GetItemModelIndex(string elementPath) { return ElementPath.GetItemIndex(elementPath) - ELEMENT_MODEL_INDEX_OFFSET; }
    }
}
