/*
 * A TextBox that keeps digits, dots and minus signs and reduces repeated dots to the first one.
 * When DecimalPlaceCount has a value, it also cuts the text after that many characters past the
 * dot.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    public class RealNumberTextBox : TextBox
    {
        private const char DOT = '.';
        private const char MINUS = '-';

        /// <summary>
        /// Registered without a default, so DecimalPlaceCount starts as null and no truncation is
        /// applied.
        /// </summary>
        public static readonly DependencyProperty DecimalPlaceCountProperty =
            DependencyProperty.Register(nameof(DecimalPlaceCount), typeof(int?), typeof(RealNumberTextBox), new FrameworkPropertyMetadata());

        public int? DecimalPlaceCount
        {
            get => (int?)GetValue(DecimalPlaceCountProperty);
            set => SetValue(DecimalPlaceCountProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            string filtered = new string(Text.Where(c => char.IsDigit(c) || c == DOT || c == MINUS).ToArray());
            // Only 1 dot is allowed
            if (filtered.Count(b => b == DOT) > 1)
            {
                // Uses the same first-dot rule as PositiveRealNumberTextBox, so "1.2.3" becomes
                // "1.23".
                int posFirstDot = filtered.IndexOf(DOT);
                filtered = filtered.Replace(DOT.ToString(), "");
                filtered = filtered.Insert(posFirstDot, DOT.ToString());
            }
            if (filtered.Contains(DOT))
            {
                int decimalPlaceCount = getDecimalPlaceCount(filtered);

                // With DecimalPlaceCount 2, "3.14159" has 5 decimals, and Substring(0, 1 + 2 + 1)
                // keeps "3.14". A count of 0 keeps the dot itself, giving "3.".
                if ((DecimalPlaceCount is int) && (decimalPlaceCount > DecimalPlaceCount))
                {
                    // Filtered has too many decimal places, truncate at numumber of allowed decimal digits
                    filtered = filtered.Substring(0, filtered.IndexOf('.') + DecimalPlaceCount.Value + 1);
                }
            }

            Text = filtered;
        }

        private int getDecimalPlaceCount(string filtered)
        {
            int dotPosition = filtered.IndexOf('.');
            // Counts every character after the first dot, minus signs included, so "1.2-" reports
            // 2.
            int decimalPlaceCount = filtered.Length - (dotPosition + 1);
            return decimalPlaceCount;
        }
    }
}
