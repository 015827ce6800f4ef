/*
 * Text box that passes its text through GetFilteredTextForPositiveRealNumber after every change
 * and writes the result back into Text.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    public partial class PositiveRealNumberTextBox : TextBox
    {
        public PositiveRealNumberTextBox()
        {
            AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(TextBox_TextChanged));
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Text = GetFilteredTextForPositiveRealNumber(Text);
        }
    }
}
