/*
 * Code-behind for a user control that shows axis inputs and outputs. It exposes an
 * IsSettingsVisible flag, which defaults to true, and passes bit-write requests from a child
 * control to the AxisIoVM in its DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;
using KsTuning.Controls;

namespace KsTuning.View
{
    public partial class AxisIoView : KUserControl
    {
        public AxisIoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses as, so this is null when DataContext is unset or is not an AxisIoVM.
        /// </summary>
        private AxisIoVM VM => this.DataContext as AxisIoVM;

        /// <summary>
        /// Identifies the <see cref="P:KsTuning.View.AxisIoView.IsSettingsVisible"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="P:KsTuning.View.AxisIoView.IsSettingsVisible"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty IsSettingsVisibleProperty = DependencyProperty.Register(
            "IsSettingsVisible", typeof (bool), typeof (AxisIoView),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        public bool IsSettingsVisible
        {
            get => (bool) GetValue(IsSettingsVisibleProperty);
            set => SetValue(IsSettingsVisibleProperty, value);
        }

        /// <summary>
        /// This is async void because it is an event handler. It returns quietly when no AxisIoVM
        /// is bound; otherwise it awaits writing e.Value to bit e.Bit.
        /// </summary>
        private async void ByteIO_OnWritingBit(object sender, WriteBitEventArg e)
        {
            if (this.VM == null)
            {
                return;
            }

            await this.VM.WriteOutput(e.Bit, e.Value);
        }
    }
}
