/*
 * Groups the custom, basic and advanced settings view models under one header. The constructor
 * subscribes to the drive flag and the device name so that PropertiesHeader is raised again
 * whenever either one changes.
 */
using System;
using System.Runtime.CompilerServices;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using Action = System.Action;
using System.Collections.Concurrent;

namespace ESIImport
{
    public class PropertiesVM:PropertyChangedBase
    {
        private readonly IIsDriveInfo _isDriveInfo;
        private readonly IBasicEsiDeviceInfo _basicInfo;

        public PropertiesVM(CustomKsSettingsVM customKsSettingsVM, BasicSettingsVM basicSettingsVM, AdvancedSettingsVM advancedSettingsVM, IIsDriveInfo isDriveInfo, IBasicEsiDeviceInfo basicEsiDeviceInfo)
        {
            CustomKsSettingsVM = customKsSettingsVM;
            BasicSettingsVM = basicSettingsVM;
            AdvancedSettingsVM = advancedSettingsVM;
            _isDriveInfo = isDriveInfo;
            _basicInfo = basicEsiDeviceInfo;
            // ReSharper disable once ExplicitCallerInfoArgument
            _isDriveInfo.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(PropertiesHeader)), nameof(IIsDriveInfo.IsDrive));
            // ReSharper disable once ExplicitCallerInfoArgument
            _basicInfo.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(PropertiesHeader)), nameof(IBasicEsiDeviceInfo.Name));
        }

        //-------------------------------------------------------------------------------------
        // PROPERTIES
        public CustomKsSettingsVM CustomKsSettingsVM { get; }
        public BasicSettingsVM BasicSettingsVM { get; }
        public AdvancedSettingsVM AdvancedSettingsVM { get; }
        /// <summary>
        /// Picks the drive or device format string by IsDrive and fills in the name and the
        /// revision number as hex text. Only IsDrive and Name changes raise this property again, so
        /// a change to RevisionNo alone does not refresh it.
        /// </summary>
        public string PropertiesHeader => _isDriveInfo.IsDrive ? string.Format(LAN.SETTING_OF_DRIVE, _basicInfo.Name, _basicInfo.RevisionNo.ToUiHexText()) : string.Format(LAN.SETTING_OF_DEVICE, _basicInfo.Name, _basicInfo.RevisionNo.ToUiHexText());
    }
}
