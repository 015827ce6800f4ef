using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// A base class that enables any deriving classes to raise
    /// <see cref="PropertyChanged"/> events.
    /// </summary>
    public class PropertyChangedBase : IPropertyChangedRaiser, INotifyPropertyChanged
    {
        /// <summary>Raised when a property on this object has a new value.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies subscribers of the property change.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [DebuggerStepThrough]
        protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Raised synchronously on the caller's thread. When no name is passed, the calling
            // member's name is used.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Notifies subscribers of the change of the property the expression names (() => Property).
        /// </summary>
        protected void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(((System.Linq.Expressions.MemberExpression)propertyExpression.Body).Member.Name);
        }

        /// <summary>
        /// Stores the value and notifies subscribers when it differs from the field.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Stores the text and notifies subscribers when it differs from the field by the given comparison.
        /// </summary>
        /// <returns>True when the text changed.</returns>
        protected bool Set(ref string field, string value, StringComparison comparison, [CallerMemberName] string propertyName = null)
        {
            if (string.Equals(field, value, comparison))
                return false;

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Notifies subscribers of the property change.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [DebuggerStepThrough]
        void IPropertyChangedRaiser.RaisePropertyChanged(string propertyName)
        {
            // Forwards to the virtual method, so an override also applies when the event is raised
            // through the interface.
            this.RaisePropertyChanged(propertyName);
        }
    }
}
