/*
 * Dual COM interface, bound by its fixed Guid, for the cam table editor control: the same Init,
 * SetData, OnClose and name-based event and method members as the axis control, plus add, delete
 * and rename cam table commands.
 */
using System.Runtime.InteropServices;

namespace KsTuning.RennoTo
  {
  /// <summary>
  /// SM cam editor user control interface
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [Guid("3EE1DBE0-C151-43D7-B501-4629B5C22F66")]
  public interface ICamEditorCtrl
    {
    void Init(object intf);
    void SetData(object data);
    bool OnClose(string winName);
    object CreateRoutedEvent2JSFuncHandler(object jsfunc);
    bool AddCtrlEventHandler(string ctrlname, string eventname, object handler);
    object InvokeCtrlMethod(string methodName, params object[] parameters);
    void AddCamTable(object commandId);
    void DeleteCamTable(object commandId);
    void RenameCamTable(object commandId);
    }
  }
