/*
 * User settings object holding one flag, which defaults to true and raises change notification
 * only when its value really changes.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public class KingStarControlPanelSettings : PropertyChangedBase, ISettings
    {
        public KingStarControlPanelSettings()
        {
            ShowMinimizeToTaskbarMessage = true;
        }

        private bool _showMinimizeToTaskbarMessage;

        public bool ShowMinimizeToTaskbarMessage
        {
            get => _showMinimizeToTaskbarMessage;
            set
            {
                // Assigning the same value returns early, so listeners get no redundant
                // notifications.
                if (_showMinimizeToTaskbarMessage == value)
                {
                    return;
                }

                _showMinimizeToTaskbarMessage = value;
                RaisePropertyChanged(nameof(ShowMinimizeToTaskbarMessage));
            }
        }
    }
}
