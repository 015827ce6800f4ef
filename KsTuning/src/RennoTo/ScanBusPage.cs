/*
 * Seven scan-bus page identifiers, valued 0 (ScanResult) to 6 (SwitchConfig).
 */
namespace KsTuning.RennoTo
  {
  public enum ScanBusPage
    {
    ScanResult,
    SelectSlave,
    BasicConfigForEmptyProject,
    SlaveConfig,
    MatchingAlgo,
    MatchingConfig,
    SwitchConfig
    }
  }
