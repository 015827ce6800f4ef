/*
 * One-method contract through which an implementer reports whether it can execute.
 */
namespace KsTuning
{
  public interface IExecutable
  {
    bool IsExecutable();
  }
}
