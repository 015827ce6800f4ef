/*
 * Tracks one OPC UA connection to a controller and its runtime and exposes it as change-notifying
 * flags. ConnectToController runs first, then ConnectToKsSubsystem links the subsystem client and
 * Api and creates the runtime instance. After that, each drop reported by the subsystem client,
 * the Api or a background poll re-runs UpdateConnectionStatus. That method derives IsConnected,
 * the local and remote flags and ConnectedHost together.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.OpcUa;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.OpcUa.Management;

namespace RennoLix.KINGSTAR.AppCore;

public class OpcUaConnection : PropertyChangedBase, IOpcUaConnection
{
  public static readonly TimeSpan DISCONNECT_TIMESPAN = TimeSpan.FromSeconds(5);

  private readonly IRuntimeSubsystemContainer _subsystemContainer;
  private readonly Api _api;
  private readonly IRemoteController _controller;
  private ISubsystemOpcUaClient _subsystemClient;

  private string _destinationHost;
  private bool _isConnected;
  private bool _isLocalRuntimeConnected;
  private bool _isRemoteRuntimeConnected;
  private bool _isExpectConnected;
  private UserRole _roleUsed;
  private string _connectedHost;

  public OpcUaConnection(Api api, IRemoteController controller, IRuntimeSubsystemContainer subsystemContainer = null)
  {
    _api = api;
    _controller = controller;
    _subsystemContainer = subsystemContainer;

    // Without a container, the Api itself is watched, including by polling; with one, the
    // container's current subsystem client is watched instead.
    if (_subsystemContainer == null)
    {
      // For PLC Device Editor use only. 
      MonitorApiClient();
    }
    else
    {
      MonitorSubsystem();
    }

    // Fires only on a true-to-false change of IsConnected, because the setter raises nothing for
    // an unchanged value. It also fires only while a connection is still expected.
    PropertyChanged += (s, e) =>
    {
      if (e.PropertyName == nameof(IsConnected) && !IsConnected && _isExpectConnected)
      {
        OnDisconnectedUnexpectedly?.Invoke();
      }
    };
  }

  private void MonitorApiClient()
  {
    // If _api.Connected becomes false, then it is disconnected.
    _api.ConnectedChanged += () =>
    {
      if (!_api.Connected)
      {
        UpdateConnectionStatus();
      }
    };

    // Polls every 100 ms with no exit, catching a subsystem that stops while IsConnected is still
    // true.
    Task.Run(async () =>
    {
      while (true)
      {
        if (IsConnected && !IsSubsystemRunning())
        {
          UpdateConnectionStatus();
        }

        await Task.Delay(100);
      }
    });
  }

  private void MonitorSubsystem()
  {
    if (_subsystemContainer == null)
    {
      return;
    }
    
    // Attaches to the client the container holds now; the handler below re-attaches whenever the
    // container swaps in a new one.
    UpdateSubsystemClientProperty();

    // We may need a new "SubsystemOpcUaClient" after SubsystemOpcUaClient.Disconnect().
    _subsystemContainer.PropertyChanged += (s, e) =>
    {
      if (e.PropertyName == nameof(IRuntimeSubsystemContainer.SubsystemOpcUaClient))
      {
        UpdateSubsystemClientProperty();
      }
    };
  }

  private void _subsystemClient_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    // Only falls of Connected or Initialized trigger a recheck; rises are picked up when
    // ConnectToKsSubsystem calls UpdateConnectionStatus itself.
    if (e.PropertyName == nameof(_subsystemClient.Connected))
    {
      if (!_subsystemClient.Connected)
      {
        UpdateConnectionStatus();
      }
    }

    if (e.PropertyName == nameof(_subsystemClient.Initialized))
    {
      if (!_subsystemClient.Initialized)
      {
        UpdateConnectionStatus();
      }
    }
  }

  private bool IsSubsystemRunning()
  {
    var response = _api.SubsystemIsRunning();
    return response.ErrorId == KsError.errNoError && response.Value;
  }

  public bool IsConnected
  {
    get => _isConnected;
    private set
    {
      if (_isConnected == value)
      {
        return;
      }

      _isConnected = value;
      RaisePropertyChanged();
    }
  }

  /// <summary>
  ///   <para>Check whether the connected runtime is on the same to this OpcUaConnection.Controller</para>
  /// </summary>
  public bool IsLocalRuntimeConnected
  {
    get => _isLocalRuntimeConnected;
    private set
    {
      if (_isLocalRuntimeConnected == value)
      {
        return;
      }

      _isLocalRuntimeConnected = value;
      RaisePropertyChanged();
    }
  }

  /// <summary>
  ///   <para>Check whether the connected runtime is on a different controller to this OpcUaConnection.Controller</para>
  /// </summary>
  public bool IsRemoteRuntimeConnected
  {
    get => _isRemoteRuntimeConnected;
    private set
    {
      if (_isRemoteRuntimeConnected == value)
      {
        return;
      }

      _isRemoteRuntimeConnected = value;
      RaisePropertyChanged();
    }
  }

  /// <summary>
  ///   To represent the connection status and host address.
  ///   If <see cref="OpcUaConnection.IsConnected" /> false then should be empty string.
  /// </summary>
  public string ConnectedHost
  {
    get => _connectedHost;
    private set
    {
      if (string.Equals(_connectedHost, value))
      {
        return;
      }

      _connectedHost = value;
      RaisePropertyChanged();
    }
  }

  /// <summary>
  ///   When the OpcUaConnection successfully established, it will change when subsystem disconnected
  /// </summary>
  public event Action OnDisconnectedUnexpectedly;

  public ISubsystemOpcUaClient SubsystemClient => _subsystemClient;

  public Api Api => _api;

  public Controller Controller => _controller.Controller;

  private void UpdateConnectionStatus()
  {
    // Prefers the subsystem client when one exists and falls back to the Api, so both monitoring
    // modes share this logic.
    bool GetConnected()
    {
      if (_subsystemClient != null)
      {
        return _subsystemClient.Connected;
      }

      return _api.Connected;
    }

    bool GetInitialized()
    {
      if (_subsystemClient != null)
      {
        return _subsystemClient.Initialized;
      }

      KsReturn<bool> isSubsystemRunning = _api.SubsystemIsRunning();
      return isSubsystemRunning.ErrorId == KsError.errNoError && isSubsystemRunning.Value;
    }

    var connected = GetConnected();
    var initialized = GetInitialized();

    // Connected but not initialized is torn down without clearing _isExpectConnected, so the
    // resulting drop still counts as unexpected.
    if (connected && !initialized)
    {
      TriggerDisconnect(false);
    }

    // With connected true and initialized false, IsConnected is false, both role flags are false
    // and ConnectedHost is empty. Only when both are true does the host become _destinationHost.
    IsConnected = connected && initialized;
    IsLocalRuntimeConnected = IsConnected && _roleUsed == UserRole.Local;
    IsRemoteRuntimeConnected = IsConnected && _roleUsed != UserRole.Local;
    ConnectedHost = IsConnected ? _destinationHost : "";
  }

  public async Task<string> ConnectToController(string serverUrl, UserRole user, string user_pasword,
                                                int runtimeInstanceToCheckExistance)
  {
    var warningMessage = "";
    _destinationHost = user == UserRole.Local ? KsLanguage.LAN.LOCAL : serverUrl;
    _roleUsed = user;

    await (_controller.Connect(serverUrl, user, user_pasword, runtimeInstanceToCheckExistance) ?? Task.CompletedTask);

    if (!_controller.Controller.Control.RtxBooted)
    {
      throw new NotRtxBootException();
    }

    var sdkVersion = new Version("4.5.5.5326");
    var runtimeVersion = _controller.RuntimeVersion;
    if (runtimeVersion.Major > sdkVersion.Major ||
        (runtimeVersion.Major == sdkVersion.Major && runtimeVersion.Minor > sdkVersion.Minor))
    {
      warningMessage =
        string.Format(KsLanguage.LAN.RUNTIME_VERSION_NEWER, runtimeVersion.ToString(), sdkVersion.ToString());
    }

    return warningMessage;
  }

  public async Task ConnectToKsSubsystem(string serverUrl, int runtimeInstance, UserRole user, string user_pasword)
  {
    // May replace the container's client; the handler registered in MonitorSubsystem is what
    // re-points _subsystemClient to it.
    _subsystemContainer?.CreateNewSubsystem(runtimeInstance);
    await (_subsystemClient?.Connect(serverUrl, user, user_pasword) ?? Task.CompletedTask);

    await _api.Connect(serverUrl, user, user_pasword);

    // Instance creation runs on a thread-pool thread, and a non-success code becomes a
    // KsException. ConfigureAwait(false) lets the rest of this method continue off the calling
    // context.
    await Task.Run(() =>
    {
      KsError err = _api.Create(runtimeInstance, KsRuntimeConstants.KS_INSTANCE_FOR_PLC);
      if (err != KsError.errNoError)
      {
        throw new KsException(err);
      }
    }).ConfigureAwait(false);

    UpdateConnectionStatus();
    
    // Set last, so a failure anywhere above leaves later drops unreported as unexpected.
    _isExpectConnected = true;
  }

  public void Disconnect()
  {
    TriggerDisconnect();
  }

  /// <summary>
  /// Only the public path clears the expectation flag; internal teardown keeps it so the drop is
  /// reported.
  /// </summary>
  private void TriggerDisconnect(bool calledFromPublicApi = true)
  {
    if (calledFromPublicApi)
    {
      _isExpectConnected = false;
    }

    _subsystemClient?.Disconnect();
    _api.Disconnect();
    _controller.Disconnect();
  }

  public void DisconnectController()
  {
    _controller.Disconnect();
  }

  /// <summary>
  /// Detaches from the previous client before attaching to the new one, so a replaced client no
  /// longer triggers status updates.
  /// </summary>
  void UpdateSubsystemClientProperty()
  {
    if (_subsystemClient != null)
    {
      _subsystemClient.PropertyChanged -= _subsystemClient_PropertyChanged;
    }

    _subsystemClient = _subsystemContainer.SubsystemOpcUaClient;

    _subsystemClient.PropertyChanged += _subsystemClient_PropertyChanged;
  }
}
