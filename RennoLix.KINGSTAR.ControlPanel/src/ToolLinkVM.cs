/*
 * Holds the bindable data for one tool launcher: image, name, tooltip, executable path and a
 * function that supplies command-line arguments. Each setter skips equal values, comparing strings
 * ordinally, and raises PropertyChanged only on a real change.
 */
using System;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public class ToolLinkVM : PropertyChangedBase
    {
        private string _appImage;
        public string AppImage
        {
            get => _appImage;
            set
            {
                if (string.Equals(_appImage, value, StringComparison.Ordinal))
                    return;
                _appImage = value;
                RaisePropertyChanged(nameof(AppImage));
            }
        }
        
        private string _appName;
        public string AppName
        {
            get => _appName;
            set
            {
                if (string.Equals(_appName, value, StringComparison.Ordinal))
                    return;
                _appName = value;
                RaisePropertyChanged(nameof(AppName));
            }
        }
        
        string _appToolTip;
        public string AppToolTip
        {
            get => _appToolTip;
            set
            {
                if (string.Equals(_appToolTip, value, StringComparison.Ordinal))
                    return;
                _appToolTip = value;
                RaisePropertyChanged(nameof(AppToolTip));
            }
        }
        
        private string _exePath;
        public string ExePath
        {
            get => _exePath;
            set
            {
                if (string.Equals(_exePath, value, StringComparison.Ordinal))
                    return;
                _exePath = value;
                RaisePropertyChanged(nameof(ExePath));
            }
        }

        /// <summary>
        /// Defaults to a function returning an empty string, so a launch works without arguments;
        /// the function is called at click time, so the arguments reflect state at that moment, not
        /// when it was assigned.
        /// </summary>
        private Func<string> _exeArgGetter = () => "";
        public Func<string> ExeArgGetter
        {
            get => _exeArgGetter;
            set
            {
                // Delegates compare equal when they have the same target and method list, so
                // assigning the same lambda instance again raises nothing.
                if (Equals(_exeArgGetter, value))
                    return;
                _exeArgGetter = value;
                RaisePropertyChanged(nameof(ExeArgGetter));
            }
        }
    }
}
