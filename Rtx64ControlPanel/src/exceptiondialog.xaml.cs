/*
 * Shows an exception in a dialog whose XAML binds to the window's own properties: a header, an
 * icon, the extended message and an expandable call stack. Setting ExceptionToDisplay fills in the
 * stack trace and message text; OverrideExceptionText, when not blank, replaces that text. Each
 * setter raises PropertyChanged so the bindings refresh. Expanding or collapsing the call-stack
 * expander grows or restores the window height. The copy command puts the message and stack trace
 * on the clipboard, and the Yes and No buttons close the dialog with true or false.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using RennoLix.RTX64;

namespace Rtx64ControlPanel
{    
    public partial class ExceptionDialog : Window, INotifyPropertyChanged
    {
        private MessageBoxImage _errorType = MessageBoxImage.None;
        public MessageBoxImage ErrorType
        {
            get { return _errorType;}
            set
            {
                _errorType = value;
                OnNotifyPropertyChanged();
                System.Drawing.Icon icon = null;
                // In WPF, Information shares the value of Asterisk, Warning the value of
                // Exclamation, and Error and Stop the value of Hand, so these cases cover those
                // names too. None and any unmatched value keep the current icon.
                switch (value)
                {
                    case MessageBoxImage.Asterisk:
                        icon = System.Drawing.SystemIcons.Information;
                        break;
                    case MessageBoxImage.Exclamation:
                        // The warning case loads an image packed with the application instead of a
                        // system icon, so it sets DialogIcon itself and leaves icon null.
                        DialogIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/status-warning.png", UriKind.Absolute));
                        break;
                    case MessageBoxImage.Question:
                        icon = System.Drawing.SystemIcons.Question;
                        break;
                    case MessageBoxImage.Hand:
                        icon = System.Drawing.SystemIcons.Error;
                        break;
                    case MessageBoxImage.None:
                        break;
                }
                if (icon != null)
                {
                    DialogIcon = icon.ToImageSource();
                }
            }
        }


        private string _overrideExceptionText;
        public string OverrideExceptionText
        {
            get => _overrideExceptionText;
            set
            {
                _overrideExceptionText = value;
                // ExceptionText's getter reads this value, so its binding must be told to refresh
                // as well.
                OnNotifyPropertyChanged(nameof(ExceptionText));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Until ErrorType is set, the dialog shows the system asterisk icon.
        /// </summary>
        private ImageSource _dialogIcon = System.Drawing.SystemIcons.Asterisk.ToImageSource();
        public ImageSource DialogIcon
        {
            get => _dialogIcon;
            set
            {
                _dialogIcon = value;
                OnNotifyPropertyChanged();
            }
        }
        
        private string _dialogTitleText;
        public string DialogTitleText
        {
            get => _dialogTitleText;
            set
            {
                _dialogTitleText = value;
                OnNotifyPropertyChanged();
            }
        }

        private string _exceptionText;
        public string ExceptionText
        {
            // A null, empty or whitespace-only override falls back to the text taken from the
            // exception.
            get => string.IsNullOrWhiteSpace(OverrideExceptionText) ? _exceptionText : OverrideExceptionText;
            set
            {
                _exceptionText = value;
                OnNotifyPropertyChanged();
            }
        }

        private string _message;
        public string HeaderText
        {
            get { return _message;}
            set
            {
                _message = value;               
                OnNotifyPropertyChanged();
            }
        }

        
        private string _stackTrace;
        private const double StartHeight = 260; // Size of the dialog before expanding the call stack section
        private const double HeightPerLine = 20; // Height of each additionial line of exception text in the dialog
        private const double DialogMargin = 100; // Buffer between the exception text and the stack only view.
        private const int MaxStackTraceLinesToShow = 5;
        public string StackTrace
        {
            get => _stackTrace;
            set
            {
                _stackTrace = value;
                OnNotifyPropertyChanged();
            }
        }

        private Exception _exceptionToDisplay;
        public Exception ExceptionToDisplay
        {
            get => _exceptionToDisplay;
            set
            {
                _exceptionToDisplay = value;
                OnNotifyPropertyChanged();
                // The value must not be null, because its StackTrace is read right away.
                StackTrace = value.StackTrace;
                
                // Trimming drops leading and trailing blank lines from the formatted message.
                ExceptionText = RTX64Exception.GetExtendedExceptionMessage(value).Trim();
                if (Owner != null)
                    WpfScreen.GetScreenFrom(Owner);
                else
                    _ = WpfScreen.Primary;
                
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private double _originalHeight;

        public event PropertyChangedEventHandler PropertyChanged;
        public ExceptionDialog()
        {
            InitializeComponent();
            // Making the window its own DataContext lets the XAML bindings reach these properties.
            this.DataContext = this;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void YesButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        
        private void NoButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        
        private void CopyCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is offered only when both the message and the stack trace are present.
            e.CanExecute = !string.IsNullOrEmpty(ExceptionText) && !string.IsNullOrEmpty(StackTrace);
            e.Handled = true;
        }

        private void CopyCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            
            // The copied text has the form "\n<message>\n\nStackTrace:\n<trace>\n".
            Clipboard.SetText("\n" + ExceptionText + "\n\nStackTrace:\n" + StackTrace + "\n");
        }

        private void CallStackExpander_Expanded(object sender, RoutedEventArgs e)
        {
            ExpanderOrCollapseWindow();
        }

        private void CallStackExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            ExpanderOrCollapseWindow();
        }
        
        private void ExpanderOrCollapseWindow()
        {
            // An unset MaxHeight is positive infinity, and adding it would make the window height
            // infinite, so resizing is skipped.
            if (double.IsInfinity(CallStackExpander.MaxHeight))
                return;
            
            double newHeight = 0;
            if (CallStackExpander.IsExpanded)
            {
                // Get the original height of the window if the expander gets pulled open
                _originalHeight = ExceptionDialogMainWindow.ActualHeight;
                // For example, a window 260 high with a MaxHeight of 200 grows to 260 + 200 - 20 =
                // 440.
                newHeight = ExceptionDialogMainWindow.ActualHeight + CallStackExpander.MaxHeight - HeightPerLine;
            }
            else
            {
                // Set height back to original if expander is collapsed
                newHeight = _originalHeight;
            }

            // Invoke on the window's own dispatcher applies the new height synchronously, running
            // inline when already on that thread.
            this.Dispatcher.Invoke(new Action(() => this.Height = newHeight));
        }
    }
}
