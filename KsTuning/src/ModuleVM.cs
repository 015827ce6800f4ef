/*
 * Shared base for the axis and I/O view models. It declares the state each subtype must supply,
 * holds the module model and its config, and offers rename, upload and download commands that open
 * modal dialogs. Subtypes assign ModuleConfig and Module in their constructors, and each setter
 * raises notices for the commands that use it. The constructor binds the given index setting to
 * the IndexInput text.
 */
#region Using

using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;

#endregion

namespace KsTuning
{
    public abstract class ModuleVM : ValidatableViewModelBase, IModuleVM
    {
        public abstract bool IsAxis { get; }

        public abstract int Index { get; protected set; }

        public abstract string CustomName { get; protected set; }

        public abstract bool IsOnline { get; protected set; }

        public abstract bool IsOffline { get; protected set; }

        public abstract DeviceState DeviceState { get; }

        #region ctor

        public ModuleVM(Setting<int> indexSetting)
        {
            this.BindSetting(indexSetting, "IndexInput");
        }

        #endregion

        private string _indexInputConfigVal;

        public string IndexInput
        {
            get => _indexInputConfigVal;
            set => SetProperty(ref _indexInputConfigVal, value);
        }

        /// <summary>
        /// The two visibilities are complements computed from IsOffline: when offline, the online
        /// view collapses and the offline view shows.
        /// </summary>
        public Visibility OnlineVisible => IsOffline ? Visibility.Collapsed : Visibility.Visible;

        public Visibility OfflineVisible => IsOffline ? Visibility.Visible : Visibility.Collapsed;

        private IModuleConfig _moduleConfig;

        protected IModuleConfig ModuleConfig
        {
            get { return _moduleConfig; }
            set
            {
                // Assigning the same config does nothing. A new config also raises RenameCommand,
                // because that command reads it.
                if (object.Equals(_moduleConfig, value)) return;

                _moduleConfig = value;
                RaisePropertyChanged("RenameCommand");
                RaisePropertyChanged("ModuleConfig");
            }
        }

        private IModuleModel _module;

        protected IModuleModel Module
        {
            get { return _module; }
            set
            {
                if (object.Equals(_module, value)) return;
                _module = value;
                // The upload and download commands pass Module to their dialogs, so both are
                // raised whenever the model changes.
                RaisePropertyChanged("UploadFileCommand");
                RaisePropertyChanged("DownloadFileCommand");
                RaisePropertyChanged("Module");
            }
        }


        private RelayCommand _renameCommand;
        public RelayCommand RenameCommand => _renameCommand ??
                                             (_renameCommand = new RelayCommand(
                                                 () =>
                                                 {
                                                     // ModuleConfig is read when the command runs, not
                                                     // when it is built. A rename opened after a config
                                                     // swap therefore edits the new config.
                                                     RenameModule rm = new RenameModule(ModuleConfig);
                                                     Locator.MainWindow.OwnWindow(rm);
                                                     rm.ShowDialog();
                                                 }));


        private RelayCommand _uploadFileCommand;
        public RelayCommand UploadFileCommand => _uploadFileCommand ??
                                                 (_uploadFileCommand = new RelayCommand(
                                                     () =>
                                                     {
                                                         FoeUpload fu = new FoeUpload();
                                                         Locator.MainWindow.OwnWindow(fu);
                                                         // DataContext must be set before ShowDialog, because
                                                         // ShowDialog does not return until the window
                                                         // closes. The dialog's view model receives this view
                                                         // model and the model as they stand at click time.
                                                         fu.DataContext = new FoeUploadVM(this, Module);
                                                         fu.ShowDialog();
                                                     }));

        private RelayCommand _dlFileCommand;
        public RelayCommand DownloadFileCommand => _dlFileCommand ??
                                                   (_dlFileCommand = new RelayCommand(
                                                       () =>
                                                       {
                                                           // Follows the same steps as upload, in the same
                                                           // order, using the download window and
                                                           // FoeDownloadVM.
                                                           FoeDonwload fu = new FoeDonwload();
                                                           Locator.MainWindow.OwnWindow(fu);
                                                           fu.DataContext = new FoeDownloadVM(this, Module);
                                                           fu.ShowDialog();
                                                       }));
    }
}
