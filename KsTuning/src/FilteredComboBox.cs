/*
 * A ComboBox that narrows its drop-down to items whose text contains the typed text, ignoring
 * case. OnPreviewKeyDown records the text before a key takes effect, and OnKeyUp compares against
 * that record to see whether the filter changed, then refreshes the items source's default
 * collection view, which uses FilterItem as its predicate. Tab and Return close the drop-down and
 * clear the filter, Escape restores the typed text with no selection, and losing focus clears the
 * filter but keeps the selected index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace KsTuning
{
    public class FilteredComboBox : ComboBox
    {
        /// <summary>
        /// Holds the text as it was when the last key went down; OnKeyUp treats any difference as
        /// typed input.
        /// </summary>
        string oldFilter = string.Empty;
        /// <summary>
        /// The substring that FilterItem matches; when it is empty, every non-null item passes.
        /// </summary>
        string currentFilter = string.Empty;

        /// <summary>
        /// Fetched from the template on each access, so it is null until the template has been
        /// applied.
        /// </summary>
        protected TextBox EditableTextBox => 
            GetTemplateChild("PART_EditableTextBox") as TextBox;

        /// <summary>
        /// The predicate is attached to the shared default view of the source, so other controls
        /// using that view see the same filtering; the handler is removed from the old source's
        /// view.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (newValue != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(newValue);
                view.Filter += FilterItem;
            }
            if (oldValue != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(oldValue);
                if (view != null)
                {
                    view.Filter -= FilterItem;
                }
            }
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        /// <summary>
        /// Once an item is selected, FilterItem lets every item through, so this refresh restores
        /// the full list before the drop-down closes.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
            {
                RefreshFilter();
                IsDropDownOpen = false;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    IsDropDownOpen = false;
                    break;
                // The selection is cleared first so that Text can return to the last typed filter
                // instead of the selected item's text.
                case Key.Escape:
                    IsDropDownOpen = false;
                    SelectedIndex = -1;
                    Text = currentFilter;
                    break;
                default:
                    if (e.Key == Key.Down)
                    {
                        IsDropDownOpen = true;
                    }
                    base.OnPreviewKeyDown(e);
                    break;
            }
            // Recorded after every key, including Tab, Return and Escape.
            oldFilter = Text;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    ClearFilter();
                    break;
                default:
                    // Arrow keys move through the list and are not treated as typing.
                    if (e.Key == Key.Up || e.Key == Key.Down)
                    {
                        break;
                    }

                    if (Text != oldFilter)
                    {
                        string tempFilter = Text;
                        currentFilter = tempFilter;
                        RefreshFilter();
                        Text = tempFilter;
                        // Example: with "Axis1" selected, typing "Axis1x" fails this check, so the
                        // selection is dropped and the typed text is written back.
                        if (SelectedIndex != -1 && Text != Items[SelectedIndex].ToString())
                        {
                            SelectedIndex = -1;
                            Text = tempFilter;
                        }
                        IsDropDownOpen = true;
                        // Int32.MaxValue places the caret after the last character, whatever the
                        // length of the text.
                        EditableTextBox.SelectionStart = Int32.MaxValue;
                    }
                    // An exact, case-sensitive match selects that item; if several items match,
                    // the last index wins.
                    for (int iter = 0; iter < Items.Count; iter++)
                    {
                        if (Text == Items[iter].ToString())
                        {
                            this.SelectedIndex = iter;
                        }
                    }
                    base.OnKeyUp(e);
                    // Keeps the filter in step with Text after the base handler has run.
                    currentFilter = Text;
                    break;
            }
        }

        /// <summary>
        /// Setting the selection to -1 and back rebuilds the editable text from the selected item;
        /// with no selection, tempInt is -1 and Text stays empty.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            ClearFilter();
            int tempInt = SelectedIndex;
            SelectedIndex = -1;
            Text = string.Empty;
            SelectedIndex = tempInt;
            base.OnPreviewLostKeyboardFocus(e);
        }

        private void RefreshFilter()
        {
            if (ItemsSource == null)
            {
                return;
            }

            CollectionViewSource.GetDefaultView(ItemsSource).Refresh();
        }

        private void ClearFilter()
        {
            currentFilter = string.Empty;
            RefreshFilter();
        }

        /// <summary>
        /// Example: filter "ax" keeps "Axis 1" because "axis 1" contains "ax"; null items are
        /// always hidden unless an item is selected.
        /// </summary>
        private bool FilterItem(object value)
        {
            if (this.SelectedItem != null)
            {
                return true;
            }
            if (value == null)
            {
                return false;
            }
            if (currentFilter.Length == 0)
            {
                return true;
            }
            return value.ToString().ToLower().Contains(currentFilter.ToLower());
        }
    }
}
