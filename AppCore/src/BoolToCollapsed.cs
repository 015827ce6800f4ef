/*
 * A WPF value converter that maps a bool to Visible or Collapsed. When the binding passes the
 * string "Inverted" as its parameter, the mapping is reversed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RennoLix.KINGSTAR.AppCore
{
    public class BoolToCollapsed : IValueConverter
    {
        private enum Parameters { Normal, Inverted }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool boolValue = (bool)value;
            // A null parameter means Normal. Any other parameter must be a string naming an enum
            // member exactly ("Normal" or "Inverted"), or the cast or Enum.Parse throws.
            Parameters Parameter = (parameter == null ? Parameters.Normal : (Parameters)Enum.Parse(typeof(Parameters), (string)parameter));
            if (Parameter == Parameters.Inverted)
            {
                return (!boolValue) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return (boolValue) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
