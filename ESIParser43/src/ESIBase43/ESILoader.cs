/*
 * Loads a mixed set of device description files into EtherCATInfo objects. Each path is first
 * sorted into a KESI group or an ESI group by a marker near the start of the file. The ESI group
 * is then parsed and post-processed and the KESI group deserialized, one file at a time on the
 * thread pool. Failures are gathered per group and reported in one message box. Successful results
 * from both groups are merged by EcatInfosCombiner. When a WPF main window exists, an
 * indeterminate progress dialog shows the current file name and is handed back to the caller still
 * open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using ESIParser;
using KsLanguage;

namespace ESIBase
{
    public class ESILoader : IESILoader
    {
        public async Task<Tuple<List<EtherCATInfo>, Progress>> LoadESIorKESI(IEnumerable<string> fileNames)
        {
            var fileNamesList = new List<string>();
            var kesiFiles = new List<string>();

            // IsKESI opens each file before any loading starts, so a file that cannot be read
            // throws out of this method instead of being listed as a failed import.
            foreach (var fileName in fileNames)
            {
                if (IsKESI(fileName))
                    kesiFiles.Add(fileName);
                else
                    fileNamesList.Add(fileName);
            }
            
            // Without a WPF application or main window no dialog is made and progressDialog stays
            // null; LoadFile checks for null before touching it.
            var mainwindow = Application.Current?.MainWindow;
            Progress progressDialog = null;
            if (mainwindow != null)
            {
                progressDialog = new Progress
                {
                    Owner = mainwindow,
                    
                };

                progressDialog.ProgressBar.IsIndeterminate = true;
                
                progressDialog.ShowAndDisableMainWindow();
            }

            // The two groups are awaited one after the other, so the shared dialog shows ESI names
            // first and KESI names after.
            var fromESI = await LoadFile(fileNamesList, LoadAndPostProcessESI, progressDialog);
            var fromKESI = await LoadFile(kesiFiles, LoadKESI, progressDialog);

            return 
                new Tuple<List<EtherCATInfo>, Progress>(
                                                        EcatInfosCombiner.GetCombinedEcatInfosAndRemoveDuplication(fromESI.Union(fromKESI).ToList()),
                                                        progressDialog
                                                       );
        }

        private async Task<List<EtherCATInfo>> LoadFile(IEnumerable<string> fileNames, Func<string, EtherCATInfo> loadFile, Progress progressDialog)
        {
            var importList = new List<EtherCATInfo>();
            var errors = new List<string>();

            foreach (var fileName in fileNames)
            {
                if (progressDialog != null)
                    progressDialog.CurFile.Text = Path.GetFileName(fileName);

                try
                {
                    // Each file is awaited before the next starts, so importList is never added to
                    // by two threads at once; an exception from loadFile surfaces at the await and
                    // is caught below.
                    await Task.Run(() =>
                        importList.Add(loadFile(fileName))
                    );
                }
                catch (Exception e)
                {
                    // Each entry is the bare file name, a blank line, then the exception message.
                    errors.Add(new FileInfo(fileName).Name + "\n\n" + e.Message + " \n");
                }
            }

            // Called once per group, so ESI and KESI failures appear in separate boxes.
            ShowErrors(progressDialog, errors);

            return importList;
        }

        private static void ShowErrors(Progress progressDialog, List<string> importFailedFiles)
        {
            // Show an error box if any files didn't import properly.
            if (importFailedFiles.Any())
            {
                var failedFilesList = new StringBuilder();
                failedFilesList.AppendLine();
                foreach (var failedFile in importFailedFiles)
                {
                    failedFilesList.AppendLine(failedFile);
                }

                MessageBox.Show(progressDialog,
                                $"No devices imported from:{failedFilesList}",
                                LAN.ESI_IMPORT_TOOL,
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private static EtherCATInfo LoadAndPostProcessESI(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                var etherCATInfomation =
                    new EthercatSlaveInformation(stream, fileName).EtherCATInfomation;
                PostProcessor.PostProcessImport(etherCATInfomation);
                return etherCATInfomation;
            }
        }

        private static EtherCATInfo LoadKESI(string fileName)
        {
           return KESIDeserializer.DeserializeXml(fileName);
        }

        private static bool IsKESI(string filePath)
        {
            // Only the first 300 characters are searched, case-insensitively because both sides
            // are lowered; if the file is shorter, the unread slots stay '\0' and do not affect
            // the match.
            var MaxSearchChars = 300;
            var buffer = new char[MaxSearchChars];
            using (var streamReader = new StreamReader(filePath))
            {
                streamReader.Read(buffer, 0, buffer.Length);
                var firstChars300 = new string(buffer);
                var isKESI = firstChars300.ToLower().Contains("IsKESI=\"true\"".ToLower());
                return isKESI;
            }
        }
    }
}
