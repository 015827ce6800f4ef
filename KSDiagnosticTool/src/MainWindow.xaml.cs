/*
 * Code-behind for the main window. Once the window is loaded, it hooks the tree manager's events
 * so that full-tree and per-node redraws run on the UI dispatcher, and then it starts the view
 * model's polling. It turns wheel input into line scrolls and keeps the selected topology item in
 * view. On Ctrl+Shift+S it fetches one snapshot, writes it as XML under the roaming
 * application-data folder and opens that folder. Closing the window sets the view model's shutdown
 * flag, and the view model is read from DataContext, which must be set before these handlers run.
 */
using RennoLix.KINGSTAR.VersionInternal;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace DiagnosticTool
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Modifier flags are kept across KeyDown and KeyUp events; both must be true when S
        /// arrives for the save shortcut to fire.
        /// </summary>
        private bool isCtrlPressed = false;
        private bool isShiftPressed = false;

        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            Closing += (_, _) => VM.NotifyAppShutdown.IsShutdownRequested = true;
            KeyDown += MainWindow_KeyDown;
            KeyUp += MainWindow_KeyUp;
        }

        /// <summary>
        /// The cast runs on every use, so DataContext must already be an IMainWindowVM when Loaded
        /// or Closing fire; any other type makes the cast throw, and a null DataContext fails on
        /// the first member access.
        /// </summary>
        private IMainWindowVM VM => (IMainWindowVM)DataContext;

        private void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            VM.UIManager.TreeManager.PropertyChanged += (s, ee) =>
            {
                if (ee.PropertyName == nameof(VM.UIManager.TreeManager.MasterNode))
                {
                    // nameof yields only "MasterNode". InvokeAsync queues the full redraw on the
                    // UI thread, whatever thread raised the change.
                    Dispatcher.InvokeAsync(() => topology.DrawTree(VM.UIManager.TreeManager.MasterNode));
                }
            };

            // All nodes from one notification are redrawn inside a single queued dispatcher call.
            VM.UIManager.TreeManager.NodeRedrawNeeded += (nodes) => Dispatcher.InvokeAsync(() =>
            {
                foreach (var node in nodes)
                {
                    topology.UpdateNode(node);
                }
            });

            // The handlers are attached before polling starts, so the first tree that is built
            // gets drawn. The token source stays local and the returned task is discarded, so
            // faults in polling are not observed here.
            var cts = new CancellationTokenSource();
            _ = VM.StartGettingDiagnosticData(cts.Token);
        }

        /// <summary>
        /// Each wheel event moves exactly one line, whatever the size of Delta; a negative Delta
        /// scrolls down.
        /// </summary>
        private void topologyList_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // convert the mouse wheel to match the scrollviewer
            if (e.Delta < 0)
            {
                topologyScroll.LineDown();
            }
            else
            {
                topologyScroll.LineUp();
            }
        }

        private async void Reset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            await VM.ResetErrors();
        }

        private void btnHelp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HtmlViewer.OpenHtmlPage(DocumentLinks.Tools_Diagnostic, DocumentLinks.Tools_Diagnostic, new DefaultKMessageBoxService());
        }

        /// <summary>
        /// Scrolls only when part of the selected item lies outside the visible area.
        /// </summary>
        private void topologyList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (topologyList.SelectedItem is null)
            {
                return;
            }

            // If the item has no generated container yet, it cannot be measured, so nothing is
            // scrolled.
            if (topologyList.ItemContainerGenerator.ContainerFromItem(topologyList.SelectedItem) is not System.Windows.Controls.ListBoxItem selectedItem)
            {
                return;
            }

            // Calculate the position of the selected item relative to the ScrollViewer content
            var itemBounds = selectedItem.TransformToAncestor(topologyScroll)
                                         .TransformBounds(new System.Windows.Rect(0, 0, selectedItem.ActualWidth, selectedItem.ActualHeight));
            // itemBounds is relative to the visible area, and adding VerticalOffset gives content
            // coordinates. Example: with offset 200, viewport 300 and bounds from 350 to 370, the
            // content positions are 550 and 570. Since 570 exceeds 500, the view scrolls to 550,
            // which puts the item at the top.
            var itemTopPosition = itemBounds.Top + topologyScroll.VerticalOffset;
            var itemBottomPosition = itemBounds.Bottom + topologyScroll.VerticalOffset;

            // Scroll only if necessary
            var isTopVisible = itemTopPosition >= topologyScroll.VerticalOffset;
            var isBottomVisible = itemBottomPosition <= topologyScroll.VerticalOffset + topologyScroll.ViewportHeight;
            if (isTopVisible & isBottomVisible)
            {
                return;
            }

            // This also handles items above the view. A bounds top of -20 at offset 200 gives 180,
            // which is below 200, so the view scrolls up to 180.
            topologyScroll.ScrollToVerticalOffset(itemTopPosition);
        }

        private void MainWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.LeftCtrl || e.Key == System.Windows.Input.Key.RightCtrl)
            {
                isCtrlPressed = true;
            }
            else if (e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift)
            {
                isShiftPressed = true;
            }
            else if (e.Key == System.Windows.Input.Key.S && isCtrlPressed && isShiftPressed)
            {
                SaveDiagnosticData();
            }
        }

        private void MainWindow_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.LeftCtrl || e.Key == System.Windows.Input.Key.RightCtrl)
            {
                isCtrlPressed = false;
            }
            else if (e.Key == System.Windows.Input.Key.LeftShift || e.Key == System.Windows.Input.Key.RightShift)
            {
                isShiftPressed = false;
            }
        }

        /// <summary>
        /// This is async void and no caller awaits it, so every failure is caught here and shown in
        /// a message box with its full exception text.
        /// </summary>
        private async void SaveDiagnosticData()
        {
            try
            {
                // The parameterless overload returns a single snapshot to save.
                var diag = await VM.StartGettingDiagnosticData();
                // The folder path uses only the major and minor version parts, so builds that
                // share them write to the same folder.
                var diagnosticToolDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    $"RennoLix/KINGSTAR/{ProductVersion.MAJOR_MINOR}/DiagnosticTool");
                if (!Directory.Exists(diagnosticToolDir))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(diagnosticToolDir);
                }

                Serialize(diag, Path.Combine(diagnosticToolDir, "subsystemDiagnostic.xml"));
                // The folder is handed to Process.Start to be shown; a failure here also ends in
                // the catch block.
                System.Diagnostics.Process.Start(diagnosticToolDir);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// XmlSerializer is built for the static type T, not for the runtime type of obj.
        /// </summary>
        public static void Serialize<T>(T obj, string filePath)
        {
            // An existing file is deleted first, so each save leaves only the latest snapshot.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            var serializer = new XmlSerializer(typeof(T));
            // Disposing the writer flushes and closes the file before the method returns.
            using (var writer = new StreamWriter(filePath))
            {
                serializer.Serialize(writer, obj);
            }
        }
    }
}
