namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Numeric type of one logged sample (see KsExtensions.GetNumericDataType).
    /// </summary>
    public enum NumericDataType
    {
        Bool, Int8, UInt8, Int16, UInt16, Int32, UInt32, Int64, UInt64, Float, Double
    }
}
