namespace ESIImport
{
    /// <summary>
    /// Types of PDO assignment outcome. Note that if the PDO assignment is set to default, the assignment type is converted to
    /// the device defult assignment possiblities: Manual, P, V, T, PV, VP, PVT, VPT
    /// </summary>
    public enum PdoAssignmentType
    {
        /// <summary>
        /// Default is replaced by the device's own possibilities, so it never remains as a final
        /// outcome.
        /// </summary>
        Default,
        Manual,
        /// <summary>
        /// P starts at 100, leaving room for more non-control values below it; the control types
        /// run from 100 to 106 in order.
        /// </summary>
        P = 100,
        V,
        T,
        PV,
        VP,
        PVT,
        VPT
    }
}
