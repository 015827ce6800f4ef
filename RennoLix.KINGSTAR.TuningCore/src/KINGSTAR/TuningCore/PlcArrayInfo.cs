/*
 * Describes up to three array dimensions by their highest index, Dimension1Max to Dimension3Max,
 * with each Size property being Max + 1. A Max of 0 counts as an absent dimension, so the default
 * instance is a scalar with one element and no dimensions.
 */
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class PlcArrayInfo
    {
        public PlcArrayInfo()
        { }

        /// <summary>
        /// Takes sizes, not highest indexes; {3, 4} sets maxima 2 and 3, giving ElementCount 12 and
        /// the text "[0..2, 0..3]". Entries beyond the third are ignored.
        /// </summary>
        public PlcArrayInfo(int[] dimensions)
        {
            if (dimensions.Length > 0)
                Dimension1Size = dimensions[0];

            if (dimensions.Length > 1)
                Dimension2Size = dimensions[1];

            if (dimensions.Length > 2)
                Dimension3Size = dimensions[2];
        }

        public bool IsScalar => Dimension1Max == 0;

        public int Dimension1Max { get; set; }
        public int Dimension2Max { get; set; }
        public int Dimension3Max { get; set; }

        public int Dimension1Size
        {
            get { return Dimension1Max + 1; }
            set { Dimension1Max = value - 1; }
        }

        public int Dimension2Size
        {
            get { return Dimension2Max + 1; }
            set { Dimension2Max = value - 1; }
        }

        public int Dimension3Size
        {
            get { return Dimension3Max + 1; }
            set { Dimension3Max = value - 1; }
        }

        public override string ToString()
        {
            var range1 = Dimension1Max == 0 ? null : $"0..{Dimension1Max}";
            var range2 = Dimension2Max == 0 ? null : $"0..{Dimension2Max}";
            var range3 = Dimension3Max == 0 ? null : $"0..{Dimension3Max}";

            if (range1 == null) return LAN.NO;
            if (range2 == null) return "[" + range1 + "]";
            if (range3 == null) return "[" + range1 + ", " + range2 + "]";
            return "[" + range1 + ", " + range2 + ", " + range3 + "]";
        }

        public int ElementCount
        {
            get
            {
                // A dimension of size 1 has Max 0 and is treated as absent here and in
                // DimensionCount and ToString.
                if (Dimension3Max > 0)
                    return ((Dimension1Max + 1) * (Dimension2Max + 1) * (Dimension3Max + 1));

                if (Dimension2Max > 0)
                    return ((Dimension1Max + 1) * (Dimension2Max + 1));

                if (Dimension1Max > 0)
                    return (Dimension1Max + 1);

                return 1;
            }
        }

        public ushort DimensionCount
        {
            get
            {
                if (Dimension3Max > 0)
                    return 3;

                if (Dimension2Max > 0)
                    return 2;

                if (Dimension1Max > 0)
                    return 1;

                return 0;
            }
        }
    }
}
