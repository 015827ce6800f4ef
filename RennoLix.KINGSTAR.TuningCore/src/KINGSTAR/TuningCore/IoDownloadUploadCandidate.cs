/*
 * Wraps one I/O module as a selectable entry. Its index and custom name are copied from the module
 * config at construction, and IsSelected starts true. It raises a change notification only when
 * the value actually differs.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class IoDownloadUploadCandidate : PropertyChangedBase
    {
        public IoDownloadUploadCandidate(IoCamp io)
        {
            Index = io.ModuleConfig.IndexConfigVal;
            CustomName = io.ModuleConfig.CustomNameConfigVal;
            IO = io;
        }

        private bool _isSelected = true;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public int Index { get; }

        public string CustomName { get; }

        public IoCamp IO { get; }
    }
}
