/*
 * Shows a progress window during tuning and turns its abort button into an OnAborted event. The
 * service turns off hit-testing on the main window while the dialog is open and restores it on
 * Close. Show must come before Close, because Close uses the window that Show created.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public class TuningProgressVM:PropertyChangedBase
    {
        private bool _aborted;
        private RelayCommand _abortCommand;
        /// <summary>
        /// Only the abort command sets this, and only to true, so once raised it stays set for the
        /// lifetime of that view model.
        /// </summary>
        public bool Aborted
        {
            get => _aborted;
            private set
            {
                if(_aborted == value)
                    return;
                _aborted = value;
                RaisePropertyChanged(nameof(Aborted));
            }
        }

        public RelayCommand AbortCommand => _abortCommand??
                                            (_abortCommand = new RelayCommand(() =>
                                            {
                                                Aborted = true;
                                            }));
    }

    public class TuningProgressDialogService:ITuningProgressDialogService
    {
        public event EventHandler OnAborted;

        private TuningProgress _win;
        private readonly IWindow _mainWindow;

        public TuningProgressDialogService(IWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }
        public void Show()
        {
            var vm = new TuningProgressVM();
            // Aborted changes at most once per view model, so OnAborted fires at most once per
            // Show.
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Aborted")
                {
                    OnAborted?.Invoke(this, new EventArgs());
                }
            };
            _win = new TuningProgress();
            _mainWindow.IsHitTestVisible = false;
            _mainWindow.OwnWindow(_win);
            
            _win.DataContext = vm;
            _win.Show();
        }

        public void Close()
        {
            _mainWindow.IsHitTestVisible = true;
            _win.Close();
        }
    }
}
