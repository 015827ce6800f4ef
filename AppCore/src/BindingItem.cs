/*
 * Pairs display text, a value and a tooltip for one bindable list entry. Equality and hashing use
 * only Text and Value, so two items that differ only in ToolTip compare equal and hash alike.
 * ToString shows only the value.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore;

public class BindingItem<T> : IEquatable<BindingItem<T>>
{
  public BindingItem(string text, T value, string toolTip)
  {
    Text = text;
    Value = value;
    ToolTip = toolTip;
  }

  public BindingItem()
  {
  }

  /// <summary>
  ///   The text shown on UI combo-box item
  /// </summary>
  public string Text { get; set; }

  public T Value { get; set; }

  public string ToolTip { get; set; }

  public bool Equals(BindingItem<T> other)
  {
    bool isTextSame = Text == other.Text;
    // A null Value matches only another null Value; otherwise the value's own Equals decides.
    bool isValueSame = Value == null ? other.Value == null : Value.Equals(other.Value);
    return isTextSame && isValueSame;
  }

  public override bool Equals(object obj)
  {
    if (!(obj is BindingItem<T> other))
    {
      return false;
    }

    return Equals(other);
  }

  public override int GetHashCode()
  {
    return (Text, Value).GetHashCode();
  }

  public override string ToString()
  {
    return Value?.ToString();
  }
}
