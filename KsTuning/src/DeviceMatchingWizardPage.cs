/*
 * Three device-matching wizard pages: Start, AxesMatching and IoModulesMatching.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
  public enum DeviceMatchingWizardPage
  {
    Start,
    AxesMatching,
    IoModulesMatching
  }
}
