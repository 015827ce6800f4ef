namespace ESI42
{
    /// <summary>
    /// CoE init command that also carries the access mode it applies to; -1 applies to every mode.
    /// </summary>
    public class KSCoEInitCommand : CoEInitCmd
    {
        private int _accessMode = -1;

        public int AccessMode
        {
            get => _accessMode;
            set
            {
                if (_accessMode == value)
                {
                    return;
                }
                _accessMode = value;
                OnNotifyPropertyChanged();
            }
        }
    }
}
