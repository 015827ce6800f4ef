using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    public class InputOutputVarData
    {
        /// <summary>
        /// Stored as XML elements because no XmlAttribute is applied, unlike the attributes on
        /// ModuleData.
        /// </summary>
        public string Name { get; set; }
        public IoDataType Type { get; set; }
        public int Offset { get; set; }
        public NumberFormat Format { get; set; }

        public ValueConversionData ConversionInfo { get; set; }
    }

    /// <summary>
    /// How a variable's raw value converts to the value shown: A*x+B, or the raw range mapped to Min..Max
    /// </summary>
    public class ValueConversionData
    {
        public double A { get; set; }

        public double B { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }

        public ValueConversionType Type { get; set; }
    }
}
