/*
 * Plain data holders that describe one input or output variable by name, IO data type, offset and
 * number format, linked to a ValueConversionData record with A, B, Min, Max and a conversion type.
 */
using System;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class InputOutputVarData
    {
        public string Name { get; set; }

        public IoDataType Type { get; set; }

        public int Offset { get; set; }

        public NumberFormat Format { get; set; }

        public ValueConversionData ConversionInfo { get; set; }
    }

    public class ValueConversionData
    {
        public double A { get; set; }

        public double B { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }

        public ValueConversionType Type { get; set; }

    }
}
