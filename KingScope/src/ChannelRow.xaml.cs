/*
 * A row control for one channel. Setting Channel replaces the DataContext with a new ChannelRowVM
 * built on the shared SciChartVM. IsCaptionRowVisible collapses or auto-sizes the caption grid
 * row. A left click on the row switches whether this channel is the zoom/pan target.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Interaction logic for ChannelRow.xaml
    /// </summary>
    public partial class ChannelRow : UserControl
    {
        public ChannelRow()
        {
            InitializeComponent();

            // The caption row starts collapsed here because the default value of
            // IsCaptionRowVisible is false, and a default value never fires the change callback.
            captionRow.Height = new GridLength(0);
        }

        #region Properties

        private ChannelRowVM VM
        {
            get { return this.DataContext as ChannelRowVM; }
        }

        public Channel Channel
        {
            get { return (Channel)GetValue(ChannelProperty); }
            set { SetValue(ChannelProperty, value); }
        }

        /// <summary>
        /// Every new Channel value builds a fresh view model, so state held by the previous
        /// ChannelRowVM is dropped.
        /// </summary>
        public static readonly DependencyProperty ChannelProperty = DependencyProperty.Register(
            "Channel",
            typeof(Channel),
            typeof(ChannelRow),
            new FrameworkPropertyMetadata((d, e) => ((ChannelRow)d).DataContext = new ChannelRowVM((Channel)e.NewValue, Locator.SciChartVM))
        );

        public bool IsCaptionRowVisible
        {
            get { return (bool)GetValue(IsCaptionRowVisibleProperty); }
            set { SetValue(IsCaptionRowVisibleProperty, value); }
        }

        public bool IsAllowToAddDeleteEditChannel
        {
            get { return (bool)GetValue(IsAllowToAddDeleteEditChannelProperty); }
            set { SetValue(IsAllowToAddDeleteEditChannelProperty, value); }
        }

        public static readonly DependencyProperty IsCaptionRowVisibleProperty = DependencyProperty.Register(
            "IsCaptionRowVisible", typeof(bool), typeof(ChannelRow), new FrameworkPropertyMetadata(
            (d, e) => {
                ChannelRow ctrl = ((ChannelRow)d);
                if (!((bool)e.NewValue))
                {
                    ctrl.captionRow.Height = new GridLength(0);
                }
                else
                {
                    ctrl.captionRow.Height = GridLength.Auto;
                }
            }));

        /// <summary>
        /// Registered without a callback, so it only carries a value for XAML bindings.
        /// </summary>
        public static readonly DependencyProperty IsAllowToAddDeleteEditChannelProperty = DependencyProperty.Register(
            "IsAllowToAddDeleteEditChannel", typeof(bool), typeof(ChannelRow));

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// Clicks on the toggle or on a deleted channel do nothing. If this channel is already the
        /// target, the click clears the target unless zoom/pan-on-all mode is on. Otherwise the
        /// click makes this channel the target.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.Source == toggle || VM.Channel.IsDeleted)
                return;

            if (VM.Channel.IsZoomPanTarget)
            {
                if (!VM.Channel.IsInZoomPanOnAllMode)
                {
                    Locator.ZoomPanTargetManager.ChangeZoomPanTarget(null);
                }
            }
            else
            {
                Locator.ZoomPanTargetManager.ChangeZoomPanTarget(VM.Channel);
            }

        }
        #endregion Event Handlers
    }
}
