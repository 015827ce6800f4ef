namespace ESIImport
{
    /// <summary>
    /// Types of view selections
    /// </summary>
    public enum ViewSelection
    {
        /// <summary>
        /// Whether to show only the variables that are mapped or every entry.
        /// </summary>
        VariablesMapped,
        All
    }
}
