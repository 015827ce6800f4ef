/*
 * A user control that exposes three bindable dependency properties: visibility, enabled state and
 * the command to run. A parent view can drive the button through data binding or styles. The CLR
 * properties only wrap GetValue and SetValue, so all values live in the WPF property system.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
    public partial class ResetPositionButton : UserControl
    {
        public ResetPositionButton()
        {
            InitializeComponent();
        }

        public Visibility ButtonVisibility
        {
            get => (Visibility)GetValue(ButtonVisibilityProperty);
            set => SetValue(ButtonVisibilityProperty, value);
        }

        public bool IsButtonEnabled
        {
            get => (bool)GetValue(IsButtonEnabledProperty);
            set => SetValue(IsButtonEnabledProperty, value);
        }

        public System.Windows.Input.ICommand ResetPositionButtonCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ResetPositionButtonCommandProperty);
            set => SetValue(ResetPositionButtonCommandProperty, value);
        }

        /// <summary>
        /// The default of Visible keeps the button shown until a binding or caller hides it.
        /// </summary>
        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(Visibility), typeof(ResetPositionButton),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The default of true keeps the button enabled unless something binds it otherwise.
        /// </summary>
        public static readonly DependencyProperty IsButtonEnabledProperty =
            DependencyProperty.Register("IsButtonEnabled", typeof(bool), typeof(ResetPositionButton),
                new PropertyMetadata(true));

        /// <summary>
        /// No metadata is given, so the value is null until a command is bound.
        /// </summary>
        public static readonly DependencyProperty ResetPositionButtonCommandProperty =
            DependencyProperty.Register("ResetPositionButtonCommand", typeof(System.Windows.Input.ICommand), typeof(ResetPositionButton));
    }
}
