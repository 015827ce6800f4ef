/*
 * A WPF text box raises a bubbling Search routed event carrying its current text. It does so when
 * Return is released, when the template's search icon host gets a mouse-up, or on every text
 * change while LiveSearch is true. A read-only HasText property follows whether the text is empty.
 * When there is no text, SearchLabelText is cleared on focus and set back to "Search" when focus
 * is lost. Escape empties the text.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESIImport
{
    public delegate void SearchEventHandler(object sender, SearchEventArgs e);

    public class SearchEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Filled in by RaiseSearchEvent just before the event is raised, so handlers see the text
        /// as it was at that moment.
        /// </summary>
        public string SearchText { get; internal set; }
        public SearchEventArgs() { }
        public SearchEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
    }

    public class SearchTextBox : TextBox
    {
        public static DependencyProperty SearchLabelTextProperty =
            DependencyProperty.Register("SearchLabelText", typeof(string), typeof(SearchTextBox));

        public static DependencyProperty SearchLabelTextColorProperty =
            DependencyProperty.Register("SearchLabelTextColor", typeof(System.Windows.Media.Brush), typeof(SearchTextBox));

        /// <summary>
        /// Only this key can write the value, and the private HasText setter uses it; outside code
        /// gets HasTextProperty for reading and binding.
        /// </summary>
        private static DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly("HasText", typeof(bool), typeof(SearchTextBox), new PropertyMetadata());
        public static DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        public static RoutedEvent Search =
            EventManager.RegisterRoutedEvent("Search", RoutingStrategy.Bubble, typeof(SearchEventHandler), typeof(SearchTextBox));

        private static DependencyProperty LiveSearchProperty =
            DependencyProperty.Register("LiveSearch", typeof(bool), typeof(SearchTextBox));

        static SearchTextBox()
        {
            // Makes WPF pick the default style keyed to this type rather than TextBox's, so that
            // style's template supplies the named parts looked up below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //get search icon from style
            if (this.GetTemplateChild("PART_SearchIconHost") is UIElement searchIcon)
            {
                searchIcon.MouseUp += new System.Windows.Input.MouseButtonEventHandler(SearchIconBorderMouseUp);
            }
        }
        public SearchTextBox()
        {
            HasText = false;
            SearchLabelText = "Search";
        }

        private void SearchIconBorderMouseUp(object sender, MouseButtonEventArgs e)
        {
            RaiseSearchEvent();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Set before any live search is raised, so handlers see HasText agree with Text.
            HasText = (Text.Length != 0);

            if (LiveSearch)
                RaiseSearchEvent();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Clearing goes through OnTextChanged, so HasText turns false and, with LiveSearch
                // on, a search with empty text is raised.
                Text = "";
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Return)
            {
                RaiseSearchEvent();
                e.Handled = true;
                return;
            }
            // Reached only for keys other than Escape and Return, which are marked handled and
            // kept from the base handling.
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Names that the current template lacks are skipped in both loops.
        /// </summary>
        static private readonly string[] itemNames = { "PART_ContentHost", "SearchIcon" };
        private void RaiseSearchEvent()
        {
            // Handlers run synchronously inside RaiseEvent, so these parts stay disabled exactly
            // while the handlers run.
            foreach (var itemName in itemNames)
                if (this.GetTemplateChild(itemName) is UIElement item)
                    item.IsEnabled = false;

            var sea = new SearchEventArgs(Search) { SearchText = Text };
            this.RaiseEvent(sea);

            foreach (var itemName in itemNames)
                if (this.GetTemplateChild(itemName) is UIElement item)
                    item.IsEnabled = true;
        }

        public string SearchLabelText
        {
            get { return (string)GetValue(SearchLabelTextProperty); }
            set { SetValue(SearchLabelTextProperty, value); }
        }
        public System.Windows.Media.Brush SearchLabelTextColor
        {
            get { return (System.Windows.Media.Brush)GetValue(SearchLabelTextColorProperty); }
            set { SetValue(SearchLabelTextColorProperty, value); }
        }
        public bool HasText
        {
            get { return (bool)GetValue(HasTextProperty); }
            private set { SetValue(HasTextPropertyKey, value); }
        }
        public bool LiveSearch
        {
            get { return (bool)GetValue(LiveSearchProperty); }
            set { SetValue(LiveSearchProperty, value); }
        }
        /// <summary>
        /// Handlers are typed as RoutedEventHandler but receive SearchEventArgs, from which
        /// SearchText can be read by casting.
        /// </summary>
        public event RoutedEventHandler OnSearch
        {
            add { this.AddHandler(Search, value); }
            remove { this.RemoveHandler(Search, value); }
        }
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (!HasText)
                SearchLabelText = "Search";
        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (!HasText)
                SearchLabelText = "";
        }
    }
}
