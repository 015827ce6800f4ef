/*
 * Control that shows one channel group with a title, a collapse toggle and its channels through a
 * sorted view. Bindings fill its dependency properties. Clicking the header switches the zoom/pan
 * target between this group and none. Dragging a channel starts a move operation that carries the
 * Channel object.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.Scope {
    public partial class GroupView : UserControl {
        public static readonly DependencyProperty ModelGroupProperty = DependencyProperty.Register(
            "ModelGroup", typeof(ChannelGroup), typeof(GroupView), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty SortedChannelsProperty = DependencyProperty.Register(
            "SortedChannels", typeof(ICollectionView), typeof(GroupView), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(GroupView), new FrameworkPropertyMetadata());

        /// <summary>
        /// Two-way by default, so the toggle below writes the collapsed state back to whatever it
        /// is bound to without the binding asking for it.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register(
            "IsCollapsed", typeof(bool), typeof(GroupView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public GroupView() {
            InitializeComponent();
        }

        public ChannelGroup ModelGroup {
            get { return (ChannelGroup) GetValue(ModelGroupProperty); }
            set { SetValue(ModelGroupProperty, value); }
        }

        public ICollectionView SortedChannels {
            get { return (ICollectionView) GetValue(SortedChannelsProperty); }
            set { SetValue(SortedChannelsProperty, value); }
        }

        public string Title {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsCollapsed {
            get { return (bool) GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e) {
            IsCollapsed = !IsCollapsed;
        }

        /// <summary>
        /// Dragging a channel of the group with the left button held hands it to the group
        /// editor's ungrouped list.
        /// </summary>
        private void channels_MouseMove(object sender, MouseEventArgs e) {
            // The element under the pointer carries the channel as its data context; anything else
            // yields null, and no drag starts.
            var channel = (e.OriginalSource as FrameworkElement)?.DataContext as Channel;
            if (e.LeftButton == MouseButtonState.Pressed && channel != null)
                DragDrop.DoDragDrop((DependencyObject) sender, channel, DragDropEffects.Move);
        }

        private void header_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Clicking a group that is already the target clears the target, unless the group is
            // in zoom/pan-on-all mode, in which case the click does nothing.
            if (ModelGroup.IsZoomPanTarget) {
                if (!ModelGroup.IsInZoomPanOnAllMode)
                    Locator.ZoomPanTargetManager.ChangeZoomPanTarget(null);
            } else {
                Locator.ZoomPanTargetManager.ChangeZoomPanTarget(ModelGroup);
            }
        }
    }
}
