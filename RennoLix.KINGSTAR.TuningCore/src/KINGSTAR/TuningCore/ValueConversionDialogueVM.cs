/*
 * View model for a dialogue that edits a value conversion: the kind, picked through three
 * radio-style flags, and four coefficients held as text. The text is written and read back in the
 * current culture. The *Val properties parse it each time they are read and return null for text
 * that isn't a number, so the caller decides what to do with bad entries.
 */
using System.Globalization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// The value conversion dialogue: the conversion kind and its coefficients as the user types
    /// them. OK accepts the entries; closing the window any other way leaves IsOK false.
    /// </summary>
    public class ValueConversionDialogueVM : ViewModelBase
    {
        private ValueConversionType _conversionType;
        private string _coefficientAInput;
        private string _constantBInput;
        private string _minInput;
        private string _maxInput;

        public ValueConversionDialogueVM(double a, double b, double min, double max, ValueConversionType type)
        {
            _conversionType = type;
            // Formatting uses the current culture, so under a culture with a decimal comma, 1.5
            // shows as "1,5" and Parse reads it back as 1.5.
            _coefficientAInput = a.ToString(CultureInfo.CurrentCulture);
            _constantBInput = b.ToString(CultureInfo.CurrentCulture);
            _minInput = min.ToString(CultureInfo.CurrentCulture);
            _maxInput = max.ToString(CultureInfo.CurrentCulture);
            OkCommand = new RelayCommand(() => IsOK = true);
        }

        public ValueConversionType ConversionType
        {
            get => _conversionType;
            set
            {
                // Set returns true only when the value really changed, so choosing the kind that
                // is already set raises no notifications.
                if (Set(ref _conversionType, value))
                {
                    RaisePropertyChanged(nameof(IsAxPlusB));
                    RaisePropertyChanged(nameof(IsMinToMax));
                }
            }
        }

        public bool IsAxPlusB
        {
            get => ConversionType == ValueConversionType.AxPlusB;
            // A false write is ignored and only true selects a kind. When the user switches from
            // A*x+B to Min..Max, the view may write IsAxPlusB = false, which changes nothing,
            // while IsMinToMax = true sets the new kind.
            set { if (value) ConversionType = ValueConversionType.AxPlusB; }
        }

        public bool IsMinToMax
        {
            get => ConversionType == ValueConversionType.MinToMax;
            set { if (value) ConversionType = ValueConversionType.MinToMax; }
        }

        public bool IsNone
        {
            get => ConversionType == ValueConversionType.None;
            set { if (value) ConversionType = ValueConversionType.None; }
        }

        public string CoefficientAInput { get => _coefficientAInput; set => Set(ref _coefficientAInput, value); }
        public string ConstantBInput { get => _constantBInput; set => Set(ref _constantBInput, value); }
        public string MinInput { get => _minInput; set => Set(ref _minInput, value); }
        public string MaxInput { get => _maxInput; set => Set(ref _maxInput, value); }

        public double? CoefficientAInputVal => Parse(CoefficientAInput);
        public double? ConstantBInputVal => Parse(ConstantBInput);
        public double? MinInputVal => Parse(MinInput);
        public double? MaxInputVal => Parse(MaxInput);

        /// <summary>
        /// Only OkCommand sets this to true, and nothing sets it back to false.
        /// </summary>
        public bool IsOK { get; private set; }

        public RelayCommand OkCommand { get; }

        private static double? Parse(string text)
        {
            // NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding white
            // space, but no group separators. Under an English culture, "1e3" gives 1000, while
            // "1,000.5" gives null.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) ? value : (double?)null;
        }
    }
}
