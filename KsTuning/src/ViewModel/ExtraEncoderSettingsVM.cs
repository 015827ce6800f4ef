/*
 * Edits an extra encoder's numerator and denominator as text, keeps a parsed value for each, and
 * shows their ratio. The constructor takes the ExtraEncoderUI from the given FeedbackUI. It passes
 * each of the two settings to BindSetting together with the names of its text property and its
 * parsed property. When either parsed value changes, ExtraCountPerDistance is raised again so
 * bindings recompute the ratio. OK is enabled only while the validator reports both text inputs
 * valid.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class ExtraEncoderSettingsVM : ValidatableViewModel
    {
        ExtraEncoderUI _extraEncoderUI;
        public ExtraEncoderUI ExtraEncoderUI
        {
            get { return _extraEncoderUI; }
            set
            {
                if (Equals(_extraEncoderUI, value))
                    return;
                _extraEncoderUI = value;
                RaisePropertyChanged();
            }
        }

        public ExtraEncoderSettingsVM(FeedbackUI feedbackUI)
        {
            // ExtraEncoderUI must be assigned before the BindSetting calls, because they read
            // Numerator and Denominator from it.
            ExtraEncoderUI = feedbackUI.ExtraEncoderUI;
            BindSetting(ExtraEncoderUI.Numerator, "ExtraNumeratorInput", "ExtraNumeratorInputVal");
            BindSetting(ExtraEncoderUI.Denominator, "ExtraDenominatorInput", "ExtraDenominatorInputVal");
        }

        string _extraNumeratorInput;
        public string ExtraNumeratorInput
        {
            get { return _extraNumeratorInput; }
            set
            {
                if (string.Equals(_extraNumeratorInput, value, System.StringComparison.Ordinal))
                    return;
                _extraNumeratorInput = value;
                RaisePropertyChanged();
            }
        }

        double? _extraNumeratorInputVal;
        public double? ExtraNumeratorInputVal
        {
            get { return _extraNumeratorInputVal; }
            private set
            {
                if (Equals(_extraNumeratorInputVal, value))
                    return;
                _extraNumeratorInputVal = value;
                // The ratio depends on this value, so its binding is told to re-read as well.
                RaisePropertyChanged("ExtraCountPerDistance");
                RaisePropertyChanged();
            }
        }

        string _extraDenominatorInput;
        public string ExtraDenominatorInput
        {
            get { return _extraDenominatorInput; }
            set
            {
                if (string.Equals(_extraDenominatorInput, value, System.StringComparison.Ordinal))
                    return;
                _extraDenominatorInput = value;
                RaisePropertyChanged();
            }
        }

        double? _extraDenominatorInputVal;
        public double? ExtraDenominatorInputVal
        {
            get { return _extraDenominatorInputVal; }
            private set
            {
                if (Equals(_extraDenominatorInputVal, value))
                    return;
                _extraDenominatorInputVal = value;
                RaisePropertyChanged("ExtraCountPerDistance");
                RaisePropertyChanged();
            }
        }

        public string ExtraCountPerDistance
        {
            get
            {
                // Stays empty until both parsed values exist. Example: numerator 10000 and
                // denominator 2 give "5000". A denominator of 0 gives the text of the double
                // division result, which is infinity or NaN.
                if (ExtraNumeratorInputVal.HasValue && ExtraDenominatorInputVal.HasValue)
                    return (ExtraNumeratorInputVal.Value / ExtraDenominatorInputVal.Value).ToString();
                return string.Empty;
            }
        }

        public bool IsOKEnabled
        {
            get
            {
                return Validator.GetResult("ExtraNumeratorInput").IsValid && Validator.GetResult("ExtraDenominatorInput").IsValid;
            }
        }

        /// <summary>
        /// This is the hook for re-raising properties that depend on validation results. Here that
        /// is only IsOKEnabled, which reads the validator results of both text inputs.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {
            RaisePropertyChanged("IsOKEnabled");
        }
    }
}
