namespace KsTuning.RennoTo
{
    /// <summary>
    /// 各項目タグ定義
    /// </summary>
    public class ElementDef
    {
        // タグ名定義
        public static string tree1 = "tree1";
        /// <summary>
        /// Element names used to build the tuning project XPaths in ElementPath.
        /// </summary>
        public static string ROOT = "ROOT";
        public static string node_ConnectionSettings = "node_ConnectionSettings";
        public static string node_Axes = "node_Axes";
        public static string node_GalvoDor = "node_GalvoDor";
        /// <summary>
        /// node_Axis and node_IO are repeated children under node_Axes and node_GalvoDor.
        /// </summary>
        public static string node_Axis = "node_Axis";

        public static string node_IO = "node_IO";

    }
}
