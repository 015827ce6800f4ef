/*
 * Provides a WPF window that converts a device DAT file into a new device database folder. The
 * constructor prefills the source file and destination folder from default locations, and the two
 * browse handlers let the user replace them. The convert handler rebuilds the target folder and
 * runs two conversion passes off the UI thread, with an ESIDB file written between them. It then
 * replaces that ESIDB file with a freshly written index. The window stays disabled while
 * conversion runs.
 */
using System;
using System.IO;
using System.Windows;
using Ookii.Dialogs.Wpf;
using ESIBase43;
using RennoLix.KINGSTAR.AppCore;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Controls;

namespace ESIConvert
{
    public partial class MainWindow : Window
    {
        private const string BASE_DEVICES_DAT = "BaseDevices.dat";
        private const string EXTRA_DEVICES_DAT = "ExtraDevices.dat";

        public MainWindow()
        {
            InitializeComponent();

            // Prefers ExtraDevices.dat over BaseDevices.dat in the bin folder and leaves the path
            // empty when neither exists.
            var srcDatFile = File.Exists(Path.Combine(DefaultBinDir, EXTRA_DEVICES_DAT)) ? Path.Combine(DefaultBinDir, EXTRA_DEVICES_DAT) :
                File.Exists(Path.Combine(DefaultBinDir, BASE_DEVICES_DAT)) ? Path.Combine(DefaultBinDir, BASE_DEVICES_DAT) : "";
            tbDatFilePath.Text = srcDatFile;
            tbDestDir.Text = DefaultExtraDeviceDir;

            // An empty path does not end with the base name, so the base-devices option stays
            // unchecked.
            if (srcDatFile.EndsWith(BASE_DEVICES_DAT))
            {
                rdoBaseDevices.IsChecked = true;
            }
        }

        private void SelectFileButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "DAT files (*.dat)|*.dat|All files (*.*)|*.*";
            dlg.InitialDirectory = Directory.Exists(DefaultBinDir) ? DefaultBinDir : "";
            if (dlg.ShowDialog() == true)
            {
                tbDatFilePath.Text = dlg.FileName;
            }
        }

        private void SelectDirButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new VistaFolderBrowserDialog();
            dlg.SelectedPath = DefaultExtraDeviceDir;
            if (dlg.ShowDialog() == true)
            {
                tbDestDir.Text = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Recomputed on every read: the bin folder under the directory from the environment
        /// lookup, or the desktop when that folder is missing or the lookup throws.
        /// </summary>
        public string DefaultBinDir
        {
            get
            {
                var shortcutDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                try
                {
                    var path = Path.Combine(EnvironmentVariablesGetter.GetKINGSTARDir(), "bin");
                    return Directory.Exists(path) ? path : shortcutDir;
                }
                catch (Exception)
                {
                    return shortcutDir;
                }
            }
        }

        /// <summary>
        /// Falls back to the desktop, not the bin folder, when the database subfolder is absent.
        /// </summary>
        public string DefaultExtraDeviceDir
        {
            get
            {
                var path = Path.Combine(DefaultBinDir, "ESI Database");
                return Directory.Exists(path) ? path : Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
        }

        private async void ConvertButton_Click(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(tbDatFilePath.Text))
            {
                MessageBox.Show("Source DAT file does not exist");
                return;
            }

            var conversionSucceeded = false;
            try
            {
                var destDir = tbDestDir.Text;
                // The output subfolder name depends on whether the base-devices option is checked.
                var destDatDir = Path.Combine(destDir, (rdoBaseDevices.IsChecked == true) ? "RennoLixDevices" : "UserDevices");
                if (Directory.Exists(destDatDir))
                {
                    if (MessageBox.Show($"Database '{destDatDir}' already exists. Do you want to overwrite it?", "WARNING", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        // Declining returns before the window is disabled, and neither a
                        // completion nor a failure message is shown.
                        return;
                    }
                    Directory.Delete(destDatDir, true);
                }
                else
                {
                    Directory.CreateDirectory(destDatDir);
                }

                var sourceFile = tbDatFilePath.Text;
                var destDatFile = destDatDir + "/AutoConfig.dat";
                var esidbFile = destDatDir + "/Database.esidb";

                // Disabling the window blocks a second conversion while the awaits run; the
                // finally block restores it on success and on error.
                IsEnabled = false;
                Mouse.OverrideCursor = Cursors.Wait;

                await Task.Run(() =>
                {
                    DatConverter.DatTov43Dat(sourceFile, destDatFile);
                });
                // Runs on the UI thread between the two background passes.
                DBWriter.WriteESIDBFile(esidbFile);

                await Task.Run(() =>
                {
                    DatConverter.ToLatestDat(destDatFile);
                });
                // The ESIDB written earlier is removed and replaced by a new index once the final
                // pass has updated the DAT file.
                File.Delete(esidbFile);
                new ESIBase.ESIDBIndex().WriteESIDBFile(esidbFile);
                conversionSucceeded = true;
            }
            catch (Exception ex)
            {
                // Shows the short message first, then the full exception text with its stack
                // trace.
                MessageBox.Show(ex.Message);
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                IsEnabled = true;
                Mouse.OverrideCursor = null;
            }

            if (conversionSucceeded)
            {
                MessageBox.Show("Conversion completed");
            }
            else
            {
                MessageBox.Show("Conversion failed");
            }
        }
    }
}
