/*
 * Maps a bool to Visible or Hidden for WPF bindings, so the element keeps its layout space while
 * not shown. The parameter "Inverted" reverses the mapping.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RennoLix.KINGSTAR.AppCore
{
    public class BoolToHidden : IValueConverter
    {
        private enum Parameters { Normal, Inverted }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type throws when unboxed.
            bool boolValue = (bool)value;
            // A null parameter selects Normal; anything else must be a string naming an enum
            // member exactly.
            Parameters Parameter = (parameter == null ? Parameters.Normal : (Parameters)Enum.Parse(typeof(Parameters), (string)parameter));
            if (Parameter == Parameters.Inverted)
            {
                return (!boolValue) ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                return (boolValue) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
