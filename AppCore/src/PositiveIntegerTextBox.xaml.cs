/*
 * A TextBox that strips every non-digit character after each edit, so "12a-3" becomes "123"; signs
 * and dots are removed too.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    public class PositiveIntegerTextBox : TextBox
    {
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Text = new string(Text.Where(c => char.IsDigit(c)).ToArray());
        }
    }
}
