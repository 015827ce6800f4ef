/*
 * Shows a text value that switches between a read-only block and an editable box with a browse
 * button. Edit mode is granted only to administrators. Setting Text writes the same value into
 * both controls, so switching modes shows the current text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    public partial class BrowseEditText
    {
        bool _editMode;
        string _text;

        public bool EditMode
        {
            get => _editMode;
            set
            {
                // A request for edit mode is ignored for non-administrators, who always get the
                // read-only view.
                _editMode = value && Security.IsUserAdministrator;
                TextBlockText.Visibility = _editMode ? Visibility.Hidden : Visibility.Visible;
                TextEditText.Visibility  = _editMode ? Visibility.Visible : Visibility.Hidden;
                BrowseButton.Visibility  = _editMode ? Visibility.Visible : Visibility.Hidden;
                if (_editMode)
                {
                    // Focus moves to whichever control is visible.
                    FocusManager.SetFocusedElement(TextEditText, this);
                }
                else
                {
                    FocusManager.SetFocusedElement(TextBlockText, this);
                }
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                // Both controls are updated together, so a later mode switch never shows a stale
                // value.
                _text = value;
                TextBlockText.Text = Text;
                TextEditText.Text = Text;
            }
        }

        public BrowseEditText()
        {
            InitializeComponent();
            // Starts in read-only mode so that the edit box and browse button are hidden until
            // edit mode is requested.
            EditMode = false;
        }

        void RestrictIllegalPathChars_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewTextInputLimitTextforPath(sender, e);
        }
    }
}
