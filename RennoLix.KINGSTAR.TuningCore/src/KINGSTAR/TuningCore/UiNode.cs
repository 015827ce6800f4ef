/*
 * Serves as the base for nodes in a settings tree. Each node holds its parent and a name, and
 * summarizes the state of its child settings. A derived constructor calls WatchChildren, which
 * recomputes IsDiff, DiffChildren and HasInputErrors from the children and subscribes to their
 * events. After that, a child's IsDiff or HasInputErrors change recomputes the matching summary. A
 * child's ConfigChanged is raised again from this node, so config changes propagate up the tree.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class UiNode : PropertyChangedBase, IUiNode, ISettingState
    {
        public UiNode(IUiNode parent)
        {
            Parent = parent;
        }

        #region ISettingConfigChangedNotification Members

        public event SettingConfigChangedEventHandler ConfigChanged;

        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the null check and
        /// the call cannot leave a null delegate to invoke.
        /// </summary>
        private void RaiseSettingConfigChanged(SettingConfigChangedEventArgs e)
        {
            var handler = ConfigChanged;
            handler?.Invoke(this, e);
        }

        #endregion ISettingConfigChangedNotification Members

        #region AxisConfig

        private IAxisConfig _axisConfig;

        protected IAxisConfig AxisConfig
        {
            get { return _axisConfig; }
            set
            {
                if (Equals(_axisConfig, value)) return;
                _axisConfig = value;
                RaisePropertyChanged(nameof(AxisConfig));
            }
        }

        #endregion AxisConfig

        public IUiNode Parent { get; }

        #region Name

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                // Names are compared by ordinal value, so a change in case alone still counts as a
                // change and raises a notification.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        #endregion Name

        #region IsDiff

        private bool _isDiff;

        public bool IsDiff
        {
            get { return _isDiff; }
            // IsDiffOrError is derived from this value, so it gets its own change notification
            // too.
            protected set
            {
                if (_isDiff == value) return;
                _isDiff = value;
                RaisePropertyChanged(nameof(IsDiffOrError));
                RaisePropertyChanged(nameof(IsDiff));
            }
        }

        #endregion IsDiff

        #region HasInputErrors

        private bool _hasInputErrors;

        public bool HasInputErrors
        {
            get { return _hasInputErrors; }
            protected set
            {
                if (_hasInputErrors == value) return;
                _hasInputErrors = value;
                RaisePropertyChanged(nameof(IsDiffOrError));
                RaisePropertyChanged(nameof(HasInputErrors));
            }
        }

        #endregion HasInputErrors

        public bool IsDiffOrError => IsDiff || HasInputErrors;

        public virtual string DiffTooltip => LAN.CONFIG_IS_DIFF_FROM_ACTUAL;

        /// <summary>
        /// The list is rebuilt on every recompute. Because List uses reference equality, the setter
        /// raises DiffChildren even when the contents have not changed.
        /// </summary>
        private List<ISettingState> _diffChildren = new List<ISettingState>();

        public List<ISettingState> DiffChildren
        {
            get { return _diffChildren; }
            private set
            {
                if (Equals(_diffChildren, value)) return;
                _diffChildren = value;
                RaisePropertyChanged(nameof(DiffChildren));
            }
        }

        private IEnumerable<ISettingState> _children;

        /// <summary>
        /// Calling this again replaces the watched set. Handlers are first removed from the old
        /// children so that no child ends up with duplicate subscriptions.
        /// </summary>
        protected void WatchChildren(params ISettingState[] children)
        {
            if (_children != null)
            {
                foreach (var child in _children)
                {
                    child.PropertyChanged -= Child_PropertyChanged;
                    child.ConfigChanged -= Child_ConfigChanged;
                }
            }

            _children = children;

            IsDiff = _children.Any(a => a.IsDiff);
            DiffChildren = _children.Where(a => a.IsDiff).ToList();
            if (IsDiff)
                Console.WriteLine();

            // With no children, Any returns false, so both IsDiff and HasInputErrors become false.
            HasInputErrors = _children.Any(a => a.HasInputErrors);

            foreach (var child in _children)
            {
                child.PropertyChanged += Child_PropertyChanged;
                child.ConfigChanged += Child_ConfigChanged;
            }
        }

        private void Child_ConfigChanged(object sender, SettingConfigChangedEventArgs e)
        {
            RaiseSettingConfigChanged(e);
        }

        /// <summary>
        /// The handler reacts only to IsDiff and HasInputErrors, recomputing over all children
        /// rather than trusting the sender, and ignores every other property. Derived classes may
        /// override it.
        /// </summary>
        protected virtual void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsDiff))
            {
                IsDiff = _children.Any(a => a.IsDiff);
                DiffChildren = _children.Where(a => a.IsDiff).ToList();
            }
            else if (e.PropertyName == nameof(HasInputErrors))
            {
                HasInputErrors = _children.Any(a => a.HasInputErrors);
            }
        }

        #region ISettingState Members

        /// <summary>
        /// A node never reports an input error as revertable, and RevertTextInput has no effect.
        /// </summary>
        public bool IsErrorInputRevertable => false;

        public void RevertTextInput()
        {
        }

        #endregion ISettingState Members
    }
}
