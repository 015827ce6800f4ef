/*
 * Hosts a category selection editor whose view model comes from DataContext, and ties that view
 * model's continuous category cache refresh to whether the control is visible. DataContextChanged
 * and IsVisibleChanged both call one method. That method starts refreshing while the control is
 * shown and stops it when hidden, and does nothing until a CategoryEditorVM is set. Four
 * dependency properties expose log selection state, its tooltip text and an editor mode flag for
 * binding.
 */
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public partial class CategoryEditor : UserControl
    {
        /// <summary>
        /// The registered name must match the CLR wrapper property below so WPF bindings by name
        /// reach it; the default is false.
        /// </summary>
        public static readonly DependencyProperty IsLogSelectionAllIndexesProperty =
            DependencyProperty.Register("IsLogSelectionAllIndexes", typeof(bool), typeof(CategoryEditor), new PropertyMetadata(false));

        public static readonly DependencyProperty IsLogSelectionSpecificIndexesProperty =
            DependencyProperty.Register("IsLogSelectionSpecificIndexes", typeof(bool), typeof(CategoryEditor), new PropertyMetadata(false));

        public static readonly DependencyProperty LogSelectionSpecificIndexesTooltipProperty =
            DependencyProperty.Register("LogSelectionSpecificIndexesTooltip", typeof(string), typeof(CategoryEditor), new PropertyMetadata(null));

        public static readonly DependencyProperty IsFilterEditorProperty =
            DependencyProperty.Register("IsFilterEditor", typeof(bool), typeof(CategoryEditor), new PropertyMetadata(false));

        public CategoryEditor()
        {
            InitializeComponent();

            // Handling both events means a view model assigned while the control is already
            // visible starts updating at once, and hiding the control stops it.
            DataContextChanged += (s, e) => { StartOrStopCategoriesAutoUpdate(); };
            IsVisibleChanged += (s, e) => { StartOrStopCategoriesAutoUpdate(); };
        }

        private void StartOrStopCategoriesAutoUpdate()
        {
            // DataContext may be null or of another type, in which case VM is null and nothing is
            // started or stopped.
            if (VM == null)
                return;

            if (IsVisible)
                VM.UpdateCategoriesCacheContinuously();
            else
                VM.StopUpdatingCategoriesCache();
        }

        public CategoryEditorVM VM { get { return DataContext as CategoryEditorVM; } }

        public bool IsLogSelectionAllIndexes
        {
            get { return (bool)GetValue(IsLogSelectionAllIndexesProperty); }
            set { SetValue(IsLogSelectionAllIndexesProperty, value); }
        }

        public bool IsLogSelectionSpecificIndexes
        {
            get { return (bool)GetValue(IsLogSelectionSpecificIndexesProperty); }
            set { SetValue(IsLogSelectionSpecificIndexesProperty, value); }
        }

        public string LogSelectionSpecificIndexesTooltip
        {
            get { return (string)GetValue(LogSelectionSpecificIndexesTooltipProperty); }
            set { SetValue(LogSelectionSpecificIndexesTooltipProperty, value); }
        }

        public bool IsFilterEditor
        {
            get { return (bool)GetValue(IsFilterEditorProperty); }
            set { SetValue(IsFilterEditorProperty, value); }
        }
    }
}
