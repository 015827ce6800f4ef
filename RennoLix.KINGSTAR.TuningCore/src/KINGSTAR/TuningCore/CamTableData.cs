/*
 * Settings for one cam table, with Periodic defaulting to false and interpolation defaulting to
 * LinearInterpolation.
 */
using RennoLix.KINGSTAR.Base;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class CamTableData
    {
        public string Name { get; set; }

        public int Index { get; set; }

        public bool MasterAbsolute { get; set; }

        public bool SlaveAbsolute { get; set; }

        public bool Periodic { get; set; } = false;

        public int Length { get; set; }

        public McCamInterpolationType InterpolationType { get; set; } = McCamInterpolationType.LinearInterpolation;

        /// <summary>
        /// Both point arrays are XmlIgnore, so the XML project file leaves them out;
        /// SubsystemDataSaver writes each table's positions to its own binary file instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public double[] XValues;

        [System.Xml.Serialization.XmlIgnore]
        public double[] YValues;
    }
}
