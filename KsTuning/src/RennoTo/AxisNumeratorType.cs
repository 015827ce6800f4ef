/*
 * Two numerator choices; the zero default is the plain Numerator.
 */
namespace KsTuning.RennoTo
{
  public enum AxisNumeratorType
  {
    Numerator,
    ExtraNumerator
  }
}
