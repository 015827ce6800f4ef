using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ESIImport
{
    /// <summary>
    /// A contract to provide information of a PDO and a PDO's sm information
    /// </summary>
    public interface IPdoModel : INotifyPropertyChanged
    {
        /// <summary>
        /// PDO index
        /// </summary>
        uint Index { get; }
        /// <summary>
        /// PDO index in hex string
        /// </summary>
        string IndexHex { get; }
        /// <summary>
        /// PDO direction
        /// </summary>
        PdoDir PdoDir { get; }
        /// <summary>
        /// PDO's total bit length
        /// </summary>
        int BitLength { get; }
        /// <summary>
        /// PDO's excluding PDO index collection
        /// </summary>
        List<uint> Excludes { get; }
        /// <summary>
        /// Excluded sm index by the PDO, -1 if not excluded
        /// </summary>
        int ExcludedSm { get; }
        /// <summary>
        /// Whether the PDO is mandatory
        /// </summary>
        bool Mandatory { get;}
        /// <summary>
        /// Whether this PDO sits in the device's default sm rather than one chosen for it.
        /// </summary>
        bool IsDefaultSm { get; }
        /// <summary>
        /// Device PDO object
        /// </summary>
        KSPdo KSPdo { get;}
        /// <summary>
        /// Gets and sets the sm index for each assignment type and raises KSPdoSmChanged when one
        /// of them changes.
        /// </summary>
        IKSPdoSmAccess KSPdoSm { get; }
        /// <summary>
        /// Manually selected sm index can be 2(2+)
        /// </summary>
        SmSelection ManualSmSelection { get; }
        /// <summary>
        /// Position control pdo assigned sm index
        /// </summary>
        SmSelection PositionSmSelection { get; }
        /// <summary>
        /// Velocity control pdo assigned sm index
        /// </summary>
        SmSelection VelocitySmSelection { get; }
        /// <summary>
        /// Torque control pdo assigned sm index
        /// </summary>
        SmSelection TorqueSmSelection { get; }
        /// <summary>
        /// Position/Velocity control (PV) pdo assigned sm index
        /// </summary>
        SmSelection PVSmSelection { get; }
        /// <summary>
        /// PV/VP pdo assigned sm index
        /// </summary>
        SmSelection VPSmSelection { get; }
        /// <summary>
        /// PV/T pdo assigned sm index
        /// </summary>
        SmSelection PVTSmSelection { get; }
        /// <summary>
        /// VP/T pdo assigned sm index
        /// </summary>
        SmSelection VPTSmSelection { get; }
        /// <summary>
        /// Returns the assigned sm index by pdo assignment type
        /// </summary>
        /// <param name="assignmentType"></param>
        SmSelection GetSmSelection(PdoAssignmentType assignmentType);
        /// <summary>
        /// Returns every sm index this PDO can be assigned
        /// </summary>
        /// <returns></returns>
        IEnumerable<SmSelection> GetSmSelections();
    }
}
