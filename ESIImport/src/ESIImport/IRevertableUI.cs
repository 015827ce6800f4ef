namespace ESIImport
{
    /// <summary>
    /// Contract for a UI whose text inputs can be rolled back to the root view model's data.
    /// </summary>
    public interface IRevertableUI
    {
        /// <summary>
        /// When the focus of this UI is lost accidentally due to some event, which is other than the user is unsure about
        /// what to change here, the text inputs in this ui must be reverted to the root view model's data.
        /// </summary>
        void RevertTextInputs();
    }
}
