/*
 * Editable combo box that catches TextChanged bubbling from its inner text box and replaces Text
 * with the output of PositiveRealNumberTextBox.GetFilteredTextForPositiveRealNumber.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RennoLix.KINGSTAR.AppCore
{
    public class PositiveRealNumberComboBox : ComboBox
    {
        public PositiveRealNumberComboBox()
        {
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(ComboBox_TextChanged));
        }

        private void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Text = PositiveRealNumberTextBox.GetFilteredTextForPositiveRealNumber(Text);
        }
    }
}
