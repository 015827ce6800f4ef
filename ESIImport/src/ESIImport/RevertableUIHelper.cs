namespace ESIImport
{
    public static class RevertableUIHelper
    {
        /// <summary>
        /// Puts each setting's text whose input is in error back to its stored value.
        /// </summary>
        public static void RevertTextInputs(ITextSettingsOwner owner)
        {
            foreach (var setting in owner.Settings)
            {
                if (setting.IsErrorInputRevertable)
                    setting.RevertTextInput();
            }
        }
    }
}
