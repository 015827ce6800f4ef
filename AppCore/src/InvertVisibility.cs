/*
 * Maps Visible to Collapsed and every other value to Visible, the same in both directions. Hidden
 * does not round-trip: it becomes Visible, and converting back gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RennoLix.KINGSTAR.AppCore
{
    public class InvertVisibility : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Invert((Visibility)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Invert((Visibility)value);
        }

        private static Visibility Invert(Visibility source) => source == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
    }
}
