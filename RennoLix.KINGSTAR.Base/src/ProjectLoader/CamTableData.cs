using RennoLix.KINGSTAR.Base;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents the cam table
    /// </summary>
    public class CamTableData
    {
        /// <summary>
        /// Name of the cam table, which can be set by user
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Index of the cam table on subsystem
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Array of values that belongs to the x-axis of the cam graph
        /// </summary>
        [XmlIgnore]
        public double[] XValues;

        /// <summary>
        /// Array of values that belongs to the y-axis of the cam graph
        /// </summary>
        [XmlIgnore]
        public double[] YValues;

        /// <summary>
        /// Specify to repeat defined cam curve by instead of performing a direct return
        /// </summary>
        public bool Periodic { get; set; }

        /// <summary>
        /// Specify to interpret the values of master axis based on its absolute value
        /// </summary>
        public bool MasterAbsolute { get; set; }

        /// <summary>
        /// Specify to check the values of the slave before applying PTP movement
        /// </summary>
        public bool SlaveAbsolute { get; set; }

        /// <summary>
        /// This is used to calculate a price for the cam movement, if there is any.In default, it is equal to 1
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Specify interpolation type of the cam table
        /// </summary>
        public McCamInterpolationType InterpolationType { get; set; } = McCamInterpolationType.camLinear;
    }
}
