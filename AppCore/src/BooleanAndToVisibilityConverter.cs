/*
 * A WPF multi-value converter that ANDs all its bound values into one flag. A true flag maps to
 * Visible; a false one maps to HiddenVisibility, which is Collapsed unless set. IsInverted flips
 * the flag first, and conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Converts all boolean bindings to visibility.
    /// HIDDEN hides the item, CLOSE removes the item
    /// </summary>
    public class BooleanAndToVisibilityConverter :  IMultiValueConverter
    {
        public BooleanAndToVisibilityConverter()
        {
            HiddenVisibility = Visibility.Collapsed;
            IsInverted = false;
        }

        public Visibility HiddenVisibility { get; set; }
        public bool IsInverted { get; set; }

        public object[] ConvertBack(object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // Values that are not IConvertible, null among them, are skipped, so an empty or
            // all-skipped list counts as true. A string other than True or False makes ToBoolean
            // throw.
            bool isVisiable = values.OfType<IConvertible>().All(System.Convert.ToBoolean);
            if (IsInverted) {
                isVisiable = !isVisiable;
            }
            return isVisiable ? Visibility.Visible : this.HiddenVisibility;
        }
    }
}
