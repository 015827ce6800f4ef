/*
 * Edits a filter manager's must-include and must-exclude text lists as single strings whose tokens
 * are separated by ";;". UpdateByModel joins the stored lists into the inputs, and ApplyChange
 * splits the inputs back into lists.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class TextFilterVM : PropertyChangedBase
    {
        private readonly ILogFilterManager _logFilterManager;

        public TextFilterVM(ILogFilterManager logFilterManager)
        {
            _logFilterManager = logFilterManager;
        }

        private string _mustIncludeTextInput;
        public string MustIncludeTextInput
        {
            get => _mustIncludeTextInput;
            set
            {
                // The ordinal comparison means only an exact text change raises PropertyChanged.
                if (string.Equals(_mustIncludeTextInput, value, StringComparison.Ordinal))
                    return;
                _mustIncludeTextInput = value;
                RaisePropertyChanged(nameof(MustIncludeTextInput));
            }
        }

        private string _mustExcludeTextInput;
        public string MustExcludeTextInput
        {
            get => _mustExcludeTextInput;
            set
            {
                if (string.Equals(_mustExcludeTextInput, value, StringComparison.Ordinal))
                    return;
                _mustExcludeTextInput = value;
                RaisePropertyChanged(nameof(MustExcludeTextInput));
            }
        }

        public void UpdateByModel()
        {
            // Example: ["axis", "error"] becomes "axis;;error", and an empty list becomes an empty
            // string.
            MustIncludeTextInput = string.Join(";;", _logFilterManager.MustInclude);
            MustExcludeTextInput = string.Join(";;", _logFilterManager.MustExclude);
        }

        public void ApplyChange()
        {
            _logFilterManager.MustInclude = GetTokens(MustIncludeTextInput);
            _logFilterManager.MustExclude = GetTokens(MustExcludeTextInput);
        }        

        /// <summary>
        /// A null input yields an empty list, which TextFilter treats as no constraint. Empty
        /// pieces are dropped but whitespace is kept, so "a;;;;b " gives ["a", "b "].
        /// </summary>
        private List<string> GetTokens(string textInput)
        {
            if (textInput == null)
                return new List<string>();

            return textInput.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
