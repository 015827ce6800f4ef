/*
 * Makes TreeView's read-only SelectedItem available as a bindable dependency property. Once
 * attached, the behavior copies each new selection from the tree's SelectedItemChanged event into
 * SelectedItem. In the other direction, a value set through the property selects something only if
 * it is a TreeViewItem container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace KsTuning
{
    public class BindableSelectedItemBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// A data object or null fails the cast and changes nothing, so data-bound trees cannot be
        /// selected from the view model and nothing is ever deselected here.
        /// </summary>
        static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = e.NewValue as TreeViewItem;
            if (item != null)
            {
                item.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        /// <summary>
        /// AssociatedObject may already be null while detaching, so the event is only unhooked when
        /// the tree is still there.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
            {
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }
    }
}
