/*
 * Scans the bus once and prints the result as XML after a marker line. execute starts the
 * subsystem only if it was not already running, copies its axes and I/O modules into a ScanResult,
 * and stops the subsystem only if it started it. Exceptions are stored as the Exception text
 * instead of propagating.
 */
namespace ScanBus
{
  using System;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Xml.Serialization;

  using RennoLix.KINGSTAR.Base;
  using RennoLix.KINGSTAR.Base.Class;
  using RennoLix.KINGSTAR.Local.Class;

  using KsTuning;

  internal class Program
  {
    private const String BEGIN = "-----SCANBUS_RESULT_BEGIN-----";

    private static void Main()
    {
      var sb = new System.Text.StringBuilder();
      var writer = new System.IO.StringWriter(sb);

      XmlSerializer serializer = new XmlSerializer(typeof(ScanResult));
      // Main is not async, so it blocks on the scan until the result is ready.
      serializer.Serialize(writer, execute().GetAwaiter().GetResult());

      // The marker line lets whoever reads this output find where the XML begins.
      Console.WriteLine(BEGIN);
      Console.WriteLine(sb.ToString());
    }

    private static async Task<ScanResult> execute()
    {
      var result = new ScanResult();

      try
      {
        var sub = new Subsystem(0, 0, 50);
        bool alreadyStarted = sub.Started;
        if (!alreadyStarted) {
          sub.Dc = true;
          sub.DcMasterShift = true;
          sub.DcCheck = false;

          // Scan bus
          await sub.Start()
            .WaitAsync(30000, true);
        }

        result.Axes = sub.Axes.Select(n => new ConnectedAxis(n)).ToList();
        result.GalvoDor = sub.IoModules.Select(n => new ConnectedIO(n)).ToList();

        if (!alreadyStarted) {
          // Stop bus
          await sub.Stop()
            .WaitAsync(30000, true);
        }
      }
      catch (KsException kex) {
        // just returns empty list of slaves in case of ERR_ADAPTER_NOT_SUPPORTED or ERR_ADAPTER_ERROR
        if (kex.Error == KsError.errNicNotFound || kex.Error == KsError.errNoNicSelected) {
          // A missing or unselected network adapter gives empty lists with no Exception text.
          return result;
        }
        result.Exception = kex.ToString();
      }
      catch (Exception ex)
      {
        result.Exception = ex.ToString();
        return result;
      }

      return result;
    }
  }
}
