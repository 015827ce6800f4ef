/*
 * Declares the contracts and state enums that split control of the real-time system, the KINGSTAR
 * subsystem, the PLC and the OPC UA server into separate starter, stopper, state and system roles.
 * Every state interface extends INotifyPropertyChanged so views can observe it. Starters and
 * stoppers take an ExeCondition and return Task<bool>. System-level Start and Stop return
 * Task<string>, and the real-time and KINGSTAR Stop also return a CancelAction.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Local;
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.ControlPanel
{
  /// <summary>
  /// Two steady values and two transitional ones; declaration order gives Started=0, Stopped=1,
  /// Starting=2, Stopping=3.
  /// </summary>
  public enum KingstarState { Started, Stopped, Starting, Stopping }
  public interface IKingstarSystem : INotifyPropertyChanged
  {
    KingstarState State { get; }
    EcatConnectionState ConnectionState { get; }

    Task<string> Start();
    Task<(string error, CancelAction action)> Stop();
    Task<string> Disconnect();
  }

  /// <summary>
  /// As a WCF service contract, ShowWindow can be invoked through a service endpoint as well as
  /// directly on an implementing object.
  /// </summary>
  [ServiceContract]
  public interface IKingStarControlPanel
  {
    [OperationContract]
    void ShowWindow();
  }

  /// <summary>
  /// Holds the same four names as KingstarState but in another order (Started=0, Starting=1,
  /// Stopping=2, Stopped=3), so a numeric cast between the two would turn KingstarState.Stopped (1)
  /// into ToggleState.Starting.
  /// </summary>
  public enum ToggleState { Started, Starting, Stopping, Stopped }

  /// <summary>
  /// Unlike the Task-based contracts around it, these calls are synchronous and report their
  /// results as KsError values.
  /// </summary>
  public interface IKsApi : INotifyPropertyChanged
  {
    EcatConnectionState ConnectionState { get; }

    KsError Create();
    KsError Destroy();
    KsError Disconnect();
  }

  /// <summary>
  /// Disconnecting is the only transitional value; there is no matching Connecting state.
  /// </summary>
  public enum EcatConnectionState { Disconnected, Connected, Disconnecting }

  public interface IKsPlcMutex : INotifyPropertyChanged
  {
    bool IsKsMutexOccupied { get; }
    bool IsPlcMutexOccupied { get; }
  }

  public static class KsRtProcesses
  {
    /// <summary>
    /// 150 ms per cycle, which is about 6.7 cycles per second.
    /// </summary>
    public const int UPDATE_CYCLE_TIME_IN_MS = 150;
  }

  public interface IKsStarter
  {
    Task<bool> StartKingstarSystem(ExeCondition condition);
  }

  public interface IKsState : INotifyPropertyChanged
  {
    ToggleState KsSubsystemState { get; }
    EcatConnectionState ConnectionState { get; }
    bool IsKsSubsystemExists { get; }
    bool IsConnected { get; }
    bool IsDisconnected { get; }
    bool IsDisconnecting { get; }
    /// <summary>
    /// IKsState, IPlcState and IRtx64State each pair a ToggleState force-setter with ForceUpdate,
    /// so all three can be driven through the same shape of calls.
    /// </summary>
    void ForceSetKsSubsystemState(ToggleState state);
    void ForceUpdate();
  }

  public interface IKsStopper
  {
    Task<bool> StopKingstarSystem(ExeCondition condition);
    Task<bool> Disconnect(ExeCondition condition);
  }

  public interface ILicenseCache : ILicenseInfoOwner, INotifyPropertyChanged
  {
    string ValidLicensesMessage { get; }

    bool IsUpdatingValidLicenses { get; }

    bool IsLicensesCachedInKsSubsystemDifferent { get; }
  }

  public interface IMainWindowVisibility
  {
    bool GetIsVisible();
  }

  public interface IOpcUaServerController : INotifyPropertyChanged
  {
    bool HasRuntimeOrPlcConnections { get; }
    void StopMonitoringOpcUaServer();
    string ConnectionStatus { get; }
    bool IsDisconnecting { get; }
    Task DisconnectRuntimeAndPlcConnections();
    Task<bool> DisconnectOpcUaServerFromRTX();
    ICommand DisconnectCommand { get; }

  }

  public interface IOpcUaSystem : INotifyPropertyChanged
  {
    bool IsOpcUaServerExists { get; }
    Task<string> StartOpcUA();
    Task<string> StopOpcUA();

  }

  /// <summary>
  /// Passed to every starter and stopper method and to ISwitchingCounter.Execute.
  /// </summary>
  public enum ExeCondition { SkipIfSwitching, Always }

  public interface IPlcCode : INotifyPropertyChanged
  {
    /// <summary>
    /// The three flags match the three PlcCodeState values Downloaded, NotExists and Executing.
    /// </summary>
    bool IsPlcCodeStateDownloaded { get; }
    bool IsPlcCodeStateNotExists { get; }
    bool IsPlcCodeStateExecuting { get; }

    bool IsStartingOrStoppingPlc { get; }

    string PlcCodeModifiedTime { get; }
    string PlcCodeProjectName { get; }

    RelayCommand DeletePlcCodeCommand { get; }
  }

  public interface IPlcOpcUA : INotifyPropertyChanged
  {
    bool IsStarted { get; }

    Task<bool> StartOpcUA(ExeCondition condition);
    Task<bool> StopOpcUA(ExeCondition condition);
  }

  public interface IPlcStarter
  {
    Task<bool> StartPlc(ExeCondition condition);
  }

  public interface IPlcState : INotifyPropertyChanged
  {
    ToggleState State { get; }
    void ForceSetPlcState(ToggleState state);
    void ForceUpdate();

    bool IsStarted { get; }
  }

  public interface IPlcStopper
  {
    Task<bool> StopPlc(ExeCondition condition);
  }

  public interface IPlcSystem : INotifyPropertyChanged
  {
    ToggleState State { get; }
    Task<string> Start();
    Task<string> Stop();
  }

  public interface IRealTimeSystem : INotifyPropertyChanged
  {
    RealTimeState State { get; }

    Task<string> Start();
    Task<(string error, CancelAction action)> Stop();
  }

  /// <summary>
  /// Adds Error to the four toggle names, declared third (Started=0, Stopped=1, Error=2,
  /// Starting=3, Stopping=4), so its numbering differs from both ToggleState and KingstarState.
  /// </summary>
  public enum RealTimeState { Started, Stopped, Error, Starting, Stopping }

  public interface IRtx64Starter
  {
        Task<bool> StartRealTimeSystem(ExeCondition condition);
  }

  public interface IRtx64State: INotifyPropertyChanged
  {
    ToggleState RealTimeSystemState { get; }
    bool IsRealTimeSystemError { get; }
    bool IsRealTimeSystemNormal { get; }
    void ForceSetRealTimeSystemState(ToggleState state);
    void ForceUpdate();
  }

  public interface IRtx64Stopper
  {
    Task<bool> StopRealTimeSystem(ExeCondition condition);
  }

  public interface IRtxErrorDetector
  {
    event EventHandler SubsystemError;
  }

  public interface IRtxMessageBus
  {
    event EventHandler ProcessStarted;
    event EventHandler ProcessTerminated;
    event EventHandler SubsystemStarted;
    event EventHandler SubsystemStopped;
  }

  public enum SimpleRtxState { Started, Stopped, Error }
  public interface IRtxStatusCache : INotifyPropertyChanged
  {
    SimpleRtxState SimpleState { get; }
    bool IsNalStarted { get; }
    bool IsTcpipStackStarted { get; }
  }

  public interface ISwitchingCounter : INotifyPropertyChanged
  {
    int SwitchingCount { get; set; }
    bool IsSwitching { get; }
    /// <summary>
    /// The work arrives as a delegate, so the implementation decides whether and when it runs under
    /// the given condition and which Task&lt;bool&gt; to return.
    /// </summary>
    Task<bool> Execute(ExeCondition condition, Func<Task<bool>> func);
  }
}
