/*
 * Attribute for a single field that attaches an unsigned 16-bit EtherCAT type index.
 */
using System;

namespace ESIBase
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EtherCatTypeIndexAttribute : Attribute
    {
        public ushort Index { get; }

        public EtherCatTypeIndexAttribute(ushort index)
        {
            Index = index;
        }
    }
}
