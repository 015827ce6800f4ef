/*
 * Shows a modal list of download errors for one named axis; nothing is returned.
 */
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class DownloadReportViewService : IDownloadReportViewService
    {
        public void ShowDialogue(string axisCustomName, System.Collections.Generic.IEnumerable<string> errors)
        {
            DownloadReportView dialogue = new DownloadReportView(axisCustomName);

            // An empty sequence still opens the dialogue with no entries, while a null sequence
            // throws when foreach starts.
            foreach (string error in errors)
            {
                dialogue.Errors.Add(error);
            }

            Locator.MainWindow.OwnWindow(dialogue);

            dialogue.ShowDialog();
        }
    }
}
