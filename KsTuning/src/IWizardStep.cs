/*
 * Wizard step contract exposing one hook, OnExitWizard, with no arguments or result.
 */
namespace KsTuning
  {
  public interface IWizardStep
    {
    void OnExitWizard();
    }
  }
