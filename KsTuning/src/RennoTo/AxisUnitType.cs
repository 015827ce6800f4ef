/*
 * Four unit parts in one list: both numerators first, then both denominators.
 */
namespace KsTuning.RennoTo
{
  public enum AxisUnitType
  {
    Numerator,
    ExtraNumerator,
    Denominator,
    ExtraDenominator
  }
}
