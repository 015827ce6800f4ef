/*
 * Launches the tool described by the ToolLinkVM in its DataContext when the button is clicked, or
 * shows a not-found message when the executable is missing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class ToolLinkView : UserControl
    {
        /// <summary>
        /// Null when the DataContext is not a ToolLinkVM; Button_Click needs it set.
        /// </summary>
        private ToolLinkVM VM { get { return this.DataContext as ToolLinkVM; } }
        
        public ToolLinkView()
        {
            InitializeComponent();
        }
        
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            LaunchTool(VM.ExePath, VM.ExeArgGetter());
        }
        
        private void LaunchTool(string exePath, string arguments)
        {
            if (File.Exists(exePath))
            {
                try
                {
                    // Failures while starting the process are caught and produce no message.
                    Process.Start(exePath, arguments);
                }
                catch (Exception)
                {

                }
            }
            else
            {
                // Shown through the shared Locator service, with the missing path inserted into
                // the text.
                Locator.KMessageBoxService.ShowDialogue(string.Format(KsLanguage.LAN.CANT_FIND_FILE, exePath));
            }
        }
    }
}
