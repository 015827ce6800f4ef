/*
 * Holds the layout state of the standard and trace log panes: the selected layout mode (both panes
 * or one) and a per-pane expanded flag. From these it derives visibility flags, a minimum width
 * and grid column width strings ("*", "0" or "Auto") for binding. The constructor sets the first
 * mode and its widths, then listens to its own change notifications. Collapsing a pane saves its
 * width and switches it to "Auto", expanding restores the saved width, and changing the mode
 * resets both widths. Computed properties have no backing field, so each setter raises
 * notifications for every property derived from it.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogViewManager : PropertyChangedBase, ILogViewManager
    {
        private BindingItem _selectedViewLayoutMode;

        private RelayCommand _collapseExpandStandard;

        private RelayCommand _collapseExpandTrace;

        /// <summary>
        /// Width remembered while a pane is collapsed; starting at "*" means the first expand
        /// restores star sizing.
        /// </summary>
        private string _standardColumnWidthBeforeCollapsed = "*";
        private string _traceColumnWidthBeforeCollapsed = "*";

        public LogViewManager()
        {
            // Picks the mode with the lowest underlying value, the first that Enum.GetValues
            // returns; the handler is not attached yet, so widths are set explicitly on the next
            // line.
            this.SelectedViewLayoutMode = this.ViewLayoutModeValues.First();
            this.SetColumnWidthByLayout();

            // Reacts to this object's own notifications so that width changes follow any change of
            // the expanded flags or the mode, whatever caused it.
            this.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(this.IsStandardMessagesExpanded):
                        if(this.IsStandardMessagesExpanded)
                        {
                            this.StandardColumnWidth = this._standardColumnWidthBeforeCollapsed;
                        }
                        else
                        {
                            // The width is saved before it is overwritten. For example, a width of
                            // "*" at collapse is stored, the column becomes "Auto", and the next
                            // expand puts "*" back.
                            this._standardColumnWidthBeforeCollapsed = this.StandardColumnWidth;
                            this.StandardColumnWidth = "Auto";
                        }

                        break;
                    case nameof(this.IsTraceMessagesExpanded):
                        if (this.IsTraceMessagesExpanded)
                        {
                            this.TraceColumnWidth = this._traceColumnWidthBeforeCollapsed;
                        }
                        else
                        {
                            this._traceColumnWidthBeforeCollapsed = this.TraceColumnWidth;
                            this.TraceColumnWidth = "Auto";
                        }

                        break;
                    // Raised by the SelectedViewLayoutMode setter, so every mode change
                    // recalculates both column widths.
                    case nameof(this.SelectedViewLayoutModeValue):
                        this.SetColumnWidthByLayout();
                        break;
                }
            };
        }

        /// <summary>
        /// In a single-pane mode the other column gets width "0" and the expanded flags are left
        /// alone. In Both mode it first expands both panes; those setters fire the handler, which
        /// restores saved widths, and the lines after them then overwrite both with "*".
        /// </summary>
        private void SetColumnWidthByLayout()
        {
            if(this.IsStandardView)
            {
                this.StandardColumnWidth = "*";
                this.TraceColumnWidth = "0";
            }
            else if (this.IsTraceView)
            {
                this.StandardColumnWidth = "0";
                this.TraceColumnWidth = "*";
            }
            else
            {
                this.IsStandardMessagesExpanded = true;
                this.IsTraceMessagesExpanded = true;
                this.StandardColumnWidth = "*";
                this.TraceColumnWidth = "*";
            }
        }

        /// <summary>
        /// Builds new binding items from every ViewLayoutMode value on each read.
        /// </summary>
        public IEnumerable<BindingItem> ViewLayoutModeValues =>
            ((IEnumerable<ViewLayoutMode>)Enum.GetValues(typeof(ViewLayoutMode)))
            .Cast<ViewLayoutMode>()
            .Select(d => ViewLayoutModeHelper.ToBindingItem(d));

        public BindingItem SelectedViewLayoutMode
        {
            get => this._selectedViewLayoutMode;
            set
            {
                // Returns without raising anything when the same item is assigned again, so
                // bindings do not loop.
                if (EqualityComparer<BindingItem>.Default.Equals(this._selectedViewLayoutMode, value))
                {
                    return;
                }

                this._selectedViewLayoutMode = value;
                // Every property derived from the mode is notified here;
                // SelectedViewLayoutModeValue is also what triggers the width recalculation in the
                // constructor's handler.
                this.RaisePropertyChanged(nameof(this.SelectedViewLayoutModeValue));
                this.RaisePropertyChanged(nameof(this.IsBothView));
                this.RaisePropertyChanged(nameof(this.IsStandardCollapsedBarVisible));
                this.RaisePropertyChanged(nameof(this.IsTraceCollapsedBarVisible));
                this.RaisePropertyChanged(nameof(this.IsStandardViewVisible));
                this.RaisePropertyChanged(nameof(this.IsTraceViewVisible));
                this.RaisePropertyChanged(nameof(this.IsSplitterVisible));
                this.RaisePropertyChanged(nameof(this.StandardOrTraceColumnMinWidth));
                this.RaisePropertyChanged(nameof(this.IsStandardView));
                this.RaisePropertyChanged(nameof(this.IsTraceView));
                this.RaisePropertyChanged(nameof(this.SelectedViewLayoutMode));
            }
        }

        public ViewLayoutMode SelectedViewLayoutModeValue => (ViewLayoutMode)this.SelectedViewLayoutMode.Value;

        public void SwitchToBothView()
        {
            // Single requires exactly one item that maps to Both and throws otherwise.
            this.SelectedViewLayoutMode = this.ViewLayoutModeValues.Single(d => (ViewLayoutMode)d.Value == ViewLayoutMode.Both);
        }

        public bool IsBothView => this.SelectedViewLayoutModeValue == ViewLayoutMode.Both;

        public bool IsStandardView => this.SelectedViewLayoutModeValue == ViewLayoutMode.StandardOnly;

        public bool IsTraceView => this.SelectedViewLayoutModeValue == ViewLayoutMode.TraceOnly;

        /// <summary>
        /// The collapsed bar appears only in Both mode, and only while its pane is collapsed.
        /// </summary>
        public bool IsStandardCollapsedBarVisible => this.IsBothView && !this.IsStandardMessagesExpanded;

        public bool IsTraceCollapsedBarVisible => this.IsBothView && !this.IsTraceMessagesExpanded;

        /// <summary>
        /// Outside Both mode the expanded flag is ignored: in StandardOnly the standard pane is
        /// visible even if it was collapsed earlier.
        /// </summary>
        public bool IsStandardViewVisible => this.IsBothView ? this.IsStandardMessagesExpanded : this.IsStandardView;

        public bool IsTraceViewVisible => this.IsBothView ? this.IsTraceMessagesExpanded : this.IsTraceView;

        private bool _isStandardMessagesExpanded = true;

        public bool IsStandardMessagesExpanded
        {
            get => this._isStandardMessagesExpanded;
            // Private setter: only the collapse/expand commands and SetColumnWidthByLayout change
            // this flag.
            private set
            {
                if (this._isStandardMessagesExpanded == value)
                {
                    return;
                }

                this._isStandardMessagesExpanded = value;
                this.RaisePropertyChanged(nameof(this.IsStandardCollapsedBarVisible));
                this.RaisePropertyChanged(nameof(this.IsStandardViewVisible));
                this.RaisePropertyChanged(nameof(this.IsSplitterVisible));
                // Also notifies the command property, so bindings to CollapseExpandStandard
                // re-read it when the flag changes.
                this.RaisePropertyChanged(nameof(this.CollapseExpandStandard));
                this.RaisePropertyChanged(nameof(this.IsStandardMessagesExpanded));
            }
        }

        private bool _isTraceMessagesExpanded = true;

        public bool IsTraceMessagesExpanded
        {
            get => this._isTraceMessagesExpanded;
            private set
            {
                if (this._isTraceMessagesExpanded == value)
                {
                    return;
                }

                this._isTraceMessagesExpanded = value;
                this.RaisePropertyChanged(nameof(this.IsTraceCollapsedBarVisible));
                this.RaisePropertyChanged(nameof(this.IsTraceViewVisible));
                this.RaisePropertyChanged(nameof(this.IsSplitterVisible));
                this.RaisePropertyChanged(nameof(this.CollapseExpandTrace));
                this.RaisePropertyChanged(nameof(this.IsTraceMessagesExpanded));
            }
        }

        /// <summary>
        /// The splitter shows only when both panes are present and expanded.
        /// </summary>
        public bool IsSplitterVisible => this.IsBothView && this.IsStandardMessagesExpanded && this.IsTraceMessagesExpanded;

        private string _standardColumnWidth;

        public string StandardColumnWidth
        {
            get => this._standardColumnWidth;
            // Public setter, so a binding can write widths back; the ordinal check skips
            // notification when the text is unchanged.
            set
            {
                if (string.Equals(this._standardColumnWidth, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._standardColumnWidth = value;
                this.RaisePropertyChanged(nameof(this.StandardColumnWidth));
            }
        }

        private string _traceColumnWidth;

        public string TraceColumnWidth
        {
            get => this._traceColumnWidth;
            set
            {
                if (string.Equals(this._traceColumnWidth, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._traceColumnWidth = value;
                this.RaisePropertyChanged(nameof(this.TraceColumnWidth));
            }
        }

        /// <summary>
        /// In Both mode each column keeps at least 50 units; otherwise 0 lets the hidden column
        /// shrink to nothing.
        /// </summary>
        public double StandardOrTraceColumnMinWidth => this.IsBothView ? 50 : 0;

        /// <summary>
        /// Created on first read and cached, so every bar and binding shares one command; toggling
        /// the flag lets the constructor's handler adjust the column width.
        /// </summary>
        public RelayCommand CollapseExpandStandard => this._collapseExpandStandard ?? (this._collapseExpandStandard = new RelayCommand(() =>
        {
            this.IsStandardMessagesExpanded = !this.IsStandardMessagesExpanded;
        }));

        public RelayCommand CollapseExpandTrace => this._collapseExpandTrace ?? (this._collapseExpandTrace = new RelayCommand(() =>
        {
            this.IsTraceMessagesExpanded = !this.IsTraceMessagesExpanded;
        }));
    }
}
