/*
 * Dual COM interface for the I/O configuration control, matching the axis control's members except
 * that its add, delete and rename commands act on I/O entries, each taking a command identifier.
 */
using System.Runtime.InteropServices;

namespace KsTuning.RennoTo
  {
  /// <summary>
  /// SM IO config user control interface
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [Guid("927A25C6-1237-419D-A969-DCC16E3AA2E5")]
  public interface IIoConfigCtrl
    {
    void Init(object intf);
    void SetData(object data);
    bool OnClose(string winName);
    object CreateRoutedEvent2JSFuncHandler(object jsfunc);
    bool AddCtrlEventHandler(string ctrlname, string eventname, object handler);
    object InvokeCtrlMethod(string methodName, params object[] parameters);
    void AddIo(object commandId);
    void DeleteIo(object commandId);
    void RenameIO(object commandId);
    }
  }
