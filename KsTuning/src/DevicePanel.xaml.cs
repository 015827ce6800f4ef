/*
 * Code-behind for a WPF panel. Outside the designer, it takes its data context from a shared view
 * model on Locator. It also declares two boolean dependency properties, both true by default, that
 * markup can set or bind.
 */
using System.Windows;
using System.Windows.Input;
using KsLanguage;
using GalaSoft.MvvmLight;

namespace KsTuning
{
    public partial class DevicePanel
    {
        private void RadioButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Registered with a default of true and no metadata options, so setting it causes no
        /// layout or render pass by itself. Only bindings that read the value react.
        /// </summary>
        public static readonly DependencyProperty IsControlModeComboVisibleProperty = DependencyProperty.Register("IsControlModeComboVisible", typeof(bool), typeof(DevicePanel), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
        public bool IsControlModeComboVisible
        {
            get
            {
                return (bool)this.GetValue(IsControlModeComboVisibleProperty);
            }
            set
            {
                this.SetValue(IsControlModeComboVisibleProperty, value);
            }
        }

        public static readonly DependencyProperty IsFunctionSelectionVisibleProperty = DependencyProperty.Register("IsFunctionSelectionVisible", typeof(bool), typeof(DevicePanel), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
        public bool IsFunctionSelectionVisible
        {
            get
            {
                return (bool)this.GetValue(IsFunctionSelectionVisibleProperty);
            }
            set
            {
                this.SetValue(IsFunctionSelectionVisibleProperty, value);
            }
        }

        public DevicePanel()
        {
            InitializeComponent();
            // In the designer the constructor returns before reading Locator, so the designer
            // never resolves the runtime view model.
            if (ViewModelBase.IsInDesignModeStatic) return;
            this.DataContext = Locator.DevicePanelVM;
        }

        /// <summary>
        /// Returns null if DataContext has been replaced by anything other than a DevicePanelVM,
        /// because of the 'as' cast.
        /// </summary>
        public DevicePanelVM VM => this.DataContext as DevicePanelVM;
    }
}
