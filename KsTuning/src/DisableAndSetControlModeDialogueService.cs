/*
 * Shows the modal control-mode prompt with caller-supplied text in its tbChangeControlMode element
 * and returns true only for a confirmed close.
 */
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class DisableAndSetControlModeDialogueService : IDisableAndSetControlModeDialogueService
    {
        public bool ShowDialogue(string changeControlModeText)
        {
            DisableAndSetControlModeDialogue dialogue = new DisableAndSetControlModeDialogue();
            // The text must be set before ShowDialog, because ShowDialog blocks until the dialogue
            // closes.
            dialogue.tbChangeControlMode.Text = changeControlModeText;
            Locator.MainWindow.OwnWindow(dialogue);
            return dialogue.ShowDialog() == true;
        }
    }
}
