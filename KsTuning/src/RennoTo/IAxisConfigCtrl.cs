/*
 * Dual COM interface, bound by its fixed Guid, through which the host drives the axis
 * configuration control: Init, SetData and OnClose, name-based event and method bridging, and add,
 * delete and rename axis commands, each taking a command identifier.
 */
using System.Runtime.InteropServices;

namespace KsTuning.RennoTo
  {
  /// <summary>
  /// KSAxis configuration user control interface (Axis tree operation interface)
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [Guid("1514F9EA-A989-4B4F-8335-B738334C391A")]
  public interface IAxisConfigCtrl
    {
    void Init(object intf);
    void SetData(object data);
    bool OnClose(string winName);
    object CreateRoutedEvent2JSFuncHandler(object jsfunc);
    bool AddCtrlEventHandler(string ctrlname, string eventname, object handler);
    object InvokeCtrlMethod(string methodName, params object[] parameters);
    void AddAxis(object commandId);
    void DeleteAxis(object commandId);
    void RenameAxis(object commandId);
    }
  }
