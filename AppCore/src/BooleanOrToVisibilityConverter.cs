/*
 * Multi-binding converter that returns Visible when any bound value converts to true, optionally
 * inverting that test, and HiddenVisibility otherwise, which is Collapsed by default.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Linq;

namespace RennoLix.KINGSTAR.AppCore
{
    public class BooleanOrToVisibilityConverter : IMultiValueConverter
    {
        public BooleanOrToVisibilityConverter()
        {
            HiddenVisibility = Visibility.Collapsed;
            IsInverted = false;
        }

        public Visibility HiddenVisibility { get; set; }
        public bool IsInverted { get; set; }

        public object Convert(
            object[] values,
            Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Values that aren't IConvertible, such as DependencyProperty.UnsetValue, are skipped,
            // and an empty array gives false; { false, true } yields Visible, or HiddenVisibility
            // when IsInverted is set.
            var b = values.OfType<IConvertible>().Any(System.Convert.ToBoolean);
            if (IsInverted)
            {
                b = !b;
            }
            return b ? Visibility.Visible : HiddenVisibility;
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
