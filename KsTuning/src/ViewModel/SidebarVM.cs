/*
 * Supplies the sidebar with the shared subsystem, device and settings objects. It also builds an
 * axis-configuration tooltip that adds online device counts once the subsystem has started. The
 * constructor wires two refresh triggers for that tooltip: a Started change on SubsystemInfo and a
 * ResetByOnlineDevices message on the default messenger. The settings command opens the options
 * window modally.
 */
using GalaSoft.MvvmLight.Command;
using KsLanguage;
using System;
using System.Linq;

namespace KsTuning.ViewModel
{
    public class SidebarVM : ValidatableViewModelBase
    {
        public SidebarVM(ISlaves slaves, IGuiCore core, FunctionsVM functionsVM, SubsystemUI subsystemUI, DevicesUI devicesUI, RennoLix.KINGSTAR.Class.ISubsystemInfo subsystemInfo)
        {
            SubsystemUI = subsystemUI;
            DevicesUI = devicesUI;
            SubsystemInfo = subsystemInfo;

            GuiCore = core;
            Slaves = slaves;
            FunctionsVM = functionsVM;
            // Unlike the other dependencies, the settings view model comes from Locator and not
            // from a constructor argument.
            KingStarSettingsVM = Locator.KingStarSettingsVM;

            subsystemInfo.PropertyChanged += (s, e) =>
            {
                // The name is matched as a literal string, so the tooltip refreshes only when the
                // raised name is exactly Started.
                if (e.PropertyName == "Started")
                    RaisePropertyChanged(nameof(AxisConfigurationTootip));
            };

            // This instance is registered as the recipient. The message content is ignored and
            // only triggers a tooltip refresh.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ResetByOnlineDevices>(this, d =>
                    RaisePropertyChanged(nameof(AxisConfigurationTootip)));
        }


        public FunctionsVM FunctionsVM { get; }
        public IGuiCore GuiCore { get; }
        public RennoLix.KINGSTAR.Class.ISubsystemInfo SubsystemInfo { get; }
        public ISlaves Slaves { get; }
        public KingStarSettingsVM KingStarSettingsVM { get; }
        public SubsystemUI SubsystemUI { get; }
        public DevicesUI DevicesUI { get; }


        public string AxisConfigurationTootip
        {
            get
            {
                if (SubsystemInfo.Started)
                {
                    // For example, with 3 online axes and 2 online IO devices the format receives
                    // 5, 3 and 2. Each online list is enumerated twice.
                    string OnlineDevices = string.Format(LAN.X_DEVICES_Y_AXES_Z_IO,
                        Slaves.GetOnlineAxes().Count() + Slaves.GetOnlineGalvoDor().Count(),
                        Slaves.GetOnlineAxes().Count(),
                        Slaves.GetOnlineGalvoDor().Count());
                    return $"{LAN.AXIS_CONFIGURATION} ({OnlineDevices})";
                }
                else
                {
                    return LAN.AXIS_CONFIGURATION;
                }
            }
        }

        private RelayCommand _settingsCommand;
        public RelayCommand SettingsCommand
        {
            get
            {
                return _settingsCommand ?? (_settingsCommand =
                           new RelayCommand(() =>
                           {
                               // The application's main window is the owner, so the options dialog
                               // stays above it while ShowDialog blocks this command.
                               OptionsView window = new OptionsView { Owner = System.Windows.Application.Current.MainWindow };
                               window.ShowDialog();
                           }));
            }
        }
    }
}
