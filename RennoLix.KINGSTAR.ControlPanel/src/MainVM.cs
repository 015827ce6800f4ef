/*
 * Gathers the switching counter, the three panel view models, the license cache and the OPC UA
 * controller from its constructor and exposes them for binding. It also builds seven tool
 * shortcuts as ToolLinkVM objects, each with an icon, a name and tooltip from LAN, and an
 * executable path. Four of them also get a delegate that produces command-line arguments. Messages
 * is derived from the license cache and re-announced whenever its two inputs change.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
  public sealed class MainVM : PropertyChangedBase
  {
    public ISwitchingCounter SwitchingCounter { get; }
    public Rtx64PanelVM Rtx64PanelVM { get; }
    public KsPanelVM KsPanelVM { get; }
    public PlcPanelVM PlcPanelVM { get; }
    public IOpcUaServerController OpcUaServerStateProvider { get; }
    public ILicenseCache LicenseCache { get; }

    /// <summary>
    /// Every tool property follows this pattern. The setter returns early on an equal value, so no
    /// redundant PropertyChanged fires. Because the setter is private, the only assignments are in
    /// initAppShortcuts.
    /// </summary>
    public ToolLinkVM ConfigurationTool { get => configurationTool; private set { if (Equals(configurationTool, value)) return; configurationTool = value; RaisePropertyChanged(); } } ToolLinkVM configurationTool;
    public ToolLinkVM LogicLab { get => logicLab; private set { if (Equals(logicLab, value)) return; logicLab = value; RaisePropertyChanged(); } } ToolLinkVM logicLab;
    public ToolLinkVM RuntimeSettings { get => runtimeSettings; private set { if (Equals(runtimeSettings, value)) return; runtimeSettings = value; RaisePropertyChanged(); } } ToolLinkVM runtimeSettings;
    public ToolLinkVM ActivationUtility { get => activationUtility; private set { if (Equals(activationUtility, value)) return; activationUtility = value; RaisePropertyChanged(); } } ToolLinkVM activationUtility;
    public ToolLinkVM AnalysisConsole { get => analysisConsole; private set { if (Equals(analysisConsole, value)) return; analysisConsole = value; RaisePropertyChanged(); } } ToolLinkVM analysisConsole;
    public ToolLinkVM Scope { get => scope; private set { if (Equals(scope, value)) return; scope = value; RaisePropertyChanged(); } } ToolLinkVM scope;
    public ToolLinkVM EsiImport { get => esiImport; private set { if (Equals(esiImport, value)) return; esiImport = value; RaisePropertyChanged(); } } ToolLinkVM esiImport;

    /// <summary>
    /// Evaluated once when the object is created; a null LOGICLAB_EXE gives false, and later
    /// changes are not followed.
    /// </summary>
    public bool IsLogicLabInstalled { get; } = (Constants.LOGICLAB_EXE != null);

    /// <summary>
    /// Reads AppConfig on every access; no PropertyChanged is raised for it here.
    /// </summary>
    public bool IsKsInstanceZero => AppConfig.KingStarInstance == 0;

    public MainVM(ISwitchingCounter switchingCounter, Rtx64PanelVM rtx64PanelVM, KsPanelVM ksPanelVM, PlcPanelVM plcPanelVM,
                                                                               ILicenseCache licenseCache, IOpcUaServerController opcUaServerContoller)
    {
      SwitchingCounter = switchingCounter;
      Rtx64PanelVM = rtx64PanelVM;
      KsPanelVM = ksPanelVM;
      PlcPanelVM = plcPanelVM;
      LicenseCache = licenseCache;
      OpcUaServerStateProvider = opcUaServerContoller;

      // The argument delegates read AppConfig and LicenseCache only when invoked, so a tool gets
      // the values current at that moment; with KingStarInstance 2, for example, the configuration
      // tool receives "-instance 2".
      initAppShortcuts();
      // Messages has no backing field, so its change has to be announced from here. The name
      // filter stops other cache notifications from re-raising it, and subscribing depends on
      // LicenseCache having been assigned above.
      LicenseCache.PropertyChanged += (s, e) =>
      {
        if (e.PropertyName == nameof(LicenseCache.IsLicensesCachedInKsSubsystemDifferent) ||
            e.PropertyName == nameof(LicenseCache.ValidLicensesMessage)) RaisePropertyChanged(nameof(Messages));
      };

      // Read from the registry once; the getter-only property keeps that value for the object's
      // lifetime.
      IsLegayPlcOpcUaVisible = RegistryHelper.IsLegayPlcOpcUaVisibleOnUI();
    }

    /// <summary>
    /// ConfigurationTool, AnalysisConsole and Scope pass the instance number. RuntimeSettings
    /// passes the cable-redundancy license flag as text, "True" or "False". LogicLab,
    /// ActivationUtility and EsiImport get no argument delegate.
    /// </summary>
    private void initAppShortcuts()
    {
      // Tuning Console tool
      ConfigurationTool = new ToolLinkVM
      {
        AppImage = "/RennoLix.KINGSTAR.ControlPanel;component/Images/Tools/tuningconsole_icon.png",
        AppName = LAN.CONFIGURATION_TOOL_SHORTCUT,
        AppToolTip = LAN.CONFIGURATION_TOOL_TOOLTIP,
        ExePath = Constants.ConfigurationToolPath,
        ExeArgGetter = () => $"-instance {AppConfig.KingStarInstance}"
      };

      // LogicLab
      LogicLab = new ToolLinkVM
      {
        AppImage = "/RennoLix.KINGSTAR.ControlPanel;component/Images/Tools/LogicLab.png",
        AppName = LAN.LOGICLAB_SHORTCUT,
        AppToolTip = LAN.LOGICLAB_TOOLTIP,
        ExePath = Constants.LOGICLAB_EXE,
      };

      // Runtime settings tool
      RuntimeSettings = new ToolLinkVM
      {
        AppImage = "/RennoLix.KINGSTAR.ControlPanel;component/Images/Tools/KS_runtime_configuration.png",
        AppName = LAN.RUNTIME_SETTINGS,
        AppToolTip = LAN.RUNTIME_SETTINGS,
        ExePath = Constants.RuntimeSettingsToolPath,
        ExeArgGetter = () => $"{LicenseCache.LicenseInfo.IsCableRedundancyLicensed}"
      };

      // Activation tool
      ActivationUtility = new ToolLinkVM
      {
        AppImage = "/RennoLix.KINGSTAR.ControlPanel;component/Images/Tools/activation.png",
        AppName = LAN.ACTIVATION_UTIL_SHORTCUT,
        AppToolTip = LAN.ACTIVATION_UTIL_TOOLTIP,
        ExePath = Constants.ActivationToolPath,
      };

      // Analysis console
      AnalysisConsole = new ToolLinkVM
      {
        AppImage = "/RennoLix.KINGSTAR.ControlPanel;component/Images/Tools/analysis_icon.png",
        AppName = LAN.ANALYSIS_CONSOLE_SHORTCUT,
        AppToolTip = LAN.ANALYSIS_CONSOLE_TOOLTIP,
        ExePath = Constants.AnalysisConsolePath,
        ExeArgGetter = () => $"-instance {AppConfig.KingStarInstance}"
      };

      // Scope
      Scope = new ToolLinkVM
      {
        AppImage = "/RennoLix.KINGSTAR.ControlPanel;component/Images/Tools/KS_Scope.png",
        AppName = LAN.SCOPE_SHORTCUT,
        AppToolTip = LAN.KINGSTAR_SCOPE,
        ExePath = Constants.ScopePath,
        ExeArgGetter = () => $"-instance {AppConfig.KingStarInstance}"
      };

      // EsiImport
      EsiImport = new ToolLinkVM
      {
        AppImage = "/RennoLix.KINGSTAR.ControlPanel;component/Images/Tools/import_icon.png",
        AppName = LAN.ESI_IMPORT_SHORTCUT,
        AppToolTip = LAN.ESI_TOOLTIP,
        ExePath = Constants.EsiImportToolPath
      };
    }

    /// <summary>
    /// When the cached licenses differ, the result is the restart notice, two line breaks that
    /// leave one blank line, and then the valid-licenses text. Otherwise it is that text alone.
    /// </summary>
    public string Messages => LicenseCache.IsLicensesCachedInKsSubsystemDifferent ?
          $"{LAN.RESTART_KS_FOR_LICENSE_CHANGE}{Environment.NewLine}{Environment.NewLine}{LicenseCache.ValidLicensesMessage}"
        : LicenseCache.ValidLicensesMessage;

    public bool IsLegayPlcOpcUaVisible { get; }
  }
}
