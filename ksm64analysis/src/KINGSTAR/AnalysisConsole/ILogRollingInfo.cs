using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  /// <summary>
  /// This interface helps other classes to only access the information, while not
  /// setting (or anything else) the original data.
  /// </summary>
  public interface ILogRollingInfo
  {
    /// <summary>
    /// Folder the rolling CSV files are written to.
    /// </summary>
    string Directory { get; }

    // 0 = Log rolling disabled.
    int? FileCountLimit { get; }

    // 0 = Log rolling disabled.
    double FileSizeLimitInByte { get; }
  }
}
