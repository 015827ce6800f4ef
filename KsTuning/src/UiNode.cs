/*
 * Aggregates the state of a group of child settings or nodes for a tree-shaped UI. Subclasses call
 * WatchChildren, which computes IsDiff, DiffChildren and HasInputErrors from the children and
 * subscribes to their events. Later IsDiff or HasInputErrors notifications from a child trigger a
 * recomputation over all children. ConfigChanged from any child is re-raised with the same
 * arguments, so a change in a deep setting bubbles up through nested nodes. Parent is fixed at
 * construction and plays no part in this notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using KsLanguage.KScopeService;

namespace KsTuning
{
    /// <summary>
    /// <para>當 setting 的 configValue 改變時，可以通知其他 setting</para>
    /// <para>且當 setting.isDiff 的時候，UiNode.IsDiff == true</para>
    /// <para>且當 setting.HasInputErrors 的時候，UiNode.HasInputErrors == true</para>
    /// </summary>
    public class UiNode : PropertyChangedBase, ISettingState, IModificationState
    {
        #region Constructor
        public UiNode(UiNode parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Calling this again replaces the set: handlers are removed from the old children first,
        /// so those children no longer update this node. The initial state is computed before
        /// subscribing. With no arguments, IsDiff and HasInputErrors become false.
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
            IsDiff = _children.Any(d => d.IsDiff);
            // A new list is built every time, so the reference check in the DiffChildren setter
            // always raises PropertyChanged.
            DiffChildren = _children.Where(d => d.IsDiff).ToList();

            if (IsDiff)
            {
                Console.WriteLine();
            }
            
            HasInputErrors = _children.Any(d => d.HasInputErrors);

            foreach (var child in _children)
            {
                child.PropertyChanged += Child_PropertyChanged;
                child.ConfigChanged += Child_ConfigChanged;
            }
        }
        #endregion
        
        #region Private Properties
        
        private IAxisConfig _axisConfig;
        
        protected IAxisConfig AxisConfig
        {
            get { return _axisConfig; }
            set
            {
                if (Equals(_axisConfig, value)) { return; }
                _axisConfig = value;
                RaisePropertyChanged(nameof(AxisConfig));
            }
        }
        
        private string _name;
        
        private bool _isDiff;
        
        private bool _hasInputErrors;
        
        private List<ISettingState> _diffChildren = new List<ISettingState>();
        
        private IEnumerable<ISettingState> _children;
        #endregion
        
        #region Private Functions
        private void RaiseSettingConfigChanged(SettingConfigChangedEventArgs e)
        {
            ConfigChanged?.Invoke(this, e);
        }
        #endregion
        
        #region Public Properties        
        public UiNode Parent { get; }
        
        public string Name
        {
            get { return _name; }
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal)) { return; }
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Only subclasses and the aggregation logic set this; it raises IsDiffOrError before
        /// IsDiff.
        /// </summary>
        public bool IsDiff
        {
            get { return _isDiff; }
            protected set
            {
                if (_isDiff == value) { return; }
                _isDiff = value;
                RaisePropertyChanged(nameof(IsDiffOrError));
                RaisePropertyChanged(nameof(IsDiff));
            }
        }
        
        public bool HasInputErrors
        {
            get { return _hasInputErrors; }
            protected set
            {
                if (_hasInputErrors == value) { return; }
                _hasInputErrors = value;
                RaisePropertyChanged(nameof(IsDiffOrError));
                RaisePropertyChanged(nameof(HasInputErrors));
            }
        }

        public bool IsDiffOrError => IsDiff || HasInputErrors;
        
        /// <summary>
        /// Fixed localized text that subclasses may override.
        /// </summary>
        public virtual string DiffTooltip => KsLanguage.LAN.CONFIG_IS_DIFF_FROM_ACTUAL;
                
        public event SettingConfigChangedEventHandler ConfigChanged;
        
        /// <summary>
        /// Lists the children whose IsDiff is true, as of the last recomputation.
        /// </summary>
        public List<ISettingState> DiffChildren
        {
            get { return _diffChildren; }
            private set
            {
                if (Equals(_diffChildren, value)) { return; }
                _diffChildren = value;
                RaisePropertyChanged(nameof(DiffChildren));
            }
        }
        #endregion
        
        #region Events
        private void Child_ConfigChanged(object sender, SettingConfigChangedEventArgs e)
        {
            RaiseSettingConfigChanged(e);
        }

        /// <summary>
        /// Only the IsDiff and HasInputErrors notifications matter here. An override that skips the
        /// base call stops this node's aggregation.
        /// </summary>
        protected virtual void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsDiff))
            {
                // Recomputes over all children instead of toggling, so the result does not depend
                // on the order of child notifications.
                IsDiff = _children.Any(d => d.IsDiff);
                DiffChildren = _children.Where(d => d.IsDiff).ToList();
            }
            else if (e.PropertyName == nameof(HasInputErrors))
            {
                HasInputErrors = _children.Any(d => d.HasInputErrors);
            }
        }
        #endregion

        /// <summary>
        /// Does nothing; the inputs of child settings are not reverted from here.
        /// </summary>
        public void RevertErrorInput()
        {
        }
    }
}
