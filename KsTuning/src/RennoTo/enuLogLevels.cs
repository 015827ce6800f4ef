/*
 * Five log levels valued 0 (LEV_OK) to 4 (LEV_CRITICAL).
 */
namespace KsTuning.RennoTo
  {
  public enum enuLogLevels
    {
    LEV_OK = 0,
    LEV_INFO,
    LEV_WARNING,
    LEV_ERROR,
    LEV_CRITICAL
    }
  }
