/*
 * Wraps a Subsystem behind the ISubsystemOpcUaClient interface and forwards calls and state to it.
 * It re-raises the subsystem's Connected, Initialized and OperationTimeout change notifications
 * under the same names; other property changes are not passed on.
 */
using System.Threading.Tasks;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Class;

namespace RennoLix.KINGSTAR.AppCore;

public class SubsystemOpcUaClient : PropertyChangedBase, ISubsystemOpcUaClient
{
  private readonly Subsystem _subsystem;

  public SubsystemOpcUaClient(Subsystem subsystem)
  {
    _subsystem = subsystem;
    _subsystem.PropertyChanged += (s, e) =>
    {
      switch (e.PropertyName)
      {
        case nameof(_subsystem.Connected):
        case nameof(_subsystem.Initialized):
        case nameof(_subsystem.OperationTimeout):
          RaisePropertyChanged(e.PropertyName);
          break;
      }
    };
  }

  public bool Connected => _subsystem.Connected;

  public bool Initialized => _subsystem.Initialized;

  public int OperationTimeout
  {
    get => _subsystem.OperationTimeout;
    set
    {
      // Equal values cause no write and no notification.
      if (OperationTimeout == value)
      {
        return;
      }

      _subsystem.OperationTimeout = value;
      RaisePropertyChanged();
    }
  }

  /// <summary>
  /// The defaults supply the port and endpoint path when a caller passes only URL, role and
  /// password, as OpcUaConnection does.
  /// </summary>
  public Task Connect(string serverUrl, UserRole user, string user_pasword, int port = 62567,
                      string path = "RennoLix/KINGSTAR/OpcUa/Server")
  {
    return _subsystem.Connect(serverUrl, user, user_pasword, port, path);
  }

  public void Disconnect()
  {
    _subsystem.Disconnect();
  }
}
