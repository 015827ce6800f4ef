using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// PDO assignment for sub device.
    /// </summary>
    public partial class PdoAssignment : PropertyChangedBase
    {
        /// <summary>
        /// The PDOs assigned to a sub device.
        /// </summary>
        /// <remarks>
        /// This PDOs could be in Tx direction or Rx direction, because there
        /// will be two <see cref="PdoAssignment"/> instance for the same sub device.
        /// </remarks>
        public SmartCollection<IPdoModel> AssignedPdos { get; } = new SmartCollection<IPdoModel>();

        /// <summary>
        /// Indexes of the PDOs excluded by the assigned PDOs.
        /// </summary>
        /// <remarks>
        /// This list is updated on any change of <see cref="AssignedPdos" />.
        /// </remarks>
        public SmartCollection<uint> ExcludedPdos { get; } = new SmartCollection<uint>();

        public PdoAssignment()
        {
            // Initialize ExcludedPdos for the empty collection before subscribing, so it is
            // consistent before any PDO is added.
            UpdateByPdos(null);

            // Recompute when PDOs are added or removed, or when an assigned PDO's Excludes
            // changes.
            AssignedPdos.DoWhenItemsChanged(UpdateByPdos, true,
                nameof(IPdoModel.Excludes));
        }
    }
}
