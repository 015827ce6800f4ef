/*
 * Dual COM interface for a main engine extension: Init, node loading, connect and disconnect
 * notices, bus scan and help commands, and three build or download hooks, CustomBuild given a
 * COMPILATIONPHASE, each returning an enuLogLevels result.
 */
using System.Runtime.InteropServices;
using KsTuning.RennoTo;

namespace KsTuning.RennoTo
  {
  /// <summary>
  /// RennoTo main engine extension interface
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [Guid("060FB8A5-C3F2-4799-BE72-6B375CAFEDD7")]
  public interface IKLabMainExtension
    {
    void Init(object intf);
    enuLogLevels CustomBuild(object device, COMPILATIONPHASE phase);
    void OnLoadNode(object node);
    void OnConnected();
    void OnDisconnected();
    void ScanBus(object arg);
    void SoftMotionHelp(object arg);
    enuLogLevels PreDownloadHandler();
    enuLogLevels PostDownloadHandler();
    }
  }
