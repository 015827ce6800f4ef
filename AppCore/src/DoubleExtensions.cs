/*
 * Turns float and double values into plain decimal text with no exponent. ToRoundTrip takes the
 * round-trip "r" string and, when it holds an E, rewrites the mantissa digits with the right count
 * of zeros before or after them; ToPureDigits only forwards to it. The rewrite assumes the
 * separator is the single character right after the first digit. IsNearlyInteger compares two
 * roundings of a double.
 */
using System;
using System.ComponentModel.Design;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// 用來顯示出純十進位的數字，目前發現在顯示很小的數字的時候時常會變成科學記號    
        /// </summary>
        public static string ToPureDigits(this double value)
        {
            return RoundTrip.ToRoundTrip(value);   
        }

        public static string ToPureDigits(this float value)
        {
            return RoundTrip.ToRoundTrip(value);
        }

        public static bool IsNearlyInteger(this double value)
        {
            // True when the value rounded to five decimals equals it rounded to a whole number.
            // 2.000004 gives 2 both ways, so true; 2.000006 rounds to 2.00001 and 2, so false.
            return Math.Round((value), 5) == Math.Round(value);
        }

    }

    public static class RoundTrip
    {
        /// <summary>
        /// A cache of zero runs: zeros[n] holds n zeros for n below 1000, and longer runs are built
        /// on demand.
        /// </summary>
        static readonly string[] zeros;

        static RoundTrip()
        {
            zeros = new string[1000];
            for (int i = 0; i < zeros.Length; ++i)
                zeros[i] = new string('0', i);
        }

        public static string ToRoundTrip(float value)
        {
            string s = value.ToString("r");
            int epos = s.IndexOf('E');
            if (epos < 0)
                return s;
            int ei = epos + 1;
            int exp = int.Parse(s.Substring(ei, s.Length - ei));
            int movedDigitCount = 0;
            if (value < 0)
            {
                // A negative mantissa reads -d.ddd, so front is the count of fraction digits.
                // -1.5E+20 gives front 1, and s becomes -15.
                int front = epos - 3;
                if (exp >= 0)
                {
                    if (front > 0)
                    {
                        s = s.Substring(0, 2) + s.Substring(3, front);
                        movedDigitCount = front;
                    }
                    else
                        s = s.Substring(0, 2);
                }
                else
                {
                    // With a negative exponent the sign is dropped here and put back through the
                    // -0. prefix below.
                    if (front > 0)
                    {
                        s = s.Substring(1, 1) + s.Substring(3, front);
                        movedDigitCount = front;
                    }
                    else
                        s = s.Substring(1, 1);
                }
            }
            else
            {
                // A positive mantissa reads d.ddd, so 1.2345E+20 gives front 4 and s becomes
                // 12345. With no fraction, as in 1E+20, only the digit 1 is kept.
                int front = epos - 2;
                if (front > 0)
                {
                    s = s[0] + s.Substring(2, front);
                    movedDigitCount = front;
                }
                else
                    s = s[0].ToString();
            }
            if (exp >= 0)
            {
                // The moved fraction digits already cover part of the exponent, so 12345 needs 20
                // - 4 = 16 trailing zeros.
                exp -= movedDigitCount;
                string z = exp < zeros.Length ?
                    zeros[exp] : new string('0', exp);
                s = s + z;
            }
            else
            {
                // A negative exponent needs -exp-1 zeros after the point. 1.5E-05 gives 4, so 15
                // becomes 0.000015.
                exp = -exp - 1;
                string z = exp < zeros.Length ?
                    zeros[exp] : new string('0', exp);
                if (value < 0)
                    s = "-0." + z + s;
                else
                    s = "0." + z + s;
            }
            return s;
        }

        /// <summary>
        /// Runs the same steps as the float overload, on the double's round-trip text.
        /// </summary>
        public static string ToRoundTrip(double value)
        {
            string s = value.ToString("r");
            int epos = s.IndexOf('E');
            if (epos < 0)
                return s;
            int ei = epos + 1;
            int exp = int.Parse(s.Substring(ei, s.Length - ei));
            int movedDigitCount = 0;
            if (value < 0)
            {
                int front = epos - 3;
                if (exp >= 0)
                {
                    if (front > 0)
                    {
                        s = s.Substring(0, 2) + s.Substring(3, front);
                        movedDigitCount = front;
                    }
                    else
                        s = s.Substring(0, 2);
                }
                else
                {
                    if (front > 0)
                    {
                        s = s.Substring(1, 1) + s.Substring(3, front);
                        movedDigitCount = front;
                    }
                    else
                        s = s.Substring(1, 1);
                }
            }
            else
            {
                int front = epos - 2;
                if (front > 0)
                {
                    s = s[0] + s.Substring(2, front);
                    movedDigitCount = front;
                }
                else
                    s = s[0].ToString();
            }
            if (exp >= 0)
            {
                exp -= movedDigitCount;
                string z = exp < zeros.Length ?
                    zeros[exp] : new string('0', exp);
                s = s + z;
            }
            else
            {
                exp = -exp - 1;
                string z = exp < zeros.Length ?
                    zeros[exp] : new string('0', exp);
                if (value < 0)
                    s = "-0." + z + s;
                else
                    s = "0." + z + s;
            }
            return s;
        }
    }
}
