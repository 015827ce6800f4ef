using System.Threading.Tasks;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Edits the second encoder of an axis (the feedback page's FeedbackUI.ExtraEncoderUI): its
    /// count ratio as numerator and denominator, and its direction. The resulting counts per
    /// distance are shown.
    /// </summary>
    public class ExtraEncoderSettingsVM : ValidatableViewModel
    {
        private string _extraNumeratorInput;
        private double? _extraNumeratorInputVal;
        private string _extraDenominatorInput;
        private double? _extraDenominatorInputVal;

        public ExtraEncoderSettingsVM(FeedbackUI feedbackUI)
        {
            ExtraEncoderUI = feedbackUI.ExtraEncoderUI;
            // Valid text goes to the setting at once; the value properties follow it.
            BindSetting(ExtraEncoderUI.Numerator, nameof(ExtraNumeratorInput), nameof(ExtraNumeratorInputVal));
            BindSetting(ExtraEncoderUI.Denominator, nameof(ExtraDenominatorInput), nameof(ExtraDenominatorInputVal));
        }

        public ExtraEncoderUI ExtraEncoderUI { get; }

        public string ExtraNumeratorInput
        {
            get => _extraNumeratorInput;
            set => Set(ref _extraNumeratorInput, value);
        }

        public double? ExtraNumeratorInputVal
        {
            get => _extraNumeratorInputVal;
            set
            {
                if (Set(ref _extraNumeratorInputVal, value))
                    RaisePropertyChanged(nameof(ExtraCountPerDistance));
            }
        }

        public string ExtraDenominatorInput
        {
            get => _extraDenominatorInput;
            set => Set(ref _extraDenominatorInput, value);
        }

        public double? ExtraDenominatorInputVal
        {
            get => _extraDenominatorInputVal;
            set
            {
                if (Set(ref _extraDenominatorInputVal, value))
                    RaisePropertyChanged(nameof(ExtraCountPerDistance));
            }
        }

        /// <summary>
        /// Numerator divided by denominator (10000 / 5 gives 2000); empty until both parse.
        /// </summary>
        public string ExtraCountPerDistance
        {
            get
            {
                if (ExtraNumeratorInputVal.HasValue && ExtraDenominatorInputVal.HasValue)
                    return (ExtraNumeratorInputVal.Value / ExtraDenominatorInputVal.Value).ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Text that does not parse is set back to the setting's value when the dialog closes.
        /// </summary>
        public override Task RevertInvalidInput_and_SetToModel()
        {
            if (HasError(nameof(ExtraNumeratorInput)))
                ExtraEncoderUI.Numerator.RevertTextInput();
            if (HasError(nameof(ExtraDenominatorInput)))
                ExtraEncoderUI.Denominator.RevertTextInput();
            return Task.CompletedTask;
        }
    }
}
