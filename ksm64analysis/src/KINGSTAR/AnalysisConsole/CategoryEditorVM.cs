/*
 * Keeps the category indexes for one editor in two linked forms: a separator-joined text input and
 * a list of selectable items built from the shared category cache. Typing valid text rebuilds the
 * item list. Toggling an item rewrites the text, which rebuilds the list again. A
 * CategoryListChangedMessage resets both forms from the construction-time index list on the UI
 * dispatcher. Starting and stopping cache polling are passed straight through to the category
 * memory.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using KsLanguage;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using RennoLix.RTX64.RTAPI.IO;
using MvvmValidation;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// 编辑功能对单一一种category的编辑
    /// </summary>

    public class CategoryEditorVM : ValidatableViewModelBase
    {
        private readonly ICategoryMemory _categoryMemory;

        /// <summary>
        /// getSelectable turns one cached category plus the currently parsed indexes into an item,
        /// so the factory decides each item's starting IsSelected state.
        /// </summary>
        public CategoryEditorVM(bool isAllIndexes, List<short> indexes, ICategoryMemory categoryMemory, Func<CategoryInfo, List<short>, Selectable<short>> getSelectable)
        {
            _categoryMemory = categoryMemory;
            IsAllCategoriesSelected = isAllIndexes;
            _indexes = indexes;
            _getSelectable = getSelectable;

            // Category indexes must be in 0..31, CategoryMemory.CATEGORY_UPPER_LIMIT
            // (64 / 2 - 1).
            Validator.AddRule(nameof(CategoriesInput), () => EditorHelper.ValidateIndexsInput(CategoriesInput, CategoryMemory.CATEGORY_UPPER_LIMIT));
            // The message is sent from CategoryMemory's background polling task, so the refresh is
            // moved onto the WPF dispatcher before it touches bound properties.
            Messenger.Default.Register<CategoryListChangedMessage>(this, (msg) =>
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    UpdateUiByData();
                });
            });
            // First fill: the text comes from the supplied indexes, then the items come from the
            // current cache.
            UpdateUiByData();
        }

        /// <summary>
        /// 开始持续不断的查询CategoryInfo
        /// </summary>
        public void UpdateCategoriesCacheContinuously()
        {
            _categoryMemory.UpdateCategoriesCacheContinuously();
        }

        /// <summary>
        /// 停止持续不断的查询CategoryInfo (如果没有开始，则无效)
        /// </summary>
        public void StopUpdatingCategoriesCache()
        {
            _categoryMemory.StopUpdatingCategoriesCache();
        }

        /// <summary>
        /// Only read, never changed here, so every cache-change refresh puts the input back to
        /// these values.
        /// </summary>
        private readonly List<short> _indexes;


        private List<Selectable<short>> _selections;
        public List<Selectable<short>> Selections
        {
            get => _selections;
            private set
            {
                if (Equals(_selections, value)) return;
                _selections = value; RaisePropertyChanged();
            }
        }

        private bool _isAllCategoriesSelected;
        public bool IsAllCategoriesSelected
        {
            get { return _isAllCategoriesSelected; }
            set
            {
                if (_isAllCategoriesSelected == value) return;
                _isAllCategoriesSelected = value;
                // IsNotAllCategoriesSelected is computed from this field, so its binding has to be
                // told as well.
                RaisePropertyChanged(nameof(IsNotAllCategoriesSelected));
                RaisePropertyChanged();
            }
        }

        public bool IsNotAllCategoriesSelected
        {
            get => !IsAllCategoriesSelected;
            set
            {
                // The inverse value is stored through IsAllCategoriesSelected, so both properties
                // share one backing field.
                IsAllCategoriesSelected = !value;
                RaisePropertyChanged();
            }
        }

        private string _categoriesInput;
        public string CategoriesInput
        {
            get => _categoriesInput;
            set
            {
                if (string.Equals(_categoriesInput, value, StringComparison.Ordinal)) return;
                _categoriesInput = value;
                RaisePropertyChanged(nameof(CategoriesInputVal));
                RaisePropertyChanged();
                // Only text that passes the range rule rebuilds the items; invalid text stays in
                // the box while the previous items remain.
                if (Validator.ValidateCaller(nameof(CategoriesInput)).IsValid)
                {
                    UpdateSelectionsByInput();
                }
            }
        }

        /// <summary>
        /// Parsed again on every read; nothing is cached.
        /// </summary>
        public List<short> CategoriesInputVal => EditorHelper.GetIndexesFromInput(CategoriesInput);

        private void UpdateUiByData()
        {
            // Setting the text rebuilds the items only when it changed and is valid, so the
            // explicit call below rebuilds them even when the text is unchanged.
            CategoriesInput = string.Join(EditorHelper.INDEX_SEPARATOR, _indexes);
            UpdateSelectionsByInput();
        }

        /// <summary>
        /// The default -999 lies outside the valid index range, so nothing is excluded. Example:
        /// input "1,3" and item 3 is unchecked; the parsed input still holds 3, so the union {1,3}
        /// needs 3 excluded, giving "1". Checking item 5 instead gives "1,3,5", sorted.
        /// </summary>
        private void UpdateInputByUI(short indexToExclude = -999)
        {
            CategoriesInput = string.Join(EditorHelper.INDEX_SEPARATOR, CategoriesInputVal
                                .Union(Selections.SelectedValues()).Where(_ => _ != indexToExclude).OrderBy(_ => _));
        }

        private void UpdateSelectionsByInput()
        {
            // Old items are unhooked before being replaced, so discarded items no longer call
            // SelectableChanged.
            if (Selections != null)
            {
                foreach (var x in Selections)
                {
                    x.PropertyChanged -= SelectableChanged;
                }
            }
            // One item per cached category; a typed index with no category in the cache gets no
            // item.
            Selections = _categoryMemory.CategoriesCache.Select(_ => _getSelectable(_, CategoriesInputVal)).ToList();
            foreach (var s in Selections)
            {
                s.PropertyChanged += SelectableChanged;
            }
        }

        private readonly Func<CategoryInfo, List<short>, Selectable<short>> _getSelectable;

        /// <summary>
        /// Only IsSelected changes matter. The text change that follows rebuilds Selections through
        /// the CategoriesInput setter.
        /// </summary>
        private void SelectableChanged(object sender, PropertyChangedEventArgs e)
        {
            var selectable = (Selectable<short>)sender;
            if (e.PropertyName == nameof(selectable.IsSelected))
            {
                if (selectable.IsSelected)
                {
                    UpdateInputByUI();
                }
                else
                {
                    UpdateInputByUI(selectable.Value);
                }
            }
        }
    }

}
