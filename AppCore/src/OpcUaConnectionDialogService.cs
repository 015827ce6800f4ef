using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore;

public class OpcUaConnectionDialogService : IOpcUaConnectionDialogService
{
  private readonly IOpcUaConnection _opcUaConnection;
  private readonly IKsRuntimeDetector _ksRuntimeDetector;
  private readonly IProgressWindow _progressWindow;
  private readonly IKMessageBoxService _kMessageBoxService;

  public OpcUaConnectionDialogService(IOpcUaConnection opcUaConnection, IProgressWindow progressWindow,
                                      IKsRuntimeDetector ksRuntimeDetector, IKMessageBoxService kMessageBoxService)
  {
    _opcUaConnection = opcUaConnection;
    _ksRuntimeDetector = ksRuntimeDetector;
    _progressWindow = progressWindow;
    _kMessageBoxService = kMessageBoxService;
  }

  public bool ShowOpcUaConnectionDialog(IWindow ownerWindow , RuntimeConnectionInfo runtimeConnectionInfo, Func<Task> onControllerConnected = null,
                                        string onControllerConnectedTaskDesc = null)
  {
    // *** Sometimes when customers need to update ProjectSetting.plf even though runtime is running. And the file lock has been blocked.
    // *** The previous logic is to press restart and go back to this dialog to close runtime.
    // When IsConnected the OpcUaConnectionDialog performed disconnect and especially for ADMIN_LOCAL connection type the MainWindow cannot close.
    if (_opcUaConnection.IsConnected)
    {
      KDebugger.ThrowExceptionIfDebugOrUnitTest();
      return true;
    }

    var connectionDialog = new OpcUaConnectionDialog();

    var viewModel = new OpcUaConnectionDialogVM(runtimeConnectionInfo, _ksRuntimeDetector, _opcUaConnection, _progressWindow,
                                                _kMessageBoxService,
                                                onControllerConnected, onControllerConnectedTaskDesc);
    connectionDialog.DataContext = viewModel;
    // The owner is set before ShowDialog so the modal dialog stays tied to the owner window.
    ownerWindow.OwnWindow(connectionDialog);

    var dialogResult = connectionDialog.ShowDialog();

    // A null result, such as a dialog closed without a result, counts as cancelled, the same as
    // false.
    if (dialogResult != true)
    {
      return false;
    }

    return true;
  }
}
