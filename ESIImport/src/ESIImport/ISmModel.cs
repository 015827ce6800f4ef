using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight;
using System;
using System.ComponentModel;

namespace ESIImport
{
    /// <summary>
    /// A contract to provide information of a sm
    /// </summary>
    public interface ISmModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Sm index
        /// </summary>
        int Index { get; set; }
        /// <summary>
        /// <see cref="ESIParser.SmType"/>
        /// </summary>
        SmType Type { get; }
        /// <summary>
        /// Maximum bit length of the sm
        /// </summary>
        uint? MaxBitLength { get; }
        /// <summary>
        /// Maps to device sm element
        /// </summary>
        DeviceTypeSm DeviceSm { get; }
        /// <summary>
        /// Returns this sm's PDO assignment for the given direction and assignment type.
        /// </summary>
        PdoAssignment GetAssignment(PdoDir pdoDir, PdoAssignmentType assignmentType);
    }
}
