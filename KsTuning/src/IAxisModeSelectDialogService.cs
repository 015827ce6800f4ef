/*
 * Dialog contract returning AxisModeSelectionInfo; the flag asks for resolution input too.
 */
namespace KsTuning
{
  public interface IAxisModeSelectDialogService
  {
    AxisModeSelectionInfo ShowDialog(bool askForResolutionInput);
  }
}
