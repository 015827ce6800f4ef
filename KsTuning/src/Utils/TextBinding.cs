/*
 * Binding preset for text inputs: the source updates on every property change, IDataErrorInfo
 * errors are reported, and a null source value shows as an empty string.
 */
using System.Windows.Data;

namespace KsTuning.Utils
{
    public class TextBinding : Binding
    {
        public TextBinding()
        {
            configureValidationProps();
        }

        public TextBinding(string path)
            : base(path)
        {
            configureValidationProps();
        }

        private void configureValidationProps()
        {
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            ValidatesOnDataErrors = true;
            TargetNullValue = string.Empty;
        }
    }
}
