/*
 * Four property state kinds; the zero default is OnOff, then Error, Warning, Alarm.
 */
namespace KsTuning
{
  public enum PropStateType
  {
    OnOff,
    Error,
    Warning,
    Alarm
  }
}
