/*
 * Runs a connection delegate and turns any exception it throws into a logged error plus a
 * user-facing message, returning true only when the delegate completes. Catch clauses are tried in
 * order, so the specific types are handled before the general Exception fallback. Messages go
 * through the injected message box service, except the boot and licence cases, which use a plain
 * WPF MessageBox.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using log4net;
using Opc.Ua;

namespace RennoLix.KINGSTAR.AppCore;

public class ConnectionErrorHandler
{
  private readonly IKMessageBoxService _kMessageBoxService;
  private readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

  public ConnectionErrorHandler(IKMessageBoxService kMessageBoxService = null)
  {
    _kMessageBoxService = kMessageBoxService;
  }

  public async Task<bool> InvokeWithErrorHandling(Func<Task> connect)
  {
    try
    {
      await connect();
      return true;
    }
    catch (NotRtxBootException)
    {
      MessageBox.Show(KsLanguage.LAN.NOT_USE_RTX_BOOT);
    }
    catch (KsException ex)
    {
      _logger.Error(ex);
      ShowKsError(ex);
    }
    catch (AggregateException ex)
    {
      _logger.Error(ex);
      _kMessageBoxService.ShowDialogue(ex.InnerException?.Message ?? KsLanguage.LAN.ERROR);
      // Every inner exception is marked handled by returning true, so Handle never rethrows. OPC
      // UA service failures among them also get a friendly message after the generic dialog.
      ex.Handle(x =>
      {
        if (x is ServiceResultException uaException)
        {
          ShowFriendlyMessageForUaException(uaException);
        }

        return true;
      });
    }
    catch (ServiceResultException ex)
    {
      _logger.Error(ex);
      // Falls back to the raw exception message when the status code has no mapped text.
      if (!ShowFriendlyMessageForUaException(ex))
      {
        _kMessageBoxService.ShowDialogue(ex.Message);
      }
    }
    catch (Exception ex)
    {
      _logger.Error(ex);
      _kMessageBoxService.ShowDialogue(ex.Message);
    }

    return false;
  }

  private bool ShowFriendlyMessageForUaException(ServiceResultException ex)
  {
    // Returns whether a mapped message was shown; a null Result or an unmapped status code yields
    // false.
    switch (ex.Result?.StatusCode.Code)
    {
      case StatusCodes.BadUserAccessDenied:
        _kMessageBoxService.ShowDialogue(KsLanguage.LAN.ROLE_OR_PWD_ERROR);
        return true;
      case StatusCodes.BadRequestTimeout:
        _kMessageBoxService.ShowDialogue(KsLanguage.LAN.CONNECTION_TIMEOUT_CHECK_SERVER);
        return true;
      case StatusCodes.BadNotConnected:
        _kMessageBoxService.ShowDialogue(KsLanguage.LAN.CONNECT_HOST_FAILED);
        return true;
      default:
        return false;
    }
  }

  private void ShowKsError(KsException ex)
  {
    if (ex.Error == KsError.errNoLicense)
    {
      MessageBox.Show(KsLanguage.LAN.NO_LICENSE_NEED_ACTIVATE);
    }
    else
    {
      _kMessageBoxService.ShowDialogue(ex.Error.ToTranslationWithOriginalValue());
    }
  }
}
