using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.AppCore;

public class RuntimeSubsystemContainer : PropertyChangedBase, IRuntimeSubsystemContainer
{
  private readonly ISubsystemFactory _subsystemFactory;
  private ISubsystem _subsystem;
  private ISubsystemOpcUaClient _subsystemOpcUaClient;

  private int? _runtimeInstance;

  public RuntimeSubsystemContainer(ISubsystemFactory subsystemFactory)
  {
    _subsystemFactory = subsystemFactory;
    // Setting the default instance here means a later request for instance 0 hits the early return
    // and keeps this subsystem.
    CreateNewSubsystem(KsRuntimeConstants.KS_DEFAULT_INSTANCE);
  }

  public ISubsystem Subsystem
  {
    get => _subsystem;
    private set
    {
      if (Equals(_subsystem, value))
      {
        return;
      }

      _subsystem = value;
      RaisePropertyChanged();
    }
  }

  public ISubsystemOpcUaClient SubsystemOpcUaClient
  {
    get => _subsystemOpcUaClient;
    private set
    {
      if (Equals(_subsystemOpcUaClient, value))
      {
        return;
      }

      _subsystemOpcUaClient = value;
      RaisePropertyChanged();
    }
  }

  public void CreateNewSubsystem(int runtimeInstance)
  {
    // A repeated request for the same instance keeps the existing subsystem and its connection.
    if (_runtimeInstance == runtimeInstance)
    {
      return;
    }

    // No exception handler is needed since the subsequent connection flow will handle this disconnect throwing exception.
    if (SubsystemOpcUaClient?.Connected == true)
    {
      SubsystemOpcUaClient.Disconnect();
    }

    (Subsystem, SubsystemOpcUaClient) = _subsystemFactory.CreateSubsystem(runtimeInstance);
    // Stored only once the switch succeeded, so a retry after a throw creates the subsystem anew.
    _runtimeInstance = runtimeInstance;
  }
}
