/*
 * Two denominator choices; the zero default is the plain Denominator.
 */
namespace KsTuning.RennoTo
{
  public enum AxisDenominatorType
  {
    Denominator,
    ExtraDenominator
  }
}
