using System.Windows;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    public partial class ProgressView : Window
    {
        public ProgressView()
        {
            InitializeComponent();
        }

        #region Event Handlers
        /// <summary>
        /// Lets the borderless window be moved by dragging its title area; DragMove only works
        /// while the left button is down, which this event ensures.
        /// </summary>
        private void titleBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion
        #region public methods
        /// <summary>
        /// Sets the message text.
        /// </summary>
        /// <param name="message">Message text.</param>
        public void SetMessage(string message)
        {
            tbMessage.Text = message;
        }
        #endregion
    }
}
