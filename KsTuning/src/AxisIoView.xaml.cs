/*
 * Code-behind for a WPF control that passes bit writes from its byte I/O controls to the view
 * model. It also exposes an IsSettingsVisible flag that defaults to true. Writes reach the view
 * model only when the DataContext is an AxisIoVM; otherwise they are dropped.
 */
using KsTuning.Controls;
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public partial class AxisIoView : KUserControl
    {
        #region properties

        /// <summary>
        /// ViewModel.
        /// </summary>
        private AxisIoVM VM
        {
            get
            {
                // The as cast yields null when the DataContext is missing or of another type,
                // instead of throwing.
                return this.DataContext as AxisIoVM;
            }
        }

        #region IsSettingsVisibleProperty

        /// <summary>
        /// Registered with a default of true, so the settings area shows unless a binding or setter
        /// turns it off.
        /// </summary>
        public static readonly DependencyProperty IsSettingsVisibleProperty = DependencyProperty.Register(
            "IsSettingsVisible", typeof(bool), typeof(AxisIoView),
                new FrameworkPropertyMetadata(true));

        public bool IsSettingsVisible
        {
            get { return (bool)GetValue(IsSettingsVisibleProperty); }
            set { this.SetValue(IsSettingsVisibleProperty, value); }
        }
        #endregion

        #endregion

        #region constructor

        public AxisIoView()
        {
            InitializeComponent();
        }

        #endregion

        #region event handlers

        private void ByteIO_OnWritingBit(object sender, WriteBitEventArg e)
        {
            // Ignores the write when no AxisIoVM is attached.
            if(VM == null)
            {
                return;
            }
            // Passes the bit index and its new value from the event to the view model.
            VM.WriteOutput(e.Bit, e.Value);
        }

        #endregion
    }
}
