/*
 * TextBox that keeps only digits and '-' after each change, so "4x-2" becomes "4-2"; the minus may
 * appear anywhere.
 */
using System.Linq;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    public class IntegerTextBox : TextBox
    {
        protected override void OnTextChanged(TextChangedEventArgs e)
        {            
            base.OnTextChanged(e);
            Text = new string(Text.Where(c => char.IsDigit(c) || c == '-').ToArray());
        }
    }
}
