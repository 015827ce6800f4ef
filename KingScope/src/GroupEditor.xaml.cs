/*
 * Code-behind for the group editor window: dropping a channel on the ungrouped list clears its
 * group, and the blur radius of that list's effect marks an active drag, set to 10 on entry and
 * back to 0 on leave or drop.
 */
using System.Windows;

namespace RennoLix.KINGSTAR.Scope {
    public partial class GroupEditor : Window {
        public GroupEditor() {
            InitializeComponent();

            Loaded += (s, e) => Tag = rootControlForGroupEditor;
        }

        public GroupEditorVM VM => DataContext as GroupEditorVM;

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void ungroupedChannels_Drop(object sender, DragEventArgs e) {
            var dragged = e.Data.GetData(typeof(Channel)) as Channel;
            if (dragged == null)
                return;

            // A null parent group is what puts the channel into the ungrouped list.
            dragged.ParentGroup = null;
            ungroupedChannelsEffect.BlurRadius = 0;
        }

        private void ungroupedChannels_DragEnter(object sender, DragEventArgs e) {
            ungroupedChannelsEffect.BlurRadius = 10;
        }

        private void ungroupedChannels_DragLeave(object sender, DragEventArgs e) {
            ungroupedChannelsEffect.BlurRadius = 0;
        }
    }
}
