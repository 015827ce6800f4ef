/*
 * A user control whose ToggleState dependency property drives four booleans, IsStarted,
 * IsStarting, IsStopping and IsStopped, that its XAML can bind to. Each boolean is true only for
 * its matching state. Their change notifications go through INotifyPropertyChanged, because they
 * are plain computed properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class KToggleSwitch : UserControl, INotifyPropertyChanged
    {
        public KToggleSwitch()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State",
            typeof(ToggleState),
            typeof(KToggleSwitch),
            new FrameworkPropertyMetadata(ToggleState.Stopped, (d, e) =>
            {
                var kToggleSwitch = (KToggleSwitch) d;
                kToggleSwitch.RaisePropertyChanged(nameof(IsStarted));
                kToggleSwitch.RaisePropertyChanged(nameof(IsStarting));
                kToggleSwitch.RaisePropertyChanged(nameof(IsStopping));
                kToggleSwitch.RaisePropertyChanged(nameof(IsStopped));
            }));

        public ToggleState State
        {
            get => (ToggleState) GetValue(StateProperty);
            set
            {
                // Equal values return early. Otherwise SetValue fires the callback above, and the
                // setter also raises State itself.
                if (State == value) return;
                SetValue(StateProperty, value);
                RaisePropertyChanged(nameof(IsStarted));
                RaisePropertyChanged(nameof(IsStarting));
                RaisePropertyChanged(nameof(IsStopping));
                RaisePropertyChanged(nameof(IsStopped));
                RaisePropertyChanged(nameof(State));
            }
        }

        public bool IsStarted => State == ToggleState.Started;

        public bool IsStarting => State == ToggleState.Starting;

        public bool  IsStopping => State == ToggleState.Stopping;

        public bool IsStopped => State == ToggleState.Stopped;
        
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
