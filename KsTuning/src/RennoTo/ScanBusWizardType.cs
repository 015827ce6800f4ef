/*
 * Two scan-bus wizard kinds: Axis, the zero default, and IO.
 */
namespace KsTuning.RennoTo
  {
  public enum ScanBusWizardType
    {
    Axis,
    IO
    }
  }
