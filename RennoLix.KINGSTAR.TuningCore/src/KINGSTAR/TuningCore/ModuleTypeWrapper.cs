/*
 * Wraps a ModuleType in an immutable reference type that compares and hashes by the wrapped value,
 * defaulting to Axis.
 */
using RennoLix.KINGSTAR.Base;
using System;
using ESIBase;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModuleTypeWrapper : IEquatable<ModuleTypeWrapper>
    {
        public ModuleTypeWrapper() : this(ModuleType.Axis) { }
        public ModuleTypeWrapper(ModuleType value) { Value = value; }

        public ModuleType Value { get; }

        public bool Equals(ModuleTypeWrapper other)
        {
            if (other == null)
                return false;

            return Value == other.Value;
        }

        public override bool Equals(object obj) => Equals(obj as ModuleTypeWrapper);

        /// <summary>
        /// No ToString override here, so its text is the type name rather than the module type.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();
    }
}
