/*
 * Converts a double to a pixel GridLength and a GridLength back to its number.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RennoLix.KINGSTAR.AppCore
{
    public class GridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new GridLength((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns only the numeric Value, so a star length 2* comes back as 2 with its unit
            // lost.
            return ((GridLength)value).Value;
        }
    }
}
