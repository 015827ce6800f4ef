/*
 * Attribute classes that attach type metadata to code elements: a bit length, a .NET type, a
 * floating-point marker, and a bit length paired with a NumberType for values or array elements.
 */
using System;

namespace KsTuning
{
  public class TypeLengthAttribute : Attribute
  {
    public TypeLengthAttribute( int lengthInBit )
    {
      Length = lengthInBit;
    }

    public int Length { get; set; }    
  }

  public class DotNetTypeAttribute : Attribute
  {
    public DotNetTypeAttribute( Type dotNetType )
    {
      DotNetType = dotNetType;
    }

    public Type DotNetType { get; set; }
  }

  public class FloatingNumberAttribute : Attribute
  {

  }

  public class NumericTypeInfoAttribute : Attribute
  {
    public NumericTypeInfoAttribute( int lengthInBit, NumberType numberType )
    {
      Length = lengthInBit;
      NumberType = numberType;
    }

    public int Length { get; set; }

    public NumberType NumberType { get; set; }
  }

  /// <summary>
  /// This takes the same bit length and NumberType pair as NumericTypeInfoAttribute, but as a
  /// separate type, so it can be told apart from it.
  /// </summary>
  public class ArrayElementInfoAttribute : Attribute
  {
    public ArrayElementInfoAttribute( int lengthInBit, NumberType numberType )
    {
      Length = lengthInBit;
      NumberType = numberType;
    }

    public int Length { get; set; }

    public NumberType NumberType { get; set; }
  }
}
