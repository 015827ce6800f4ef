/*
 * A Freezable that holds one object in its Data dependency property, so it can be declared as a
 * resource and bound like any other WPF object.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System.Windows;

    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable needs this factory to create new instances of the same type, for example when
        /// it is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
