/*
 * Backs a WPF control for entering index lists: the control exposes bindable dependency
 * properties, EditorHelper validates and parses comma-separated index text, and IndexEditorVM
 * keeps that text and a parsed list of shorts in step. IndexEditorVM registers a validation rule
 * on IndexesInput, and each text change is validated before it is parsed into Indexes. Text that
 * fails validation stays in IndexesInput, while Indexes keeps its last valid value.
 */
using MvvmValidation;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// IndexEditor.xaml 的交互逻辑
    /// </summary>
    public partial class IndexEditor : UserControl
    {
        public IndexEditor()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(IndexEditor), new PropertyMetadata(""));

        public bool IsLogSelectionAllIndexes
        {
            get { return (bool)GetValue(IsLogSelectionAllIndexesProperty); }
            set { SetValue(IsLogSelectionAllIndexesProperty, value); }
        }

        public static readonly DependencyProperty IsLogSelectionAllIndexesProperty =
            DependencyProperty.Register("IsLogSelectionAllIndexes", typeof(bool), typeof(IndexEditor), new PropertyMetadata(false));

        public bool IsLogSelectionSpecificIndexes
        {
            get { return (bool)GetValue(IsLogSelectionSpecificIndexesProperty); }
            set { SetValue(IsLogSelectionSpecificIndexesProperty, value); }
        }

        public static readonly DependencyProperty IsLogSelectionSpecificIndexesProperty =
            DependencyProperty.Register("IsLogSelectionSpecificIndexes", typeof(bool), typeof(IndexEditor), new PropertyMetadata(false));

        public string LogSelectionSpecificIndexesTooltip
        {
            get { return (string)GetValue(LogSelectionSpecificIndexesTooltipProperty); }
            set { SetValue(LogSelectionSpecificIndexesTooltipProperty, value); }
        }

        public static readonly DependencyProperty LogSelectionSpecificIndexesTooltipProperty =
            DependencyProperty.Register("LogSelectionSpecificIndexesTooltip", typeof(string), typeof(IndexEditor), new PropertyMetadata(null));
    }

    public static class EditorHelper
    {
        public const string INDEX_SEPARATOR = ",";
        /// <summary>
        /// A null input passes validation; spaces are ignored and empty entries are skipped, so
        /// "1,,2" is valid.
        /// </summary>
        public static RuleResult ValidateIndexsInput(string input, int upperLimit, int? indexCountLimit = null)
        {
            if (input == null) return new RuleResult();
            // Spaces are stripped before splitting, so " 1, 2 " becomes "1,2" and then the pieces
            // "1" and "2".
            var pieces = input.Replace(" ", "").Split(new string[] { INDEX_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            // Each piece must parse as a short and lie in 0..upperLimit. "-1" parses but fails the
            // range check, and "40000" fails to parse even if upperLimit is larger.
            if (!pieces.All(d => short.TryParse(d, out var v) && v >= 0 && v <= upperLimit))
            {
                // The error text is formatted with upperLimit, so it shows the same bound that the
                // check used.
                return RuleResultHelper.CreateResult(string.Format(KsLanguage.LAN.INDEXES_SHOULD_BE_POSITIVE_INTEGERS_RANGING_FROM_0_TO__0_, upperLimit));
            }
            // When indexCountLimit is null, the comparison with a lifted int? is false, so there
            // is no count limit.
            if (pieces.Count() > indexCountLimit)
            {
                // The message always shows 4 regardless of indexCountLimit.
                return RuleResultHelper.CreateResult(string.Format(KsLanguage.LAN.THERE_CAN_ONLY_BE_UP_TO__0__INDEXES, 4));
            }
            return new RuleResult();
        }
        public static List<short> GetIndexesFromInput(string input)
        {
            if (input == null)
            {
                return new List<short>();
            }

            // Pieces that do not parse are dropped silently, so "1,x,3" gives [1, 3]. No range
            // check is done here, so callers validate with ValidateIndexsInput first.
            return input.Replace(" ", "").Split(new string[] { INDEX_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries)
                   .Where(d => short.TryParse(d, out var v))
                   .Select(d => short.Parse(d))
                   .ToList();
        }
    }
    /// <summary>
    /// 编辑功能对单一一种index的编辑
    /// </summary>
    public class IndexEditorVM : ValidatableViewModelBase
    {
        public IndexEditorVM(bool isAllIndexes, List<short> indexes)
        {
            IsAllIndexes = isAllIndexes;
            Indexes = indexes;
            // Joining without spaces turns [1, 2] into "1,2", and an empty list gives an empty
            // string.
            IndexesInput = string.Join(EditorHelper.INDEX_SEPARATOR, indexes);
            // At most 4 indexes are allowed, each in 0..short.MaxValue.
            Validator.AddRule(nameof(IndexesInput), () => EditorHelper.ValidateIndexsInput(IndexesInput, short.MaxValue, LogSelection.INDEX_COUNT));
        }

        private bool _isAllIndexes;
        public bool IsAllIndexes
        {
            get => _isAllIndexes;
            set
            {
                // Returning early on an unchanged value avoids redundant notifications.
                // IsNotAllIndexes is raised as well because its value is derived from this field.
                if (_isAllIndexes == value) return;
                _isAllIndexes = value;
                RaisePropertyChanged(nameof(IsNotAllIndexes));
                RaisePropertyChanged();
            }
        }

        public bool IsNotAllIndexes
        {
            get => !IsAllIndexes;
            set
            {
                // This assignment routes through IsAllIndexes, which raises both notifications
                // when the value changes.
                IsAllIndexes = !value;
                RaisePropertyChanged();
            }
        }

        private List<short> _indexes = new List<short>();
        public List<short> Indexes
        {
            get => _indexes;
            set
            {
                // Equals on lists compares references here, and GetIndexesFromInput always returns
                // a new list. As a result, each valid text edit raises a change even when the
                // contents are the same.
                if (Equals(_indexes, value)) return;
                _indexes = value; RaisePropertyChanged();
            }
        }

        private string _indexesInput;
        public string IndexesInput
        {
            get => _indexesInput;
            set
            {
                // An ordinal match on identical text skips both validation and reparsing.
                if (string.Equals(_indexesInput, value, StringComparison.Ordinal)) return;
                _indexesInput = value;
                RaisePropertyChanged();
                // Indexes is updated only when the current text passes the rule, so bindings on
                // Indexes never receive out-of-range values from this path.
                if (Validator.ValidateCaller(nameof(IndexesInput)).IsValid)
                {
                    Indexes = EditorHelper.GetIndexesFromInput(IndexesInput);
                }
            }
        }
    }

}
