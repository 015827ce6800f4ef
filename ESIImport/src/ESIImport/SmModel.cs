/*
 * Models one Sync Manager of a device type as the unit to which PDOs are assigned. It exposes the
 * SM's index, type and maximum bit length, and forwards change notifications for the type and bit
 * length from the wrapped DeviceTypeSm. For each of the nine assignment types it keeps a separate
 * PdoAssignment per direction, eighteen in all. They are created with the object and never
 * replaced. Callers reach them only through GetAssignment, which picks one by direction and type.
 */
using System;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// Key unit for assignment between Sync Manager and PDO.
    /// </summary>
    public class SmModel : PropertyChangedBase, ISmModel
    {
        /// <summary>
        /// The constructor sets this through the Index property, so an index of 0 raises no change;
        /// later sets raise Index only when the value differs.
        /// </summary>
        private int _index;

        public SmModel(int index, DeviceTypeSm sm)
        {
            Index = index;
            DeviceSm = sm;

            // nameof of this class's own properties is used as the name watched on DeviceSm.
            // Renaming MaxBitLength or Type here therefore also changes which DeviceSm property is
            // watched.
            DeviceSm.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(MaxBitLength)), nameof(MaxBitLength));
            DeviceSm.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(Type)), nameof(Type));
        }

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value) return;
                _index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }

        /// <summary>
        /// This device type Sync Manager.
        /// </summary>
        public DeviceTypeSm DeviceSm { get; }

        public SmType Type => DeviceSm.Type;

        public uint? MaxBitLength => DeviceSm.MaxBitLength;

        /// <summary>
        /// Each instance has its own AssignedPdos, so a PDO assigned under one type and direction
        /// does not appear under any other.
        /// </summary>
        private PdoAssignment DefaultRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment DefaultTxPdoAssignment { get; } = new PdoAssignment();


        private PdoAssignment ManualRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment ManualTxPdoAssignment { get; } = new PdoAssignment();


        private PdoAssignment PositionRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment PositionTxPdoAssignment { get; } = new PdoAssignment();


        private PdoAssignment VelocityRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment VelocityTxPdoAssignment { get; } = new PdoAssignment();


        private PdoAssignment TorqueRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment TorqueTxPdoAssignment { get; } = new PdoAssignment();


        private PdoAssignment PVRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment PVTxPdoAssignment { get; } = new PdoAssignment();


        private PdoAssignment VPRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment VPTxPdoAssignment { get; } = new PdoAssignment();


        private PdoAssignment PVTRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment PVTTxPdoAssignment { get; } = new PdoAssignment();


        private PdoAssignment VPTRxPdoAssignment { get; } = new PdoAssignment();

        private PdoAssignment VPTTxPdoAssignment { get; } = new PdoAssignment();

        /// <summary>
        /// Get <see cref="PdoAssignment"/> instance about a Sync Manager to
        /// specific PDO direction and PDO type.
        /// </summary>
        /// <param name="pdoDir">PDO direction, Tx or Rx.</param>
        /// <param name="assignmentType">Default, Manual, Position, Velocity, Torque PV, VP, PVT or VPT.</param>
        public PdoAssignment GetAssignment(PdoDir pdoDir, PdoAssignmentType assignmentType)
        {
            // For every type, any direction other than Rx selects the Tx instance. For example,
            // PdoDir.Rx with PV returns PVRxPdoAssignment, and Tx with PV returns
            // PVTxPdoAssignment.
            switch (assignmentType)
            {
                case PdoAssignmentType.Default:
                    return pdoDir != PdoDir.Rx
                        ? DefaultTxPdoAssignment
                        : DefaultRxPdoAssignment;
                case PdoAssignmentType.Manual:
                    return pdoDir != PdoDir.Rx
                        ? ManualTxPdoAssignment
                        : ManualRxPdoAssignment;
                case PdoAssignmentType.P:
                    return pdoDir != PdoDir.Rx
                        ? PositionTxPdoAssignment
                        : PositionRxPdoAssignment;
                case PdoAssignmentType.V:
                    return pdoDir != PdoDir.Rx
                        ? VelocityTxPdoAssignment
                        : VelocityRxPdoAssignment;
                case PdoAssignmentType.T:
                    return pdoDir != PdoDir.Rx
                        ? TorqueTxPdoAssignment
                        : TorqueRxPdoAssignment;
                case PdoAssignmentType.PV:
                    return pdoDir != PdoDir.Rx
                        ? PVTxPdoAssignment
                        : PVRxPdoAssignment;
                case PdoAssignmentType.VP:
                    return pdoDir != PdoDir.Rx
                        ? VPTxPdoAssignment
                        : VPRxPdoAssignment;
                case PdoAssignmentType.PVT:
                    return pdoDir != PdoDir.Rx
                        ? PVTTxPdoAssignment
                        : PVTRxPdoAssignment;
                case PdoAssignmentType.VPT:
                    return pdoDir != PdoDir.Rx
                        ? VPTTxPdoAssignment
                        : VPTRxPdoAssignment;

                // An unhandled assignment type throws NotSupportedException, the same rule as
                // PdoModel.GetSmSelection.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Joins index and type with a colon, so index 2 gives "2:" followed by the string form of
        /// Type.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:{1}", Index, Type);
        }
    }
}
