using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    public class RTX64WPFUtility
    {
        #region Developer Utility (shared methods between main window and dialogs)

        /// <summary>
        /// Key-down filter for integer fields. Ctrl+C, Ctrl+V and Ctrl+X pass, as do cursor and
        /// delete keys. Return, Enter and Tab move focus and are consumed. Every other key goes to
        /// the digit check.
        /// </summary>
        public static void RtxUtil_PreviewKeyDownLimitKeyToIntegers(object sender, KeyEventArgs e)
        {
            //Copy and paste is allowed
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                // Matches only when Control is the sole modifier, so Ctrl+Shift+V falls through
                // and is rejected by the digit check.
                if ((e.Key == Key.C) || (e.Key == Key.V) || (e.Key == Key.X))
                {
                    return;
                }
            }
            //By pass actions done by cursor.
            //It means, special keys that are used to move the cursor or used to delete and backspace
            //are allowed to be entered
            if ((e.Key == Key.Back)
                || (e.Key == Key.Delete)
                || (e.Key == Key.Left)
                || (e.Key == Key.Right)
                || (e.Key == Key.Up)
                || (e.Key == Key.Down))
            {
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                MainWindow.AdvanceFocus();
                e.Handled = true;
                return;
            }
            // This resolves to the KeyEventArgs overload, which marks the key handled when it is
            // not a digit key.
            PreviewTextInputRestrictToInteger(sender, e);
        }

        public static void RtxUtil_PreviewKeyDownDiscardSpacebar(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }

        }

        public static void RtxUtil_PreviewTextInputLimitKeyToDecimal(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true stops the text from reaching the control, so the IsText
            // methods return true for text that must be rejected.
            e.Handled = IsTextDecimal(e.Text);
        }

        public static void RtxUtil_PreviewTextInputLimitKeyToIPV6(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsTextIPV6Chars(e.Text);
        }

        public static void RtxUtil_PreviewTextInputLimitKeyToIPV4(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsTextIPV4Chars(e.Text);
        }

        /// <summary>
        /// Prevent illegal chars on path
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void RtxUtil_PreviewTextInputLimitTextforPath(object sender, TextCompositionEventArgs e)
        {
            e.Handled = TextContainsIllegalPathChars(e.Text);
        }

        /// <summary>
        /// method to check if a string contains any disallowed path characters
        /// </summary>
        /// <param name="text">input text to test</param>
        /// <returns>true if text contains any illegal chars otherwise, false</returns>
        private static bool TextContainsIllegalPathChars(string text)
        {
            // Input is rejected if any of its characters appears in the platform's invalid path
            // character set.
            foreach (char c in Path.GetInvalidPathChars())
            {
                if (text.Contains(c))
                {
                    //contains a disallowed character
                    return true;
                }
            }
            return false;
        }
        #endregion


        /// <summary>
        /// This method is used to Preview text Input and allow only integers.
        /// </summary>
        internal static void PreviewTextInputRestrictToInteger(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsTextInteger(e.Text);
        }

        internal static void PreviewTextInputRestrictToInteger(object sender, KeyEventArgs e)
        {
            e.Handled = !IsKeyInteger(e);
        }

        /// <summary>
        /// Returns true when Text has any character outside 0-9: "12a" gives true and is blocked.
        /// Empty text gives false.
        /// </summary>
        internal static bool IsTextInteger(string Text)
        {
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            return regex.IsMatch(Text);
        }

        internal static bool IsTextIPV4Chars(string Text)
        {
            Regex regex = new Regex("[^0-9.]+"); //regex that matches disallowed ipv4 chars
            return regex.IsMatch(Text);
        }

        internal static bool IsTextIPV6Chars(string Text)
        {
            Regex regex = new Regex("[^0-9a-fA-F:]+"); //regex that matches disallowed ipv6 chars
            return regex.IsMatch(Text);
        }

        internal static bool IsTextDecimal(string Text)
        {
            // Both '.' and ',' are accepted as separators, and how many appear is not checked.
            Regex regex = new Regex("[^0-9.,]+"); //regex that matches disallowed decimal chars
            return regex.IsMatch(Text);
        }

        internal static bool IsKeyInteger(KeyEventArgs keyArgs)
        {

            // If a modifier key is pressed, then pass (false), since no interger keys can be pressed with
            // a modifier (ctrl, alt) key combination.
            if (IsModifierKeyPressed(keyArgs))
            {
                return false;
            }

            // Return true if a numeric key pad key was pressed, false (default) otherwise
            bool isANumpadKey = false;
            // Numpad digits count only while NumLock is on.
            if (keyArgs.KeyboardDevice.IsKeyToggled(Key.NumLock))
            { // If NumLook is pressed, then check if the key pressed was an interger.
                isANumpadKey = (keyArgs.Key >= Key.NumPad0) && (keyArgs.Key <= Key.NumPad9);
            }

            // a(N)umber Keys
            return ((keyArgs.Key >= Key.D0) && (keyArgs.Key <= Key.D9)) || isANumpadKey;
        }

        internal static bool IsKeyLetter(KeyEventArgs keyArgs)
        {
            return (keyArgs.Key >= Key.A) && (keyArgs.Key <= Key.Z);
        }

        /// <summary>
        /// Checks if the any of the modifier keys is pressed.
        /// Example: ctrl, alt etc.
        /// </summary>
        /// <param name="keyArgs"></param>
        internal static bool IsModifierKeyPressed(KeyEventArgs keyArgs)
        {
            return keyArgs.KeyboardDevice.Modifiers != ModifierKeys.None;
        }
    }
}
