/*
 * Lets hash-based collections key objects by identity, through the one shared instance.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ESIBase
{
    /// <summary>
    /// Compares objects by reference, whatever Equals they define.
    /// </summary>
    public sealed class ReferenceEqualityComparer : IEqualityComparer<object>
    {
        public static ReferenceEqualityComparer Instance { get; } = new ReferenceEqualityComparer();

        private ReferenceEqualityComparer()
        {
        }

        public new bool Equals(object x, object y) => ReferenceEquals(x, y);

        /// <summary>
        /// RuntimeHelpers.GetHashCode ignores any GetHashCode override, so hashing agrees with
        /// ReferenceEquals.
        /// </summary>
        public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
    }
}
