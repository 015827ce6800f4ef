/*
 * Holds a start and end bit pair, derives a numeric sort key from it, and shows it as "start -
 * end".
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class BitRange
    {
        public BitRange(int startBit,int endBit)
        {
            this.StartBit = startBit;
            this.EndBit = endBit;
        }

        public int StartBit { get; private set; }
        public int EndBit { get; private set; }

        /// <summary>
        /// 进行排序的依据
        /// SortSequence 越低，排的越前
        /// </summary>
        public double SortSequence
        {
            get
            {
                //SortSequence为 1.234 1开始位，234结束位
                if (StartBit == EndBit)
                    return StartBit;
                //超过1的情形
                double endBitFraction = EndBit;
                // Divides EndBit by 10 until it is 1 or less, so start 1 and end 234 give 0.234
                // and a key of 1.234.
                while (endBitFraction > 1)
                {
                    endBitFraction /= 10.0;
                }

                return StartBit + endBitFraction;
            }
        }

        public override string ToString()
        {
            return $"{StartBit} - {EndBit}";
        }
    }

}
