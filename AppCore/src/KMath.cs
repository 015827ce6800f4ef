using System;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class KMath
    {
        //return null if two input values are null
        //return value2 if value1 is Null.
        //return value1 if value2 is Null.
        //return the smaller one if two values are both nonull
        public static double? Min(double? value1, double? value2)
        {
            if (value1 == null && value2 == null)
            {
                return null;
            }
            else if (value1 == null)
            {
                return value2;
            }
            else if (value2 == null)
            {
                return value1;
            }
            else
            {
                // Math.Min returns NaN if either value is NaN.
                return Math.Min((double)value1, (double)value2);
            }
        }

        /// <summary>
        /// Same null rules as Min: null only when both inputs are null, otherwise the single
        /// non-null value or the larger of the two. NaN propagates through Math.Max.
        /// </summary>
        public static double? Max(double? value1, double? value2)
        {
            if (value1 == null && value2 == null)
            {
                return null;
            }
            else if (value1 == null)
            {
                return value2;
            }
            else if (value2 == null)
            {
                return value1;
            }
            else
            {
                return Math.Max((double)value1, (double)value2);
            }
        }
    }
}
