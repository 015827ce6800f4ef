/*
 * Edits user-log filters. UserFilterVM copies a UserLogFilter into editable severity and category
 * selections and writes them back only in ApplyChange. Each selection also gets callbacks that
 * read the live user log selection, and property-change handlers refresh the category editor or
 * severity items. FilterContainer builds pass-everything status, trace and user filters and gives
 * them to the standard and trace filter window view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using KsLanguage;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.RTX64.RTAPI.IO;
using log4net;
using System.Diagnostics;
using System.Windows.Threading;
using RennoLix.RTX64.RTAPI;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System.ComponentModel;
using GalaSoft.MvvmLight.CommandWpf;
using MvvmValidation;
using GalaSoft.MvvmLight.Threading;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// UserFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class UserFilterView : UserControl
    {
        public UserFilterView()
        {
            InitializeComponent();
        }
    }

    public class UserFilterVM : PropertyChangedBase
    {
        private readonly IUserLogSelectionInfo _userLogSelection;
        private readonly UserLogFilter _userLogFilter;
        private readonly ICategoryMemory _categoryMemory;

        /// <summary>
        /// The editors are built straight away from the filter's current values.
        /// </summary>
        public UserFilterVM(ICategoryMemory categoryMemory, UserLogFilter userLogFilter, IUserLogSelectionInfo userLogSelection)
        {
            _categoryMemory = categoryMemory;
            _userLogFilter = userLogFilter;
            _userLogSelection = userLogSelection;
            UpdateByModel();
        }

        public void UpdateByModel()
        {
            // The lambdas read the log selection lazily, so later calls see its current state
            // rather than a copy taken here.
            CategoryFilterEditorVM = new CategoryFilterEditorVM(
                _userLogFilter.IsAllCategoriesSelected,
                _userLogFilter.CategoryIndexes.ToList(),
                () => _userLogSelection.IsAllCategoriesSelected,
                () => _userLogSelection.CategoryIndexes.ToList(),
                _categoryMemory
                );

            // One FilterSelect for each KsLogSeverity value, starting selected when the filter's
            // severity map holds it.
            Severites = Enum.GetValues(typeof(KsLogSeverity)).OfType<KsLogSeverity>().Select(_ =>
                            new FilterSelect<KsLogSeverity>(
                                _, TranslationHelper.ToTranslation(_),
                                _userLogFilter.IsInSeverityMap(_),
                                () => _userLogSelection.IsInSeverityMap(_)
                                )
                        ).ToList();
            // Detaching this handler first keeps repeated UpdateByModel calls from attaching it
            // twice; detaching a handler that is not attached does nothing.
            _userLogSelection.PropertyChanged -= _userLogSelection_PropertyChanged;
            _userLogFilter.PropertyChanged -= _userLogFilter_PropertyChanged;
            _userLogSelection.PropertyChanged += _userLogSelection_PropertyChanged;
            _userLogSelection.PropertyChanged += _userLogFilter_PropertyChanged;
        }
        /// <summary>
        /// Reacts only to SeverityMap changes; each severity item then re-reads its selected state.
        /// </summary>
        private void _userLogFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserLogFilter.SeverityMap))
            {
                foreach (var selct in Severites)
                {
                    selct.UpdateSelectionSelected();
                }
            }
        }

        /// <summary>
        /// Only a property named CategoryMap makes the category editor re-read the log selection.
        /// </summary>
        private void _userLogSelection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserLogFilter.CategoryMap))
            {
                CategoryFilterEditorVM.UpdateLogSelection();
            }
        }

        private List<FilterSelect<KsLogSeverity>> _severites;
        public List<FilterSelect<KsLogSeverity>> Severites
        {
            get { return _severites; }
            private set
            {
                if (Equals(_severites, value)) return;
                _severites = value; RaisePropertyChanged();
            }
        }

        private CategoryFilterEditorVM _categoryFilterEditorVM;
        public CategoryFilterEditorVM CategoryFilterEditorVM
        {
            get { return _categoryFilterEditorVM; }
            private set
            {
                if (Equals(_categoryFilterEditorVM, value)) return;
                _categoryFilterEditorVM = value; RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The shared filter keeps its old values until this runs.
        /// </summary>
        public void ApplyChange()
        {
            _userLogFilter.Severities = Severites.SelectedValues();
            if (CategoryFilterEditorVM.IsAllCategoriesSelected)
            {
                // "All" is stored as every bit set in the map rather than as an index list.
                _userLogFilter.CategoryMap = uint.MaxValue;
            }
            else
            {
                // The parsed text is used, not the item list; after a toggle the text already
                // includes the changed index.
                _userLogFilter.CategoryIndexes = CategoryFilterEditorVM.CategoriesInputVal;
            }
        }
    }

    public class FilterContainer : IFilterContainer
    {
        private readonly ILogSelectionContainer _logSelectionContainer;

        /// <summary>
        /// The filters are created before the view models, because each view model receives the
        /// filter instance it edits; the standard one gets both the status and the user filter.
        /// </summary>
        public FilterContainer(ILogSelectionContainer logSelectionContainer, ICategoryMemory categoryMemory)
        {
            _logSelectionContainer = logSelectionContainer;
            TraceFilter = CreateAllSelectedFilter();
            StatusFilter = CreateAllSelectedFilter();
            UserFilter = CreateAllSelectedUserFilter();

            StandardFilterVM = new StdFilterWindowVM(
                EnumExtensions.GetMessageTypes(LogType.Standard, false),
                _logSelectionContainer.StatusLogSelection, StatusFilter,
                categoryMemory,
                _logSelectionContainer.UserLogSelection, UserFilter);
            TraceFilterVM = new TraceFilterWindowVM(
                EnumExtensions.GetMessageTypes(LogType.Trace, false),
                _logSelectionContainer.TraceLogSelection, TraceFilter);
        }

        /// <summary>
        /// uint.MaxValue sets all 32 bits, so every category and severity passes.
        /// </summary>
        private UserLogFilter CreateAllSelectedUserFilter() => new UserLogFilter()
        {
            CategoryMap = uint.MaxValue,
            SeverityMap = uint.MaxValue
        };

        private LogFilter CreateAllSelectedFilter()
        {
            var filter = new LogFilter()
            {
                MessageTypeMap = uint.MaxValue,
                SourceMap = uint.MaxValue,
            };
            // Each index family gets true with no list, matching the all-selected state used for
            // the maps above.
            filter.SetAxisIndexes(true, null);
            filter.SetSlaveIndexes(true, null);
            filter.SetModuleIndexes(true, null);
            filter.SetGroupIndexes(true, null);
            filter.SetCamIndexes(true, null);
            return filter;
        }

        public StdFilterWindowVM StandardFilterVM { get; }
        public TraceFilterWindowVM TraceFilterVM { get; }
        public LogFilter StatusFilter { get; }
        public LogFilter TraceFilter { get; }
        public UserLogFilter UserFilter { get; }
    }
}
