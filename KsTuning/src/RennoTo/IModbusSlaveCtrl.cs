/*
 * Dual COM interface for the Modbus slave control with only the six common members: Init, SetData,
 * OnClose, handler creation, handler registration and invoking a control method by name.
 */
using System.Runtime.InteropServices;

namespace KsTuning.RennoTo
  {
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [Guid("770B6843-3070-4CAE-A9C4-62BDCCD38DAD")]
  public interface IModbusSlaveCtrl
    {
    void Init(object intf);
    void SetData(object data);
    bool OnClose(string winName);
    object CreateRoutedEvent2JSFuncHandler(object jsfunc);
    bool AddCtrlEventHandler(string ctrlname, string eventname, object handler);
    object InvokeCtrlMethod(string methodName, params object[] parameters);
    }
  }
