/*
 * Declares the application's routed commands as shared static instances that views and command
 * bindings refer to. Each command is registered under its own name with this class as owner, and
 * some get a keyboard shortcut through an input gesture collection. The shortcuts follow a
 * pattern: the comma and period keys move items, and Ctrl/Ctrl+Shift letter keys handle file
 * operations.
 */
using System.Windows.Input;

namespace ESIImport
{
    public static class Commands
    {
        /// <summary>
        /// Shift+comma moves one item and Ctrl+Shift+comma moves all of them; the period key pairs
        /// below use the same modifiers for the opposite direction.
        /// </summary>
        public static readonly RoutedCommand MoveToList = new RoutedCommand("MoveToList", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.OemComma, ModifierKeys.Shift) });
        public static readonly RoutedCommand MoveAllToList = new RoutedCommand("MoveAllToList", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.OemComma, ModifierKeys.Control | ModifierKeys.Shift) });
        public static readonly RoutedCommand MoveToImport = new RoutedCommand("MoveToImport", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.OemPeriod, ModifierKeys.Shift) });
        public static readonly RoutedCommand MoveAllToImport = new RoutedCommand("MoveAllToImport", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.OemPeriod, ModifierKeys.Control | ModifierKeys.Shift) });
        /// <summary>
        /// With ModifierKeys.None a bare press of the plus key triggers Add wherever a binding for
        /// it is in scope.
        /// </summary>
        public static readonly RoutedCommand Add = new RoutedCommand("Add", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.OemPlus, ModifierKeys.None) });

        /// <summary>
        /// Ctrl+O here, Ctrl+F for FullSave, Ctrl+D for OpenDatFile and Ctrl+Shift+D for
        /// SaveAsDatFile claim those shortcuts for this command set.
        /// </summary>
        public static readonly RoutedCommand AddFromESIFile = new RoutedCommand("AddFromESIFile", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.O, ModifierKeys.Control) });

        public static readonly RoutedCommand FullSave = new RoutedCommand("FullSave", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.F, ModifierKeys.Control) });
        public static readonly RoutedCommand OpenDatFile = new RoutedCommand("OpenDatFile", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.D, ModifierKeys.Control) });
        /// <summary>
        /// Commands built with only a name and owner, such as this one, have no shortcut and fire
        /// only when a bound control invokes them.
        /// </summary>
        public static readonly RoutedCommand Revert = new RoutedCommand("Revert", typeof(Commands));
        public static readonly RoutedCommand Rename = new RoutedCommand("Rename", typeof(Commands));
        public static readonly RoutedCommand SaveAsDatFile = new RoutedCommand("SaveAsDatFile", typeof(Commands), new InputGestureCollection() { new KeyGesture(Key.D, ModifierKeys.Control | ModifierKeys.Shift) });
        public static readonly RoutedCommand SaveAsXml = new RoutedCommand("SaveAsXml", typeof(Commands));
        public static readonly RoutedCommand OpenRecentFiles = new RoutedCommand("OpenRecentFiles", typeof(Commands));
        public static readonly RoutedCommand About = new RoutedCommand("About", typeof(Commands));

        /// <summary>
        /// The list reordering and CoE add/remove commands also carry no gestures.
        /// </summary>
        public static readonly RoutedCommand MoveUp = new RoutedCommand("MoveUp", typeof(Commands));
        public static readonly RoutedCommand MoveDown = new RoutedCommand("MoveDown", typeof(Commands));      
        public static readonly RoutedCommand AddCOECommand = new RoutedCommand("AddCOECommand", typeof(Commands));       
        public static readonly RoutedCommand RemoveCOECommand = new RoutedCommand("RemoveCOECommand", typeof(Commands));      
        public static readonly RoutedCommand Website = new RoutedCommand("Website", typeof(Commands));
    }
}
