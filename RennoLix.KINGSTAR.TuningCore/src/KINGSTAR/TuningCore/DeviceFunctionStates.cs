/*
 * Marks each DeviceFunction enum field with the EtherCAT states in which it is offered, with one
 * attribute kind per device kind, and reads these marks back by reflection. Support finds the
 * field named by the value, picks the attribute kind from the licence mode and looks for the state
 * in that attribute's list.
 */
using System;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// The EtherCAT states in which a device function is offered, for one kind of device.
    /// </summary>
    public abstract class DeviceStatesAttribute : Attribute
    {
        protected DeviceStatesAttribute(EthercatState[] states)
        {
            States = states;
        }

        public EthercatState[] States { get; }
    }

    /// <summary>
    /// AllowMultiple keeps its default of false, so a field holds at most one attribute of each
    /// kind and GetCustomAttribute never finds two.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MotionAxisStatesAttribute : DeviceStatesAttribute
    {
        /// <summary>
        /// Given no states, the list is empty and Support returns false in every state.
        /// </summary>
        public MotionAxisStatesAttribute(params EthercatState[] states) : base(states) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ManualAxisStatesAttribute : DeviceStatesAttribute
    {
        public ManualAxisStatesAttribute(params EthercatState[] states) : base(states) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class IoDeviceStatesAttribute : DeviceStatesAttribute
    {
        public IoDeviceStatesAttribute(params EthercatState[] states) : base(states) { }
    }

    public static class DeviceFunctionExtensions
    {
        /// <summary>
        /// Whether the function is offered for a device of the given licence mode in the given state.
        /// </summary>
        public static bool Support(this DeviceFunction function, AxisLicenseMode licenseMode, EthercatState state)
        {
            var field = typeof(DeviceFunction).GetField(function.ToString());
            DeviceStatesAttribute states;
            switch (licenseMode)
            {
                case AxisLicenseMode.Motion:
                    states = (DeviceStatesAttribute)Attribute.GetCustomAttribute(field, typeof(MotionAxisStatesAttribute));
                    break;
                case AxisLicenseMode.Manual:
                    states = (DeviceStatesAttribute)Attribute.GetCustomAttribute(field, typeof(ManualAxisStatesAttribute));
                    break;
                // Any licence mode other than Motion and Manual is checked against the IO device
                // states.
                default:
                    states = (DeviceStatesAttribute)Attribute.GetCustomAttribute(field, typeof(IoDeviceStatesAttribute));
                    break;
            }

            // A field without an attribute of the chosen kind is not offered. For example, a field
            // marked only with MotionAxisStates returns false for Manual in every state.
            return states != null && states.States.Contains(state);
        }
    }
}
