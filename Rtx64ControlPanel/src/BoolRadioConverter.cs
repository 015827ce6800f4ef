/*
 * Passes a bool through unchanged, or negated when Inverse is set, so radio buttons can bind to
 * one flag.
 */
using System;

using System.Globalization;

using System.Windows.Data;

namespace Rtx64ControlPanel
{

  public class BoolRadioConverter : System.Windows.Data.IValueConverter
  {

    public bool Inverse { get; set; }



    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {

      var b = (bool)value;

      return Inverse ? !b : b;

    }



    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {

      // Only a checked button writes back (true, or false when inverted); an unchecked one yields
      // null.
      return (bool)value ? Inverse ? false : true : (object)null;

    }

  }

}
