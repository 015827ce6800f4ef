/*
 * Pairs display text, a value and a tooltip in one value type. Two items are equal when Text and
 * Value match, with ToolTip ignored, and GetHashCode hashes the same pair so equal items hash
 * alike.
 */
using System;
using System.Linq.Expressions;

namespace RennoLix.KINGSTAR.AppCore {
    // Holds additional data, representing view entity as viewable in ComboBox
    public struct BindingItem : IEquatable<BindingItem> {
        public string Text { get; set; }
        public object Value { get; set; }
        public string ToolTip { get; set; }

        public bool Equals(BindingItem other) {
            // to handle equals comparison for null value
            var valuesAreEqual = Value == null ? other.Value == null : Value.Equals(other.Value);
            var textsAreEqual = Text == other.Text;
            return textsAreEqual && valuesAreEqual;
        }
        public override bool Equals(object obj) {
            if (!(obj is BindingItem)) {
                return false;
            }
            var other = (BindingItem) obj;
            return Equals(other);
        }

        public override int GetHashCode() {
            // The tuple hash accepts a null Text or Value, so partly empty items still hash.
            return (Text, Value).GetHashCode();
        }

        public override string ToString() {
            return $"{Text}:{Value}";
        }
    }

}
