/*
 * A Binding preset so that each keystroke updates the source, IDataErrorInfo validation errors are
 * shown, and a null source value displays as empty text.
 */
using System.Windows.Data;

namespace RennoLix.KINGSTAR.AppCore
{
    public class TextBinding : Binding
    {
        public TextBinding() { ConfigureValidationProps(); }
        public TextBinding(string path) : base(path) { ConfigureValidationProps(); }

        private void ConfigureValidationProps()
        {
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            ValidatesOnDataErrors = true;
            TargetNullValue = string.Empty;
        }
    }
}
