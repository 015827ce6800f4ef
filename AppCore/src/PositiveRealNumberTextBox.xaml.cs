/*
 * A TextBox that keeps only digits and dots after each edit and reduces repeated dots to the first
 * one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    public class PositiveRealNumberTextBox : TextBox
    {
        private const char DOT = '.';

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Text = GetFilteredTextForPositiveRealNumber(Text);
        }

        public static string GetFilteredTextForPositiveRealNumber(string text)
        {
            var filtered = new string(text.Where(c => char.IsDigit(c) || c == DOT).ToArray());
            // For "1.2.3", the first dot is at index 1. Removing all dots gives "123", and
            // reinserting at index 1 yields "1.23", because nothing before the first dot was
            // removed.
            if (filtered.Count(b => b == '.') > 1)
            {
                // If we have more than 1 dot, keep only a single dot at the first occurence
                int posFirstDot = filtered.IndexOf(DOT);
                filtered = filtered.Replace('.'.ToString(), "");
                filtered = filtered.Insert(posFirstDot, '.'.ToString());
            }
            return filtered;
        }
    }
}
