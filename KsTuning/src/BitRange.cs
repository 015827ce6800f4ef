/*
 * Describes a bit span from StartBit to EndBit, both inclusive, as the owning variable computes
 * them. SortSequence packs both ends into one number so spans can be ordered by start bit.
 */
namespace KsTuning
{
    public class BitRange
    {
        public BitRange(int startBit, int endBit)
        {
            StartBit = startBit;
            EndBit = endBit;
        }

        public int StartBit { get; private set; }
        public int EndBit { get; private set; }

        /// <summary>
        /// A one-bit range sorts by its start bit. Otherwise EndBit is divided by ten until it is
        /// at most one and added as a fraction: start 8, end 15 gives 15 → 1.5 → 0.15, so 8.15.
        /// </summary>
        public double SortSequence
        {
            get
            {
                if (StartBit == EndBit) { return StartBit; }

                double tmp = EndBit;
                while (tmp > 1)
                {
                    tmp /= 10;
                }

                return StartBit + tmp;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", StartBit, EndBit);
        }
    }
}
