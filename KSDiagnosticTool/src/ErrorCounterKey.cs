/*
 * Identifies one error-counter row by pairing a device address with a counter kind. Equality and
 * the hash both use exactly these two fields, so the key works as a dictionary key: each device
 * has at most one row per kind.
 */
using System;

namespace DiagnosticTool
{
    public struct ErrorCounterKey : IEquatable<ErrorCounterKey>
    {
        public ushort DeviceAddress { get; set; }
        public ErrorCounterType CounterType { get; set; }

        public bool Equals(ErrorCounterKey other)
        {
            return DeviceAddress == other.DeviceAddress
                && CounterType == other.CounterType;
        }

        public override bool Equals(object obj)
        {
            return Equals((ErrorCounterKey)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(DeviceAddress, CounterType);
        }
    }

}
