/*
 * Dual COM interface for the connection settings control: the shared Init, SetData, OnClose,
 * event-handler and InvokeCtrlMethod members, plus OnBeforeLoad, which receives a file name; it
 * has no add, delete or rename commands.
 */
using System.Runtime.InteropServices;

namespace KsTuning.RennoTo
  {
  /// <summary>
  /// Connection settings user control interface
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [Guid("49EE30A7-56EC-4EA4-A6E4-9AF1798D37E8")]
  public interface IConnectionSettingsCtrl
    {
    void Init(object intf);
    void SetData(object data);
    bool OnClose(string winName);
    object CreateRoutedEvent2JSFuncHandler(object jsfunc);
    bool AddCtrlEventHandler(string ctrlname, string eventname, object handler);
    object InvokeCtrlMethod(string methodName, params object[] parameters);
    void OnBeforeLoad(string fileName);
    }
  }
