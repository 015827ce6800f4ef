/*
 * Editable ComboBox that listens for the TextChanged event bubbling up from its inner text box and
 * strips every character except digits and '-', so "12a-3" becomes "12-3".
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RennoLix.KINGSTAR.AppCore
{
    public class IntegerComboBox : ComboBox
    {
        public IntegerComboBox()
        {
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(ComboBox_TextChanged));
        }

        private void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Text = new string(Text.Where(c => char.IsDigit(c) || c == '-').ToArray());
        }
    }
}
