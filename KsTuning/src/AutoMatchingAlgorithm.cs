/*
 * Four auto-matching choices: two by device, one by index, one smart.
 */
namespace KsTuning
{
  public enum AutoMatchingAlgorithm
  {
    MatchByDeviceKeepProjectSlaveIndex,
    MatchByDeviceKeepFoundSlaveIndex,
    MatchByIndex,
    SmartMatch
  }
}
