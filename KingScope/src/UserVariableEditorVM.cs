/*
 * Lets the user pick a user variable for a channel from a tree and filter that tree by text. The
 * list comes from the IUserVariables cache, read at construction and again whenever a
 * UserVariablesChangedMessage arrives. UpdateVarsContinuously and StopUpdatingVars only start and
 * stop the cache's own updating. Typing into SearchInput runs Filter, which walks the tree setting
 * IsVisible on each node. The model reads the choice through UserVariableSelected.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System;
using static KsLanguage.LAN;
using System.Linq;

namespace RennoLix.KINGSTAR.Scope
{
    public class UserVariableEditorVM : PropertyChangedBase, IUserLogSelection, IUserVariableEditorVM
    {
        #region Fields

        readonly IUserVariables _userVariables;

        #endregion Fields

        #region Constructors

        public UserVariableEditorVM(Channel channel, IUserVariables userVariables)
        {
            _userVariables = userVariables;
            // The channel's current variable is selected before the list is loaded, so the
            // selection does not depend on the list's contents.
            SelectedUserVariable = channel.UserVariableInfo;

            UpdateVarsCache();
            // Each message swaps in the cache's current collection, without re-applying the search
            // filter.
            Messenger.Default.Register<UserVariablesChangedMessage>(this, _ => UpdateVarsCache());
        }

        #endregion Constructors 

        public void UpdateVarsContinuously()
        {
            _userVariables.UpdateCacheContinuously();
        }

        public void StopUpdatingVars()
        {
            _userVariables.StopUpdatingCache();
        }

        #region Properties

        private IEnumerable<UserVariableInfo> _userVariables_;
        public IEnumerable<UserVariableInfo> UserVariables
        {
            get
            {
				return _userVariables_;
			}
            private set
            {
                // If the cache hands back the same collection object, Object.Equals reports no
                // change and no notice is raised, even if the items inside changed.
                if (Object.Equals(_userVariables_, value))
                    return;

                _userVariables_ = value;
                RaisePropertyChanged("UserVariables");
            }
        }

        private UserVariableInfo _selectedUserVariable_;
        public UserVariableInfo SelectedUserVariable
        {
            get { return _selectedUserVariable_; }
            set
            {
                if (Object.Equals(_selectedUserVariable_, value)) return;
                _selectedUserVariable_ = value;
                // The two read-only properties derive from this field, so their notices are raised
                // together with it.
                RaisePropertyChanged("IsUserVariableSelectd");
                RaisePropertyChanged("UserVariableSelected");
                RaisePropertyChanged("SelectedUserVariable");
            }
        }

        #endregion Properties

        #region Commands

        public bool IsUserVariableSelectd { get { return SelectedUserVariable != null; } }

        public UserVariableInfo UserVariableSelected { get { return SelectedUserVariable; } }

        #endregion Commands

        #region Filtering

        private string _searchInput;
        public string SearchInput
        {
            get
            {
                return _searchInput;
            }
            set
            {
                if (_searchInput != value)
                {
                    _searchInput = value;
                    RaisePropertyChanged("SearchInput");
                    Filter();
                }
            }
        }

        private void Filter()
        {
            // Filter visibility for all variables
            if (String.IsNullOrEmpty(SearchInput))
            {
                this.UserVariables.FlattenVariables().ForEach(d => { d.IsVisible = true; });
            }
            Visit(UserVariables);
        }

        /// <summary>
        /// A node whose full display text contains the search text, ignoring case, is shown, and
        /// its ancestors are revealed. All of its descendants are then shown without being tested.
        /// A node that does not match is hidden, but its children are still tested. For example, a
        /// folder matching "motor" shows every child under it, while a leaf "motorSpeed" inside a
        /// non-matching folder shows itself and reveals that folder.
        /// </summary>
        void Visit(IEnumerable<UserVariableInfo> variables, bool forceVisible = false)
        {
            foreach (UserVariableInfo variable in variables)
            {
                if (forceVisible || variable.FullDisplayText.ContainsIgnoreCase(SearchInput))
                {
                    variable.IsVisible = true;
                    SetUpperDirsVisible(variable);
                    Visit(variable.Variables, forceVisible: true);
                }
                else
                {
                    variable.IsVisible = false;
                    Visit(variable.Variables);
                }
            }
        }

        private static void SetUpperDirsVisible(UserVariableInfo variable)
        {
            if (variable.Name == "three")
            {
                Console.WriteLine();
            }
            // Walks UpperDirectories from the last entry back, making each hidden one visible, and
            // stops at the first entry already visible. A chain opened by an earlier match is
            // therefore not walked again.
            for (int i = variable.UpperDirectories.Count() - 1; i > -1; i--)
            {
                if (!variable.UpperDirectories[i].IsVisible)
                    variable.UpperDirectories[i].IsVisible = true;
                else
                    break;
            }
        }

        #endregion Filtering

        /// <summary>
        /// Replaces the bound list with the cache's current collection, which raises UserVariables
        /// only when the collection object differs.
        /// </summary>
        private void UpdateVarsCache()
        {
            UserVariables = _userVariables.UserVariablesCache;
        }
    }
}
