/*
 * Represents one node in a tree of user variables. Directories hold child entries in Variables,
 * and each node lists its ancestor directories in UpperDirectories for path display. The extension
 * methods walk the tree depth-first to search it or flatten it. Equality compares Index and Name,
 * not Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    public class UserVariableInfo : PropertyChangedBase, IEquatable<UserVariableInfo>
    {
        public UserVariableInfo(ulong id, string name, KsLogDataType type)
        {
            Id = id;
            Name = name;
            Type = type;
            // Both lists start empty and are filled by the code building the tree. They have
            // getters only, so the list instances never change.
            Variables = new List<UserVariableInfo>();
            UpperDirectories = new List<UserVariableInfo>();
            // The backing field starts false, so this goes through the setter and raises one
            // change notification before anyone can be subscribed.
            IsVisible = true;
        }

        public ulong Id { get; }
        /// <summary>
        /// The unchecked cast keeps only the low 32 bits of Id.
        /// </summary>
        public int Index => (int)Id;
        public string Name { get; }
        public KsLogDataType Type { get; }
        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        public List<UserVariableInfo> UpperDirectories { get; }
        public List<UserVariableInfo> Variables { get; }

        public RennoLix.KINGSTAR.Base.Api.UserVariable CreateUserVariable()
        {
            return new RennoLix.KINGSTAR.Base.Api.UserVariable()
            {
                Id = Id,
                Name = Name,
                Type = Type
            };
        }

        public string DisplayText => Name ?? string.Empty;

        public string FullDisplayText
        {
            get
            {
                // Directories show just their name. Other entries add their data type, as in
                // "Speed (type)".
                return Type == KsLogDataType.logDirectory? 
                    Name: string.Format("{0} ({1})", Name, Type.ToDataType());
            }
        }

        public string FullPathDisplayText
        {
            get
            {
                // Example: ancestors A and B above leaf x give "A →", "B →" and "x (type)" on
                // three lines. With no ancestors, only FullDisplayText is returned.
                var CR = " →" + Environment.NewLine;
                var path = string.Join(CR, UpperDirectories.Select(d => d.Name));
                return string.IsNullOrEmpty(path) ? FullDisplayText : string.Join(CR, path, FullDisplayText);
            }
        }

        public bool Equals(UserVariableInfo other)
        {
            if ((object)other == null)
                return false;

            // Two nodes with the same Index and Name are equal even if their Type or children
            // differ.
            return Index == other.Index && Name == other.Name;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", Name, Variables.Count);
        }
    }

    public static class UserVariableInfoExtensions
    {
        /// <summary>
        /// Searches depth-first and stops at the first match. Recursion goes as deep as the tree
        /// does.
        /// </summary>
        public static bool ContainsVariable(this IEnumerable<UserVariableInfo> variables, UserVariableInfo target)
        {
            foreach (var variable in variables)
            {
                if (variable.Equals(target))
                    return true;
                if (variable.Variables.ContainsVariable(target))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Produces pre-order output, with each node placed before all of its descendants. A tree A
        /// with child B, which has child C, gives A, B, C.
        /// </summary>
        public static IList<UserVariableInfo> FlattenVariables(this IEnumerable<UserVariableInfo> variables)
        {
            var results = new List<UserVariableInfo>();
            foreach (var variable in variables)
            {
                results.Add(variable);
                results.AddRange(variable.Variables.FlattenVariables());
            }
            return results;
        }
    }
}
