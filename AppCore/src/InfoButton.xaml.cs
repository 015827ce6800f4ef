/*
 * Code-behind for a help control that opens TooltipPopup on a click and offers a document button
 * for DocPath. A left mouse-down preview sets _openingPopup, a click opens the popup only while
 * that flag is set, and the popup's Closed event clears it. The document button is shown only for
 * a non-empty DocPath and, when used, closes the popup before opening the page through HtmlViewer.
 */
using KsLanguage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Interaction logic for InfoButton.xaml
    /// </summary>
    public partial class InfoButton : UserControl
    {
        public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register(
            nameof(InfoText), typeof(string), typeof(InfoButton), new PropertyMetadata(null));
        public static readonly DependencyProperty DocPathProperty = DependencyProperty.Register(
            nameof(DocPath), typeof(string), typeof(InfoButton), new PropertyMetadata(null, changedCallback));

        public InfoButton()
        {
            InitializeComponent();
        }

        public string InfoText
        {
            get { return (string)GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }

        public string DocPath
        {
            get
            {
                return (string)GetValue(DocPathProperty);
            }
            set
            {
                SetValue(DocPathProperty, value);
            }
        }

        /// <summary>
        /// Set by the preview mouse-down handler and cleared by TooltipPopup_Closed, so a click
        /// with no left mouse-down since the popup last closed leaves the popup shut.
        /// </summary>
        private bool _openingPopup = false;

        private static void changedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var infoButton = (InfoButton)d;
            // Runs only when DocPath changes, and collapses docButton for a null or empty path.
            infoButton.docButton.Visibility = string.IsNullOrEmpty(infoButton.DocPath) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OpenDoc(object sender, RoutedEventArgs e)
        {
            // Closing the popup raises Closed, which resets _openingPopup before the page opens.
            TooltipPopup.IsOpen = false;
            HtmlViewer.OpenHtmlPage(DocPath, DocumentLinks.OFFLINE_HELP_ROOT_HTML, new DefaultKMessageBoxService());
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            if(_openingPopup)
            {
                TooltipPopup.IsOpen = true;
            }
        }

        private void button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _openingPopup = true;
        }

        private void TooltipPopup_Closed(object sender, System.EventArgs e)
        {
            _openingPopup = false;
        }

        private void TooltipPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse-down handled so it routes no further up from the popup.
            e.Handled = true;
        }
    }
}
