/*
 * Negates a bool in both directions, so it can also serve two-way bindings. The value must be a
 * boxed bool, otherwise unboxing throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RennoLix.KINGSTAR.AppCore
{
    public class InvertBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }
    }
}
