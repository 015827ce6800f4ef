/*
 * A custom modal message window. Each static Show overload either short-circuits under unit
 * testing, recording the message and returning a preset result, or builds a window. In the second
 * case it optionally fills the button-description panel, blocks in ShowDialog, then reads
 * MessageBoxResult, which the button handlers set just before closing. The two private
 * constructors differ only in how the owner is attached, and both finish in constructorCore. That
 * method resets the result to Cancel, hides unused parts and picks the visible and focused
 * buttons.
 */
using KsLanguage;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Interaction logic for KMessageBox.xaml
    /// </summary>
    public partial class KMessageBox : Window
    {
        /// <summary>
        /// Each Show overload writes the message here in the unit-testing path and none of them
        /// resets it, so it holds the most recent message until the next call.
        /// </summary>
        public static string UnitTesting_MessageDisplayed { get; set; }
        /// <summary>
        /// Returned by every Show overload during unit tests instead of a user's choice; it is OK
        /// unless a test sets another value.
        /// </summary>
        public static MessageBoxResult UnitTesting_SimulatedMessageResult { get; set; } = MessageBoxResult.OK;

        /// <summary>
        /// The title for every box, falling back to "KINGSTAR" when the localized string is null.
        /// It is public and writable, and each constructor reads it when the window is built.
        /// </summary>
        public static string MessageBoxTitle = LAN.KINGSTAR_CONFIGURATION_TOOL ?? "KINGSTAR";
        public static MessageBoxResult Show(Window owner, string message)
        {
            // Under unit testing no window is created, so a test never blocks waiting on a modal
            // dialog.
            if (KDebugger.IsUnitTesting)
            {
                UnitTesting_MessageDisplayed = message;
                return UnitTesting_SimulatedMessageResult;
            }
            var box = new KMessageBox(owner, message, MessageBoxButton.OK);
            // ShowDialog returns only after the window closes. The result is whatever was last
            // stored, which is Cancel if no button was clicked.
            box.ShowDialog();
            return box.MessageBoxResult;
        }

        /// <summary>
        /// Same as the Window overload, except the owner is attached through IWindow.OwnWindow in
        /// the constructor.
        /// </summary>
        public static MessageBoxResult Show(IWindow owner, string message)
        {
            if (KDebugger.IsUnitTesting)
            {
                UnitTesting_MessageDisplayed = message;
                return UnitTesting_SimulatedMessageResult;
            }
            var box = new KMessageBox(owner, message, MessageBoxButton.OK);
            box.ShowDialog();
            return box.MessageBoxResult;
        }

        /// <summary>
        /// The caller chooses the buttons here. focusPositiveButton defaults to true, while the
        /// service interface's richest overload defaults it to false.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string message, MessageBoxButton buttons,
            bool focusPositiveButton = true, string subMessage = null)
        {
            if (KDebugger.IsUnitTesting)
            {
                UnitTesting_MessageDisplayed = message;
                return UnitTesting_SimulatedMessageResult;
            }
            var box = new KMessageBox(owner, message, buttons, focusPositiveButton, subMessage);
            box.ShowDialog();
            return box.MessageBoxResult;
        }

        public static MessageBoxResult Show(IWindow owner, string message, MessageBoxButton buttons,
            bool focusPositiveButton = true, string subMessage = null)
        {
            if (KDebugger.IsUnitTesting)
            {
                UnitTesting_MessageDisplayed = message;
                return UnitTesting_SimulatedMessageResult;
            }
            var box = new KMessageBox(owner, message, buttons, focusPositiveButton, subMessage);
            box.ShowDialog();
            return box.MessageBoxResult;
        }

        // With custom descriptions on the buttons
        public static MessageBoxResult Show(Window owner, string message, MessageBoxButton buttons,
            string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = true, string subMessage = null)
        {
            if (KDebugger.IsUnitTesting)
            {
                UnitTesting_MessageDisplayed = message;
                return UnitTesting_SimulatedMessageResult;
            }
            // The descriptions must be filled in after construction, because constructorCore
            // collapses optionsDesc. Making the panel visible afterwards is what shows them.
            var box = new KMessageBox(owner, message, buttons, focusPositiveButton, subMessage);
            box.optionsDesc.tbYesDesc.Text = yesDesc;
            box.optionsDesc.tbNoDesc.Text = noDesc;
            box.optionsDesc.tbCancelDesc.Text = cancelDesc;
            box.optionsDesc.Visibility = Visibility.Visible;
            box.ShowDialog();
            return box.MessageBoxResult;
        }

        // With custom descriptions on the buttons
        public static MessageBoxResult Show(IWindow owner, string message, MessageBoxButton buttons,
            string yesDesc, string noDesc, string cancelDesc, bool focusPositiveButton = true, string subMessage = null)
        {
            if (KDebugger.IsUnitTesting)
            {
                UnitTesting_MessageDisplayed = message;
                return UnitTesting_SimulatedMessageResult;
            }
            // Same description handling as the Window overload above, with ownership attached via
            // IWindow.
            var box = new KMessageBox(owner, message, buttons, focusPositiveButton, subMessage);
            box.optionsDesc.tbYesDesc.Text = yesDesc;
            box.optionsDesc.tbNoDesc.Text = noDesc;
            box.optionsDesc.tbCancelDesc.Text = cancelDesc;
            box.optionsDesc.Visibility = Visibility.Visible;
            box.ShowDialog();
            return box.MessageBoxResult;
        }


        /// <summary>
        /// Read by Show after ShowDialog returns. It starts as Cancel, and each button handler
        /// overwrites it just before closing.
        /// </summary>
        public MessageBoxResult MessageBoxResult { get; set; }

        /// <summary>
        /// Sets Owner directly. A null owner, which DefaultKMessageBoxService passes when no window
        /// is active, leaves the box unowned.
        /// </summary>
        private KMessageBox(Window owner, string message, MessageBoxButton buttons,
            bool focusPositiveButton = true, string subMessage = null)
        {
            this.Owner = owner;    // Don't us owner.OwnWindow(this) as we create a modal window. No need to bind window close to owner close and other window actions.
            this.Title = MessageBoxTitle;
            constructorCore(message, buttons, focusPositiveButton, subMessage);
        }
        private KMessageBox(IWindow owner, string message, MessageBoxButton buttons,
            bool focusPositiveButton = true, string subMessage = null)
        {
            // Ownership is handed to the IWindow implementation instead of being set on Owner
            // here.
            owner.OwnWindow(this);
            this.Title = MessageBoxTitle;
            constructorCore(message, buttons, focusPositiveButton, subMessage);
        }
        private void constructorCore(string message, MessageBoxButton buttons,
            bool focusPositiveButton, string subMessage)
        {
            // Must run first, because every following line touches elements named in the XAML.
            this.InitializeComponent();
            this.optionsDesc.Visibility = Visibility.Collapsed;
            // Cancel is the default, so closing the window without clicking a button reports
            // Cancel.
            this.MessageBoxResult = MessageBoxResult.Cancel;
            this.tbMsg.Text = message;
            // Only null hides the secondary text; an empty string still leaves the block visible.
            if (subMessage == null)
            {
                this.tbSubMsg.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.tbSubMsg.Text = subMessage;
            }
            switch (buttons)
            {
                // OK-only boxes ignore focusPositiveButton and always focus OK.
                case MessageBoxButton.OK:
                    this.btnYes.Visibility = Visibility.Collapsed;
                    this.btnNo.Visibility = Visibility.Collapsed;
                    this.btnOK.Visibility = Visibility.Visible;
                    this.btnCancel.Visibility = Visibility.Collapsed;
                    this.btnOK.Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    this.btnYes.Visibility = Visibility.Collapsed;
                    this.btnNo.Visibility = Visibility.Collapsed;
                    this.btnOK.Visibility = Visibility.Visible;
                    this.btnCancel.Visibility = Visibility.Visible;
                    if (focusPositiveButton)
                    {
                        this.btnOK.Focus();
                    }
                    else
                    {
                        this.btnCancel.Focus();
                    }
                    break;
                case MessageBoxButton.YesNo:
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnNo.Visibility = Visibility.Visible;
                    this.btnOK.Visibility = Visibility.Collapsed;
                    this.btnCancel.Visibility = Visibility.Collapsed;
                    if (focusPositiveButton)
                    {
                        this.btnYes.Focus();
                    }
                    else
                    {
                        this.btnNo.Focus();
                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnNo.Visibility = Visibility.Visible;
                    this.btnOK.Visibility = Visibility.Collapsed;
                    this.btnCancel.Visibility = Visibility.Visible;
                    // With YesNoCancel, a negative focus goes to Cancel, not to No.
                    if (focusPositiveButton)
                    {
                        this.btnYes.Focus();
                    }
                    else
                    {
                        this.btnCancel.Focus();
                    }
                    break;
            }
        }

        /// <summary>
        /// Each click handler stores its result before calling Close, so the ShowDialog call in
        /// Show returns with that value.
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.Yes;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.No;
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.Cancel;
            this.Close();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);   // Remove icon from window's systems menu.
        }
    }
}
