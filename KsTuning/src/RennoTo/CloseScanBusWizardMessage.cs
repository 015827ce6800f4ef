namespace KsTuning.RennoTo
{
    /// <summary>
    /// Asks the add-slave wizard window to close; a cancelling close asks the user first.
    /// </summary>
    public class CloseScanBusWizardMessage
    {
        public CloseScanBusWizardMessage(bool isCanceling)
        {
            IsCancelingWizard = isCanceling;
        }

        public bool IsCancelingWizard { get; set; }
    }
}
