/*
 * Builds 1-based XPath strings for the tuning settings tree by nesting each property inside the
 * previous one, down from the root through node_ConnectionSettings to node_Axes or node_GalvoDor.
 * GetItemIndex reads the position back out of such a path.
 */
namespace KsTuning.RennoTo
{
    /// <summary>
    /// XPath定義
    /// </summary>
    public class ElementPath
    {
        /// <summary>
        /// /ROOT[1]
        /// </summary>
        public static string Root { get { return $"/{ElementDef.ROOT}[1]"; } }

        /// <summary>
        /// /ROOT[1]/node_ConnectionSettings[1]
        /// </summary>
        public static string node_ConnectionSettings { get { return $"{Root}/{ElementDef.node_ConnectionSettings}[1]"; } }
        /// <summary>
        /// /ROOT[1]/node_ConnectionSettings[1]/node_Axes[1]
        /// </summary>
        public static string Axes { get { return $"{node_ConnectionSettings}/{ElementDef.node_Axes}[1]"; } }

        /// <summary>
        /// treeIndex becomes the XPath position predicate, which is 1-based, so 2 selects the
        /// second node_Axis under Axes.
        /// </summary>
        public static string GetAxisPath(int treeIndex) { return $"{Axes}/{ElementDef.node_Axis}[{treeIndex}]"; }

        /// <summary>
        /// /ROOT[1]/node_ConnectionSettings[1]/node_GalvoDor[1]
        /// </summary>
        public static string GalvoDor { get { return $"{node_ConnectionSettings}/{ElementDef.node_GalvoDor}[1]"; } }

        public static string GetIoPath(int treeIndex) { return $"{GalvoDor}/{ElementDef.node_IO}[{treeIndex}]"; }


        /// <summary>
        /// パスから各要素のインデックスを返す
        /// パスが「/ROOT[1]/node_ConnectionSettings[1]/node_Axes[1]/node_Axis[2]」のときにnode_Axis[2]からインデックス2を返す
        /// </summary>
        /// <param name="elementPath">パス文字列</param>
        /// <returns>インデックス</returns>
        public static int GetItemIndex(string elementPath)
        {
            // For "…/node_Axis[2]", LastIndexOf('[') leaves "2]". TrimEnd also strips a trailing
            // '/', so "node_IO[3]/" gives 3. A path with no '[' makes int.Parse throw
            // FormatException.
            return int.Parse(elementPath.Substring(elementPath.LastIndexOf('[')+1).TrimEnd(']', '/'));
        }
    }
}
