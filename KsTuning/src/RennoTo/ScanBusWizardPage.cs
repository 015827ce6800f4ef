/*
 * Three scan-bus wizard pages: SelectSlave, Matching and ConfigSlave.
 */
namespace KsTuning.RennoTo
{
  public enum ScanBusWizardPage
  {
    SelectSlave,
    Matching,
    ConfigSlave
  }
}
