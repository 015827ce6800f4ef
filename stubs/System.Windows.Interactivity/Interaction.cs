// Stands in for System.Windows.Interactivity (Blend's behaviours library, not served here): the
// XAML event triggers 028's pages use, Interaction.Triggers / EventTrigger / InvokeCommandAction.
// An EventTrigger hooks the named event of the element it is attached to and runs its actions.
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public class TriggerCollection : Collection<TriggerBase>
    {
        readonly DependencyObject _owner;

        internal TriggerCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, TriggerBase item)
        {
            base.InsertItem(index, item);
            item.Attach(_owner);
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : DependencyObject
    {
        public Collection<TriggerAction> Actions { get; } = new Collection<TriggerAction>();

        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            OnAttached();
        }

        protected abstract void OnAttached();

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
            {
                action.Invoke(AssociatedObject, parameter);
            }
        }
    }

    public class EventTrigger : TriggerBase
    {
        public string EventName { get; set; }

        protected override void OnAttached()
        {
            var eventInfo = AssociatedObject.GetType().GetEvent(EventName);
            if (eventInfo == null)
            {
                throw new ArgumentException("Event '" + EventName + "' not found on " + AssociatedObject.GetType().Name);
            }
            var handler = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(AssociatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    public abstract class TriggerAction : DependencyObject
    {
        internal abstract void Invoke(DependencyObject associatedObject, object parameter);
    }

    public class InvokeCommandAction : TriggerAction
    {
        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        internal override void Invoke(DependencyObject associatedObject, object parameter)
        {
            var routed = Command as RoutedCommand;
            if (routed != null)
            {
                var target = associatedObject as IInputElement;
                if (routed.CanExecute(CommandParameter, target))
                {
                    routed.Execute(CommandParameter, target);
                }
            }
            else if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
